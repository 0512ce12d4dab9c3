/*
 * Shows building cards and starts construction. UpdateCards refreshes every card in cardList. Each
 * card loads its BuildingInfo by TypeID and checks whether the current city already has that
 * building. It then shows either a constructed view or a purchasable view with price and reward.
 * Build uses the flag that UpdateCard sets, so a card has to be updated first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

    public class BuildingCard : MonoBehaviour
    {
        public Text giveCoinsText, priceCoinsText;

        public Text buildingName;
        public Text inHourText;
        public GameObject bottom;
        public GameObject bottomConstructed;

        public Image GreenBorder;
        public Image bg;
        public Image BuildImage;
        public Image LockIcon;

        public ImageSwitcher imageSwitcher;
        public ImageSwitcher PriceIconSwitch;

        /// <summary>
        /// This is set only by UpdateCard, so a card that has never been updated counts as unbuilt
        /// in Build.
        /// </summary>
        private Boolean isAlreadyConstructed = false;

        public int TypeID;
        private BuildingInfo buildingInfo;
        private BuildingPrice Price;

	void Start () {

    }

    /// <summary>
    /// SetRewardState relies on buildingInfo being loaded here first.
    /// </summary>
    public void UpdateCard() {
        buildingInfo = BalanceController.Instance.GetBuildingInfo(TypeID);

        buildingName.text = TextController.Instance.getText(buildingInfo.Name);

        City current_city = WorldController.Instance.CurrentCity;

        CityBuilding cityBuilding;
        if (buildingInfo.HasBuildingInCity(current_city.UserCityID, out cityBuilding)) {
            isAlreadyConstructed = true;
        }else {
            isAlreadyConstructed = false;
        }

        if (isAlreadyConstructed) {
            bottom.SetActive(false);
            GreenBorder.gameObject.SetActive(true);
            bottomConstructed.SetActive(true);
            LockIcon.gameObject.SetActive(false);        
            
            BuildImage.material = null;
        } else {
            // When no more buildings are allowed, unbuilt cards are greyed with the disabled
            // material and show the lock.
            if (BuildingsWindow.Instance.CanBuildMore()) {
                this.BuildImage.material = null;
                LockIcon.gameObject.SetActive(false);
            } else {
                this.BuildImage.material = Interface.Instance.DisabledMaterial;
                LockIcon.gameObject.SetActive(true);
            }

            bottom.SetActive(true);
            GreenBorder.gameObject.SetActive(false);
            bottomConstructed.SetActive(false);

            SetRewardState();

            BuildingPrice currentPrice = buildingInfo.GetPrice();
            // Gold takes priority over crystal. If both are zero, the price text and icon keep
            // their previous state.
            if (currentPrice != null){
                if (currentPrice.ConditionGold > 0) {
                    priceCoinsText.text = "" + currentPrice.ConditionGold;
                    PriceIconSwitch.SetState(0);
                }else if (currentPrice.ConditionCrystal > 0){
                    priceCoinsText.text = "" + currentPrice.ConditionCrystal;
                    PriceIconSwitch.SetState(1);
                }
            }
        }
    }

    /// <summary>
    /// This destroys only the BuildingCard component, not its GameObject.
    /// </summary>
    public void DestroyThis() {
        UnityEngine.Object.Destroy(this);
    }

	public void Build () {
        if (!isAlreadyConstructed && BuildingsWindow.Instance.CanBuildMore()) {
            // The message window at index 8 is cast to BuildingConfirm and given TypeID before it
            // is shown.
            BuildingConfirm bc = (BuildingConfirm)Interface.Instance.GetMessageWindow(8);
            bc.SetBuildInfo(TypeID);
            Interface.Instance.ShowMessageWindow(bc);
        }
	}

    /// <summary>
    /// Picks the first positive reward in the order gold, crystal, training points, dust, quest
    /// points, and otherwise falls back to experience even when that is zero. For example,
    /// GoldReward 0 and CrystalReward 5 give "+5" with icon state 1.
    /// </summary>
    private void SetRewardState() {
        int state = 0;
        string giveText = "0";
        if (buildingInfo.GoldReward > 0) {
            giveText = buildingInfo.GoldReward.ToString();
            state = 0;
        }else if (buildingInfo.CrystalReward > 0) {
            giveText = buildingInfo.CrystalReward.ToString();
            state = 1;
        }else if (buildingInfo.TrainingPoints > 0) {
            giveText = buildingInfo.TrainingPoints.ToString();
            state = 2;
        }else if (buildingInfo.DustReward > 0) {
            giveText = buildingInfo.DustReward.ToString();
            state = 3;
        }else if (buildingInfo.QuestPoints > 0) {
            giveText = buildingInfo.QuestPoints.ToString();
            state = 4;
        }else{
            giveText = buildingInfo.ExpReward.ToString();
            state = 5;
        }

        // Only gold rewards (state 0) leave the in-hour label visible. Nothing here re-enables it,
        // so once hidden it stays hidden.
        if (state > 0) {
            this.inHourText.gameObject.SetActive(false);
        }

        this.giveCoinsText.text = "+"+giveText;
        imageSwitcher.SetState(state); 
    }
        
}

    public class BuildingsPanel : MonoBehaviour
    {
        public List<BuildingCard> cardList;

    /// <summary>
    /// Each card re-reads its own data, so the panel keeps no state beyond cardList.
    /// </summary>
    public void UpdateCards() {
        foreach (BuildingCard card in cardList) {
            card.UpdateCard();
        }
    }
}
