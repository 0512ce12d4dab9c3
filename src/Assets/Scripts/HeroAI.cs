/*
 * Runs one battle unit as a state machine over HeroState, driven by MakeDecision. MakeDecision
 * starts on a repeating timer when the fight controller raises its start event, and MakeAction
 * maps each state to an animation. FixedUpdate moves the unit while it runs toward its enemy or is
 * knocked back by a stun. Animation events chain an attack: prepare-ready sets IsPrepared and
 * re-decides, and shoot-start schedules Attack, which spawns a projectile or briefly enables a
 * melee hitbox. Incoming hits pass through HitByWeapon, which rolls dodge and crit, applies
 * defence, updates health and the HP bar, and schedules a stun or a delayed mortal hit. SetHero
 * must run before Start, because Start reads the hero profile and takes MaxHP from the health
 * SetHero assigned.
 */
using UnityEngine;
using System;

public class HeroAI : MonoBehaviour {

	/// <summary>
	/// Vertical offset from the enemy's line used when stepping aside; Start rerolls it between 0.3
	/// and 0.6.
	/// </summary>
	private float sublineShift = 0.4f;
	private float MinSublineShift = 0.3f;
	private float MaxSubLineShift = 0.6f;
	private float MinYDist = 0.5f;
	private float RangeShiftMin = -0.5f;
	private float RangeShiftMax = 1f;

	/// <summary>
	/// Base attack ranges per attack type, picked in SetHero; only the archer and wizard values are
	/// scaled by the hero's range bonus.
	/// </summary>
	public static float AttackRangeArcher = 8f;
	public static float AttackRangeDagger = 2.5f;
	public static float AttackRangeSword = 2.5f;
	public static float AttackRangePike = 2.5f;
	public static float AttackRangeWizard = 8f;

	public float AttackRange = 4f;
	
	/// <summary>
	/// Stun knockback is cancelled when it would carry the unit past these x limits.
	/// </summary>
	public static float LeftBound = -7f;
	public static float RightBound = 7f;

	/// <summary>
	/// Minimum x gap HeroRun needs on the correct side of the enemy; any closer, or behind it, and
	/// the unit backs away.
	/// </summary>
	private float MinAttackRange = 2.4f;

	/// <summary>
	/// Seconds between taking lethal damage and MortalHit zeroing health.
	/// </summary>
	private float MortalHitDelay = 0.5f;

	public float Speed = 0.3f;

	private float HP = 500f;

	/// <summary>
	/// +1 for team 0 (moves toward +x), -1 for any other team; kept in sync by the TeamID setter.
	/// </summary>
	private int Direction = 1;

	private float MaxHP = 500f;

	private int teamID;
	
	//AI update rate
	private static float UpdateRate = 0.033f;

	public int TeamID{
		get {return teamID;}
		set {
			teamID = value;
			if (teamID == 0){
				Direction = 1;
			}
			else{
				Direction = -1;
			}
		}
	}

	/// <summary>
	/// Every write notifies the fight controller to recompute team HP, including the intermediate
	/// writes made while clamping heals.
	/// </summary>
	public float Health{
		get {return HP;}
		set {
			HP = value;
			if (FightController.Instance != null){
				FightController.Instance.UpdateTeamHP();
			}
		}
	}

	public float GetHealthPercents(){
		return Health / MaxHP;
	}
	
	private float TestHP = 300f;
	private float TestATK = 30f;
	
	/// <summary>
	/// Seconds from the start of the shoot animation to the actual release; AttackStart divides
	/// them by the animation time scale, and Start divides the archer and wizard values by attack
	/// speed.
	/// </summary>
	private float ArcherShootTime = 0.6666667f;
	private float WizardShootTime = 0.6666667f;
	private float SpearShootTime = 0.16925f;
	private float MeeleShootTime = 0.16925f;
	private float RangeRandom;
	private float ShootTime;

	private AnimationContainer CurrentAnimation;
	private System.Action<float> OnDamage;

	public HeroState CurrentState;
	public HeroState PrevState;


	public int ID;
	public int HeroID;
	public int LineID;
	public int TargetLine;

    private GameObject WeaponObject;

	private WeaponPlace WeaponPlace;
	private AttachedWeapon PhysicalWeapon;

	public AttackType TypeOfAttack;
	
	private Hero CurrentHero;

	public HeroAI CurrentEnemy;

	/// <summary>
	/// True on the run steps where HeroRun is moving the unit vertically toward the enemy's line.
	/// </summary>
	public bool ShiftLine;
	
    /// <summary>
    /// Position at the moment of stun; the knockback arc in FixedUpdate is measured from it.
    /// </summary>
    public Vector3 JumpInit = Vector3.zero;

	/// <summary>
	/// StunTime is both the stun length and the minimum gap between two stuns; RejectionRange is
	/// the knockback distance along x.
	/// </summary>
	private float StunTime = 0.25f;
	private float RejectionRange = 2f;

