/*
 * Runs one battle scene between the player's team (team 0, left side) and an opposing team (team
 * 1, right side). Start loads both rosters, gives each hero a slot from 1 to 6 with SortHeroes,
 * spawns a HeroAI at the matching BattlePosition, precomputes crit and dodge chances for every
 * cross-team pair, and starts the fight one second later. After that, CheckBattleFinish runs every
 * second, and FinishBattle reports the result to the server according to the battle type before
 * closing the battle. HeroAI objects call back into the shared pools for targeting, damage logging
 * and magic counters, and the static fields expose team health and fight state to other scripts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FightController : MonoBehaviour {

	/// <summary>
	/// Singleton set in Awake by the first controller only; later instances leave it unchanged.
	/// </summary>
	public static FightController Instance;
	public static bool TestFlag = false;
	public Transform AnimationParent;
	public List<GameObject> TestHeroes;

    public static float UnitDistances = 0.25f; //distance between two heroes
    public static float UnitsY = -3f;          //y postion of battle lines
    public static bool FightStarted = false;

	public Action OnFightStarted; //event which will be raised, when battle starts - for tutorial purpose

	public List<BattlePosition> LeftPositions = new List<BattlePosition> (); // list of positions for left team(player team)
	public List<BattlePosition> RightPositions = new List<BattlePosition> (); // list of positions for right team(computer team)

	public List<HeroAI> FriendsPool = new List<HeroAI>();
	public static float FriendHPInitial;
	/// <summary>
	/// Maps a slot key (1 to 6) to a Hero.ID; it is rebuilt by SortHeroes and read through
	/// GetPositionKey.
	/// </summary>
	private Dictionary<int, int> FriendPositions = new Dictionary<int, int>(); // list for hero placements during battle

	public List<HeroAI> EnemyPool = new List<HeroAI>();
	public static float EnemyHPInitial;
	private Dictionary<int, int> EnemyPositions = new Dictionary<int, int>(); // list for hero placements during battle

	private Hero DefaultHero = null;
	/// <summary>
	/// Keyed by the battle ID that GenerateHero assigns, so it holds both teams and each key is
	/// unique.
	/// </summary>
	public Dictionary<int, HeroAI> AllHeroesPool = new Dictionary<int, HeroAI> ();

    private bool FightFinished = false;

	/// <summary>
	/// Sums of current Health over living heroes, refreshed by UpdateTeamHP; the Initial values
	/// hold the totals at spawn for comparison.
	/// </summary>
	public static float EnemyHP = 0f;
	public static float FriendHP = 0f;

	public static Vector2 SpellPosition = new Vector2 (0f, 6f);

	public Camera BattleCamera;

	public static Camera CurrentCamera;

    public static string NpcName = "Bandits";

	public static int TestTeamSize = 1;
	public static int TestTeamPower = 30;

    public float PlayerDamageDeal = 0f;

	public GameObject DebugConsole;

	public Transform EffectParent;

	private int TeamSize1 = 5;
	private int TeamSize2 = 5;

	public static bool BattlePaused = false;

	/// <summary>
	/// Only the first instance registers itself and the camera, and magic skills are loaded once,
	/// before both update calls.
	/// </summary>
	private void Awake()
	{
		if (Instance == null) 
		{
			Instance = this;
			CurrentCamera = BattleCamera;

			if (!MagicController.MagicLoaded)
			{
				MagicController.LoadMagicSkills ();
			}

			MagicController.UpdateMagicSkills (true);

			if (MainController.CurrentBattle == BattleType.PVPClan || MainController.CurrentBattle == BattleType.PVPLeague)
			{
				MagicController.UpdateMagicSkills (false);
			}
		}
	}

	private void Start()
	{
		// The steps run in a fixed order: rosters before sorting, sorting before spawning
		// (GetPosition reads the slot dictionaries), spawning before the crit and dodge tables,
		// and counters before the tutorial bonus. Any exception stops the remaining steps and is
		// only logged.
		try
		{
			if (MainController.CurrentBattle == BattleType.City || MainController.CurrentBattle == BattleType.Riot) 
			{
				City city_under_siege = OnlineBuffer.GetCityUnderSiege ();
				Debug.Log ("Fight for City: " + city_under_siege.ID);
                LoadEnemyPlayer();
                BattleInterface.Instance.SetEnemyName(NpcName);
            } 
			else if (MainController.CurrentBattle == BattleType.Quest) 
			{
				Quest active_quest = OnlineBuffer.GetActiveQuest ();
				Debug.Log ("Fight for quest:" + active_quest.ID);
				LoadEnemyPlayer ();
				BattleInterface.Instance.SetEnemyName(NpcName);
			} 
			else if (MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.PVPClan) 
			{
				Debug.Log ("Fight against:" + OnlineBuffer.Instance.CurrentEnemy.UserName);

				LoadEnemyPlayer ();
				BattleInterface.Instance.SetEnemyName(OnlineBuffer.Instance.CurrentEnemy.UserName);
			}
			else if (MainController.CurrentBattle == BattleType.Debug || MainController.CurrentBattle == BattleType.Event)
			{
				LoadEnemyPlayer ();
				BattleInterface.Instance.SetEnemyName(NpcName);
			}
			
			Player.Instance.UpdateHeroParameters ();

			LoadPlayerHeroes ();

			BattleInterface.Instance.SetPlayerName (Player.Instance.Name);
		
			UpdateCooficients ();

			SortHeroes (0);
			SortHeroes (1);
			
			LoadEnemyTeam ();
			LoadPlayerTeam ();

			CalculateDodgeCritTable ();

			Debug.Log ("Load Battle");

			// The fight starts one second after loading, so heroes stand in the Wait state until
			// StartFight sets FightStarted.
			Invoke ("StartFight", 1f);
			
			Time.timeScale = 1;
			LoadProfiles ();
			
			UpdateTeamHP ();

			LoadFightCounters();

			// This runs after LoadFightCounters because IncreaseCounter ignores ids that are not
			// yet in CounterList.
			if (TutorialController.InProgress && TutorialController.Step == 5)
			{
				IncreaseCounter(4, 25f);
			}

			ServerController.Instance.SendLog(2, "Battle sucessfully loaded");
		}
		catch (Exception ex) 
		{
			ServerController.Instance.SendLog(1, "Exception loading battle:" + ex.TargetSite);
		}
	}

	public bool IsFinished()
	{
		return FightFinished;
	}

	/// <summary>
	/// Hero profiles for each side; the HeroAI objects built from them live in EnemyPool and
	/// FriendsPool.
	/// </summary>
	private List<Hero> EnemyHeroes = new List<Hero>();
	private List<Hero> PlayerHeroes = new List<Hero>();

	private void LoadPlayerHeroes()
	{
		PlayerHeroes = Player.Instance.GetBattleHeroes ();
	}

	/// <summary>
	/// Appends only heroes flagged isChoosen from the buffered enemy team, so the enemy lineup is
	/// the chosen subset; EnemyHeroes is not cleared first.
	/// </summary>
	private void LoadEnemyPlayer()
	{
		try
		{
			List<Hero> enemy_team = OnlineBuffer.Instance.EnemyTeam;
			
			foreach(Hero h in enemy_team)
			{
				if(h.isChoosen)
				{
					EnemyHeroes.Add(h);
				}
			}
		}
		catch(Exception ex)
		{
			ServerController.Instance.SendLog(1, "Exception: Enemy Team Loading:" + ex.TargetSite);
		}
	}

    void Update() {

	}

	/// <summary>
	/// Both checks match substrings, so one command can trigger both: "exit" ends the battle as a
	/// loss (result 0) and "spell" adds 1000 to counter 1.
	/// </summary>
	public void EnterCommand(string command)
	{		
		//When player enter command, you can parse it over here

		Debug.Log(command);

		if(command.Contains("exit"))
		{
			FinishBattle(0);
		}

		if (command.Contains ("spell"))
		{
			IncreaseCounter(1, 1000f);
		}
	}

	/// <summary>
	/// Sets the shared flag and pauses or resumes every pooled hero, dead or alive, and then
	/// refreshes the UI.
	/// </summary>
	public void PauseHeroes(bool value)
	{
		BattlePaused = value;

		if (BattlePaused) 
		{
			foreach (HeroAI h in EnemyPool) 
			{
				h.SetPause(true);
			}
			foreach (HeroAI h in FriendsPool) 
			{
				h.SetPause(true);
			}
		}
		else
		{
			foreach (HeroAI h in EnemyPool) 
			{
				h.SetPause(false);
			}
			foreach (HeroAI h in FriendsPool) 
			{
				h.SetPause(false);
			}
		}

		BattleInterface.Instance.UpdateUI ();
	}

	/// <summary>
	/// Keys have the form "attacker.defender", built from HeroAI IDs (for example "3.7"), and are
	/// filled by CalculateDodgeCritTable only for pairs from opposite teams.
	/// </summary>
	public Dictionary<string, float> CritTable = new Dictionary<string, float>();
	public Dictionary<string, float> DodgeTable = new Dictionary<string, float>();

	/// <summary>
	/// Lookups for a missing key, such as two heroes on the same team, return 0, which means no
	/// crit or dodge.
	/// </summary>
	public float GetCritChance(int atacker, int defender)
	{
		string key = atacker + "." + defender;

		if (CritTable.ContainsKey (key)) 
		{
			return CritTable[key];
		}

		return 0f;
	}

	public float GetDodgeChance(int atackerID, int defenderID)
	{
		string key = atackerID + "." + defenderID;
		
		if (DodgeTable.ContainsKey (key))
		{
			return DodgeTable[key];
		}
		
		return 0f;
	}

	private void UpdateCooficients()
	{
		try
		{
			foreach(Hero h in PlayerHeroes)
			{
				h.UpdateKooficients();
			}
			
			foreach(Hero h in EnemyHeroes)
			{
				h.UpdateKooficients();
			}
		}
		catch(Exception ex)
		{
			Debug.Log("Exception when updating cooficients");
		}
	}

	/// <summary>
	/// For each friend and enemy pair, both directions are computed once; ContainsKey keeps the
	/// first value if the method runs again.
	/// </summary>
	public void CalculateDodgeCritTable()
	{
		try
		{
			foreach(HeroAI com in FriendsPool)
			{
				foreach(HeroAI contra in EnemyPool)
				{
					string key = "" + com.ID + "." + contra.ID;
					string key2 = "" + contra.ID + "." + com.ID;
					
					float crit1 = CalculateCritChance(com, contra);
					float crit2 = CalculateCritChance(contra, com);
					
					if(!CritTable.ContainsKey(key))
					{
						CritTable.Add(key, crit1);
					}
					
					if(!CritTable.ContainsKey(key2))
					{
						CritTable.Add(key2, crit2);
					}
					
					float dodge1 = CalculateDodgeChance(com, contra);
					float dodge2 = CalculateDodgeChance(contra, com);
					
					if(!DodgeTable.ContainsKey(key))
					{
						DodgeTable.Add(key, dodge1);
					}
					
					if(!DodgeTable.ContainsKey(key2))
					{
						DodgeTable.Add(key2, dodge2);
					}
				}
			}
		}
		catch(Exception ex)
		{
			ServerController.Instance.SendLog(1, "Exception when calculate dodge-crit table");
		}
	}

	/// <summary>
	/// The chance grows with the attacker's intellect lead. Example: Intellect 100 against 60 gives
	/// (100-60)/100 = 0.4; with CritKooficient 0.5 and CritChanceBonus 0.2 the chance is
	/// 0.5*0.4*1.2 = 0.24. A defender with more intellect gives 0, and the result never goes above
	/// 0.7.
	/// </summary>
	public float CalculateCritChance(HeroAI atacker, HeroAI defender)
	{
		float value = 0f; 

		Hero a = atacker.GetHeroProfile();
		Hero d = defender.GetHeroProfile();
		
		float koef_crit_intel = (a.Intellect - d.Intellect) / (float)a.Intellect;
		
		if (koef_crit_intel < 0) {
			koef_crit_intel = 0;
		}
		
		float crit = a.CritKooficient * koef_crit_intel * (1 + a.CritChanceBonus);
		
		if (crit > 0.7f) {
			crit = 0.7f;
        }
        else
        if (crit < 0.0f) {
            crit = 0.0f;
        }

		value = crit;
		
		return value;
	}

	/// <summary>
	/// The chance grows with the defender's agility lead. Example: defender Agility 80 against
	/// attacker 40 gives (80-40)/80 = 0.5; with attacker DodgeKooficient 0.4 and defender
	/// DodgeKooficient 0.1 the chance is 0.4*0.5*1.1 = 0.22. It is clamped between 0 and the
	/// attacker's getDodgeLimit().
	/// </summary>
	public float CalculateDodgeChance(HeroAI atacker, HeroAI defender)
	{	
		float value = 0f;
		
		float dimChanceCoff;
		float dimDefAgility;
		
		Hero a = atacker.GetHeroProfile();
		Hero d = defender.GetHeroProfile();
			
		dimDefAgility = (d.Agility - a.Agility) / (float)d.Agility;
			
		if (dimDefAgility < 0) {
				dimDefAgility = 0;
		}
		
		dimChanceCoff = (a.DodgeKooficient * dimDefAgility) * (1 + d.DodgeKooficient);
			
		if (dimChanceCoff > a.getDodgeLimit() ) {
				dimChanceCoff = a.getDodgeLimit();
		}
		else if (dimChanceCoff < 0) {
				dimChanceCoff = 0;
		}
			
		value = dimChanceCoff;
		
		return value;
	}

	/// <summary>
	/// Y coordinates of the three battle lines, indexed by line ID from 0 to 2.
	/// </summary>
	private float[] LinePos = new float[3] {-3f, -1.5f, 0f};	
	public float GetLinePos(int line)
	{
		if (line >= 0 && line < LinePos.Length) {
			return LinePos[line];
		}
		
		return LinePos[0];
	}

	/// <summary>
	/// Starts at 1 and is shared by both teams, so HeroAI IDs are unique within the battle and
	/// never 0, which LogDamage relies on.
	/// </summary>
	private int HeroIDCounter = 1;

	/// <summary>
	/// Spawns each enemy profile that has a battle animation at its sorted slot, facing left. Each
	/// hero gets layer -i, and its Health adds to EnemyHPInitial.
	/// </summary>
	private void LoadEnemyTeam()
	{
		try
		{
			EnemyHPInitial = 0f;

			int count = 0;

			count = EnemyHeroes.Count;

			for(int i = 0; i < count; i++)
			{
				GameObject hero = null;
				Hero prof = null;
				
				Hero h = EnemyHeroes[i];
				prof = h;
				
				if (h != null)
				{
					int basic_class = h.BasicClass;
					int sub_class = h.HeroSubClass;
					
					hero = GetHeroAnimation(basic_class, sub_class);
				}
				
				int pos_id = i + 1;
				
				// If GetPosition returns null, pos.transform throws inside the inner try; the hero
				// is logged and skipped, and the loop goes on.
				BattlePosition pos = GetPosition(1, prof);
				
				if (hero != null)
				{
					try
					{
						HeroAI ai = GenerateHero(hero, pos.transform.position, (-i), 1);
							
						if(prof != null)
							ai.SetHero(prof);
							
						EnemyPool.Add(ai);
						
						AllHeroesPool.Add(ai.ID, ai);
						
						EnemyHPInitial += ai.Health;
						ai.LineID = pos.Line;
					}
					catch(Exception ex)
					{
						ServerController.Instance.SendLog(1, "Can't load hero: " + prof.BasicClass + "id:" + pos_id.ToString());
					}
				}
			}
		}
		catch(System.Exception ex)
		{
			ServerController.Instance.SendLog(1, "Exception: Loading enemy team");
		}
	}

	/// <summary>
	/// Works like LoadEnemyTeam but on the left side with layer i, and it skips a hero whose slot
	/// has no BattlePosition instead of throwing.
	/// </summary>
	private void LoadPlayerTeam()
	{
		try
		{
			FriendHPInitial = 0f;
			
			int count = 0;
			
			count = PlayerHeroes.Count;
			
			for(int i = 0; i < count; i++)
			{
				GameObject hero = null;
				Hero prof = null;

				Hero h = PlayerHeroes[i];
				prof = h;
				
				if (h != null)
				{
					int basic_class = h.BasicClass;
					int sub_class = h.HeroSubClass;
					
					hero = GetHeroAnimation(basic_class, sub_class);
				}
				
				int pos_id = i + 1;
				
				BattlePosition pos = GetPosition(0, prof);
				
				if (hero != null && pos != null)
				{
					HeroAI ai = GenerateHero(hero, pos.transform.position, i, 0);
					
					if(prof != null)
						ai.SetHero(prof);
					
					FriendsPool.Add(ai);
					
					AllHeroesPool.Add(ai.ID, ai);
					
					FriendHPInitial += ai.Health;
					ai.LineID = pos.Line;
				}
			}
		}
		catch(Exception ex)
		{
			ServerController.Instance.SendLog(1, "Exception: Player Team Loading:" + ex.TargetSite);
		}
	}

	/// <summary>
	/// Returns the nearest teammate on the same line, excluding itself, within detect_dist
	/// horizontally and detect_dist_Y vertically, or null if none qualifies. With only_front, team
	/// 0 accepts teammates at the same x or further right and other teams accept teammates at the
	/// same x or further left. Alive is not checked here.
	/// </summary>
	public HeroAI FindFriendOnLine(HeroAI current, float detect_dist, float detect_dist_Y, bool only_front)
	{
		HeroAI match = null;
		
		float dist = -1f;
		
		List<HeroAI> lookinglist = FriendsPool;
		
		if (current.TeamID > 0)
		{
			lookinglist = EnemyPool;
		}
		
		foreach (HeroAI ai in lookinglist)
		{
			if( ai.LineID == current.LineID 
			   && ai.GetInstanceID() != current.GetInstanceID())
			{
				bool inRange = true;
				
				float raw_dist = current.transform.localPosition.x - ai.transform.localPosition.x;
				float dY = Mathf.Abs(current.transform.localPosition.y - ai.transform.localPosition.y);
				float dX = Mathf.Abs(raw_dist);
				
				if( dY > detect_dist_Y)
				{
					inRange = false;
				}
				
				if (inRange && only_front)
				{
					inRange = false;
					
					if (current.TeamID == 0)
					{
						if( raw_dist <= 0)
						{
							inRange = true;
						}
					}
					else
					if (current.TeamID > 0)
					{
						if( ai.transform.localPosition.x <= current.transform.localPosition.x)
						{
							inRange = true;
						}
					}
				}
				
				if(inRange && dX <= detect_dist)
				{
					if(dist < 0 || dX < dist)
					{
						dist = dX;
						match = ai;
					}
				}
			}
		}
		
		return match;
	}
	
	public GameObject GetHeroAnimation(int basic_class, int sub_class)
	{
		return Storage.Instance.GetBattleAnimation(basic_class, sub_class);
	}

	/// <summary>
	/// Team 1 and above are rotated 180 degrees around Y and pass coef -1 to the animation layer,
	/// so they face the left team. The local position is set again after parenting so that
	/// init_position is relative to AnimationParent.
	/// </summary>
	public HeroAI GenerateHero(GameObject NewHero, Vector2 init_position, int layer, int team) 
	{
		Quaternion hero_rotation = Quaternion.identity;
		
		int coef = 1;
		
		if (team > 0)
		{
			hero_rotation.eulerAngles = new Vector2(0,180);
			coef = -1;
		}

		GameObject newhero = (Instantiate(NewHero, init_position, hero_rotation) as GameObject);

		newhero.transform.SetParent (AnimationParent);

		newhero.GetComponent<AnimationContainer>().SetAnimLayer(coef, layer);

		newhero.transform.localPosition = init_position;

		newhero.GetComponent<AnimationContainer>().SetState (AnimationState.Wait);

		HeroAI hai = newhero.GetComponent<HeroAI>();
		hai.TeamID = team;
		hai.ID = HeroIDCounter;
		HeroIDCounter++;

		return hai;
	}

	/// <summary>
	/// A positive ID credits that hero's DamageDeal, and an unknown positive ID is ignored. Zero or
	/// negative IDs are counted as damage dealt by the player.
	/// </summary>
	public void LogDamage(int heroID, float damage)
	{
		if (heroID > 0)
		{
			if (AllHeroesPool.ContainsKey (heroID))
			{
				HeroAI ai = AllHeroesPool[heroID];
				ai.DamageDeal += damage;
			}
		}
		else
		{
			PlayerDamageDeal += damage;
		}
	}

	/// <summary>
	/// Width of the area used for random placement: 3 for teams of up to 3 heroes, 4 for 4, and 5
	/// for 5 or more.
	/// </summary>
	private float GetMaxDist(int team_size)
	{
		if (team_size <= 2)
		{
			return 3f;
		}
		if(team_size == 3)
			return 3f;

		if(team_size == 4)
			return 4f;

		if(team_size == 5)
			return 5f;

		return 5f;
	}

	/// <summary>
	/// Pools of free slot indices for GetRandomPosition; indices are drawn without repeats and the
	/// pool refills once it is empty.
	/// </summary>
	private List<int> LeftRanges = new List<int>();
	private List<int> RightRanges = new List<int>();

	/// <summary>
	/// Finds the slot key whose value is the hero ID; if the hero is missing, it logs and falls
	/// back to slot 1.
	/// </summary>
	private int GetPositionKey(int team, int heroID)
	{
		if (team == 0) 
		{
			foreach (KeyValuePair<int, int> pair in FriendPositions) 
			{
				if (pair.Value == heroID)
					return pair.Key;
			}
		} 
		else 
		{
			foreach (KeyValuePair<int, int> pair in EnemyPositions) 
			{
				if (pair.Value == heroID)
					return pair.Key;
			}
		}
		Debug.Log ("Can't find position for hero" + heroID);
		return 1;
	}

	/// <summary>
	/// Slot key k maps to index k-1 in the side's position list; a key beyond the list or an
	/// unknown team returns null.
	/// </summary>
	public BattlePosition GetPosition(int team, Hero h)
	{
		if (team == 0) 
		{
			int key = GetPositionKey(team, h.ID);
			
			if(key >= 1 && key <= LeftPositions.Count)
			{
				BattlePosition p = LeftPositions[key-1];
				return p;
			}
		} 
		else 
		if(team == 1)
		{
			int key = GetPositionKey(team, h.ID);
			
			if(key >= 1 && key <= RightPositions.Count)
			{
				BattlePosition p = RightPositions[key-1];
				return p;
			}
		}
		
		return null;
	}

	/// <summary>
	/// Example: teamcount 4 gives maxdist 4, so 4/0.25 = 16 slot indices from 0 to 15. Drawing
	/// index 6 puts a left hero at the start x + 1.5 and a right hero at the start x - 1.5. The
	/// team size only counts when a pool is filled.
	/// </summary>
	public Vector2 GetRandomPosition(int team, int line, int teamcount)
	{
		if(LeftRanges.Count == 0)
		{
			Vector3 left_start = LeftPositions[0].transform.position;
			Vector3 left_end = LeftPositions[1].transform.position;
			
			float maxdist = GetMaxDist(teamcount);
			
			float positions = maxdist / UnitDistances;
			
			for(int i = 0; i < positions; i++)
			{
				LeftRanges.Add(i);
			}
			
			Debug.Log("Possible Positions:" + LeftRanges.Count);
		}
		
		if(RightRanges.Count == 0)
		{
			Vector3 right_start = RightPositions[0].transform.position;
			Vector3 right_end = RightPositions[1].transform.position;
			
			float maxdist = GetMaxDist(teamcount);
			
			float positions = maxdist / UnitDistances;
			
			for(int i = 0; i < positions; i++)
			{
				RightRanges.Add(i);
			}
			
			Debug.Log("Possible Positions:" + RightRanges.Count);
		}

		List<int> ranges = LeftRanges;
		if(team != 0)
		{
			ranges = RightRanges;
		}

		int pos_st = UnityEngine.Random.Range(0, ranges.Count);
		int st = ranges[pos_st];

		// Removing the drawn index stops two heroes from sharing a spot until the pool runs out.
		ranges.RemoveAt(pos_st);

		float x = 0f; 
		if (team == 0) 
		{
			x = LeftPositions[0].transform.position.x + (st * UnitDistances);
			Debug.Log("Friend Pos:" + x);
		} 
		else 
		{
			x = RightPositions[0].transform.position.x - (st * UnitDistances);
			Debug.Log("Enemy Pos:" + x);
		}

		float y = LinePos[line];

		return new Vector2 (x, y);
	}

	/// <summary>
	/// Always picks from EnemyPool. If Count is at least the number of living enemies, all of them
	/// are returned; otherwise Count distinct living enemies are drawn at random, and a Count of 0
	/// or less gives an empty list.
	/// </summary>
	public System.Collections.Generic.List<HeroAI> getRandomEnemy(int Count)
	{
		List<int> id_list = new List<int> ();
		
		for (int i = 0; i < EnemyPool.Count; i++)
		{
			HeroAI tmp = EnemyPool [i];
			
			if (tmp.Alive)
			{
				id_list.Add (i);
			}
		}

		List<HeroAI> targets = new List<HeroAI>();

		if (Count >= id_list.Count)
		{
			foreach (HeroAI h in EnemyPool)
			{
				if (h.Alive) 
				{
					targets.Add (h);
				}
			}
			return targets;
		}

		if (Count > 0)
		{
			for (int i = 0; i < Count; i++)
			{
				int rand_id = UnityEngine.Random.Range(0, id_list.Count);
				
				int target_id = id_list[rand_id];
				
				HeroAI ai = EnemyPool[target_id];
				targets.Add(ai);
				
				// Remove works by value here; the stored pool indices are unique, so the drawn
				// entry is the one removed.
				id_list.Remove(target_id);
			}
			
			return targets;
		}

		return targets;
	}

	/// <summary>
	/// If Count covers all living friends, all are returned. Otherwise any positive Count returns
	/// just one hero, the one with the lowest health percentage; for example, Count 2 with four
	/// friends alive gives a single target.
	/// </summary>
	public List<HeroAI> GetFriendTargets(int Count)
	{
		List<int> id_list = new List<int> ();

		float hp = -1;
		HeroAI target_ai = null;
		
		for (int i = 0; i < FriendsPool.Count; i++)
		{
			HeroAI tmp = FriendsPool [i];
			
			if (tmp.Alive)
			{
				id_list.Add (i);
				
				float percet_hp = tmp.GetHealthPercents();
				
				if(percet_hp < hp || hp < 0)
				{
					hp = percet_hp;
					
					target_ai = tmp;
				}
			}
		}

		List<HeroAI> targets = new List<HeroAI>();

		try
		{
			if (Count >= id_list.Count)
			{
				foreach (HeroAI h in FriendsPool)
				{
					if (h.Alive) 
					{
						targets.Add (h);
					}
				}
				return targets;
			}

			if (Count > 0)
			{
				if(target_ai != null)
				{
					targets.Add (target_ai);
				}

				return targets;
			}
		}
		catch(Exception ex)
		{
			Debug.Log("Exception when searching heroes to heal");
		}

		return targets;
	}
	
	public void UpdateTeamHP()
	{
		FriendHP = 0f;
		
		foreach(HeroAI ai in FriendsPool)
		{
			if(ai.Alive)
			{
				FriendHP += ai.Health;
			}
		}
		
		EnemyHP = 0f;
		
		foreach(HeroAI ai in EnemyPool)
		{
			if(ai.Alive)
			{
				EnemyHP += ai.Health;
			}
		}

		if (BattleInterface.Instance != null)
		{
			BattleInterface.Instance.UpdateUI ();
		}
	}

	/// <summary>
	/// Called every second by InvokeRepeating from StartFight. The friend check comes first, so if
	/// both teams are wiped at the same check the result is a loss (0). Clearing FightStarted and
	/// cancelling the invoke make sure FinishBattle runs only once.
	/// </summary>
	public void CheckBattleFinish()
	{
		if (FightStarted)
		{
			int friend_count = 0;
			
			foreach(HeroAI ai in FriendsPool)
			{
				if(ai.Alive)
				{
					friend_count++;
				}
			}
			
			int enemy_count = 0;
			
			foreach(HeroAI ai in EnemyPool)
			{
				if(ai.Alive)
				{
					enemy_count++;
				}
			}
			
			if(friend_count == 0 || enemy_count == 0)
			{
				FightStarted = false;
				FightFinished = true;
				
				CancelInvoke("CheckBattleFinish");
				
				if(friend_count == 0)
				{
					FinishBattle(0);
				}
				else
				if(enemy_count == 0)
				{
					FinishBattle(1);
				}
			}
		}
	}

	public HeroAI GetHero(int ID)
	{
		if (AllHeroesPool.ContainsKey (ID)) 
		{
			return AllHeroesPool[ID];
		}

		return null;
	}

	/// <summary>
	/// Result 0 is a loss and 1 is a win. Every hero's battle log is added before the server
	/// report. Debug battles and battle types without a branch here, such as PVPClan, send no
	/// report, and the battle closes one second later in every case.
	/// </summary>
	private void FinishBattle(int result)
	{
		MainController.BattleFinished = true;
		MainController.BattleResult = result;

		BattleController.Instance.ResetAnalitics ();

		foreach (KeyValuePair<int, HeroAI> pair in AllHeroesPool)
		{
			BattleInterface.Instance.AddBattleLog(pair.Value);
		}

		BattleController.Instance.SortHeroes ();

		if (MainController.CurrentBattle != BattleType.Debug)
		{
			if (MainController.CurrentBattle == BattleType.City) 
			{
				City city_under_siege = OnlineBuffer.GetCityUnderSiege();
				
				ServerController.Instance.FinishCityCapture(city_under_siege.UserCityID, result);
			}
			else
			if (MainController.CurrentBattle == BattleType.Riot)
			{
				City city_under_siege = OnlineBuffer.GetCityUnderSiege();

				// A riot reports only a win, and only while the city is still under revolt and a
				// matching revolt event is found.
				if (city_under_siege.UnderRevolt)
				{
					if (result == 1)
					{
						GameEvent ev = WorldController.Instance.GetEventWithTime(TypeOfEvent.Revolt, city_under_siege.RevoltTime);

						if (ev != null)
						{
							ServerController.Instance.FinishRevolt(ev.DynamicID);
						}
					}
				}
			}
			else
			if (MainController.CurrentBattle == BattleType.Quest) 
			{
				Quest q = OnlineBuffer.GetActiveQuest();
				
				ServerController.Instance.FinishQuest(q.DynamicID, result);
			}
			else
			if (MainController.CurrentBattle == BattleType.Event)
			{
				GameEvent siege = WorldController.Instance.GetEventWithType(TypeOfEvent.Siege);

				if (siege != null)
				{
					ServerController.Instance.FinishSiege(siege.DynamicID, result);
				}
			}
			else
			if(MainController.CurrentBattle == BattleType.PVPLeague)
			{
				PublicUser pu = OnlineBuffer.Instance.CurrentEnemy;
				
				if (pu != null)
				{
					ServerController.Instance.FinishLeagueFight(pu.UserID, result);
				}
			}
			
			Invoke ("CloseBattle", 1f);
		} else 
		{
			Invoke ("CloseBattle", 1f);
		}
	}

	public void CloseBattle()
	{
		BattleInterface.Instance.CloseBattle ();
	}
	
	/// <summary>
	/// In the first pass, the living opponent whose line is nearest wins; because the test uses
	/// &lt;=, a tie goes to the later hero in the pool. In the second pass, the living opponent on
	/// that line with the smallest horizontal distance is returned. It returns null if no opponent
	/// is alive.
	/// </summary>
	public HeroAI FindClosestEnemy(HeroAI thisAI)
	{
		HeroAI match = null;
		
		int minDistKoef = 0;
		
		int line = thisAI.LineID;
		
		List<HeroAI> lookinglist = null;
		if (thisAI.TeamID == 0)
		{
			lookinglist = EnemyPool;
		}
		else
		{
			lookinglist = FriendsPool;
		}

		foreach (HeroAI ai in lookinglist)
		{
			if (ai.Alive)
			{
				if (match == null) 
				{
					match = ai;
					minDistKoef = Mathf.Abs(ai.LineID - thisAI.LineID);
					line = ai.LineID;
				} 
				else 
				{
					int dist = Mathf.Abs(ai.LineID - thisAI.LineID);
					
					if (dist <= minDistKoef) 
					{
						minDistKoef = dist;
						
						match = ai;
						
						line = ai.LineID;
					}
				}
			}
		}

		float min_line_dist = -1;

		if (match != null) 
		{
			foreach (HeroAI ai in lookinglist)
			{
				if (ai.Alive) 
				{
					if(ai.LineID == line)
					{
						float dist = Mathf.Abs(ai.transform.localPosition.x - thisAI.transform.localPosition.x);

						if(dist < min_line_dist || min_line_dist < 0)
						{
							min_line_dist = dist;
							match = ai;
						}
					}
				}
			}
		}

		return match;
	}

	/// <summary>
	/// Runs once, through Invoke from Start. It notifies tutorial listeners and then starts
	/// checking for the end of the battle once per second.
	/// </summary>
	private void StartFight()
	{
		FightStarted = true;

		if (OnFightStarted != null)
		{
			OnFightStarted();
		}

		InvokeRepeating ("CheckBattleFinish", 1f, 1f);
	}

	/// <summary>
	/// Magic counters keyed by IDs 1 to 5, created once by LoadFightCounters; a second load would
	/// throw because the keys already exist.
	/// </summary>
	private Dictionary<int, FightCounter> CounterList = new Dictionary<int, FightCounter>();

	public void LoadFightCounters()
	{
		FightCounter c1 = new FightCounter (1);
		CounterList.Add (1, c1);

		FightCounter c2 = new FightCounter (2);
		CounterList.Add (2, c2);

		FightCounter c3 = new FightCounter (3);
		CounterList.Add (3, c3);
		
		FightCounter c4 = new FightCounter (4);
		CounterList.Add (4, c4);

		FightCounter c5 = new FightCounter (5);
		CounterList.Add (5, c5);
	}

	public void IncreaseCounter(int id, float value)
	{
		if (CounterList.ContainsKey (id)) 
		{
			CounterList[id].Amount += value;
		}

		BattleInterface.Instance.UpdateSkills ();
	}

	public void RefreshCounter(int id)
	{
		if (CounterList.ContainsKey (id)) 
		{
			CounterList[id].Amount = 0;
		}
		
		BattleInterface.Instance.UpdateSkills ();
	}

	/// <summary>
	/// Subtracts the amount and stops at zero; for example, 30 minus 50 becomes 0. Unlike
	/// IncreaseCounter and RefreshCounter, it does not refresh the skills UI.
	/// </summary>
	public void SpendMagic(int id, int amount)
	{
		if (CounterList.ContainsKey (id)) 
		{
			float val = CounterList[id].Amount;
			val = val - amount;
			
			if(val < 0)
				val = 0;
			CounterList[id].Amount = val;
		}
	}

	public FightCounter getCounter(int id)
	{
		if (CounterList.ContainsKey (id)) 
		{
			return CounterList [id];
		}

		return null;
	}

	public void LoadProfiles()
	{
		foreach(HeroAI ai in FriendsPool)
		{
			BattleInterface.Instance.AddProfile(ai);
		}
		
		foreach(HeroAI ai in EnemyPool)
		{
			BattleInterface.Instance.AddProfile(ai);
		}
	}

	/// <summary>
	/// Assigns slot keys 1 to 6. Heroes with BasicClass 4 or 5 go into the back slots 1 to 3 first,
	/// and the others then fill slots 4 to 6. Calling it rebuilds the team's dictionary from
	/// scratch.
	/// </summary>
	public void SortHeroes(int team)
	{
		try
		{
			List<Hero> team_list = null;
			
			if (team == 0)
			{
				team_list = PlayerHeroes;
				FriendPositions = new Dictionary<int, int> ();
			}
			else
			{
				team_list = EnemyHeroes;
				EnemyPositions = new Dictionary<int, int> ();
			}

			
			List<Hero> back_heroes = new List<Hero>();
			List<Hero> front_heroes = new List<Hero>();
			
			foreach(Hero h in team_list)
			{
				if (h.BasicClass == 4 || h.BasicClass == 5)
				{
					back_heroes.Add(h);
				}
				else
				{
					front_heroes.Add(h);
				}
			}
			
			Dictionary<int, int> current_dict = null;
			
			if (team == 0) 
			{
				current_dict = FriendPositions;
			} 
			else 
			{
				current_dict = EnemyPositions;
			}
			
			List<int> available_placing = new List<int> ();
			for (int i = 1; i <= 6; i++) 
			{
				available_placing.Add (i);
			}
			
			for (int back_order = 0; back_order < back_heroes.Count; back_order++)
			{
				Hero h = back_heroes [back_order];
				
				int new_id = 0;
				
				// While more than three slots are free, only the lowest remaining keys can be
				// drawn. Example: with all six free, Range(0, 3) picks key 1, 2 or 3; once three
				// back heroes are placed, the free keys are 4 to 6 and any of them can be drawn.
				if (available_placing.Count > 3) 
				{
					new_id = UnityEngine.Random.Range (0, available_placing.Count - 3);
				} 
				else 
				{
					new_id = UnityEngine.Random.Range (0, available_placing.Count);
				}
				
				int id = available_placing [new_id];

				if (!current_dict.ContainsKey (id)) {
					current_dict.Add (id, h.ID);
					available_placing.Remove (id);
				} else {
					Debug.Log ("!This place ID not finded");
				}
			}
			
			for (int front_order = 0; front_order < front_heroes.Count; front_order++)
			{
				Hero h = front_heroes [front_order];
				
				bool placed = false;
				
				// A front hero first takes the front slot paired with an occupied back slot (1
				// with 4, 2 with 5, 3 with 6), then any free front slot at random, and last any
				// free slot at all.
				if (current_dict.ContainsKey (1) && !current_dict.ContainsKey (4)) 
				{
					current_dict.Add (4, h.ID);
					available_placing.Remove (4);
					placed = true;
				} 
				else
				if (current_dict.ContainsKey (2) && !current_dict.ContainsKey (5)) 
				{
					current_dict.Add (5, h.ID);
					available_placing.Remove (5);
					placed = true;
				} 
				else
				if (current_dict.ContainsKey (3) && !current_dict.ContainsKey (6)) 
				{
					current_dict.Add (6, h.ID);
					available_placing.Remove (6);
					placed = true;
				}
				
				if(!placed)
				{
					List<int> c = new List<int>();
					
					if(!current_dict.ContainsKey(4))
					{
						c.Add(4);
					}
					if(!current_dict.ContainsKey(5))
					{
						c.Add(5);
					}
					if(!current_dict.ContainsKey(6))
					{
						c.Add(6);
					}
					
					if(c.Count > 0)
					{
						int rand_id = c[UnityEngine.Random.Range(0, c.Count)];
						current_dict.Add(rand_id, h.ID);
						available_placing.Remove(rand_id);
						placed = true;
					}
				}
				
				if (!placed)
				{
					int new_id = UnityEngine.Random.Range (0, available_placing.Count);
					int id = available_placing [new_id];
					
					current_dict.Add (id, h.ID);
					
					placed = true;
					
					available_placing.Remove(id);
				}
			}
		}
		catch(Exception ex)
		{
			ServerController.Instance.SendLog(1, "Exception: Team Sorting:" + ex.TargetSite);
		}
	}
}
/// <summary>
/// A battle-scoped magic counter whose Amount is raised by IncreaseCounter, lowered by SpendMagic
/// and cleared by RefreshCounter.
/// </summary>
public class FightCounter 
{
	private int ID;
	public float Amount;

	public FightCounter(int id)
	{
		ID = id;
	}
}
