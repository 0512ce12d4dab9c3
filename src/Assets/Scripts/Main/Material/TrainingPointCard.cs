/*
 * Holds a count and a crystal price for a pack of points and shows both. On press it buys training
 * points or reports the crystal shortfall; QuestPointCard overrides Press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrainingPointCard : MonoBehaviour {
    #region Unity
    public Text PriceLabel;
    public Text CountLabel;
    #endregion

    #region private variables
    public int Count;
    public int Price;
    #endregion

    #region public methods
    public void SetInfo(int count, int price) {
        Count = count;
        Price = price;

        PriceLabel.text = price.ToString();
        CountLabel.text = count.ToString();
    }

    public virtual void Press() {
        // Equal crystals are enough; with Price 50 and 30 crystals, the shortfall shown is 20.
        if (Player.Instance.Crystals >= Price) {
            ServerController.Instance.BuyTrainingPoints(Count);
        } else {
            Interface.Instance.ShowNeedResource(Price - Player.Instance.Crystals, ResourceType.Crystals);
        }
    }

    #endregion
}
