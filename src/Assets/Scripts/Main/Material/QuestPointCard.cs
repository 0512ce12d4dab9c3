/*
 * Reuses the training point card's stored count and price, but spends crystals on quest points
 * when pressed.
 */
using UnityEngine;

public class QuestPointCard : TrainingPointCard

{
    public override void Press() {
        if (Player.Instance.Crystals >= Price) {
            ServerController.Instance.BuyQuestPoints(Count);
        } else {
            Interface.Instance.ShowNeedResource(Price - Player.Instance.Crystals, ResourceType.Crystals);
        }
    }
}
