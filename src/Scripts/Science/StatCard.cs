/*
 * Card for one stat branch, looked up by StatID in BalanceController, showing its name, its total
 * bonus, and the next upgrade's bonus and crystal price. UpgradeStat checks the player's level and
 * then their crystals before asking the server to apply the upgrade; a failed check only logs.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatCard : MonoBehaviour {

	public Text StatName;
	public Text NextBonus;
	public Text CrystalsLabel;
	public Text BonusLabel;
	public Image StatIcon;
	public Image Glow;
	public int StatID;

	private StatBranch CurrentBranch;
	private StatUpgrade CurrentUpgrade;

	void Start () {

	}

	public void UpdateInfo () {
		CurrentBranch = BalanceController.Instance.GetStatBranch(StatID);
		if (CurrentBranch != null) {
			StatName.text = TextController.Instance.getText(CurrentBranch.Name).ToUpper();
			// The total is shown on top of a 100% base: a TotalBonus of 0.25 gives (1 + 0.25) *
			// 100 = 125, shown as "+125 %", and the int cast truncates any fraction.
			int Bonus = (int)((1f + CurrentBranch.TotalBonus) * 100f);
			BonusLabel.text = "+" + Bonus + " %";
			CurrentUpgrade = CurrentBranch.GetUpgrade(CurrentBranch.Progress);
			// With no upgrade at the current Progress, the earlier next-bonus and price texts
			// remain on screen.
			if (CurrentUpgrade != null) {
				NextBonus.text = "+ " + CurrentUpgrade.BonusValue * 100f + " %";
				CrystalsLabel.text = "" + CurrentUpgrade.Price;
			}
		}
	}

	public void UpgradeStat () {
		if (CurrentUpgrade != null) {
			if (Player.Instance.Level >= CurrentUpgrade.NeedLevel) {
				if (Player.Instance.Crystals >= CurrentUpgrade.Price) {
					ServerController.Instance.UpgradeStatScience(StatID);
				} else {
					Debug.Log("Not enought gold");
				}
			} else {
				Debug.Log("Not enought level. Need" + CurrentUpgrade.NeedLevel);
			}
		}
	}
}
