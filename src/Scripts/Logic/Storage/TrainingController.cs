/*
 * Decides whether heroes can take a training and sends accepted trainings to the server. Each
 * check reads training definitions from BalanceController and compares their prices and required
 * points with the Player's gold, crystals and training points. CanUseTraining applies the checks
 * in a fixed order and reports the first failure as a text key. AddTraining runs that check and,
 * if it passes, calls ServerController; it does not change any local state itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class TrainingController : MonoBehaviour {

    public List<Training> TrainingList = new List<Training>();
    /// <summary>
    /// Shared static duration value; it is public, so other code can read or change it.
    /// </summary>
    public static float TrainingTime = 3;
    public Dictionary<int, TrainingParameters> StatsDictionary = new Dictionary<int, TrainingParameters>();

    public static TrainingController Instance;

    public System.Action FinishTraining;

	void Awake () 
    {
        if (Instance == null) {
            Instance = this;
        }
	}
	    

	void Start () 
    {
	    
	}
	
	void Update () 
    {
	}

    public bool IsTrainingsAvaliable() {
        bool isAvalible = false;
        int heroesCount = 0;
        if (Player.Instance.getTeamCount() > 0)
        {

            // Training definitions are looked up by IDs 1, 2 and 3, so only those three types are
            // considered.
            for (int i = 1; i <= 3; i++)
            {
                TrainingStats stats = BalanceController.Instance.GetTrainingStats(i);

                // Affordability uses only gold and training points; crystal prices and free
                // trainings are not considered here, unlike in CanUseTraining.
                if (Player.Instance.Gold >= stats.GoldPrice && Player.Instance.TrainingPoints >= stats.TrainingPoints)
                {

                    List<Hero> heroes = Player.Instance.GetBattleHeroes();


                    foreach (Hero hero in heroes)
                    {
                        heroesCount++;
                        if (CanTrainThisStats(hero, stats))
                        {
                            isAvalible = true;

                            // Stops at the first battle hero who can train any affordable type.
                            return true;
                            
                        }
                       
                    }
                 }

            }
        }
        return isAvalible;
    }

     /// <summary>
     /// Same test as IsTrainingsAvaliable but for a single hero; it returns true as soon as one of
     /// types 1 to 3 is both affordable and trainable.
     /// </summary>
     public bool CheckAnyTrainAvaliable(Hero hero) {
        
        bool avaliable = false;

        for (int i = 1; i <= 3; i++) {
            TrainingStats stats = BalanceController.Instance.GetTrainingStats(i);
            if ( (Player.Instance.Gold >= stats.GoldPrice) && (Player.Instance.TrainingPoints >= stats.TrainingPoints)) {
                

                if (CanTrainThisStats(hero, stats))
                {
                    return true;
                }

            }
        }
        
        return avaliable;
    }

    public bool IsTrainingUnlocked(int trainID) {

        bool result = true;

        TrainingStats stats = BalanceController.Instance.GetTrainingStats(trainID);
        // A RequiredScienceID of 0 means no research is needed.
        if (stats.RequiredScienceID != 0) {

            GeneralUpgrade upgrade = BalanceController.Instance.GetGeneralUpgrade(stats.RequiredScienceID);
            
            if(upgrade != null){
                if (!upgrade.upgraded) {
                    return false;
                }
            }
            else { return false; }

        }
        
        return result;
    }


    public bool CanUseTraining(Hero hero, int trainID, out string result) {

        // On success result stays "0"; on failure it holds a text key such as "msg.needgold" for
        // TextController.getText. A missing definition returns false while result is still "0".
        result = "0";

        TrainingStats stats = BalanceController.Instance.GetTrainingStats(trainID);

        if (stats == null) { return false; }
        // While free trainings remain, the gold and crystal prices are not checked.
        if (BalanceController.FreeTrainCount <= 0) {
            if (stats.GoldPrice > Player.Instance.Gold || stats.CrystalPrice > Player.Instance.Crystals) {

                // When both gold and crystals are short, the gold message is the one reported.
                if (stats.GoldPrice > Player.Instance.Gold) {
                    result = "msg.needgold";
                }
                else {
                    result = "msg.needcrystals";
                }
                  
                return false;
            }
        }


        // The checks run in order: training points, then research unlock, then the hero's stat
        // limits. Only the first failure sets result.
        if (stats.TrainingPoints <= Player.Instance.TrainingPoints) {

            bool unlocked = IsTrainingUnlocked(trainID);

            if (unlocked)
            {
                bool avaliable = CanTrainThisStats(hero, stats);

                if (avaliable)
                {
                    return true;
                }
                else
                {
                    result = "msg.train.1";
                }
            }
            else {
                result = "msg.needscience";
            }
        }
        else {
            result = "msg.need_tp";
        }

        return false;
    }

    /// <summary>
    /// Every stat that this training raises, meaning every value above 0, must still be trainable
    /// at the training's level. Stat indices passed to the hero are 1 for STR, 2 for AGIL and 3 for
    /// INT.
    /// </summary>
    private bool CanTrainThisStats(Hero hero, TrainingStats stats) {
        bool result = true;
        
        //here Check hero for full attribute

        if (stats.StatList.STR > 0 && !hero.CanTrainStat(1, stats.TrainingLevel))
        {
            result = false;
        }
        if (stats.StatList.AGIL > 0 && !hero.CanTrainStat(2, stats.TrainingLevel))
        {
            result = false;
        }
        if (stats.StatList.INT > 0 && !hero.CanTrainStat(3, stats.TrainingLevel))
        {
            result = false;
        }
        return result;
    }

    public bool AddTraining(int heroID, int type_id, out string result) {
        result = "0";
        // The hero is looked up before validation, and CanUseTraining uses it only in its last
        // step.
        Hero hero = Player.Instance.getHero(heroID);
        TrainingStats stats = BalanceController.Instance.GetTrainingStats(type_id);
                
        bool success = CanUseTraining(hero, type_id, out result);

        if (success) {
            // The hero's ID, the training type and its level are sent to the server, which applies
            // the training.
            ServerController.Instance.TrainingUp(hero.ID, type_id, stats.TrainingLevel);
            return true;
        }

          return false;
    }

}


public class Training {
    public int heroID;
    public int TypeID;
    public float StartTime;
    public float Length;
    
    public Training(int hero_id, int type_id) {
        heroID = hero_id;
        TypeID = type_id;
    }

}

public class TrainingParameters {
    public int stat1;
    public int stat2;
    public int stat3;
    public int stat4;

    /// <summary>
    /// Stores the four constructor values in order as stat1 to stat4.
    /// </summary>
    public TrainingParameters(int str, int ag, int intl, int sp) {
        stat1 = str;
        stat2 = ag;
        stat3 = intl;
        stat4 = sp;
    }
}
