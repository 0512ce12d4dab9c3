/*
 * Keeps the local player's state and ranking entries for other players. Member is one ranking row,
 * and its ID and name are forwarded to a PublicUser. MemberComparer orders those rows. Player is
 * the first-created singleton: when OnlineBuffer reports new user data, LoadStats copies resources
 * and progress into it. LoadStats then merges the server hero list into AllHeroes by ID. Every
 * hero add, update or removal re-sorts AllHeroes and rebuilds BattleHeroes from each hero's
 * isChoosen flag. Resource setters drop negative values and raise OnResourcesChanged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Member {
	
	public int Rank;
	public int Rating;
	public int Losses;
	public int Wins;
	public int Rewarded;

	public int FightPerformed;


	public bool Active;

	public PublicUser PublicData;
	public Member()
	{
		PublicData = new PublicUser();
	}

	public int PlayerID
	{
		get
		{
			return PublicData.UserID;
		}
		set
		{
			PublicData.UserID = value;
		}
	}

	public string Name
	{
		get
		{
			return PublicData.UserName;
		}
		set
		{
			PublicData.UserName = value;
		}
	}

	/// <summary>
	/// Copies the server-side fields but leaves Rank and Active untouched. PublicData is replaced
	/// by reference, so afterwards both members share one PublicUser, and later PlayerID or Name
	/// writes through either one affect both.
	/// </summary>
	public void UpdateInfo(Member updatedMember)
	{
		Name = updatedMember.Name;
		Rating = updatedMember.Rating;
		Losses = updatedMember.Losses;
		Wins = updatedMember.Wins;
		FightPerformed = updatedMember.FightPerformed;
		Rewarded = updatedMember.Rewarded;
		PublicData = updatedMember.PublicData;
	}

	
}
public class MemberComparer: IComparer<Member>
{
		
	public MemberComparer()
		{

		}

	/// <summary>
	/// Both members must be non-null. Order is most wins first, then fewest losses, then highest
	/// rating, then lowest PlayerID. Example: (5 wins, 2 losses) sorts before (5 wins, 3 losses),
	/// giving -1. Equal IDs return 0.
	/// </summary>
	public int Compare(Member m1, Member m2)
    {
		if (m1.Wins > m2.Wins)
		{
			return -1;
		} else if (m1.Wins < m2.Wins)
		{
			return 1;
		}
		if (m1.Losses < m2.Losses)
		{
			return -1;
		} else if (m1.Losses > m2.Losses)
		{
			return 1;
		}
		if (m1.Rating > m2.Rating)
		{
			return -1;
		} else if (m1.Rating < m2.Rating)
		{
			return 1;
		}
		if (m1.PlayerID < m2.PlayerID)
		{
			return -1;
		}
		return m1.PlayerID > m2.PlayerID ? 1 : 0;
    }

	
}

public class Player : MonoBehaviour
{
	public static Player Instance;	
	public static System.Action OnResourcesChanged;
	private HeroComparer HeroComparator;
	

	public static bool HeroesChanged = true;

	public bool isLoaded = false;
	public static int FractionID = 0;
	public static int BeforeBattleGlory =0;

	private PrivateData PrivData = new PrivateData();

	private PublicData PubData = new PublicData();
	private UserData MyData = new UserData();


	private List<Hero> AllHeroes = new List<Hero>();
	private List<Hero> BattleHeroes = new List<Hero>();
	public List<Achievement> AchievementList = new List<Achievement>();

	public static int MaxQuestPoints = 10;

	void Awake()
	{
		// Only the first Player to wake becomes Instance; later ones leave it unchanged.
		if (Instance == null)
		{
			Instance = this;			
		}
	}
	public class PrivateData
	{
		public int GloryPoints;
		public int Gold;
		public int Crystals;
		public int TrainingPoints;
		public int MaxTrainingPoints;
		public int QuestPoints;
		public int Progress;
		public int MagicDust;
	}

	public class PublicData
	{
		public int ID;
		public string Name;
		public int IconID;

		public int Losses;
		public int Wins;
		public int TotalBattles;

		public int Rating;
		public int Sieges;

		public int HeroesUsed;
		public int HeroesHired;
		public int status;
		
	}

	public void OpenMemberProfile(int playerID)
	{
		// The handler is attached before the request is sent. Each call adds another subscription.
		OnlineBuffer.OnProfileLoaded += Interface.Instance.OpenOtherProfile;
		ServerController.Instance.RequestProfile(playerID);
	}

	public List<Hero> GetBattleHeroes()
	{
		return BattleHeroes;
	}

	void Start()
	{
		OnlineBuffer.OnUserDataUpdate += LoadStats;
		ServerController.OnScienceUpdate += UpdateHeroParameters;
		ServerController.OnClassUpdate += UpdateHeroParameters;
		ServerController.OnTeamChange += UpdateHeroParameters;
		ServerController.OnLanguageChange += UpdateHeroNames;
		// SortHeroes passes HeroComparator to List.Sort, and it is only assigned here.
		HeroComparator = new HeroComparer();
		
		isLoaded = true;
		HeroPanel.Instance.UpdatePanel();
		LoadAchievements();

	}

	/// <summary>
	/// Re-applies bonuses to team heroes only; heroes outside BattleHeroes are not refreshed.
	/// </summary>
	public void UpdateHeroParameters()
	{
		
		for (int hr = 0; hr < BattleHeroes.Count; hr++)
		{
			BattleHeroes[hr].UpdateBonuses();

		}
		
	}

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			UpdateHeroParameters();
		}
	}

	public void UpdateHeroNames()
	{
		foreach (Hero hero in AllHeroes)
		{
			hero.UpdateName();
		}
	}
	
	public int PlayerID
	{
		get {return ServerController.UserID;}
	}

	void LoadAchievements()
	{
		// Creates one achievement for each of the first four AchievementType values, with random
		// progress between 10 and 39 out of 50.
		for (int index = 0; index < 4; index++)
		{
			Enums.AchievementType type = (Enums.AchievementType)index;
			Achievement achieve = new Achievement(type);
			achieve.maxProgress = 50;
			achieve.Progress = Random.Range(10, 40);

			AchievementList.Add(achieve);
		}
	}

	public int GetCurrentIsland()
	{
		return MyData.island_id;
	}

	public void LoadStats(int status)
	{
		// MyData now references the buffer's object, so getters such as TaxTime read whatever that
		// object holds.
		MyData = OnlineBuffer.Instance.CurrentUserData;
		Name = MyData.name;
		Gold = MyData.gold;
		TrainingPoints = MyData.training_points;
		MaxTrainPoints = MyData.maxTrainingPoints;
		Crystals = MyData.gems;
		QuestPoints = MyData.quest_points;
		MapController.IslandID = MyData.island_id;
		// A nonzero DebugLevel replaces the server level.
		if (DebugLevel == 0)
		{
			Level = MyData.level;
		} else
		{
			Level = DebugLevel;
		}
		Exp = MyData.exp;
		Glory = MyData.trophies;

		SetFaction(MyData.faction_id);
		LeagueController.CurrentLeague = MyData.league_id;

		MaxQuestPoints = BalanceController.Instance.GetMaxQuestPoints();
		LoadHeroes();
		// With status 0, a faction_id of 0 opens the flag window instead of applying a faction.
		if (status == 0)
		{
			if (MyData.faction_id == 0)
			{
				Interface.Instance.OpenFlagWindow();
			} else
			{
				SetFaction(MyData.faction_id);
			}
		}

		if (MainController.OnProfileChanged != null)
		{
			Debug.Log("On Profile Changed");
			MainController.OnProfileChanged();
		}
	}

	

	public int BattlesWon
	{
		get { return MyData.BattlesWon; } 
	}

	public int SiegesWon
	{
		get { return MyData.SiegesWon; } 
	}

	public int  HeroesConsumed
	{
		get { return MyData.HeroesConsumed; } 
	}

	public int HeroesHired
	{
		get { return MyData.HeroesHired; } 
	}

	public int TeamSlots
	{
		get { return MyData.TeamSlots; } 
	}

	public int GetActiveCardCount()
	{
		// Example: TeamSlots 3 below MaxTeamSize gives 4 first slots; with 6 heroes and 3 in the
		// team that adds 3, for 7 active cards.
		return FirstSlotsCount + NotInTeamCount;
	}


	public int FirstSlotsCount
	{
		get
		{
			if (TeamSlots < BalanceController.MaxTeamSize)
			{
				return TeamSlots + 1;
			}
		else
			{ 
				return TeamSlots;
			}
		}
	}

	public int NotInTeamCount
	{
		get { return AllHeroes.Count - BattleHeroes.Count;} 
	}
	public int GetLastLoginTime()
	{
		return MyData.last_login_timestamp;
	}


	public Achievement getAchievement(int index)
	{
		if (index >= 0 && index < AchievementList.Count)
		{
			return AchievementList[index];
		}
		return null;
	}

	/// <summary>
	/// Keeps BattleHeroes in line with isChoosen flags. Heroes already present keep their position,
	/// and newly chosen ones are appended in AllHeroes' sorted order.
	/// </summary>
	void CheckBattleHeroes()
	{
		foreach (Hero hero in AllHeroes)
		{
			if (hero.isChoosen)
			{
				if (!BattleHeroes.Contains(hero))
				{
					BattleHeroes.Add(hero);
				}
			} else
			{
				if (BattleHeroes.Contains(hero))
				{
					BattleHeroes.Remove(hero);
				}
			}
		}
	}


	/// <summary>
	/// Server heroes are matched by ID: known ones are updated in place and unknown ones added.
	/// Heroes absent from the server list stay in AllHeroes. Each add or update sorts again.
	/// </summary>
	void LoadHeroes()
	{
		int index = 0;
		UserData MyData = OnlineBuffer.Instance.CurrentUserData;

		index = 0;
		foreach (Hero tempHero in MyData.HeroesList)
		{
			if (getHero(tempHero.ID) != null)
			{				
				UpdateHero(tempHero);			   
			} else
			{
				AddHero(tempHero);
				Debug.Log("Add Hero ID:" +tempHero.ID);
			}
			index++;
			
		}

		
	}

	/// <summary>
	/// Clears the lists and resets the data objects, but leaves static fields such as FractionID
	/// and MaxQuestPoints unchanged.
	/// </summary>
	public void CleanAll()
	{
	    BattleHeroes.Clear();
		AllHeroes.Clear();
		AchievementList.Clear();
		MyData = new UserData();
		PrivData = new PrivateData();
		PubData = new PublicData();
	}

	public int GetTotalMight()
	{
		int result = 0;
		foreach (Hero hero in BattleHeroes)
		{
			result += hero.AttackPower;
		}
		return result;
	}

	public void AddHero(Hero h)
	{
		AllHeroes.Add(h);
		 SortHeroes();
	}

	/// <summary>
	/// The stored Hero object keeps its identity and takes the new values through its own
	/// UpdateHero. Re-sorting follows because those values may change its position and team
	/// membership.
	/// </summary>
	public void UpdateHero(Hero newHero)
	{
		Hero _hero = getHero(newHero.ID);
		if (_hero != null)
		{
			int index = AllHeroes.IndexOf(_hero);
			Hero hero = AllHeroes[index];
			hero.UpdateHero(newHero);
			SortHeroes();
		}
	}

	public void SortHeroes()
	{
		AllHeroes.Sort(HeroComparator);
		CheckBattleHeroes();
	}

	/// <summary>
	/// Only sends the request; BattleHeroes is not changed here.
	/// </summary>
	public void AddToTeam(Hero h)
	{
		if (getTeamCount() < TeamSlots)
		{
			ServerController.Instance.ToTeam(h.ID);
		} else
		{
			Interface.Instance.DebugOutToConsole(txt_type.alert, "Need more slots");
		}
	}

	public void RemoveFromTeam(Hero h)
	{
		// At least one hero must stay in the team.
		if (getTeamCount() > 1)
		{
			Debug.Log("From Team");
			ServerController.Instance.FromTeam(h.ID);
		}
		else
		{
			Debug.Log("You cannot remove last hero from team");
			Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText("msg.team.1"));
		}
		
	}


	public int Glory
	{
		get{return PrivData.GloryPoints;}
		set
		{
			// Negative values are ignored silently, so the listener is not notified either.
			if (value >= 0)
			{
				PrivData.GloryPoints = value;
				if (OnResourcesChanged != null)
				{
					OnResourcesChanged();
				}
				
			}
		}
	}

	/// <summary>
	/// Stored in MyData rather than PrivData, without a range check or change event.
	/// </summary>
	public int MagicDust
	{
		get{return MyData.magic_dust;}
		set
		{
			MyData.magic_dust = value;
		}
	}

	public Enums.Status PlayerStatus
	{
		get { return (Enums.Status)PubData.status; }
		set { PubData.status = (int)value; }
	}
	public int Gold
	{
		get { return PrivData.Gold; }
		
		set
		{
			if (value >= 0)
			{
				PrivData.Gold = value;
				if (OnResourcesChanged != null)
				{
					OnResourcesChanged();
				}
				
			}
		}
	}

	public int IconID
	{
		get {return PubData.IconID;}
		set {PubData.IconID = value;}
	}

	public string Name
	{
		get {return PubData.Name;}
		set {PubData.Name = value;}
	}

	private int level = 0;

	public int Level
	{
		get { return level; }
		set { 
			level = value;
			}
	}

	private int exp =0 ;
	public int Exp
	{
		get { return exp; }
		set {
			exp = value;
			}
	}

	public int Crystals
	{
		get { return PrivData.Crystals; }
		set
		{
			if (value >= 0) {
				PrivData.Crystals = value;
                if (PrivData.Crystals < 0)
                {
                    PrivData.Crystals = 0;
                }
				if (OnResourcesChanged != null)
				{
					OnResourcesChanged();
				}
			}
		}
	}

	public int QuestPoints
	{
		get
		{
			// Adds regenerated points on top of the stored count. Example: 7 stored, max 10, 950
			// seconds elapsed, cooldown 300 gives min(3, 3) = 3, returning 10. A stored count at
			// or above the max gets nothing added.
			int currentPoints = PrivData.QuestPoints;
			int totalPoints = currentPoints;

			int restTime = OnlineBuffer.ServerTime - QuestPointTime;

			int points = Mathf.Min(restTime / BalanceController.QuestPointCooldown, Player.MaxQuestPoints - currentPoints);
			if (currentPoints >= Player.MaxQuestPoints)
			{
				points = 0;
			}
			totalPoints = currentPoints + points;
			
			return totalPoints;
		}
		set
		{
            
			if (value >= 0) {
				PrivData.QuestPoints = value;
			}
		}
	}

	public int TrainingPoints
	{
		get { return PrivData.TrainingPoints; }
		set
		{
			if (value >= 0) {
				PrivData.TrainingPoints = value;
			}
		}
	}

	public int MaxTrainPoints
	{
		get { return PrivData.MaxTrainingPoints; }
		set
		{
			if (value >= 0) {
				PrivData.MaxTrainingPoints = value;
			}
		}
	}

	public int Progress
	{
		get { return PrivData.Progress; }
		set
		{
			if (value >= 0) {
				PrivData.Progress = value;
			}
		}
	}

	public int Losses
	{
		get { return PubData.Losses; }
		set { 
			if (value >= 0) 
			{
				PubData.Losses = value;
			}
		}
	}

	public int Wins
	{
		get { return PubData.Wins; }
		set { 
			if (value >= 0) 
			{
				PubData.Wins = value;
			}
		}
	}

	public int QuestTime
	{
		get { return MyData.last_quest_timestamp; }
	}

	public int EventTime
	{
		get { return MyData.last_event_timestamp; }
	}

	public int QuestPointTime
	{
		get { return MyData.last_quest_points_timestamp; }
	}

	public int TaxTime
	{
		get { return MyData.last_tax_timestamp; }
	}

	public int ClanWarTime
	{
		get { return MyData.clan_war_timestamp; }
	}

	public static bool IsMyProfile = false;

	public static int DebugLevel = 0;


	public void SpendCrystals(int count)
	{
		// Overspending leaves the balance unchanged because the setter drops negatives. Example:
		// 20 crystals, SpendCrystals(30) sets -10, which is ignored.
		Crystals -= count;
	}

	/// <summary>
	/// Example: Gold 50, SpendGold(80) leaves Gold at 50 and raises no event.
	/// </summary>
	public void SpendGold(int count)
	{
		Gold -= count;
	}

	/// <summary>
	/// Wraps around to the first hero. A hero not in the team has index -1, so the first hero is
	/// returned.
	/// </summary>
	public Hero getNextHero(Hero h)
	{
		int currentIndex = BattleHeroes.IndexOf(h);
		if (BattleHeroes.Count > 0)
		{
			if (currentIndex + 1 < BattleHeroes.Count)
			{
				return BattleHeroes[currentIndex + 1];
			} else
			{
				return BattleHeroes[0];
			}
		}
		return null;
	}

	/// <summary>
	/// Wraps around to the last hero. A hero not in the team also yields the last one, since -1 - 1
	/// is below zero.
	/// </summary>
	public Hero getPrevHero(Hero h)
	{
		int currentIndex = BattleHeroes.IndexOf(h);
		if (BattleHeroes.Count > 0)
		{
			if (currentIndex - 1 >= 0)
			{
				return BattleHeroes[currentIndex - 1];
			} else
			{
				return BattleHeroes[BattleHeroes.Count -1];
			}
		}
		return null;
	}

	public Hero getHero(int id)
	{
		foreach (Hero h in AllHeroes)
		{
			if (h.ID == id)
			{
				return h;
			}
		}
		return null;
	}

	/// <summary>
	/// Removes the hero from both lists before re-sorting, so a chosen hero cannot be re-added to
	/// the team.
	/// </summary>
	public void removeHero(int id)
	{
		Hero _hero = getHero(id);
		if (_hero != null)
		{
			AllHeroes.Remove(_hero);
			BattleHeroes.Remove(_hero);
			SortHeroes();
		}
	}

	public Hero getHeroAtIndex(int index)
	{
		if (index >= 0 && index < AllHeroes.Count)
		{
			return AllHeroes[index];
		}
		return null;
	}

	public int getHeroesCount()
	{
		return AllHeroes.Count;
	}

	public int getTeamCount()
	{
		return BattleHeroes.Count;
	}

	public Hero getBattleHero(int index)
	{
		if (index >= 0 && index < BattleHeroes.Count)
		{
			return BattleHeroes[index];
		} else
		{
			return null;
		}
	}

	/// <summary>
	/// One value drives the profile icon, the static FractionID and the persisted PlayerPrefs
	/// entry.
	/// </summary>
	public void SetFaction(int value)
	{
		IconID = value;
		FractionID = value;
		PlayerPrefs.SetInt("FractionID", FractionID);
	}

	/// <summary>
	/// Applies the faction locally first, then sends it to the server.
	/// </summary>
	public void setHeroFlag(int flag)
	{
		SetFaction(flag);
		ServerController.Instance.SetFractionID(FractionID);
	}

	/// <summary>
	/// Returns the live object, so a caller's changes alter this player's public data.
	/// </summary>
	public PublicData GetPublicData()
	{
		return PubData;
	}
}