    private Vector2 tempPosition;

	/// <summary>
	/// Random 0..1 from Start; when both units share a line, below 0.5 sends this unit below it and
	/// otherwise above it.
	/// </summary>
	private float decision = 1f;
	private WeaponStat HeroWeaponStats;

	public bool Alive = true;

	/// <summary>
	/// Added to the enemy position when aiming magic, so the ball is aimed 1.8 units above the
	/// enemy's origin.
	/// </summary>
	private Vector2 RangeTargetCorrection = new Vector2(0f, 1.8f);

	/// <summary>
	/// Set by HeroRun when the unit is too close or on the wrong side; while set, isInAtackRange
	/// reports false, so MakeDecision keeps the unit in Run.
	/// </summary>
	private bool ReverseRun;

	/// <summary>
	/// 0 plays the Shoot animation and 1 plays Shoot2 (used by ranged units).
	/// </summary>
	private int ShootType;
	/// <summary>
	/// Cleared on entering Prepare and set by the prepare-ready animation event; Prepare advances
	/// to Shoot only once it is true.
	/// </summary>
	private bool IsPrepared;

	//accumulate lifespan damage
	public float DamageTaken;
	public float DamageDeal;
	public int AttackCount;

	//Перед состоянием паузы
	private HeroState PreviousState;

	public float LayerZ;

	public FillBar HPLine;

	void Awake(){

	}

	// Use this for initialization
	void Start () {
		// Health here is the value SetHero assigned, so it becomes the cap for all later heals.
		MaxHP = Health;
		decision = UnityEngine.Random.value;
		sublineShift = UnityEngine.Random.Range( MinSublineShift, MaxSubLineShift);

		// RangeRandom is zero, so AttackRange keeps the value SetHero chose.
		RangeRandom = 0f;
		AttackRange = AttackRange + RangeRandom;

		CurrentAnimation = GetComponent<AnimationContainer>();

		// CurrentHero comes from SetHero; without that call this line has no profile to read.
		HeroWeaponStats = new WeaponStat(CurrentHero.AttackPower);

		WeaponPlace = GetComponentInChildren<WeaponPlace>();
		PhysicalWeapon = GetComponentInChildren<AttachedWeapon>();
		if (PhysicalWeapon != null){
			// Tags the melee weapon with team and unit id so a hit can be traced back to its
			// source.
			PhysicalWeapon.SetOwner(TeamID, ID);
			PhysicalWeapon.SetStats(HeroWeaponStats);
		}


		if (TypeOfAttack == AttackType.Range){
			// Only ranged and magic units get a projectile prefab; melee units hit with their
			// attached weapon.
			WeaponObject = BattleStorage.Instance.GetWeapon("Arrow");
		}
		else if (TypeOfAttack == AttackType.Magic){
			WeaponObject = BattleStorage.Instance.GetWeapon("MagicBall");
			if (WeaponObject != null){
				Debug.Log("Magic Weapon Assigned");
			}
		}

		// Animation events drive the attack cycle and body removal; the fight-start event below
		// starts the decision loop.
		CurrentAnimation.OnShootStart += AttackStart;
		CurrentAnimation.OnDeathEnd += HideBody;
		CurrentAnimation.OnPrepareReady += PrepareFinished;

		FightController.Instance.OnFightStarted += StartBattle;
		
		Hero HeroProfile = GetHeroProfile();
		
		// Example: ArcherShootTime 0.6667 with AtkSpeedBonus 0.25 gives 0.6667 / 1.25 = 0.533 s.
		if (TypeOfAttack == AttackType.Range){
			float AtkSpeed = 1f + HeroProfile.AtkSpeedBonus;
			ShootTime = ArcherShootTime / AtkSpeed;
		}
		else if (TypeOfAttack == AttackType.Meele){
			ShootTime = MeeleShootTime;
		}
		else if (TypeOfAttack == AttackType.LongSword){
			ShootTime = SpearShootTime;
		}
		else if (TypeOfAttack == AttackType.Magic){
			float AtkSpeed = 1f + HeroProfile.AtkSpeedBonus;
			ShootTime = WizardShootTime / AtkSpeed;
		}
		
		
		UpdateLine();
		GameObject HeroLine = BattleInterface.Instance.ShowHPLine(this);
		HPLine = HeroLine.GetComponent<FillBar>();
		// The bar stays invisible until UpdateHPLevel first raises its opacity to 0.7.
		HPLine.SetOpacity(0f);
		if (TeamID == 0){
			HPLine.SetColor( Color.green);
		}
		else{
			HPLine.SetColor( Color.red);
		}
		
		FightController.Instance.UpdateTeamHP();
	}
	
	public float MaximumHP{
		get {return MaxHP;}
	}
	
	public Hero GetHeroProfile(){
		return CurrentHero;
	}


    /// <summary>
    /// Applies damage directly, with no dodge, crit or defence; a death it causes is picked up by
    /// the next MakeDecision tick, which sees Health at or below zero.
    /// </summary>
    public void SpellDamage(float damage, float delay)
    {
        Health -= damage;
        UpdateHPLevel();
    }

