using UnityEngine;
using UnityEngine.UI;

public class PurchaseConfirm : WarningWindow
{
    public Text HeroName;
    public Text Price;

    // Use this for initialization
    void Start()
    {
        AutoHide = false;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only fills the labels. The price is shown as plain integer text.
    /// </summary>
    public void SetInfo(string n, int price)
    {
        HeroName.text = n;
        Price.text = price.ToString();
    }
}
