/*
 * Holds the game's balance tables and the shared values read from them: classes, magic skills,
 * level and rarity bonuses, training, hiring, leagues, quests, sciences, prices, tasks, buildings
 * and clan war regions. Loader code fills each table through the Add methods, and the rest of the
 * game reads them through the matching Get methods, mostly by ID and with null for an unknown key.
 * ParseConstants must run before the static cooldowns, taxes, limits and rewards hold anything but
 * their defaults. Science totals are rebuilt whenever the server raises OnScienceUpdate, and the
 * task list is filtered and sorted on request by UpdateTaskList.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Unity component kept as a single shared instance through Instance; the magic skill tables and
/// constant-derived values are static, so they are shared by every instance.
/// </summary>
public class BalanceController : MonoBehaviour
{
    //static
    public static BalanceController Instance;
    /// <summary>
    /// Class branches keyed by basic class ID, which getBranch and getSubClass look up.
    /// </summary>
    public Dictionary<int, Branch> ClassTree = new Dictionary<int,Branch>();
    /// <summary>
    /// Static, so the player's magic skill table is shared across all instances and keyed by skill
    /// ID.
    /// </summary>
    public static Dictionary<int, MagicSkillStat> MagicSkills = new Dictionary<int, MagicSkillStat>();
    public static Dictionary<int, MagicSkillStat> EnemyMagicSkills = new Dictionary<int, MagicSkillStat>();
    public Dictionary<int, BonusEffect> ClassBonuses = new Dictionary<int, BonusEffect>();
    /// <summary>
    /// Keyed by "basicClassID_level", for example class 2 at level 15 gives "2_15"; AddLevelBonus
    /// and GetLevelBonus build the key the same way.
    /// </summary>
    public Dictionary<string, LevelBonus> LevelBonuses = new Dictionary<string, LevelBonus>();
    /// <summary>
    /// Keyed by the rarity ID written as a string, as AddRarityBonus and GetRarityBonus build it.
    /// </summary>
    public Dictionary<string, RareBonus> RarityBonuses = new Dictionary<string, RareBonus>();
    public Dictionary<int, TrainingStats> TrainingList = new Dictionary<int, TrainingStats>();
    public Dictionary<int, BasicStat> BasicStats = new Dictionary<int, BasicStat>();
    /// <summary>
    /// Read in list order by GetAdditionalLimit, so the first matching entry wins.
    /// </summary>
    public List<TrainLimits> TrainingLimits = new List<TrainLimits>();
    /// <summary>
    /// Read in list order by GetConsumeEfficiency, so the first matching bracket wins.
    /// </summary>
    public List<HeroUseStat> UseBalance = new List<HeroUseStat>();   
    public IndexedDictionary HireStats = new IndexedDictionary();   
    public Dictionary<int, HeroShopStat> HeroShopBalance = new Dictionary<int,HeroShopStat>();
    public Dictionary<int, FactionStat> FactionList= new Dictionary<int,FactionStat>();
    public Dictionary<int, LevelStat> LevelStats = new Dictionary<int, LevelStat>();
    public IndexedDictionary LeagueList = new IndexedDictionary();
    public Dictionary<int, QuestGroup> QuestGroupList = new Dictionary<int, QuestGroup>();
    /// <summary>
    /// GeneralScience, StatsScience and SkillScience are walked with IDs from 1 to the dictionary
    /// count by several methods here, so their branch IDs are expected to run from 1 with no gaps.
    /// </summary>
    public Dictionary<int, GeneralScienceBranch> GeneralScience = new Dictionary<int, GeneralScienceBranch>();
    public Dictionary<int, StatBranch> StatsScience = new Dictionary<int, StatBranch>();
    public Dictionary<int, SkillBranch> SkillScience = new Dictionary<int, SkillBranch>();
    public Dictionary<int, GameEvent> AllEventsList = new Dictionary<int, GameEvent>();
    public Dictionary<string, float> ConstantList = new Dictionary<string, float>();
    public Dictionary<int, BattleScienceBranch> BattleScience = new Dictionary<int, BattleScienceBranch>();
    /// <summary>
    /// Upgrade count of each general branch, taken once when the branch is added.
    /// </summary>
    public Dictionary<int, int> GeneralScienceSize = new Dictionary<int, int>();

    /// <summary>
    /// Must be sorted by ascending level, because GetMaxQuestPoints stops at the first entry above
    /// the player's level.
    /// </summary>
    public List<PointLimit> QuestPointLimits = new List<PointLimit>();

    //slot
    public Dictionary<int, TeamSlot> SlotList = new Dictionary<int, TeamSlot>();

    //prices
    public Dictionary<int, LevelPrice> LevelPriceList = new Dictionary<int, LevelPrice>();
    public Dictionary<int, RarePrice> RarePriceList = new Dictionary<int, RarePrice>();
    /// <summary>
    /// Stat sum brackets searched in order by GetHeroSellPrice; only the first bracket containing
    /// the sum counts.
    /// </summary>
    public List<StatPrice> StatPriceList = new List<StatPrice>();
    public Dictionary<int, TrainingPointPack> TrainingPackList = new Dictionary<int, TrainingPointPack>();
    public Dictionary<int, QuestPointPack> QuestPackList = new Dictionary<int, QuestPointPack>();

    //tasks
    public Dictionary<int, TaskInfo> TaskDictionary = new Dictionary<int, TaskInfo>();
    public Dictionary<int, TaskType> TaskTypes = new Dictionary<int, TaskType>();
    public Dictionary<int, BuildingInfo> CityBuildingList = new Dictionary<int, BuildingInfo>();
    public Dictionary<int, ClanWarRegion> ClanWarRegions = new Dictionary<int,ClanWarRegion>();

    //cooldowns
    public static int TournamentPhase1Cooldown = 0;
    public static int TournamentPhase2Cooldown = 0;
    public static int TaxesCooldown = 0;
    public static int QuestPointCooldown = 0;

    //prices
    public static int ClanCreatePrice = 0;
    public static int TeamSlotMinimum = 0;

    //taxes
    public static float Tax_5_8 = 0;
    public static float Tax_9_16 = 0;
    public static float Tax_17_24 = 0;
    public static float Tax_25_48 = 0;
    public static float Tax_49_96 = 0;
    public static float Tax_97_240 = 0;

    //league
    public static int LeaguePvpExp = 0;
    public static int LeagueExpPlace1 = 0;
    public static int LeagueExpPlace2_3 = 0;

    //values
    public static int FreeTrainCount = 0;
    public static int MaxFreeTraining = 0;

    public static int MaxBuilding1_3 = 0;
    public static int MaxBuilding4_5 = 0;
    public static int MaxBuilding6 = 0;

    public static int BasicSpeed = 100;
    public static int MaxLevel = 100;
    /// <summary>
    /// 60 * 60 = 3600.
    /// </summary>
    public static int TaxPeriod = 60 * 60;
    public static int MaxTeamSize = 6;

    //tasks
    public List<TaskInfo> SortedTasks = new List<TaskInfo>();
    private TaskComparer ComparerTask = new TaskComparer();

    public static int TempMaxIslands = 19;

    void Awake()
    {
        // Only the first instance claims the shared reference, so any later copy stays reachable
        // only through its own component.
        if(Instance == null)
        {
            Instance = this;
        }
    }

    // Use this for initialization
    void Start () 
    {
        // Science totals are recomputed after every science update from the server.
        ServerController.OnScienceUpdate += UpdateAllSciences;
    }    

    /// <summary>
    /// Rebuilds the summed bonuses of every stat branch and skill branch from their current
    /// progress.
    /// </summary>
    public void UpdateAllSciences()
    {
        // Stat branches are looked up by ID 1..Count, so a missing ID would give a null branch
        // here.
        for(int i=1;i<=Instance.StatsScience.Count;i++)
        {
            StatBranch stat_branch = Instance.GetStatBranch(i);
            if (stat_branch.Progress > 0)
            {
                float temp = 0;
                // Sums the bonuses of the first Progress upgrades; with Progress 2 and upgrade
                // bonuses 5 and 3, TotalBonus becomes 8.
                for (int m = 0; m < stat_branch.Progress; m++)
                {
                    StatUpgrade upgrade = stat_branch.GetUpgrade(m);
                    temp += upgrade.BonusValue;
                }

                stat_branch.TotalBonus = temp;
            }
            else
            {
                // A branch with no progress gets its total cleared so a stale value does not
                // remain.
                stat_branch.TotalBonus = 0;
            }
        }

        int size = GetSkillScienceCount();
        int index = 0;
        for (int i = 1; i <= size; i++)
        {
            SkillBranch branch = GetSkillBranch(i);
            // The total is cleared first because SummEffect below adds onto whatever is already
            // there.
            branch.ResetTotalEffect();

            // Each point of progress opens two skills, so Progress 3 lets the loop look at skills
            // 0 to 5, limited further by the branch's skill count.
            int upgrades_count = branch.Progress * 2;
            for (int m = 0; m < branch.GetCount() && m < upgrades_count; m++)
            {
                SkillUpgrade upgrade = branch.getSkillOfIndex(m);
                // Only upgraded skills add their effects, even inside the unlocked range.
                if (upgrade.Upgraded)
                {
                    BonusEffect eff = upgrade.GetEffect();
                    for (int n = 0; n < eff.GetCount(); n++)
                    {
                        StatNode node = eff.GetEffectAtIndex(n);
                        // Each effect node is added into the branch total by stat ID, so effects
                        // from several skills on the same stat are summed.
                        branch.TotalEffect.SummEffect(node.ID, node.Value);
                    }
                }
                index++;
            }
            for(int i2=0; i2 < branch.TotalEffect.GetCount();i2++)
            {
                StatNode node = branch.TotalEffect.GetEffectAtIndex(i2);
            }
        }
    }

    /// <summary>
    /// Refreshes the quest and league availability flags on MainController.
    /// </summary>
    public void UpdateAllIndicators()
    {
        bool hasQuests = false;
        // Stops at the first active group that still holds quests; inactive groups never count.
        foreach (KeyValuePair<int, QuestGroup> group_pair in QuestGroupList)
        {
            if (group_pair.Value.Active)
            {
                //флаг обновления
                int size = group_pair.Value.GetQuestCount();
                if (size > 0)
                {
                    hasQuests = true;
                    break;
                }
            }
        }

        MainController.QuestAvaliable = hasQuests;
        // The league is marked available only while the tournament state is exactly 2.
        if (LeagueController.TournamentState == 2)
            MainController.LeagueAvaliable = true;
        else MainController.LeagueAvaliable = false;
    }

    public void AddBattleBranch(BattleScienceBranch branch)
    {
        // A branch whose ID is already stored is ignored, so the first registration wins.
        if (!BattleScience.ContainsKey(branch.BranchID))
        {
            BattleScience.Add(branch.BranchID, branch);
            Debug.Log("Battle Branch " + branch.BranchID + " added");
        }
    }

    public BattleScienceBranch GetBattleBranch(int id)
    {
        if (BattleScience.ContainsKey(id))
            return BattleScience[id];
        return null;
    }

    public BattleScienceSkill GetBattleSkill(int branch, int id)
    {
        BattleScienceBranch bsb = GetBattleBranch(branch);
        if (bsb != null)
            return bsb.GetSkill(id);
        return null;
    }

    /// <summary>
    /// Searches every battle branch in dictionary order and returns the skill from the first branch
    /// that has the ID, or null.
    /// </summary>
    public BattleScienceSkill GetBattleSkill(int id)
    {
        foreach(KeyValuePair<int, BattleScienceBranch> pair in BattleScience)
        {
            if(pair.Value.HasSkill(id))
            {
                return pair.Value.GetSkill(id);
            }
        }
        return null;
    }

    /// <summary>
    /// Stores each name and value pair from the server, then copies the named values into the
    /// static fields.
    /// </summary>
    public void ParseConstants(SimpleJSON.JSONNode constantList)
    {
        for (int i = 0; i < constantList.Count; i++)
        {
            SimpleJSON.JSONNode node = constantList[i];
            string Name = (string)node["name"];
            float value = node["value"].AsFloat;
            // A name seen before keeps its first value, so repeated calls or repeated entries
            // never overwrite a constant.
            if (!ConstantList.ContainsKey(Name))
            {
                ConstantList.Add(Name, value);
            }
        }

        // A missing constant reads as 0 through GetConstant, and the int cast truncates, so 3.9
        // becomes 3.
        TournamentPhase1Cooldown = (int)GetConstant("TOURNAMENT_FIRST_PHASE_COOLDOWN");
        TournamentPhase2Cooldown = (int)GetConstant("TOURNAMENT_SECOND_PHASE_COOLDOWN");
        TaxesCooldown = (int)GetConstant("TAX_MIN_TIME_PAST");
        QuestPointCooldown = (int)GetConstant("QUEST_POINTS_GENERATION_PERIOD");

        Tax_5_8 = GetConstant("TAX_5_8_HOURS");
        Tax_9_16 = GetConstant("TAX_9_16_HOURS");
        Tax_17_24 = GetConstant("TAX_17_24_HOURS");
        Tax_25_48 = GetConstant("TAX_25_48_HOURS");
        Tax_49_96 = GetConstant("TAX_49_96_HOURS");
        Tax_97_240 = GetConstant("TAX_97_240_HOURS");

        ClanCreatePrice = (int)GetConstant("CLAN_CREATE_GOLD_PRICE");
        TeamSlotMinimum = (int)GetConstant("TEAM_SLOTS_DEFAULT");

        LeagueExpPlace1 = (int)GetConstant("TOURNAMENT_PLACE_1_EXP_REWARD");
        LeagueExpPlace2_3 = (int)GetConstant("TOURNAMENT_PLACE_2_3_EXP_REWARD");
        LeaguePvpExp = (int)GetConstant("TOURNAMENT_FIGHT_WIN_EXP_REWARD");
        MaxFreeTraining = (int)GetConstant("MAX_FREE_DAILY_TRAINING_POINTS_AMOUNT");

        MaxBuilding1_3 = (int)GetConstant("BUILDING_COUNT_LIMIT_TYPE_1_3");
        MaxBuilding4_5 = (int)GetConstant("BUILDING_COUNT_LIMIT_TYPE_4_5");
        MaxBuilding6 = (int)GetConstant("BUILDING_COUNT_LIMIT_TYPE_6");

    }    

    /// <summary>
    /// Appends one limit per entry; an exception stops the loop, and entries already appended stay
    /// in the list.
    /// </summary>
    public void ParseQuestPointLimits(SimpleJSON.JSONNode pointList)
    {
        try
        {
            for (int i = 0; i < pointList.Count; i++)
            {
                SimpleJSON.JSONNode node = pointList[i];
                int Level = node["user_level"].AsInt;
                int Limit = node["quest_points_limit"].AsInt;

                PointLimit pl;
                pl=new PointLimit();
                pl.Level=Level;
                pl.Limit=Limit;
                QuestPointLimits.Add(pl);
            }
        }
        catch (Exception)
        {
            Debug.Log("Exception when loading quest points");
        }
    }

    /// <summary>
    /// Returns the limit of the last entry whose level the player has reached. With entries (1,10),
    /// (5,20), (10,30), a level 7 player gets 20, and a player below level 1 gets 0.
    /// </summary>
    public int GetMaxQuestPoints()
    {
        int player_level = Player.Instance.Level;
        int limit = 0;
        for (int i = 0; i < QuestPointLimits.Count; i++)
        {
            PointLimit pl = QuestPointLimits[i];
            if (player_level >= pl.Level)
            {
                limit = pl.Limit;
            }
            else
            {
                break;
            }
        }
        return limit;
    }
    /// <summary>
    /// Fills the three training point packs with fixed values; Dictionary.Add throws on a repeated
    /// ID, so this can run only once on an empty list.
    /// </summary>
    public void LoadTrainingPacks()
    {
        var pack = new TrainingPointPack();
        pack.ID = 1;
        pack.Points = 10;
        pack.Price = 10;

        TrainingPackList.Add(pack.ID, pack);

        pack = new TrainingPointPack();
        pack.ID = 2;
        pack.Points = 50;
        pack.Price = 50;

        TrainingPackList.Add(pack.ID, pack);

        pack = new TrainingPointPack();
        pack.ID = 3;
        pack.Points = 250;
        pack.Price = 250;
        TrainingPackList.Add(pack.ID, pack);
    }

    /// <summary>
    /// Fills the three quest point packs with fixed values; like LoadTrainingPacks, a second call
    /// would throw on the repeated IDs.
    /// </summary>
    public void LoadQuestPointPacks()
    {
        var pack = new QuestPointPack();
        pack.ID = 1;
        pack.Points = 20;
        pack.Price = 5;

        QuestPackList.Add(pack.ID, pack);

        pack = new QuestPointPack();
        pack.ID = 2;
        pack.Points = 40;
        pack.Price = 10;

        QuestPackList.Add(pack.ID, pack);

        pack = new QuestPointPack();
        pack.ID = 3;
        pack.Points = 80;
        pack.Price = 20;
        QuestPackList.Add(pack.ID, pack);
    }

    public QuestPointPack getQuestPack(int id)
    {
        if (QuestPackList.ContainsKey(id))
        {
            return QuestPackList[id];
        }
        return null;
    }

    public TrainingPointPack getTrainingPack(int key)
    {
        if (TrainingPackList.ContainsKey(key))
        {
            return TrainingPackList[key];
        }
        return null;
    }

    /// <summary>
    /// Unlike GetMaxQuestPoints, this matches the level exactly, so it returns a limit only for a
    /// level that has its own entry and 0 for every other level.
    /// </summary>
    public int HasNewQuestPoints(int level)
    {
        for (int i = 0; i < QuestPointLimits.Count; i++)
        {
            PointLimit pl = QuestPointLimits[i];
            if (level == pl.Level)
            {
                return pl.Limit;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the coefficient of the first UseBalance entry whose rarity equals the hero's and
    /// whose stat and level ranges, both inclusive, contain the hero's primary stat and level; 0
    /// when none matches.
    /// </summary>
    public float GetConsumeEfficiency(Hero h)
    {
        float additional = 0;
        float PrimaryStat = h.GetParameter(h.PrimaryStatID);

        foreach (HeroUseStat stat in UseBalance)
        {
            if (h.RareLevel == stat.RarityID)
            {
                if (PrimaryStat >= stat.StatMin && PrimaryStat <= stat.StatMax)
                {
                    if (h.Level >= stat.MinLevel && h.Level <= stat.MaxLevel)
                    {
                        additional = stat.Coefficient;
                        return additional;
                    }
                }
            }            
        }

        return additional;
    }

    //auto slot
    public void AddSlotInfo(TeamSlot slot)
    {
        // A slot index that is already stored is ignored.
        if (!SlotList.ContainsKey(slot.Index))
        {
            SlotList.Add(slot.Index, slot);
        }
    }

    public TeamSlot GetSlot(int index)
    {
        if (SlotList.ContainsKey(index))
        {
            return SlotList[index];
        }

        return null;
    }

    /// <summary>
    /// TryGetValue leaves the value at 0 for an unknown name, so callers cannot tell a missing
    /// constant from one set to 0.
    /// </summary>
    public float GetConstant(string n)
    {
        float value = 0;
        ConstantList.TryGetValue(n, out value);

        return value;
    }


    //magic part
    public static void AddMagicStat(MagicSkillStat stat)
    {
        // Null stats and IDs already present are ignored, so the first stat for an ID stays until
        // UpdateMagicStat replaces it.
        if (stat != null)
        {
            if (!MagicSkills.ContainsKey(stat.ID))
                MagicSkills.Add(stat.ID, stat);
        }
    }
    public static void AddEnemyMagicStat(MagicSkillStat stat)
    {
        if (stat != null)
        {
            if (!EnemyMagicSkills.ContainsKey(stat.ID))
                EnemyMagicSkills.Add(stat.ID, stat);
        }
    }
    /// <summary>
    /// Unlike most Add methods here, this has no duplicate check, so a repeated event ID makes
    /// Dictionary.Add throw.
    /// </summary>
    public void AddEvent(GameEvent newEvent)
    {
        AllEventsList.Add(newEvent.ID, newEvent);
    }

    public GameEvent GetEvent(int event_id)
    {
        if (AllEventsList.ContainsKey(event_id))
        {
            return AllEventsList[event_id];
        }
        return null;
    }

    public Branch getBranch(int basic)
    {
        if (ClassTree.ContainsKey(basic))
        {
            return ClassTree[basic];
        }
        return null;
    }
    /// <summary>
    /// A classID of 0 selects the branch's basic subclass; any other value is looked up in the
    /// branch. Null when the basic class is unknown.
    /// </summary>
    public SubClass getSubClass(int basic, int classID)
    {
        Branch b = getBranch(basic);
        if (b != null)
        {
            if (classID == 0)
            {
                return b.getBasicSubClass();
            }
            else
            {
                return b.GetClass(classID);
            }
        }
        return null;
    }
  
    public static MagicSkillStat GetMagicStat(int id)
    {
        if (MagicSkills.ContainsKey(id))
        {
            return MagicSkills[id];
        }
        return null;
    }
    public static MagicSkillStat GetEnemyMagicStat(int id)
    {        
        if (EnemyMagicSkills.ContainsKey(id))
        {
            return EnemyMagicSkills[id];
        }
        return null;
    }

    /// <summary>
    /// Replaces only an existing entry; an unknown ID is not added.
    /// </summary>
    public static void UpdateMagicStat(int id, MagicSkillStat stat)
    {
        if (MagicSkills.ContainsKey(id))
        {
            MagicSkills[id] = stat;
        }
    }

    public static void UpdateEnemyMagicStat(int id, MagicSkillStat stat)
    {
        if (EnemyMagicSkills.ContainsKey(id))
        {
            EnemyMagicSkills[id] = stat;
        }
    }

    public void AddLeagueStats(LeagueStat stat)
    {
        if (stat != null)
        {
                LeagueList.Add(stat.ID, stat);
        }
    }

    public LeagueStat GetLeagueByIndex(int index)
    {
        // The stored object is cast to LeagueStat, so only LeagueStat objects may be added to this
        // list.
        return (LeagueStat)LeagueList.ElementAtIndex(index);
    }

    public LeagueStat GetLeague(int ID)
    {
        if (LeagueList.ContainsKey(ID))
            return (LeagueStat)LeagueList[ID];
        return null;
    }

    public int GetLeaguesCount()
    {
        return LeagueList.Count;
    }

    /// <summary>
    /// No duplicate check, so a repeated level makes Dictionary.Add throw; the same holds for the
    /// faction, hero shop, basic stat, class bonus and training Add methods below.
    /// </summary>
    public void AddLevelStats(LevelStat stat)
    {
        if (stat != null)
        {
            LevelStats.Add(stat.Level, stat);
        }
    }

    public LevelStat GetLevelInfo(int level)
    {
        if (LevelStats.ContainsKey(level))
        {
            return LevelStats[level];
        }
        return null;
    }

    public void AddFactionStat(FactionStat stat)
    {
        if (stat != null)
        {
            FactionList.Add(stat.ID, stat);
        }
    }

    public void AddHeroShopStat(HeroShopStat stat)
    {
        if (stat != null)
        {
            HeroShopBalance.Add(stat.ID, stat);
        }
    }

    public HeroShopStat GetPremiumHire(int id)
    {
        if (HeroShopBalance.ContainsKey(id))
        {
            return HeroShopBalance[id];
        }
        return null;
    }

    public void AddHeroUseStat(HeroUseStat stat)
    {
        if (stat != null)
        {
            UseBalance.Add(stat);
        }
    }

    /// <summary>
    /// Hire entries live in an IndexedDictionary, so they can be read both by ID and by position
    /// through GetHireByIndex.
    /// </summary>
    public void AddHireStat(HireStat hire)
    {
        if (hire != null)
        {
            HireStats.Add(hire.ID, hire);
        }
    }

    public void AddStat(BasicStat stat)
    {
        if (stat != null)
        {
            BasicStats.Add(stat.ID, stat);
        }
    }

    public BasicStat GetStat(int ID)
    {
        if (BasicStats.ContainsKey(ID))
        {
            return BasicStats[ID];
        }
        return null;
    }

    public void AddClassBonus(int id, BonusEffect bonus)
    {
        if (bonus != null)
        {
            ClassBonuses.Add(id, bonus);
        }
    }

    public TrainingStats GetTrainingStats(int id)
    {
        if (TrainingList.ContainsKey(id))
        {
            return TrainingList[id];
        }
        return null;
    }

    public void AddTraining(TrainingStats train)
    {
        if (train != null)
        {
            TrainingList.Add(train.TrainingID, train);
        }
    }

    public BonusEffect GetClassBonus(int id)
    {
        if (ClassBonuses.ContainsKey(id))
        {
            return ClassBonuses[id];
        }
        return null;
    }

    /// <summary>
    /// The key joins class ID and level with an underscore, matching GetLevelBonus.
    /// </summary>
    public void AddLevelBonus(LevelBonus bonus)
    {
        if (bonus != null)
        {
            string key = string.Empty;
            key += bonus.BasicClassID;
            key += "_";
            key += bonus.Level;
            LevelBonuses.Add(key, bonus);
        }
    }

    public void AddRarityBonus(RareBonus bonus)
    {
        if (bonus != null)
        {
            string key = bonus.RariryID.ToString();
            RarityBonuses.Add(key, bonus);
        }
    }

    public void AddTrainLimit(TrainLimits limits)
    {
        if (limits != null)
        {
            TrainingLimits.Add(limits);
        }
    }

    /// <summary>
    /// Asks only active quest groups to refresh their quests.
    /// </summary>
    public void ResetQuests()
    {
        Debug.Log("Reset Quests");

        foreach (KeyValuePair<int, QuestGroup> group_pair in QuestGroupList)
        {
            if (group_pair.Value.Active)
            {
                group_pair.Value.RefreshActive();
            }
        }
    }

    /// <summary>
    /// Returns basic_parameter of the first limit whose other_parameters is at least min_stat. With
    /// limits (10,2) and (20,4), min_stat 15 gives 4 and min_stat 25 gives 0.
    /// </summary>
    public int GetAdditionalLimit(int min_stat)
    {
        for (int i = 0; i < TrainingLimits.Count; i++)
        {
            TrainLimits limit = TrainingLimits[i];
            if (min_stat <= limit.other_parameters)
            {
                return limit.basic_parameter;
            }
        }

        return 0;
    }

    public int GetSkillScienceCount()
    {
        return SkillScience.Count;
    }

    public HireStat GetHireByIndex(int index)
    {
        return (HireStat)HireStats.ElementAtIndex(index);
    }

    public HireStat GetHire(int ID)
    {
        if (HireStats.ContainsKey(ID))
            return (HireStat)HireStats[ID];
        return null;
    }

    public int GetHireCount()
    {
        return HireStats.Count;
    }

    /// <summary>
    /// Looks up one upgrade inside a given general branch; null when the branch is unknown.
    /// </summary>
    public GeneralUpgrade GetGeneralUpgrade(int branch_id, int ID)
    {
        Debug.Log("skill:" + branch_id + ";" + ID);
        GeneralScienceBranch branch = GetGeneralBranch(branch_id);
        if (branch != null)
        {
            return branch.GetUpgrade(ID);
        }
        return null;
    }

    /// <summary>
    /// Searches every general branch in dictionary order and returns the first upgrade found with
    /// the ID.
    /// </summary>
    public GeneralUpgrade GetGeneralUpgrade(int ID)
    {
        foreach (KeyValuePair<int, GeneralScienceBranch> branch in GeneralScience)
        {
            GeneralUpgrade upgrade = branch.Value.GetUpgrade(ID);
            if (upgrade != null)
                return upgrade;
        }
        return null;
    }

    public GeneralScienceBranch GetGeneralBranch(int ID)
    {
        if (GeneralScience.ContainsKey(ID))
            return GeneralScience[ID];
        return null;
    }

    public int GetGeneralBranchCount()
    {
        return GeneralScience.Count;
    }

    public SkillBranch GetSkillBranch(int ID)
    {
        if (SkillScience.ContainsKey(ID))
            return SkillScience[ID];
        return null;
    }

    /// <summary>
    /// Returns the ID of the first skill branch, by ID 1..count, that holds the skill, or 0 when
    /// none does.
    /// </summary>
    public int GetBranchID(int skill_id)
    {
        int count = GetSkillScienceCount();
        for (int i = 1; i <= count; i++)
        {
            SkillBranch branch = GetSkillBranch(i);
            if (branch.HasSkill(skill_id))
            {
                return branch.ID;
            }
        }
        return 0;
    }

    public int GetSkillBranchSize(int id)
    {
        if (SkillScience.ContainsKey(id))
            return SkillScience[id].GetCount();
        return 0;
    }

    public QuestGroup GetQuestGroup(int group_id)
    {
        if (QuestGroupList.ContainsKey(group_id))
            return QuestGroupList[group_id];

        return null;
    }

    public Quest GetAvaliableQuest(int quest_id)
    {
        foreach (KeyValuePair<int, QuestGroup> questgroup_pair in QuestGroupList)
        {
            Quest q = questgroup_pair.Value.getQuest(quest_id);
            if (q != null)
                return q;
        }

        return null;
    }

    public RareBonus GetRarityBonus(int rareID)
    {
        string key = rareID.ToString();
        if (RarityBonuses.ContainsKey(key))
        {
            return RarityBonuses[key];
        }
        return null;
    }

    public int GetLevelPrice(int basic_id, int level)
    {
        LevelBonus bonus = GetLevelBonus(basic_id, level);
        if (bonus != null)
            return bonus.Price;
        return 0;
    }

    /// <summary>
    /// Returns training points, gold price and crystal price in that order. The training ID must
    /// exist, because GetTrainingStats returns null for an unknown one and its fields are read
    /// without a check.
    /// </summary>
    public int[] GetTrainingPrice(int training)
    {
        TrainingStats stat = GetTrainingStats(training);

        return new int[] { stat.TrainingPoints, stat.GoldPrice, stat.CrystalPrice };
    }

    public LevelBonus GetLevelBonus(int basic_id, int level)
    {
        string key = string.Empty;
        key += basic_id;
        key += "_";
        key += level;

        if (LevelBonuses.ContainsKey(key))
        {
            return LevelBonuses[key];
        }
        return null;
    }

    public void AddQuestGroup(QuestGroup group)
    {
        if (group != null)
        {
            QuestGroupList.Add(group.ID, group);
        }
    }

    /// <summary>
    /// Also records the branch's upgrade count at this moment in GeneralScienceSize.
    /// </summary>
    public void AddGeneralBranch(GeneralScienceBranch branch)
    {
        if (branch != null)
        {
            GeneralScience.Add(branch.ID, branch);
            GeneralScienceSize.Add(branch.ID, branch.GetCount());
        }
    }

    public void AddStatBranch(StatBranch branch)
    {
        if (branch != null)
        {
            StatsScience.Add(branch.ID, branch);
        }
    }

    /// <summary>
    /// Offers the upgrade to each stat branch in ID order and stops at the first branch that
    /// accepts it; false when no branch does.
    /// </summary>
    public bool UpdateStatProgress(int upgrade_id)
    {
        int size = StatsScience.Count;
        for (int i = 1; i <= size; i++)
        {
            StatBranch branch = GetStatBranch(i);
            if (branch != null)
            {
                if (branch.UpdateBranchProgress(upgrade_id))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public StatBranch GetStatBranch(int id)
    {
        if (StatsScience.ContainsKey(id))
        {
            return StatsScience[id];
        }
        return null;
    }

    public void AddSkillBranch(SkillBranch branch)
    {
        if (branch != null)
        {
            SkillScience.Add(branch.ID, branch);
        }
    }

    /// <summary>
    /// Clears the opponent's bonuses in the stat and skill sciences and then the opponent's battle
    /// science held by OnlineBuffer.
    /// </summary>
    public void ResetEnemyScience()
    {
        foreach (KeyValuePair<int, StatBranch> branch_pair in StatsScience)
        {
            branch_pair.Value.OpponentBonus = 0;
        }

        foreach (KeyValuePair<int, SkillBranch> branch_pair in SkillScience)
        {
            branch_pair.Value.ResetOpponentEffect();
        }

        OnlineBuffer.Instance.ResetEnemyBattleScience();
    }

    /// <summary>
    /// Takes at most one upgrade from each general branch, the first one whose required level
    /// equals the given level.
    /// </summary>
    public List<GeneralUpgrade> GetUpgradesForLevel(int level)
    {
        List<GeneralUpgrade> upgrades = new List<GeneralUpgrade>();

        for (int i = 1; i <= GetGeneralBranchCount(); i++)
        {
            GeneralScienceBranch branch = GetGeneralBranch(i);
            for (int j = 0; j < branch.GetCount(); j++)
            {
                GeneralUpgrade upgrade = branch.GetUpgradeByIndex(j);
                if (upgrade.ReqLevel == level)
                {
                    upgrades.Add(upgrade);
                    break;
                }
            }
        }

        return upgrades;
    }

    public void AddLevelPrice(LevelPrice price)
    {
        // The first price for a level is kept and later ones are ignored; AddRarePrice does the
        // same per rarity, while AddStatPrice keeps every entry.
        if (!LevelPriceList.ContainsKey(price.level))
        {
            LevelPriceList.Add(price.level, price);
        }
    }

    public void AddStatPrice(StatPrice price)
    {
        StatPriceList.Add(price);
    }

    public void AddRarePrice(RarePrice price)
    {
        if (!RarePriceList.ContainsKey(price.rarity))
        {
            RarePriceList.Add(price.rarity, price);
        }
    }

    /// <summary>
    /// Adds the level sell bonus, the rarity sell bonus and the bonus of the first stat bracket
    /// that contains the stat sum; each part is 0 when missing. A level bonus of 50, a rarity bonus
    /// of 100 and a stat sum of 123.7, read as 123 and placed in a 100–150 bracket worth 20, give
    /// 170.
    /// </summary>
    public int GetHeroSellPrice(Hero h)
    {
        int price = 0;
        if (LevelPriceList.ContainsKey(h.Level))
        {
            LevelPrice lp = LevelPriceList[h.Level];
            price += lp.bonus_sell;
        }
        if (RarePriceList.ContainsKey(h.RareLevel))
        {
            RarePrice rp = RarePriceList[h.RareLevel];
            price += rp.bonus_sell;
        }

        // The stat sum is truncated to an int before the bracket check.
        int statsum = (int)h.GetStatSum();
        int addition = 0;
        foreach (StatPrice sp in StatPriceList)
        {
            if (statsum >= sp.stat_sum_min && statsum <= sp.stat_sum_max)
            {
                addition = sp.bonus_sell;
                break;
            }
        }

        price += addition;

        return price;
    }

   //task systems
    public void AddTaskInfo(TaskInfo task)
    {
        if (!TaskDictionary.ContainsKey(task.ID))
        {
            TaskDictionary.Add(task.ID, task);
        }
    }

    /// <summary>
    /// Drops tasks that are already rewarded or need a higher player level, then sorts the rest
    /// with TaskComparer.
    /// </summary>
    public void UpdateTaskList()
    {
        int count = SortedTasks.Count;
        for (int i = 0; i < count; i++)
        {
            TaskInfo task = SortedTasks[i];
            if (task.IsRewarded || task.ConditionLevel > Player.Instance.Level)
            {
                // Removing shifts the later items down one place, so count and i are stepped back
                // to test the item that moved into this position.
                SortedTasks.Remove(task);
                count--;
                i--;
            }
        }
        if (SortedTasks.Count > 1)
            SortedTasks.Sort(ComparerTask);
    }

    public TaskInfo GetSortedTask(int index)
    {
        if (index >= 0 && index < SortedTasks.Count)
        {
            return SortedTasks[index];
        }
        return null;
    }

    /// <summary>
    /// Returns the first task in sorted order that is not rewarded and has a progress of at least
    /// 1; null when none is ready.
    /// </summary>
    public TaskInfo IsHaveCompleteTask()
    {
        foreach (TaskInfo info in SortedTasks)
        {
            if (!info.IsRewarded)
            {
                if (info.ProgressProcent >= 1)
                {
                    return info;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The head of the list after UpdateTaskList has sorted it, or null when the list is empty.
    /// </summary>
    public TaskInfo GetTopTask()
    {
        if (SortedTasks.Count > 0)
        {
            return SortedTasks[0];
        }
        return null;
    }


    public int GetActiveTaskCount()
    {
        return SortedTasks.Count;
    }

    public void AddCurrentTask(TaskInfo current)
    {
        SortedTasks.Add(current);
    }

    public void CleanTasks()
    {
        SortedTasks.Clear();
    }

    public TaskInfo GetTaskInfo(int ID)
    {
        if (TaskDictionary.ContainsKey(ID))
        {
            return TaskDictionary[ID];
        }
        return null;
    }

    public void AddTaskType(TaskType task_type)
    {
        if (!TaskTypes.ContainsKey(task_type.ID))
        {
            TaskTypes.Add(task_type.ID, task_type);
        }
    }

    public TaskType GetTaskType(int ID)
    {
        if (TaskTypes.ContainsKey(ID))
        {
            return TaskTypes[ID];
        }
        return null;
    }

    public void AddCityBuilding(BuildingInfo info)
    {
        if (!CityBuildingList.ContainsKey(info.ID))
        {
            CityBuildingList.Add(info.ID, info);
        }
    }

    public BuildingInfo GetBuildingInfo(int building_id)
    {
        if (CityBuildingList.ContainsKey(building_id))
        {
            return CityBuildingList[building_id];
        }
        return null;
    }

    /// <summary>
    /// Counts building entries present in the city, not how many copies of each are built there.
    /// </summary>
    public int GetBuildingCount(int city_dynamic_id)
    {
        int counter = 0;
        
        foreach (KeyValuePair<int,BuildingInfo> pair in CityBuildingList)
        {
            BuildingInfo info = pair.Value;
            if (info.HasBuildingInCity(city_dynamic_id))
            {
                counter++;
            }
        }

        return counter;
    }

    /// <summary>
    /// Sums the income of every building entry, whatever city it is in.
    /// </summary>
    public int GetBuildingGoldBonus()
    {
        int gold_bonus = 0;

        foreach (KeyValuePair<int,BuildingInfo> pair in CityBuildingList)
        {
            BuildingInfo info = pair.Value;
            gold_bonus += info.GetTotalIncome();
        }

        return gold_bonus;
    }

    /// <summary>
    /// The building type is used as the key into CityBuildingList; null when the type is unknown.
    /// </summary>
    public BuildingPrice GetBuildingPrice(int build_type)
    {
        BuildingInfo info = null;
        CityBuildingList.TryGetValue(build_type, out info);
        if (info != null)
        {
            return info.GetPrice();
        }
        return null;
    }

    public void AddClanWarRegion(ClanWarRegion region)
    {
        if (!ClanWarRegions.ContainsKey(region.ID))
        {
            ClanWarRegions.Add(region.ID, region);
        }
    }

    public ClanWarRegion GetClanWarRegion(int regionID)
    {
        if (ClanWarRegions.ContainsKey(regionID))
        {
            return ClanWarRegions[regionID];
        }
        return null;
    }

    /// <summary>
    /// Returns the shared static dictionary itself, so changes made by the caller affect every
    /// reader.
    /// </summary>
    public Dictionary<int, MagicSkillStat> getEnemyMagic()
    {
        return EnemyMagicSkills;
    }
}
