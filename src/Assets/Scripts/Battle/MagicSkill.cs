using UnityEngine;
using UnityEngine.UI;

namespace Stores {
	// A spell button of the battle interface: its fill shows how much of the spell's price is gathered
	public class MagicSkill : MonoBehaviour {
		public int ID;
		public Image Fill;

		public MagicSkillStat GetSkillStat() {
			return BalanceController.GetMagicStat(ID);
		}

		public void SetFill(float value) {
			Fill.fillAmount = Mathf.Clamp01(value);
		}

		// The button is pressed: the spell is cast when its price is gathered
		public void Press() {
			BattleInterface.Instance.SpellBegin(GetSkillStat());
		}
	}
}
