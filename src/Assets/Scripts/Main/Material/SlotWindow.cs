/*
 * Offers one team slot for gold. Enabling the window reads the slot at CurrentIndex and shows its
 * gold price, and Buy either asks the server for the slot and closes, or shows how much gold is
 * missing.
 */
using UnityEngine;

public class SlotWindow : MonoBehaviour {
    #region Unity
    public UnityEngine.UI.Text PriceLabel;
    #endregion


    #region private variables
    private TeamSlot SlotInfo;
    private int CurrentIndex = 3;
    #endregion


    // Use this for initialization
    void Start() {
    }

    #region public methods
    public void Buy() {
        if (SlotInfo.NeedGold <= Player.Instance.Gold) {
            ServerController.Instance.BuyTeamSlot();
            Close();
        } else {
            Interface.Instance.ShowNeedResource(SlotInfo.NeedGold - Player.Instance.Gold, ResourceType.Gold);
        }
    }

    private void OnEnable() {
        UpdateWindow();
    }

    private void UpdateWindow() {
        SlotInfo = BalanceController.Instance.GetSlot(CurrentIndex);
        PriceLabel.text = SlotInfo.NeedGold.ToString();
    }

    /// <summary>
    /// Takes effect at the next OnEnable, so call it before the window is shown.
    /// </summary>
    public void SetSlotInfo(int index) {
        CurrentIndex = index;
    }
    #endregion

    #region private methods

    public void Close() {
        Interface.Instance.CloseSlotWindow();
    }
    #endregion
}
