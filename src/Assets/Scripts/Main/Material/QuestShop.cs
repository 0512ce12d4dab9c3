/*
 * Fills each QuestPointCard from the balance data's quest packs, numbered from 1, every time the
 * window is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestShop : MonoBehaviour {
    public List<QuestPointCard> CardList = new List<QuestPointCard>();

    #region Unity
    void Start() {

    }

    void OnEnable() {
        UpdateWindow();
    }
    #endregion

    #region private methods

    private void UpdateWindow() {
        int i = 1;

        foreach (QuestPointCard Card in CardList) {
            QuestPointPack pack = BalanceController.Instance.getQuestPack(i);
            // A missing pack leaves i unchanged, so the next card asks for the same pack number.
            if (pack != null) {
                Card.SetInfo(pack.Points, pack.Price);
                i++;
            }
        }
    }
    #endregion

    public void Close() {
        Interface.Instance.CloseQuestShop();
    }
}
