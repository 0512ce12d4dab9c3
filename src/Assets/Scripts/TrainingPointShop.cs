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
        int index = 1;
        foreach (TrainingPointCard my in CardList)
        {
            TrainingPointPack pack = BalanceController.Instance.getTrainingPack(index);
            if (pack != null)
            {
                my.SetInfo(pack.Points, pack.Price);
                index++;
            }
        }
    }

    public void Close()
    {
        Interface.Instance.CloseTrainingShop();
    }
}
