/*
 * Shows a fixed package offer as a selectable list card: constant reward and price text, a Glow
 * image whose color is sent toward TargetColor on selection and toward a transparent copy on
 * reset, and a buy press that only logs and shows an information message.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PackageCard : ListMember {

    #region Unity
    public Text GoldLabel;
    public Text CrystalLabel;
    public Text QuestPointLabel;
    public Text PriceLabel;

    public Image Glow;
    public Color TargetColor;
    #endregion

    // Use this for initialization
    void Start() {
        
    }

    #region public methods

    /// <summary>
    /// Resets this card unless id is its own instance ID, so a shop can reset every card but the
    /// pressed one.
    /// </summary>
    public void TryReset(int id) {
        if (GetInstanceID() != id) {
            Reset();
        }
    }

    public override void UpdateInfo() {
        
            GoldLabel.text = "+1000";
            CrystalLabel.text = "+200";
            QuestPointLabel.text = "+100";
            PriceLabel.text = "4.99$";
        
    }

    public override void SetType(int i) { 
    }

    public override void MakeSelected() {
        GoTweenConfig config = new GoTweenConfig();
        config.colorProp("color", TargetColor);
        Go.to(Glow, 0.5f, config);
    }

    public override void MakeReset() {
        Color col = new Color(TargetColor.r, TargetColor.g, TargetColor.b, 0.0f);
        GoTweenConfig config = new GoTweenConfig();
        config.colorProp("color", col);
        Go.to(Glow, 0.3f, config);
    }

    public void PressBuy() {
        ServerController.Instance.SendLog(PlayerActions.Shop, "Premium Shop: try to buy package" + 4.99);
        Interface.Instance.ShowMessageWindow(MessageType.Information, "Покупки не доступны в текущей версии");
    }

    #endregion


}
