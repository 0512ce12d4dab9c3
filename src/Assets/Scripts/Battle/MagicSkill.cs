using UnityEngine;

namespace Stores {
	// A spell button of the battle interface
	public class MagicSkill : MonoBehaviour {
		public int ID;

		public MagicSkillStat GetSkillStat() { return null; }

		public void SetFill(float value) { }
	}
}
