/*
 * Shows a confirmation panel for building one building type. SetBuildInfo only stores the type ID.
 * Each time the panel is enabled it reads that type's balance data, its city sprite, its localized
 * name and description, its price and its first nonzero reward. Build passes the ID to the
 * buildings window and closes message window 8, and Cancel only closes it. The display refreshes
 * in OnEnable, so SetBuildInfo must be called before the panel is activated, or the previous type
 * is shown (type 1 the first time).
 */
using UnityEngine;
using UnityEngine.UI;
using gs;

public class BuildingConfirm : WarningWindow
{
    public Text BuildName;
    public Text BuildDesc;
    public Text PriceLabel;
    public Text RewardLabel;
    public GameObject PerHourLabel;
    public ImageSwitcher RewardIconSwitch;
    public ImageSwitcher PriceIconSwitch;
    public Image BuildIcon;
    BuildingInfo CurrentBuilding;
    BuildingPrice CurrentPrice;
    /// <summary>
    /// Defaults to type 1 until SetBuildInfo replaces it.
    /// </summary>
    int TypeID = 1;

    void Start()
    {
        AutoHide = false;
    }

    public void Build() {
        if (CurrentBuilding != null) {
            BuildingsWindow.Instance.Build(CurrentBuilding.ID);
            Interface.Instance.CloseMessageWindow(8);
        }
    }

    public void Cancel() {
        Interface.Instance.CloseMessageWindow(8);
    }

    void OnEnable()
    {
        CurrentBuilding = BalanceController.Instance.GetBuildingInfo(TypeID);
        CurrentPrice = CurrentBuilding.GetPrice();
        Sprite build = Storage.Instance.GetCityBuilding(TypeID);
        if (build!=null) {
            BuildIcon.sprite = build;
            BuildIcon.SetNativeSize();
        }
        BuildName.text = TextController.Instance.getText( CurrentBuilding.Name );
        BuildDesc.text = TextController.Instance.getText( CurrentBuilding.Desc );
        // Gold wins over crystals. If both are zero, the label and icon keep whatever the previous
        // building left in them.
        if (CurrentPrice != null) {
            if (CurrentPrice.ConditionGold > 0) {
                PriceLabel.text = string.Empty + CurrentPrice.ConditionGold;
                PriceIconSwitch.SetState( 0 );
            } else if (CurrentPrice.ConditionCrystal > 0) {
                PriceLabel.text = string.Empty + CurrentPrice.ConditionCrystal;
                PriceIconSwitch.SetState( 1 );
            }
        }

        // The per-hour label is hidden by default and shown again only for a gold reward.
        PerHourLabel.gameObject.SetActive(false);
        if (CurrentBuilding != null) {
            // Only the first positive reward is shown, in this order: gold, crystals, training
            // points, dust, experience, quest points. The icon states do not follow that order:
            // experience uses state 5 and quest points use state 4. If no reward is positive, the
            // label keeps its previous text.
            if (CurrentBuilding.GoldReward > 0) {
                RewardLabel.text = string.Empty + CurrentBuilding.GoldReward;
                RewardIconSwitch.SetState(0);
                PerHourLabel.gameObject.SetActive(true);
            } else if (CurrentBuilding.CrystalReward > 0) {
                RewardLabel.text = string.Empty + CurrentBuilding.CrystalReward;
                RewardIconSwitch.SetState(1);
            } else if (CurrentBuilding.TrainingPoints > 0) {
                RewardLabel.text = string.Empty + CurrentBuilding.TrainingPoints;
                RewardIconSwitch.SetState(2);
            } else if (CurrentBuilding.DustReward> 0) {
                RewardLabel.text = string.Empty + CurrentBuilding.DustReward;
                RewardIconSwitch.SetState(3);
            }else if ( CurrentBuilding.ExpReward > 0 ) {
                RewardLabel.text = string.Empty + CurrentBuilding.ExpReward;
                RewardIconSwitch.SetState( 5 );
            } else if (CurrentBuilding.QuestPoints > 0) {
                RewardLabel.text = string.Empty + CurrentBuilding.QuestPoints;
                RewardIconSwitch.SetState( 4 );
            }
        }


    }

    #region PublicMethod

    /// <summary>
    /// Only records the ID. The panel reads it on its next OnEnable.
    /// </summary>
    public void SetBuildInfo( int buildTypeID ) {
        TypeID = buildTypeID;
    }

    #endregion
}