    /// <summary>
    /// Clamps to MaxHP, e.g. 450 + 100 on a 500 cap gives 500; at full health nothing changes.
    /// </summary>
    public void SpellHeal(float heal, float delay)
    {
        if (Health < MaxHP)
        {
            if (Health + heal > MaxHP)
            {
                Health = MaxHP;
            }
            else
                Health += heal;
        }
        UpdateHPLevel();
    }
	

	void UpdateLine()
	{
		HeroWeaponStats.LineID = LineID;

		UpdateLayer();
	}

	void UpdateLayer(){
		// Sorting value from screen position: y/50 dominates and x/10000 only breaks ties, e.g.
		// screen (800, 300) gives 6 + 0.08 = 6.08.
		Vector3 screen = FightController.CurrentCamera.WorldToScreenPoint( transform.position );
		float xx = screen.x;
		float yy = screen.y;

		xx = xx / 10000f;
		yy = yy / 50f;

		LayerZ = yy + xx;
		CurrentAnimation.SetAnimLayer(Direction, LayerZ);
	}
	
	public void SetHero(Hero h){
		CurrentHero = h;
		HeroID = h.ID;

		// Example: an archer with AttackRangeBonus 0.25 gets 8 * 1.25 = 10; melee and pike ranges
		// stay 2.5.
		if (TypeOfAttack == AttackType.Range){
			float AtkRange = 1f + CurrentHero.AttackRangeBonus;
			
			
			AttackRange = AttackRangeArcher * AtkRange;
		}
		else if (TypeOfAttack == AttackType.Meele){
			AttackRange = AttackRangeDagger;
		}
		else if (TypeOfAttack == AttackType.Magic){
			float AtkRange = 1f + CurrentHero.AttackRangeBonus;
			AttackRange = AttackRangeWizard * AtkRange;
		}
		else if (TypeOfAttack == AttackType.LongSword){
			AttackRange = AttackRangePike;
		}
		
		// Health is set last and becomes MaxHP when Start runs.
		Health = h.Health;
	}
	
	public void StartBattle(){
		// Runs MakeDecision immediately and then every UpdateRate seconds for the life of the
		// component.
		InvokeRepeating("MakeDecision", 0f, UpdateRate);
	}

