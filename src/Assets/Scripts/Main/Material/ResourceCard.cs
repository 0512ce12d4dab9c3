/*
 * A selectable card that shows a resource offer's amount, bonus and price, and highlights itself
 * by sending its Glow color toward TargetColor or toward a transparent copy. On a buy press it
 * logs the stored price on mobile platforms or writes a console notice elsewhere. ResourcePanel
 * holds two of these, and ResourceShop resets them by instance ID.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResourceCard : ListMember {

    #region Unity
    public Text AmountLabel;
    public Text BonusLabel;
    public Text PriceLabel;

    public Image Glow;

    public Color TargetColor;
    #endregion

    #region private variables
    private int Amount;
    private float Price;
    #endregion

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void TryReset(int id) {
        if (GetInstanceID() != id) {
            Reset();
        }
    }

    #region public methods
    /// <summary>
    /// For example SetPrices(100, 20, 1.99f) shows "100", "+20" and "1.99$" under a culture that
    /// uses a decimal point; only amount and price are kept.
    /// </summary>
    public void SetPrices(int amount, int bonus, float price) {
        AmountLabel.text = amount.ToString();
        BonusLabel.text = "+" + bonus.ToString();
        PriceLabel.text = price.ToString() + "$";

        Amount = amount;
        Price = price;
    }

    public override void MakeSelected() {
        GoTweenConfig config = new GoTweenConfig();
        config.colorProp("color", TargetColor);
        Go.to(Glow, 0.5f, config);
    }

    /// <summary>
    /// Keeps TargetColor's RGB and sets alpha to zero.
    /// </summary>
    public override void MakeReset() {
        Color col = new Color(TargetColor.r, TargetColor.g, TargetColor.b, 0.0f);
        GoTweenConfig config = new GoTweenConfig();
        config.colorProp("color", col);
        Go.to(Glow, 0.3f, config);
    }

    public override void UpdateInfo() { }

    public override void SetType(int i) { }

    public void PressBuy() {
        if (Application.isMobilePlatform) {
            ServerController.Instance.SendLog(PlayerActions.Shop, "Premium Shop: try to buy resource" + Price);
            Interface.Instance.ShowMessageWindow(MessageType.Information, "Покупки не доступны в текущей версии");
        } else {
            Interface.Instance.DebugOutToConsole(0, "Need mobile platform to buy");
        }
    }
    #endregion

}
