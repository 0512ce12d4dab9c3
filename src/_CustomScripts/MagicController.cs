/*
 * Sets up the four magic skills used in battle and then refreshes their numbers from battle
 * science for either the player or the enemy. LoadMagicSkills creates the skill stats with IDs 1
 * to 4, registers each in the player table and a Copy() in the enemy table, and sets MagicLoaded.
 * UpdateMagicSkills reads those registered stats by the same IDs, chooses a spell from the branch
 * level and choice, writes target number, power and activation price, and stores the stat back.
 */
using UnityEngine;

public class MagicController : MonoBehaviour {

	public static bool MagicLoaded = false;

	void Start () {
	
	}
	
	void Update () {
	
	}


	/// <summary>
	/// Each skill gets fixed timing values and one target; Heal is the only skill of the four
	/// marked Positive.
	/// </summary>
	public static void LoadMagicSkills()
	{
		MagicLoaded = true;
		MagicSkillStat skiill;

		skiill = new MagicSkillStat(1,10.0f);
		{
			skiill.Name = "Lighting";
			skiill.Positive = false;
            skiill.CounterType = 4;
			skiill.ActiveTime = 0.6f;
			skiill.CastTime = 0.1f;
			skiill.TargetNumber = 1;
		}
		BalanceController.AddMagicStat(skiill);
		// The enemy table receives skiill.Copy() rather than the player's instance.
		BalanceController.AddEnemyMagicStat(skiill.Copy());

		skiill = new MagicSkillStat(2,10.0f);
		{
			skiill.Name = "Arrows";
			skiill.Positive = false;
            skiill.CounterType = 4;
			skiill.ActiveTime = 1.0f;
			skiill.CastTime = 0.1f;
			skiill.TargetNumber = 1;
		}
		BalanceController.AddMagicStat(skiill);
		BalanceController.AddEnemyMagicStat(skiill.Copy());

		skiill = new MagicSkillStat(3,10.0f);
		{
			skiill.Name = "Heal";
			skiill.Positive = true;
            skiill.CounterType = 4;
			skiill.ActiveTime = 1.5f;
			skiill.CastTime = 0.1f;
			skiill.TargetNumber = 1;
		}
		BalanceController.AddMagicStat(skiill);
		BalanceController.AddEnemyMagicStat(skiill.Copy());

		skiill = new MagicSkillStat(4,10.0f);
		{
			skiill.Name = "IceSpell";
			skiill.Positive = false;
            skiill.CounterType = 4;
			skiill.ActiveTime = 2f;
			skiill.CastTime = 0.1f;
			skiill.TargetNumber = 1;
		}
		BalanceController.AddMagicStat(skiill);
		BalanceController.AddEnemyMagicStat(skiill.Copy());
	}

	//updates magic skills for needed army
	public static void UpdateMagicSkills(bool myskills)
	{
		// Skill IDs[i] is paired with battle branch i + 1, so ID 3 takes its values from branch 3.
		int []IDs = new int[] {1,2,3,4};
		for (int i = 0; i < IDs.Length; i ++) 
		{
            // Each skill has its own try, so a failure is logged through SendLog and the loop goes
            // on with the next skill.
            try
            {
                int ID = IDs[i];

                MagicSkillStat stat;
                if (myskills)
                {
                    stat = BalanceController.GetMagicStat(ID);
                }
                else
                {
                    stat = BalanceController.GetEnemyMagicStat(ID);
                }

                BattleScienceBranch branch = BalanceController.Instance.GetBattleBranch(i + 1);

                // Defaults are used only if neither branch below assigns them.
                int level = 1;
                int choice = 1;
                if (myskills)
                {
                    level = branch.Level;
                    choice = branch.Choice;
                }
                else
                {
                    BattleScienceInfo enemyBranch = OnlineBuffer.Instance.GetEnemyBattleBranch(i + 1);
                    level = enemyBranch.Level;
                    choice = enemyBranch.Choose;
                }

                // Level is 1-based, so level 3 reads GetSkillByIndex(2).
                BattleScienceSkill skill = branch.GetSkillByIndex(level - 1);
                // A choice of 1 or less, including 0, uses Spell1, and 2 uses Spell2; any higher
                // choice leaves the stat's values unchanged, though it is still written back
                // below.
                if (choice <= 1)
                {
                    stat.TargetNumber = skill.Spell1.TargetNumber;
                    stat.Power = skill.Spell1.Damage;
                    stat.ActivationPrice = skill.Spell1.ActivationPrice;
                }
                else if (choice == 2)
                {
                    stat.TargetNumber = skill.Spell2.TargetNumber;
                    stat.Power = skill.Spell2.Damage;
                    stat.ActivationPrice = skill.Spell2.ActivationPrice;
                }

                if (myskills)
                {
                    BalanceController.UpdateMagicStat(ID, stat);
                }
                else
                {
                    BalanceController.UpdateEnemyMagicStat(ID, stat);
                }
            }
            catch(System.Exception)
            {
                ServerController.Instance.SendLog(1,"Exception when updating magic skill index" + i + " is my skills: " + myskills);
            }
		}

		if (myskills)
			Debug.Log ("Player Magic Skills Updated");
		else
			Debug.Log ("Enemy Magic Skills Updated");
		
	}
}
