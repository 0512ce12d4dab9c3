/*
 * Groups the game's enumerations as nested types of Enums, so code refers to them as Enums.X. Many
 * members have pinned integer values, so a stored or sent number maps back to a fixed member. Some
 * enums share their numbering. FractionType and CityType both number Village, Forest, City and
 * Capital from 0 to 3, so a cast between those four members keeps the same name.
 */
using UnityEngine;

public class Enums {
	
	/// <summary>
	/// Numbering starts at 1, so Gym is 1, KungFu is 18 and None, the last member, is 19. Zero
	/// names no training type.
	/// </summary>
	public enum TrainingType { Gym=1, Archer, Dance, Read, Horse, Travel,Swordplay, Debate, Equestian, Chess, Wrestle, Hunting, Arena, Sprint, Meditation, Jumping, FireRings, KungFu,  None};
	/// <summary>
	/// DarkBrotherhood gets 4, a value that CityType does not name.
	/// </summary>
	public enum FractionType { Village=0,Forest,City,Capital, DarkBrotherhood};
	public enum HireQuality { Amator = 0, SemiAmator, SemiPro, Pro};
	/// <summary>
	/// Starts at 1, which matches the SubClassType blocks: branch b owns the values from (b-1)*10+1
	/// to b*10.
	/// </summary>
	public enum ClassBranch { Swordsman = 1, Pikeman, Assassin, Archer,Wizard};
	public enum ProfileType{Static,Dynamic,Hiden};
	public enum UpgradeType { Defence =0, GoldGeneration, Library, Catapult, PoisonArrows, Temple,Farming, Astrology};
	/// <summary>
	/// Starts at 1, so the default int 0 is not a named reputation.
	/// </summary>
	public enum Reputation {Neutral=1,Friendly, Respect, Honorable}
	/// <summary>
	/// Every value is written out from 0 to 6, so adding or reordering members does not shift the
	/// stored league numbers.
	/// </summary>
	public enum LeagueType {Bronze=0,Silver=1,Golden=2, Crystal=3, Master=4,Champion=5,Titan=6};
	public enum Description {Victory = 0, Loose = 1};
	
	public enum CityType{Village=0,Forest=1,City=2,Capital=3}

	public enum CityStatus{Disabled, Available, Captured, Riot}
	
	public enum SkillType { SkillSword, SkillShield}
	
	public enum SkillBonus { Damage = 1, MagicResist}
	
	/// <summary>
	/// Members are numbered from 0 in the order they are declared, so inserting one shifts every
	/// later value. Several members reuse the names of sibling enums, such as Reputation,
	/// LeagueType, Description and Menu.
	/// </summary>
	public enum TextType {Training, Fraction, Hire, HireQuality, RareLevel, HeroSubClass, Reputation, LeagueType, Description, Rank,SkillName,SkillBonus,UpgradeType,ScienceBranch, ClanType, Buttons, Labels,AchievementName, AchievementDesc, ClassBranch, Menu }
	
	/// <summary>
	/// Starts at 1, so Menu_Button_Quest is 1 and Menu_SelectFlag is 13.
	/// </summary>
	public enum Menu {
	Menu_Button_Quest = 1,
	Menu_Button_Clan,
	Menu_Button_War,
	Menu_Button_Search,
	Menu_Button_Team,
	Menu_Button_Science,
	Menu_Button_Shop,
	Menu_Button_Profile,
	Menu_Volume,
	Menu_Music,
	Menu_Sounds,
	Menu_EnterName,
	Menu_SelectFlag
	}
	
