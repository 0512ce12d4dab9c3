using UnityEngine;

public class ResourcePanel : ListMember {

    #region Unity
    public ResourceCard GoldCard;
    public ResourceCard CrystalCard;
    #endregion

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    #region public methods
    public override void UpdateInfo() {
        GoldCard.SetPrices(100, 20, 1.99f);
        CrystalCard.SetPrices(50, 30, 2.99f);
    }

    public override void SetType(int i) { }

    #endregion

}
