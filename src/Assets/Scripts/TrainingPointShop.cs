/*
 * Refills the training-point pack cards from balance data every time the shop is enabled. Close
 * hands closing over to Interface.
 */
using UnityEngine;
using System.Collections.Generic;
using gs;

public class TrainingPointShop : MonoBehaviour
{
    public List<TrainingPointCard> CardList = new List<TrainingPointCard>();

    // Use this for initialization
    void Start()
    {


    }

    void OnEnable()
    {
        UpdateWindow();
    }

    void UpdateWindow()
    {
        // Pack indices start at 1. The index advances only when a pack exists, so a missing pack
        // leaves that card unchanged and the next card asks for the same index.
        int index = 1;
        foreach (TrainingPointCard card in CardList)
        {
            TrainingPointPack pack = BalanceController.Instance.getTrainingPack(index);
            if (pack != null)
            {
                card.SetInfo(pack.Points, pack.Price);
                index++;
            }
        }
    }

    public void Close()
    {
        Interface.Instance.CloseTrainingShop();
    }
}