	/// <summary>
	/// Called at the end of the death animation; hides the animation object while this component
	/// stays active.
	/// </summary>
	public void HideBody(){
		CurrentState = HeroState.Disappear;
		CurrentAnimation.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Heals only a living unit from a weapon with positive Heal, clamped to MaxHP.
	/// </summary>
	public void PositiveEffect(Weapon w){
		if (Alive && w.Heal > 0){
			Health += w.Heal;
			if (Health > MaxHP){
				Health = MaxHP;
			}
		}
	}

	/// <summary>
	/// Invoked after MortalHitDelay; it zeroes health and calls MakeDecision at once, so the dying
	/// state starts without waiting for the next tick.
	/// </summary>
	public void MortalHit(){
		Health = 0f;
		if (HPLine != null){
			HPLine.SetFill(0f);
			HPLine.SetOpacity(0.7f);
		}
		MakeDecision();
	}
	
	public void HitByWeapon(Weapon w){
		if (FightController.BattlePaused)
			return;
		if (w != null){
			if (Health >= 0){
				float CritChance = FightController.Instance.GetCritChance(w.HeroID, ID);
				float DodgeChance = FightController.Instance.GetDodgeChance(w.HeroID, ID);
				
				// Crit and dodge use two independent rolls; the dodge check runs first.
				float TestRoll = UnityEngine.Random.Range( 0f, 1f );
				float TestDodgeRoll = UnityEngine.Random.Range( 0f, 1f );
				
				bool IsCrit = false;

				//Проверка шанса уклонения
				if (TestDodgeRoll < DodgeChance ){
                    // A dodged hit shows a miss and disables arrows, then returns before the
                    // damage, stun and counter steps.
                    BattleInterface.Instance.ShowDamageLabel(this, MsgType.Miss, "miss");
                    if (w.Type == (int)AttackType.Range)
                    {
                        w.gameObject.SetActive(false);
                    }
					return;
				}

				//защита
				float CloseDef = CurrentHero.DefCloseBonus;
				float FarDef = CurrentHero.DefFarBonus;
				float TestDamage = w.Damage;
				float Defence = 1f;

				// Defence divides damage by 1 plus the close bonus against LongSword or Meele
				// attackers, and by 1 plus the far bonus otherwise; e.g. 60 damage with CloseDef
				// 0.5 becomes 40.
				if (CloseDef > 0f || FarDef > 0f){
					HeroAI EnemyHero = FightController.Instance.GetHero(w.HeroID);
					if (EnemyHero.TypeOfAttack == AttackType.LongSword || EnemyHero.TypeOfAttack == AttackType.Meele){
						Defence = 1f + CloseDef;
					}
					else{
						Defence = 1f + FarDef;
					}
				}

				//Проверка на крит
				if (TestRoll < CritChance){
					// A crit replaces the weapon damage with the attacker's CritPower instead of
					// multiplying it, and is then reduced by defence like a normal hit.
					IsCrit = true;
					HeroAI EnemyHero = FightController.Instance.GetHero(w.HeroID);
					if (EnemyHero != null){
						Hero EnemyProfile = EnemyHero.GetHeroProfile();
						TestDamage = EnemyProfile.CritPower;						
					}

					TestDamage = TestDamage / Defence;
				}
				else{
					TestDamage = TestDamage / Defence;
				}
				

                // Truncates toward zero, e.g. 39.9 becomes 39.
                int iTestDamage = (int)TestDamage;

                // Lethal damage is not subtracted; health keeps its value until MortalHit runs 0.5
                // s later, so the stun branch below still sees positive health.
                if (Health - iTestDamage <= 0)
                {
					Invoke("MortalHit", MortalHitDelay);
                }
                else
                {
                    Health -= iTestDamage;
                }
                // Counts the full truncated damage, including any overkill on the lethal hit.
                DamageTaken += iTestDamage;

                UpdateHPLevel();

                FightController.Instance.LogDamage(w.HeroID, iTestDamage);

				if (IsCrit){
					BattleInterface.Instance.ShowDamageLabel(this, MsgType.Crit, "crit " + iTestDamage);
				}
			}

			// Melee, ranged and longsword hits stun after 0.1 s; magic hits do not.
			if (Health > 0 && CurrentState != HeroState.Stun){
				if (w.Type == (int)AttackType.Meele){
					Invoke("Stun", 0.1f);
				}
				else if (w.Type == (int)AttackType.Range){
					Invoke("Stun", 0.1f);
				}
				else if (w.Type == (int)AttackType.Magic){
					Debug.Log("Hit By Magic");
				}
				else if (w.Type == (int)AttackType.LongSword){
					Invoke("Stun", 0.1f);
				}
				
			}

            //Counters
            if (w.OwnerID == 0)
            {
                // Counters record the weapon's raw Damage before crit and defence are applied.
                if (w.Type != (int)AttackType.Magic)
                {
                    FightController.Instance.IncreaseCounter(1, 1f); //Number of attacks
                    FightController.Instance.IncreaseCounter(2, w.Damage); //Attack Damage
                }
                else
                {
                    FightController.Instance.IncreaseCounter(3, w.Damage); //Spell Damage

                }
            }
            if (w.OwnerID != 0)
            {
                if (w.Type != (int)AttackType.Magic)
                {
                    FightController.Instance.IncreaseCounter(4, 1f); //Number of attacks (Deff)

                }
                else
                {
                    FightController.Instance.IncreaseCounter(5, w.Damage); //Spell Damage(Blocked)

                }
            }

            // Arrows are disabled after one hit so they cannot strike again.
            if (w.Type == (int)AttackType.Range){
				w.gameObject.SetActive(false);
			}
		}
	}

	public void UpdateHPLevel(){
		float lvl = Health / MaxHP;
		if (HPLine != null){
			HPLine.SetFill(lvl);
			HPLine.SetOpacity(0.7f);
		}

	}
	
	/// <summary>
	/// Returns 10 when no enemy is set.
	/// </summary>
	public float GetRangeToEnemy(){
		if (CurrentEnemy != null){
			return Mathf.Abs ( transform.localPosition.x - CurrentEnemy.transform.localPosition.x );
		}
		else
			return 10f;
	}
	
	/// <summary>
	/// One fixed step of movement: x toward the attack position, y toward the enemy's line or a
	/// side slot, with the line index updated on arrival.
	/// </summary>
	private void HeroRun(){

		ShiftLine = false;

        tempPosition = transform.localPosition;
		float xShift = 0f;
		
		float yShift = 0f;

		int RunMultiplier = 1;

		bool NeedMove = false;

		// Team 0 must be left of the enemy by at least MinAttackRange; e.g. x 1 against enemy x
		// 2.5 gives a gap of 1.5 < 2.4, so it runs backward (-1).
		if (Direction == 1){
			bool CanHit = false;
			if (transform.localPosition.x < CurrentEnemy.transform.localPosition.x){
				if ( Mathf.Abs( transform.localPosition.x - CurrentEnemy.transform.localPosition.x ) >= MinAttackRange){
					RunMultiplier = 1;
					CanHit = true;
				}
			}

			if (!CanHit)
			{
				RunMultiplier = -1;
				NeedMove = true;
			}
		}
		else if (Direction == -1){
			bool CanHit = false;
			if (transform.localPosition.x > CurrentEnemy.transform.localPosition.x){
				if ( Mathf.Abs( transform.localPosition.x - CurrentEnemy.transform.localPosition.x ) >= MinAttackRange){
					CanHit = true;
					RunMultiplier = -1;
				}
			}

			if (!CanHit)
			{
				RunMultiplier = 1;
				NeedMove = true;

			}
		}

		ReverseRun = NeedMove;
		
		float XDist = Mathf.Abs ( CurrentEnemy.transform.localPosition.x - transform.localPosition.x );
		
		// When the friend returned here is preparing or shooting, this unit moves to a side slot
		// instead of blocking it.
		HeroAI HelpFriend = FightController.Instance.FindFriendOnLine(this, 1f, MinYDist, true);
		bool NeedToMove = false;
		if (HelpFriend != null){
			if (HelpFriend.CurrentState == HeroState.Prepare || HelpFriend.CurrentState == HeroState.Shoot){
				NeedToMove = true;
			}
		}
		
		// The step is 0.1 * Speed per fixed step, e.g. 0.03 units at Speed 0.3; when NeedMove is
		// set it moves even inside attack range.
		if (XDist > AttackRange || NeedMove){
			xShift = 0.1f * Speed * RunMultiplier;
		}
		
		if ( (!CanHitFromThisLine(CurrentEnemy.LineID)) || NeedToMove){
			
			float linePos = FightController.Instance.GetLinePos(CurrentEnemy.LineID);
			// When the enemy is already within this unit's range of its own target, or a friend
			// blocks the way, the goal is offset by sublineShift toward the side this unit
			// approaches from.
			if ( (CurrentEnemy.GetRangeToEnemy() < AttackRange) || NeedToMove){

				
				if (CurrentEnemy.LineID > LineID){
					linePos = FightController.Instance.GetLinePos(CurrentEnemy.LineID) - sublineShift;
				}else if (CurrentEnemy.LineID < LineID){
					linePos = FightController.Instance.GetLinePos(CurrentEnemy.LineID) + sublineShift;
				}else{
					if (decision < 0.5f){
						linePos = FightController.Instance.GetLinePos(CurrentEnemy.LineID) - sublineShift;
					}else{
						linePos = FightController.Instance.GetLinePos(CurrentEnemy.LineID) + sublineShift;
					}
				}
			}

			float curLine = transform.localPosition.y;

			bool EndLineShift = false;
			if ( linePos > curLine){
				// Vertical speed is half the horizontal step, and the last step is clamped so the
				// unit lands exactly on linePos.
				yShift = 0.1f * Speed * 0.5f;
				if (curLine + yShift >= linePos){
					yShift = linePos - curLine;
					EndLineShift = true;
				}
			}else if ( linePos < curLine){
				yShift = -0.1f * Speed * 0.5f;
				if (curLine + yShift <= linePos){
					yShift = linePos - curLine;
					EndLineShift = true;
				}
			}
			
			// LineID switches only when the y move finishes; on the same line, y snaps straight to
			// linePos.
			if (LineID != CurrentEnemy.LineID){
				tempPosition.y += yShift;
				if (EndLineShift)
				{
					LineID = CurrentEnemy.LineID;
					UpdateLine();
				}
			}
			else{
				tempPosition.y = linePos;
			}
			ShiftLine = true;
		}
		
		tempPosition.x += xShift;
		transform.localPosition = tempPosition;
		
		
		// Refreshes the weapon's line and the draw layer after every move.
		UpdateLine();
	}

	public void SetPause(bool value){
		if (value){
            // The guard stops repeated pause calls from overwriting the saved state with Pause.
            if (CurrentState != HeroState.Pause)
            {
                PreviousState = CurrentState;
            }
			CurrentState = HeroState.Pause;
			CurrentAnimation.PauseAnim();
		}
		else{
            
            if (PreviousState == HeroState.Pause)
                PreviousState = HeroState.Wait;
            if (PreviousState == HeroState.Stun)
                CurrentAnimation.UnFreeze();
            // Resume returns to Wait unless the unit was dying or disappearing, and MakeDecision
            // then chooses the real state.
            if (PreviousState != HeroState.Dying && PreviousState != HeroState.Disappear)
            {
                CurrentState = HeroState.Wait;
            }
			CurrentAnimation.ResumeAnim();

			MakeDecision();
		}
	}
	
	void FixedUpdate () {

		if (CurrentState == HeroState.Pause || FightController.BattlePaused)
			return;
		
		if (CurrentState == HeroState.Run){
			HeroRun();
		}
		else if (CurrentState == HeroState.Stun){
			// Knockback arc over progress t in 0..1: x moves StunRange * t and y rises by sin(pi *
			// t) * jump_height, peaking at t = 0.5.
			if (StunRange != 0 && jump_lerp <= 1f){

                float mult = jump_lerp * Mathf.PI;
				float delta = Mathf.Sin (mult) * jump_height;

				tempPosition = transform.localPosition;
				tempPosition.y = JumpInit.y + delta;
				tempPosition.x = JumpInit.x + StunRange * jump_lerp ;
				
				transform.localPosition = tempPosition;				
			}
		}
	}
	
	/// <summary>
	/// Runs StunTime after Stun; if the animation was mid-attack it returns to Prepare, which keeps
	/// IsPrepared so the attack can resume.
	/// </summary>
	public void EndStun(){
		if (CurrentState == HeroState.Stun)
        {
			CurrentAnimation.UnFreeze();
			
			if (CurrentAnimation.State == AnimationState.Prepare || CurrentAnimation.State == AnimationState.Shoot || CurrentAnimation.State == AnimationState.Shoot2){
				CurrentState = HeroState.Prepare;
			}
			else{
				CurrentState = HeroState.Wait;
			}
			
			MakeDecision ();
		}
	}

    public float jump_lerp;
    private float jump_height;
    private float StunRange;

	/// <summary>
	/// The tween created in Stun animates this property by name.
	/// </summary>
	public float Jump{
		get { return jump_lerp;}
		set { jump_lerp = value;}
	}
	
	/// <summary>
	/// AttackCount rises on every shoot start; the release delay scales with animation speed, e.g.
	/// 0.667 s at timeScale 2 becomes 0.333 s.
	/// </summary>
	void AttackStart(){
		AttackCount ++;
		if (Alive){
			if (CurrentState == HeroState.Shoot || CurrentState == HeroState.Prepare){
				
				float SplitTime = ShootTime / CurrentAnimation.HeroAnimation.timeScale;
				
				Invoke( "Attack", SplitTime);
			}
		}
	}
	
	/// <summary>
	/// The hitbox is live for 0.1 s; the int Random.Range excludes its upper bound, so sounds 1 to
	/// 3 are chosen.
	/// </summary>
	void MeeleAttack(){
		if (PhysicalWeapon != null){
			PhysicalWeapon.EnableWeapon();

			Invoke("DisableWeapon", 0.1f);

			if (CurrentHero.BasicClass == 3){
                int r = UnityEngine.Random.Range (1, 4);
				BattleStorage.Instance.PlaySound("DaggerSound" + r);
			}
			else if (CurrentHero.BasicClass == 1){
                int r = UnityEngine.Random.Range (1, 4);
				BattleStorage.Instance.PlaySound("SwordSound" + r);
			}
			else if (CurrentHero.BasicClass == 2){
                int r = UnityEngine.Random.Range (1, 4);
				BattleStorage.Instance.PlaySound("AxeSound" + r);
			}
		}
	}
	
	void LongSwordAttack(){
		Debug.Log ("Longsword attack");
		if (PhysicalWeapon != null){
			PhysicalWeapon.EnableWeapon();
			
			Invoke("DisableWeapon", 0.1f);
		}
	}
	
	/// <summary>
	/// Checks pause, life and fight end again, because it runs after a delay set in AttackStart.
	/// </summary>
	void Attack(){
		if (FightController.BattlePaused)
			return;
		if (Alive && !FightController.Instance.IsFinished()){
			if (TypeOfAttack == AttackType.Range){
				
				RangeAttack();
			}
			else if (TypeOfAttack == AttackType.Meele){
				MeeleAttack();
				return;
			}
			else if (TypeOfAttack == AttackType.LongSword){
				LongSwordAttack();
				return;
			}
			else if (TypeOfAttack == AttackType.Magic){
				MagicAttack();
			}
		}
	}
	
	void DisableWeapon(){
		if (PhysicalWeapon != null){
			PhysicalWeapon.DisableWeapon();
		}
	}
	
	void MagicAttack(){
		
		if (WeaponObject != null && WeaponPlace != null){
			// The ball spawns at the weapon place with z forced to 0; it aims at the enemy plus
			// the correction, or along a zero vector when there is no enemy.
			GameObject arr = (GameObject)Instantiate( WeaponObject, WeaponPlace.transform.position, WeaponObject.transform.localRotation);
			arr.transform.position = new Vector3( WeaponPlace.transform.position.x, 
			                                    WeaponPlace.transform.position.y,
			                                    0f);
			arr.transform.localScale = WeaponObject.transform.localScale;


			arr.GetComponent<Weapon>().SetStats(HeroWeaponStats);

			Vector2 target = Vector2.zero;
			
			if (CurrentEnemy != null){
				Vector2 targetVector = new Vector2( CurrentEnemy.transform.position.x,
				                                   CurrentEnemy.transform.position.y);

				targetVector.x += RangeTargetCorrection.x - WeaponPlace.transform.position.x;
				targetVector.y += RangeTargetCorrection.y - WeaponPlace.transform.position.y;
				
				targetVector.Normalize();
				target = targetVector;
			}
			
			float DirectionFixer = 1f;
			if (TeamID == 0){
				DirectionFixer = 1;
			}
			else{
				DirectionFixer = -1;
			}
			
			arr.GetComponent<MagicBall>().SetParameters(DirectionFixer, target, 2f);
			arr.GetComponent<MagicBall>().SetOwner(TeamID, ID);
		}
	}
	
	void RangeAttack(){

		if (WeaponObject != null && WeaponPlace != null){
            // Range(1, 3) yields 1 or 2.
            int r = UnityEngine.Random.Range (1, 3);
			BattleStorage.Instance.PlaySound("ArcherSound"+ r);
			
			GameObject arr = (GameObject)Instantiate( WeaponObject, WeaponPlace.transform.position, WeaponObject.transform.localRotation);
			arr.transform.position = new Vector3( WeaponPlace.transform.position.x, 
			                                    WeaponPlace.transform.position.y,
			                                    0f);
			arr.transform.localScale = WeaponObject.transform.localScale;
			
			
			

			arr.GetComponent<Weapon>().SetStats(HeroWeaponStats);

			Vector2 target = Vector2.zero;
			
			float angle = 0f;
			
			if (CurrentEnemy != null){
				Vector2 targetVector = new Vector2( CurrentEnemy.transform.position.x,
				                                   CurrentEnemy.transform.position.y);
				
				// Arrows aim from the unit's own position, not from the weapon place.
				targetVector.x -= transform.position.x;
				targetVector.y -= transform.position.y;
				
				targetVector.Normalize();
				target = targetVector;
				
				// Vector2.Angle is unsigned: aiming right (1,0) gives 90 for team 0, and aiming
				// left (-1,0) for the other team gives 90 + 180 = 270.
				if (Direction == 1){
					angle = Vector2.Angle(Vector2.down, targetVector);
				}
				else{
					angle = Vector2.Angle(-targetVector, Vector2.down);
					angle += 180;
				}
			}
			
			float DirectionFixer = 1f;
			if (TeamID == 0){
				DirectionFixer = 1;
				Quaternion temp = Quaternion.identity;
				temp.eulerAngles = new Vector3(0, 0, angle);
				arr.transform.localRotation = temp;
			}
			else{
				DirectionFixer = -1;
				Quaternion temp = Quaternion.identity;
				temp.eulerAngles = new Vector3(0, 0, angle);
				arr.transform.localRotation = temp;
			}
			
			arr.GetComponent<Arrow>().SetParameters(DirectionFixer, target, 2f);
			arr.GetComponent<Arrow>().SetOwner(TeamID, ID);
		}
	}
	
	/// <summary>
	/// Sets the animation only when it differs, so a running clip is not restarted; Stun leaves the
	/// frozen animation alone.
	/// </summary>
	void MakeAction(){
		
		if (CurrentState == HeroState.Pause || FightController.BattlePaused)
			return;
		
		switch (CurrentState){
		case HeroState.Wait:
			if (CurrentAnimation.State != AnimationState.Wait){
				CurrentAnimation.SetState(AnimationState.Wait);
			}
			break;
		case HeroState.Run:
			if (CurrentAnimation.State != AnimationState.Run){
				CurrentAnimation.SetState(AnimationState.Run);
			}
			break;
		case HeroState.Shoot:
			if (ShootType == 0){
				if (CurrentAnimation.State != AnimationState.Shoot){
					CurrentAnimation.SetState(AnimationState.Shoot);
				}
			}else if (ShootType == 1){
				if (CurrentAnimation.State != AnimationState.Shoot2){
					CurrentAnimation.SetState(AnimationState.Shoot2);
				}
			}
			break;
		case HeroState.Prepare:
			if (CurrentAnimation.State != AnimationState.Prepare){
				CurrentAnimation.SetState(AnimationState.Prepare);
			}
			break;
		case HeroState.Dying:
			if (CurrentAnimation.State != AnimationState.Death){
				CurrentAnimation.SetState(AnimationState.Death);
			}
			break;
		case HeroState.Disappear:
			if (CurrentAnimation.State != AnimationState.Disappear){
				CurrentAnimation.SetState(AnimationState.Disappear);
			}
			break;
		case HeroState.Stun:
			break;
		}
	}
	
	void PrepareFinished(){
		IsPrepared = true;
		MakeDecision();
	}

	private bool CanHitFromThisLine(int lineID){

		if (TypeOfAttack == AttackType.Magic){
			if ( Mathf.Abs( LineID - lineID ) <= 1 ){
				return true;
			}
		}
		else if (lineID == LineID){
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Exits early before the fight starts, while paused or after the fight ends; otherwise it
	/// picks the next state from health, target, range and line.
	/// </summary>
	void MakeDecision(){
		if (!FightController.FightStarted){
			return;
		}
		
		if(CurrentState == HeroState.Pause)
			return;
		
		if (FightController.Instance.IsFinished()){
			return;
		}

		if (FightController.BattlePaused)
			return;
		
		if (Health > 0){
			
			if (CurrentState != HeroState.Stun){
				bool FoundEnemy = LookForEnemy();
				
				if (FoundEnemy){
					//Check if enemy is in Range
					if (isInAtackRange(CurrentEnemy) && CanHitFromThisLine(CurrentEnemy.LineID)){
						// Run or Wait moves to Prepare with IsPrepared cleared; Prepare moves to
						// Shoot only after the prepare animation reports ready, and Shoot stays
						// put while the enemy stays reachable.
						if (CurrentState == HeroState.Run || CurrentState == HeroState.Wait){
							if (CurrentState != HeroState.Prepare){
								
								IsPrepared = false;
							}
							CurrentState = HeroState.Prepare;
							
							
						}
						else if (CurrentState == HeroState.Prepare){
							if (IsPrepared){
								if (TypeOfAttack != AttackType.Range){
									ShootType = 0;
								}else{
									ShootType = 1;
								}
								
								CurrentState = HeroState.Shoot;
							}
						}
					}
					else{
						// Out of range, on an unreachable line, or with ReverseRun set, the unit
						// runs.
						CurrentState = HeroState.Run;
					}
				}
				else{
					CurrentState = HeroState.Wait;
				}
			}
			
		}
		else{
			
			// Death is processed only outside a stun; Alive flips once, any pending Attack is
			// cancelled, and the body collider is turned off so no more hits land.
			if ( CurrentState != HeroState.Stun){
				
				if (Alive){
					Alive = false;
					CancelInvoke("Attack");
					
					CurrentState = HeroState.Dying;
					if (CurrentHero.BasicClass == 4){
                        int r = UnityEngine.Random.Range (1, 3);
						BattleStorage.Instance.PlaySound("DeathFemale" + r);
					}else{
                        int r = UnityEngine.Random.Range (1, 4);
						BattleStorage.Instance.PlaySound("DeathMale" + r);
					}
					
					BoxCollider2D BodyCollider = GetComponentInChildren<BoxCollider2D>();
					if (BodyCollider != null){
						BodyCollider.enabled = false;
					}
				}
			}
		}
		
		MakeAction();
	}

	private float LastStunTime;

	/// <summary>
	/// Ignored while already stunned or within StunTime of the last stun; team 0 is pushed toward
	/// -x, e.g. at x -6 the target -8 is past -7, so StunRange is 0 and there is no knockback.
	/// </summary>
	void Stun(){
		
		if (CurrentState != HeroState.Stun ){
			if (Time.time - LastStunTime > StunTime){
				LastStunTime = Time.time;
				if (Alive){
					if (CurrentAnimation.CurrentClass == 5){
						Debug.Log("Start Stun" + Time.time);
					}
					if (TeamID == 0){
						if (transform.localPosition.x - RejectionRange > LeftBound){
							StunRange = -RejectionRange;
						}
						else{
							StunRange = 0f;
						}
					}else{
						
						if (transform.localPosition.x + RejectionRange < RightBound){
							StunRange = RejectionRange;
						}
						else{
							StunRange = 0f;
						}
					}

					Jump = 0f;
					
					CurrentState = HeroState.Stun;
					CurrentAnimation.FreezeAnim();
					JumpInit = gameObject.transform.localPosition;
					
					if (StunRange != 0f){
						GoTweenConfig config = new GoTweenConfig();
						config.floatProp("Jump", 1f);
						config.setEaseType(GoEaseType.Linear);
						
						// Drives Jump from 0 to 1 linearly over StunTime, finishing when EndStun
						// is invoked.
						GoTween tween = Go.to(this, StunTime, config);
					}
					Invoke("EndStun", StunTime);
				}
			}
			
		}
	}
	
	/// <summary>
	/// The spell hooks forward to the animation; each End method unfreezes it.
	/// </summary>
	public void StartLighting(){
		CurrentAnimation.LightingSpell();
	}
	
	public void EndLighting(){
		CurrentAnimation.UnFreeze();
	}
	
	public void StartArrowWall(){
		CurrentAnimation.ArrowSpell();
	}
	
	public void EndArrowWall(){
		CurrentAnimation.UnFreeze();
	}
	
	public void StartFreeze(){
		CurrentAnimation.FreezeSpell();
	}
	
	public void EndFreeze(){
		CurrentAnimation.UnFreeze();
	}
	
	public void AfterDeath(){
	}
	
	/// <summary>
	/// Returns false whenever the last HeroRun set ReverseRun, however close the enemy is.
	/// </summary>
	public bool isInAtackRange(HeroAI hero){
		float range = Mathf.Abs(hero.transform.localPosition.x - transform.localPosition.x);
		if (!ReverseRun){
			if((range <= AttackRange)){
			return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Only a living enemy replaces CurrentEnemy; on failure the old reference is kept and false is
	/// returned.
	/// </summary>
	private bool LookForEnemy(){
		HeroAI EnemyHero = FightController.Instance.FindClosestEnemy(this);
		if (EnemyHero != null){
			if (EnemyHero.Alive){
				CurrentEnemy = EnemyHero;
				TargetLine = EnemyHero.LineID;
				
				return true;
			}
		}
		return false;
	}
}
