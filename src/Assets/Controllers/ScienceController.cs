/*
 * Builds the science lookups after static data arrives, and answers queries about general
 * upgrades, skill branches, hire requirements and science unlock levels. Start subscribes
 * LoadAllScience to ServerController.OnStaticLoaded, and OnDestroy unsubscribes it. The card and
 * limit dictionaries stay empty until that event fires. Branch and upgrade data comes from
 * BalanceController. This class only reads it or marks entries as learned and advances progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScienceController : MonoBehaviour {		
	public const int TreeLength = 6;
	public const int SkillTreeCount = 5;
	public const int UpgradePrice = 30;
	public static ScienceController Instance;

	public List<GameObject> UpgradeCards = new List<GameObject>();
	/// <summary>
	/// Maps UpgradeIconID to card objects. It is filled from UpgradeCards by LoadUpgrades.
	/// </summary>
	public Dictionary<int,GameObject> UpgradeDictionary = new Dictionary<int,GameObject>();
	Dictionary<int,int>	HireLocationLimits = new Dictionary<int, int>();
	Dictionary<ScienceType,int> ScienceTypeLimits = new Dictionary<ScienceType, int>();
	void Awake()
	{
		if(Instance == null)
			Instance = this;

	}

	void Start()
	{
		ServerController.OnStaticLoaded += LoadAllScience;
	}

	void OnDestroy()
	{
		ServerController.OnStaticLoaded -= LoadAllScience;
	}

	/// <summary>
	/// The two limit loaders use Dictionary.Add, which throws on a key that is already present.
	/// They therefore expect to run only once per instance.
	/// </summary>
	void LoadAllScience()
	{		
		Debug.Log ("Start Load Science");
		LoadUpgrades ();
		LoadHireLimits ();
		LoadScienceLimits ();
	}

	void LoadScienceLimits()
	{
		//Fill out Science budget
		//General	Stats	Battle	Heroes
		//3		17		1		7
		ScienceTypeLimits.Add(ScienceType.General,3);
		ScienceTypeLimits.Add (ScienceType.Battle,1);
		ScienceTypeLimits.Add (ScienceType.Heroes,7);
		ScienceTypeLimits.Add (ScienceType.Stats,17);

	}

	void LoadHireLimits()
	{
		HireLocationLimits.Add (1,0);
		HireLocationLimits.Add (2,0);		
		HireLocationLimits.Add (3,3);
		HireLocationLimits.Add (4,7);
		HireLocationLimits.Add (5,12);
		HireLocationLimits.Add (6,17);
		HireLocationLimits.Add (7,22);
		HireLocationLimits.Add (8,26);
		HireLocationLimits.Add (9,31);
		HireLocationLimits.Add (10,37);
		HireLocationLimits.Add (11,46);
		HireLocationLimits.Add (12,52);
		HireLocationLimits.Add (13,59);
		HireLocationLimits.Add (14,71);
		HireLocationLimits.Add (15,89);
		HireLocationLimits.Add (16,107);
		HireLocationLimits.Add (17,137);
	}

	/// <summary>
	/// Keeps the first card for each icon ID and skips later duplicates. Each card needs an
	/// UpgradeCard component.
	/// </summary>
	void LoadUpgrades()
	{
		foreach(GameObject card in UpgradeCards)
		{
			UpgradeCard upCard = card.GetComponent<UpgradeCard>();
			if(!UpgradeDictionary.ContainsKey(upCard.UpgradeIconID))
			{
				UpgradeDictionary.Add(upCard.UpgradeIconID, card);
			}
		}
	}

	public GeneralUpgrade getUpgrade(int branch_id, int ID)
	{	
		GeneralScienceBranch gb = BalanceController.Instance.GetGeneralBranch(branch_id);
		GeneralUpgrade result = gb.GetUpgrade(ID);
		return result;
	}

	public int GetBranchProgress(int id)
	{
		GeneralScienceBranch gb = BalanceController.Instance.GetGeneralBranch(id);
		return gb.Progress;
	}

	/// <summary>
	/// Progress goes up by one on every call that finds the upgrade, even if the upgrade was
	/// learned before.
	/// </summary>
	public void BuyUpgrade(int branch_id, int ID)
	{
		UnityEngine.Debug.Log ("Buy" + branch_id + ";" + ID);
		GeneralScienceBranch gb = BalanceController.Instance.GetGeneralBranch(branch_id);
		GeneralUpgrade upg = gb.GetUpgrade(ID);
		if(upg != null) {
			upg.LearnThis();
			gb.Progress++;
		}
	}

	/// <summary>
	/// Scans branches 1 through count, which assumes contiguous 1-based branch IDs. It learns the
	/// upgrade in each branch that holds it and has not learned it yet. Progress is left to
	/// TryUpdateProgress.
	/// </summary>
	public void GeneralUpgrade(int id)
	{
		int count = BalanceController.Instance.GetGeneralBranchCount ();
		int i = 1;
		for (; i <= count; i++) {
			GeneralScienceBranch gb = BalanceController.Instance.GetGeneralBranch (i);
			GeneralUpgrade upg = gb.GetUpgrade (id);
			if (upg != null && !upg.upgraded) {
			    upg.LearnThis ();
			    gb.TryUpdateProgress (id);		
			}
		}
	}

	/// <summary>
	/// Falls back to the card with icon ID 1. If that key is missing, the lookup throws
	/// KeyNotFoundException.
	/// </summary>
	public GameObject getUpgradeCard(int ID)
	{
		if(UpgradeDictionary.ContainsKey(ID))
		return UpgradeDictionary[ID];

		return UpgradeDictionary[1];
	}	

	public SkillUpgrade getSkill(int tree, int id)
	{
		SkillBranch branch = BalanceController.Instance.GetSkillBranch (tree);
		return branch.GetSkill (id);
	}

	public int getSkillProgress(int tree) 
	{
		SkillBranch branch = BalanceController.Instance.GetSkillBranch (tree);
		return branch.Progress;
	}

	public void UnlockSkills(int branchID)
	{
		ServerController.Instance.UpgradeUnitScience (branchID);
	}

	/// <summary>
	/// The branch is resolved from the skill ID, not passed in. A positive selected value marks the
	/// skill as learned, and any other value clears it. Either way the dynamic ID is stored.
	/// </summary>
	public void UnlockUnitBranch(int skill_id, int dynamic_id, int selected)
	{
		int index = BalanceController.Instance.GetBranchID(skill_id);
		SkillBranch branch = BalanceController.Instance.GetSkillBranch (index);
		if (selected > 0) {
			SkillUpgrade skill = branch.GetSkill (skill_id);
			skill.Upgraded = true;
			skill.DynamicID = dynamic_id;
		} else {
			SkillUpgrade skill = branch.GetSkill (skill_id);
			skill.Upgraded = false;
			skill.DynamicID = dynamic_id;
		}

		// Progress can only rise here. Clearing a skill never lowers it.
		int prog = branch.ProgressOfSkill (skill_id);
		if (prog > branch.Progress) {
			branch.Progress = prog;
		}
	}

	public void setSkill(int tree, int ID, bool state)
	{
		SkillBranch branch = BalanceController.Instance.GetSkillBranch (tree);
	}

	/// <summary>
	/// Sets upgrade to the required general upgrade, which may be null, or to null when the hire
	/// has no requirement. The hire is unlocked only if that upgrade exists and has been learned.
	/// </summary>
	public bool IsHireUnlocked(int hireID, out GeneralUpgrade upgrade)
	{
		HireStat hire = BalanceController.Instance.GetHire(hireID);
		if(hire.ReqScience == 0) //this hire is suitable for all players
		{
			upgrade = null;
			return true;
		}

		upgrade = BalanceController.Instance.GetGeneralUpgrade(hire.ReqScience);
		if(upgrade!=null && upgrade.upgraded) return true;		

		return false;
	}

	/// <summary>
	/// A type missing from ScienceTypeLimits gets limit 0, so it counts as unlocked at any
	/// non-negative level. For example, Stats has limit 17, so it unlocks at player level 17.
	/// </summary>
	public bool IsScienceUnlocked(ScienceType type)
	{
		bool result = false;
		int level = GetScienceLevelLimit (type);
		if(Player.Instance.Level >= level)
			return true;

		return result;
	}

	/// <summary>
	/// Battle, General, Heroes and Stats map to the localized texts of Button_BattleScience,
	/// Button_ScienceUpgrade, Button_SkillUpgrade and Button_HeroUpgrade. Any other type keeps the
	/// literal "Science".
	/// </summary>
	public string GetScienceName (ScienceType Science)
	{
		string result = "Science";
		if(Science == ScienceType.Battle)
		{
			result =  TextController.Instance.getText(Enums.ButtonType.Button_BattleScience.ToString());
		}
		else if(Science == ScienceType.General)
		{
			result =  TextController.Instance.getText(Enums.ButtonType.Button_ScienceUpgrade.ToString());
		}
		else if(Science == ScienceType.Heroes)
		{
			result =  TextController.Instance.getText(Enums.ButtonType.Button_SkillUpgrade.ToString());
		}
		else if(Science == ScienceType.Stats)
		{
			result =  TextController.Instance.getText(Enums.ButtonType.Button_HeroUpgrade.ToString());
		}		
		return result;
	}

	public int GetScienceLevelLimit (ScienceType type)
	{
		if(ScienceTypeLimits.ContainsKey(type))
		{
			return ScienceTypeLimits[type];
		}
		return 0;
	}
}