	/// <summary>
	/// Numbered implicitly from 0, so each label's value is its position in the list, and
	/// Label_Profile is 0. Adding a member in the middle renumbers all the labels that follow it.
	/// </summary>
	public enum LabelType {
	 Label_Profile , 
	Label_Lvl       , 
	Label_Type      , 
	Label_Rarity    , 
	Label_Class     , 
	Label_Training  , 
	Label_Points    , 
	Label_ClassAdvance, 
	Label_UnitManagement, 
	Label_Team ,
	Label_HealthPoints,
	Label_SelectHireLocation,
	Label_Science,
	Label_SelectUpgradeType,
	Label_GeneralUpgrades,
	Label_SkillUpgrades,
	Label_Quest,
	Label_QuestPoints,
	Label_QuestFaction,
	Label_Difficulty,
	Label_Rewards,
	Label_QuestProgress,
	Label_Clan,
	Label_TotalPoints,
	Label_Members, 
	Label_RequiredTrophies,
	Label_Rank, 
	Label_League, 
	Label_Name,
	Label_Last,
	Label_Total,
	Label_Glory, 
	Label_Country, 
	Label_MinGlory, 
	Label_ClanSearch,
	Label_ClanStatistics,
	Label_Regions,
	Label_Statistics,
	Label_Wins,
	Label_Losses,
	Label_Rating,
	Label_You,
	Label_LeagueRecord,
	Label_LastLeague,
	Label_YouRanked,
	Label_LeagueRewards,
	Label_YouMayCompeteIn,
	Label_LeagueRanking,
	Label_LeagueAnnocement,
	Label_Gold,
	Label_Crystals,
	Label_FinishIn,
	Label_LeagueInfo,
	Label_YourRating,
	Label_YourLeague,
	Label_TopReward,
	Label_CollectionOfTaxes,
	Label_IncomeHour,
	Label_TaxesAvaliable,
	Label_PremiumHire,
	Label_Recruit,
	Label_HeroRecruit,
	Label_ToBattle,
	Label_BattleReport,
	Label_RewardForBattle,
	Label_ChooseTeam,
	Label_CoatOfArms,
	Label_BattlesWon,
	Label_SiegesWon,
	Label_TroopsSacrificed,
	Label_HeroesHired,
	Label_Army,
	Label_BuySlot,
	Label_Bonus,
	Label_StatUpgrades,
	Label_Neutral,
	Label_Friendly,
	Label_Respect,
	Label_Honorable,
	Label_QuestsAvaliable,
	Label_MyClan,
	Label_ConfirmHire,
	Label_ClanName,
	Label_ClanDescription,
	Label_MinGloryJoin,
	Label_JoinType,
	Label_ClanEdit,
	Label_CaptureCity,
	Label_CollectTaxes,
	Label_Select,
	Label_JoinType1,
	Label_JoinType2,
	Label_JoinType3,
	Label_PremiumPack,
	Label_Member,
	Label_Leader,
	Label_Elder,
	Label_CoLeader,
	Label_Place1,
	Label_Place2,
	Label_Place3,
	Label_NextBattle,
	Label_Common,
	Label_Rare,
	Label_Epic,
	Label_Unique,
	Label_Legendary,
	Label_Victory,
	Label_Loose,
	Label_AttackPrice,
	Label_Exp,
	Label_JoinTournament,
	Label_TournamentStart,
	Label_TournamentEnd,
	Label_TournamentFinished,
	Label_BattlesLeft,
	Label_NeedLearn,
	Label_NeedLevel,
	Label_Learn,
	Label_Income,
	Label_Day,
	Label_Days,
	Label_WarFor,
	Label_PerDay,
	Label_ClanLoose,
	Label_Battle,
	Label_CurrentBonus,
	Label_PlusBonus,
	Label_None,
	Label_Buildings,
	Label_Builded,
	Label_Give,
	Label_Price,
	Label_Build,
	Label_Go,
	Label_Captured	
	}
	
	
	/// <summary>
	/// Numbering runs implicitly from 0 up to Button_Upgrade at 29, then jumps. Button_Replace is
	/// 34 and Button_Unlock is 35, and Button_JoinTournament restarts the count at 41, with the
	/// rest counting up from there. The values 30 to 33 and 36 to 40 name no button.
	/// </summary>
	public enum ButtonType { 
	Button_Train, 
	Button_LevelUp, 
	Button_ClassUp, 
	Button_MaxLevel, 
	Button_UpRarity,
	Button_FromTeam,
	Button_ToTeam,
	Button_Training,
	Button_Easy,
	Button_Medium, 
	Button_Hard, 
	Button_ApplyTraining,
	Button_Profile, 
	Button_Sell, 
	Button_Use,
	Button_Search,
	Button_Statistics, 
	Button_Clan,
	Button_Save,
	Button_Edit,
	Button_Promote,
	Button_Kick,
	Button_FindOpponent,
	Button_ClanWarMap,
	Button_Back,
	Button_Engage,
	Button_HeroUpgrade,
	Button_SkillUpgrade,
	Button_ScienceUpgrade,
	Button_Upgrade,
	Button_Replace = 34,
	Button_Unlock,
	Button_JoinTournament = 41,
	Button_Ok,
	Button_LeagueInfo,
	Button_AllLeagues,
	Button_FromTeam2,
	Button_ToTeam2,
	Button_Apply,
	Button_ToBattle,
	Button_AdvanceClass,
	Button_Leave,
	Button_BattleScience,
	Button_Ultra,
	Button_Collect,
	Button_MyProfile,
	Button_NewHire,
	Button_Cancel,
	Button_PremiumHeroes,
	Button_ResourceShop,
	Button_OffersShop,
	Button_GoldRecruit,
	Button_TitanRecruit,
	Button_Create,
	Button_Join,
	Button_StartSiege,
	Button_CollectBonus,
	Button_SendRequest,
	Button_AcceptInvite,
	Button_DeclineInvite,
	Button_SendInvite,
	Button_AcceptRequest,
	Button_DeclineRequest,
	Button_GeneralChat,
	Button_ClanChat,
	
	}
	
	/// <summary>
	/// Only one rarity is named, at 5, so other rarity numbers cast to unnamed values.
	/// </summary>
	public enum Rarity { Legendary = 5 }

	/// <summary>
	/// Only one window is named, fixed at 6.
	/// </summary>
	public enum Windows { NextIsland = 6 }

	public enum ServerStatus {Connected, Disconnected, Registered,Logined  }

	
	public enum AchievementType {MonsterKiller, Landlord, MoneyMaker, GreatConquer}

	public enum Status {
		Normal, Battle
	}
	
	/// <summary>
	/// Each class has a block of ten consecutive values starting at 1: Swordsman 1 to 10, Pikeman
	/// 11 to 20, Assassin 21 to 30, Archer 31 to 40 and Wizard 41 to 50. For ClassBranch b and tier
	/// t, the value is (b-1)*10+t. For example, Pikeman (2) at tier 3 gives 13, which is Pikeman3.
	/// </summary>
	public enum SubClassType {
		Swordsman1 = 1, Swordsman2, Swordsman3, Swordsman4, Swordsman5, Swordsman6, Swordsman7, Swordsman8, Swordsman9, Swordsman10,
		Pikeman1, Pikeman2, Pikeman3, Pikeman4, Pikeman5, Pikeman6, Pikeman7, Pikeman8, Pikeman9, Pikeman10,
		Assassin1, Assassin2, Assassin3, Assassin4, Assassin5, Assassin6, Assassin7, Assassin8, Assassin9, Assassin10, 
		Archer1, Archer2, Archer3, Archer4, Archer5, Archer6, Archer7, Archer8, Archer9, Archer10,
		Wizard1, Wizard2, Wizard3, Wizard4, Wizard5, Wizard6, Wizard7, Wizard8, Wizard9, Wizard10
	};
	
}
