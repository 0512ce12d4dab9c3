/*
 * Runs the battle screen's interface: it builds the background, lays out hero profile cards, shows
 * floating labels and health lines, and drives both sides' spells from two shared magic pools.
 * UpdateSkills is the hub. It converts the player's pool (counter 4) into fill levels on each
 * skill button. In PVP battles it also converts the enemy's pool (counter 1) into fills, and fires
 * the enemy's chosen spell once that spell is fully paid for. SpellBegin and EnemySpellBegin spend
 * the pool and pass the spell to RandomAttack. RandomAttack picks targets and starts one staggered
 * InitSpell coroutine per target, and each of those spawns the spell object on its hero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System.Reflection;
using Stores;

/// <summary>
/// Tracks one enemy spell between casts; fill is the enemy pool divided by SpellPrice, so 1 or more
/// means the spell can be paid for.
/// </summary>
public class SpellStatus {
	public int ID;
	public float fill;
    public int SpellPrice;
}
public class BattleInterface:MonoBehaviour {
	/// <summary>
	/// Set only by the first instance to run Awake; a later instance leaves it unchanged and skips
	/// all of Awake's setup.
	/// </summary>
	public static BattleInterface Instance = null;
	private UnityEngine.AsyncOperation SceneLoadingProgress;
    public GameObject Background1Prefab;
    public GameObject Background2Prefab;

    public GameObject FriendProfilePrefab;
    public GameObject EnemyProfilePrefab;
    public GameObject CharacterPanel;

    /// <summary>
    /// Each list's count at the moment a profile is added decides that card's horizontal slot, so
    /// cards are laid out in the order AddProfile is called.
    /// </summary>
    public List<BattleProfile> FriendlyProfiles = new List<BattleProfile>();
    public List<BattleProfile> EnemyProfiles = new List<BattleProfile>();

    public ColorBar HPBar1;
    public ColorBar HPBar2;

    public List<BattleIcon> HeroIcons = new List<BattleIcon>();

    /// <summary>
    /// Filled from HeroIcons in Awake; when two icons share a BasicClass, only the first one is
    /// kept.
    /// </summary>
    public Dictionary<int, BattleIcon> IconsDictionary = new Dictionary<int, BattleIcon>();

    
    /// <summary>
    /// Friendly cards start at the left position and step right by ProfileOffset; enemy cards start
    /// at the right position and step left.
    /// </summary>
    private Vector2 LeftProfilePos = new Vector2(-8.5f, 0);
    private Vector2 RightProfilePos = new Vector2(750, 0);
    private float ProfileOffset = 65;
    private float SpellDistance = 9;

    private GameObject SpellPrefab;
    public GameObject SpellHint;
    public GameObject HelpPoint;
    public GameObject TargetArea;
    public float ButtonPressTime = 0;
    private MagicSkillStat CurrentMagic;
    private MagicSkillStat EnemyMagic;
    public List<MagicSkill> SkillList = new List<MagicSkill>();
    /// <summary>
    /// Keyed by spell ID; rebuilt by LoadEnemySpells and used only in PVP battles.
    /// </summary>
    public Dictionary<int, SpellStatus> EnemySkills = new Dictionary<int,SpellStatus>();
    private GameObject CurrentSpell;
    private bool SpellPrepared = false;
    private bool SpellReady = false;

    private bool FollowEnemy = false;
    private Vector2 SpellCastPosition;
    private Vector2 GroundPosition = new Vector2(0,-2.78f);

    public HeroAI SelectedEnemy;
    public Text Hp1Status;
    public Text Hp2Status;
    public Text Player1Label;
    public Text Player2Label;

    public GameObject InfoLabelPrefab;
    public GameObject InfoLabel3D;
    public GameObject MissLabel;
    public GameObject MessageParent;
    public GameObject HealthLinePrefab;

    private string LogText = "";
    /// <summary>
    /// The key of the enemy spell that is waiting to be cast; only this spell can trigger an enemy
    /// cast in UpdateSkills.
    /// </summary>
    private int NextEnemySkillID = 1;
    /// <summary>
    /// A fill of 1 means the pool holds at least the full activation price.
    /// </summary>
    private float MinCastFill = 1f;

    public Color CritColor1;
    public Color CritColor2;

    /// <summary>
    /// These are static, so they would carry over from one battle to the next; Start resets them.
    /// </summary>
    public static bool HasFilledSkill = false;
    public static bool EnemyCanCast = false;

    public static float BattleBeginTime = 0;

    public int MyAttacks = 0;
    public int EnemyAttacks = 0;

    public Vector2 SpellPosition {
        get { return SpellCastPosition;}
        set { SpellCastPosition = value;}
    }

    public bool IsReady {
        get { return SpellReady;}
        set { SpellReady = value;}
    }

    public Transform BackgroundRoot;

    private bool TutorialPassed = false;
	/// <summary>
	/// Records the battle start time, which UpdateSkills uses for its three-second tutorial delay.
	/// Hides the shared interface, indexes the hero icons, and picks background 2 for clan or
	/// league PVP and background 1 otherwise.
	/// </summary>
	void Awake() {
        if (Instance == null) {
            Instance = this;
            BattleBeginTime = Time.time;
            if (StaticContent.Instance != null){
                StaticContent.Instance.ShowInterface(false);
            }
            LoadBattleIcons();
            if (MainController.CurrentBattle == BattleType.PVPClan || MainController.CurrentBattle == BattleType.PVPLeague) {
                CreateBackground(2);
            } else {
                CreateBackground(1);
            }
        }
	}

	/// <summary>
	/// In PVP, the enemy spells must be loaded before DecideEnemySkill runs, because it draws from
	/// EnemySkills. UpdateSkills then sets the first fill levels.
	/// </summary>
	void Start () {
        MainController.InBattle = true;
        HasFilledSkill = false;
        EnemyCanCast = false;

        if (MainController.CurrentBattle == BattleType.PVPClan || MainController.CurrentBattle == BattleType.PVPLeague) {
            LoadEnemySpells();
            DecideEnemySkill();
        }
        LoadIcons();
        UpdateSkills();

        BattleStorage.Instance.SetMusicVolume(MainController.MusicVolume);
	}

    /// <summary>
    /// Any id other than 1 selects the second background. The instance is parented under
    /// BackgroundRoot and given the prefab's own scale.
    /// </summary>
    public void CreateBackground(int id) {
        GameObject prefab = Background1Prefab;
        if (id == 1) {
            prefab = Background1Prefab;
        } else {
            prefab = Background2Prefab;
        }
        GameObject bg = (GameObject)GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        bg.transform.SetParent(BackgroundRoot);
        bg.transform.localScale = prefab.transform.localScale;
    }

	void FixedUpdate () {

	}

    /// <summary>
    /// Every enemy spell starts empty at fill 0. Dictionary.Add throws if two spells report the
    /// same ID.
    /// </summary>
    private void LoadEnemySpells() {
        EnemySkills = new Dictionary<int,SpellStatus>();
        Dictionary<int, MagicSkillStat> spells = BalanceController.Instance.getEnemyMagic();
        foreach (KeyValuePair<int, MagicSkillStat> pair in spells) {
            SpellStatus status = new SpellStatus();
            
            status.ID = pair.Value.ID;
            status.SpellPrice = pair.Value.ActivationPrice;
            status.fill = 0f;

            EnemySkills.Add(status.ID, status);
        }
    }
    
    public void SetPlayerName(string n) {
        Player1Label.text = n;
    }

    public void SetEnemyName(string n) {
        Player2Label.text = n;
    }

    /// <summary>
    /// Run once from Awake, before any lookup through GetHeroIcon.
    /// </summary>
    private void LoadBattleIcons() {
        foreach (BattleIcon i in HeroIcons) {
            if (!IconsDictionary.ContainsKey(i.BasicClass)) {
                IconsDictionary.Add(i.BasicClass, i);
            }
        }
    }

    public BattleIcon GetHeroIcon(int basic_class) {
        if (IconsDictionary.ContainsKey(basic_class)) {
            return IconsDictionary[basic_class];
        }
        return null;
    }

    /// <summary>
    /// Moves the origin from the bottom-left corner to the screen centre. On a 1920×1080 screen the
    /// point (960, 540) becomes (0, 0).
    /// </summary>
    private Vector2 ScreenPosToCanvas(Vector3 pos) {
        float x = pos.x - Screen.width * 0.5f;
        float y = pos.y - Screen.height * 0.5f;
        return new Vector2(x, y);
    }

    /// <summary>
    /// Projects through the battle camera to pixels, then centres the result as above.
    /// </summary>
    private Vector2 WorldPosToCanvas(Vector3 pos) {
        Vector3 sp = FightController.CurrentCamera.WorldToScreenPoint(pos);
        return ScreenPosToCanvas(sp);
    }

    /// <summary>
    /// Crits use InfoLabelPrefab, tinted by the hero's team (CritColor1 for team 0); every other
    /// type uses MissLabel. The label is parented to MessageParent and raised 150 units above the
    /// hero's projected point.
    /// </summary>
    public void ShowDamageLabel(HeroAI hero, MsgType type, string text) {
        Vector2 currentPos = WorldPosToCanvas(hero.transform.position);
        GameObject go = null;
        
        if (type == MsgType.Crit) {
            go = (GameObject)GameObject.Instantiate(InfoLabelPrefab, currentPos, Quaternion.identity);
            go.GetComponent<DamageLabel>().SetText(text);
            if (hero.TeamID == 0) {
                go.GetComponent<DamageLabel>().SetColor(CritColor1);
            } else {
                go.GetComponent<DamageLabel>().SetColor(CritColor2);
            }
        } else {
            go = (GameObject)GameObject.Instantiate(MissLabel, currentPos, Quaternion.identity);
            go.GetComponent<DamageLabel>().SetText(text);
        }
        go.GetComponent<DamageLabel>().currentType = type;

        if (go != null) {
            go.transform.SetParent(MessageParent.transform);
            go.transform.localPosition = currentPos + new Vector2(0, 150);
            go.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Attaches a static label showing the hero's ID to the hero itself, 4 units above its origin.
    /// The label follows the hero and does not float away, because dynamic is false.
    /// </summary>
    public void ShowIDLabel(HeroAI hero) {
        Vector2 currentPos = hero.transform.position;
        GameObject go = (GameObject)GameObject.Instantiate(InfoLabel3D, currentPos, Quaternion.identity);
        go.GetComponent<DamageLabel>().SetText(hero.ID.ToString());
        go.GetComponent<DamageLabel>().dynamic = false;
        go.GetComponent<DamageLabel>().SetColor(Color.green);
        go.transform.SetParent(hero.transform);
        go.transform.localPosition = new Vector2(0, 4);
        go.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The bar is parented 3.5 units above the hero. It is returned so the caller can keep a
    /// reference to it.
    /// </summary>
    public GameObject ShowHPLine(HeroAI hero) {
        Vector2 currentPos = hero.transform.position;
        GameObject go = (GameObject)GameObject.Instantiate(HealthLinePrefab, currentPos, Quaternion.identity);
        go.transform.SetParent(hero.transform);
        go.transform.localPosition = new Vector2(0, 3.5f);
        return go;
    }

    /// <summary>
    /// Raycasts the UI under the mouse and returns the screen position of the first hit named
    /// "CastArea", or zero if nothing by that name is under the pointer.
    /// </summary>
    private Vector3 GetPointOnScreen() {
        PointerEventData Pointer = new PointerEventData(EventSystem.current);
        Pointer.position = Input.mousePosition;
        List<RaycastResult> uiRaycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(Pointer, uiRaycastResults);
        foreach (RaycastResult res in uiRaycastResults) {
            if (res.gameObject.name == "CastArea") {
                return res.screenPosition;
            }
        }
        return Vector3.zero;
    }

    //классом магии, обращение к картинкам
    public void LoadIcons() {
        // A skill that hits one target uses sprite variant 0, and any other target count uses
        // variant 1.
        foreach (MagicSkill s in SkillList) {
            MagicSkillStat stat = BalanceController.GetMagicStat(s.ID);
            Sprite sprite;
            if (stat.TargetNumber == 1) {
                sprite = BattleStorage.Instance.GetSkillSprite(stat.ID, 0);
            } else {
                sprite = BattleStorage.Instance.GetSkillSprite(stat.ID, 1);
            }
            Image image = s.gameObject.GetComponent<Image>();
            image.sprite = sprite;
            image.SetNativeSize();
            // Skill 3 is shifted sideways by a different amount for each variant after
            // SetNativeSize resizes the image.
            if (s.ID == 3) {
                Vector3 currentPos = image.gameObject.transform.localPosition;
                if (stat.TargetNumber == 1) {
                    currentPos.x = -380.4f;
                } else {
                    currentPos.x = -375.2f;
                }
                image.gameObject.transform.localPosition = currentPos;
            }
        }
    }

    public void UpdateSkills() {
        foreach (MagicSkill s in SkillList) {
            if (s.GetSkillStat() != null) {
                FightCounter counter = FightController.Instance.getCounter(4);
                // Example: a pool of 50 and a price of 100 gives a fill of 0.5. A fill of 1 or
                // more sets HasFilledSkill, and nothing here clears it again.
                float value = counter.Amount / s.GetSkillStat().ActivationPrice;
                s.SetFill(value);
                if (value >= 1f)
                    HasFilledSkill = true;
            }
        }
        // Tutorial step 6 starts only once, while step 5 is active, at least three seconds into
        // the battle, and after some skill has filled.
        if (HasFilledSkill && TutorialController.InProgress && !TutorialPassed && Time.time - BattleBeginTime >= 3f && TutorialController.Step == 5) {
            TutorialPassed = true;
            TutorialController.Instance.BeginStep(6);
        }

        if (MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.PVPClan) {
            bool all_ready = false;
            foreach (KeyValuePair<int, SpellStatus> pair in EnemySkills) {

                FightCounter counter = FightController.Instance.getCounter(1);
                float value = counter.Amount / pair.Value.SpellPrice;

                pair.Value.fill = value;
                // Every enemy spell's fill is refreshed, but only the spell picked by
                // DecideEnemySkill can make all_ready true.
                if (value >= MinCastFill && NextEnemySkillID == pair.Value.ID) {
                    all_ready = true;
                }
            }

            // EnemyCanCast is recomputed on every call, so it is true only while the chosen enemy
            // spell is fully funded.
            EnemyCanCast = all_ready;
            if (EnemyCanCast) {
                InvokeEnemyMagic();
            }
        }
    }

    /// <summary>
    /// Checks the chosen spell's fill again before spending. After a cast it immediately draws the
    /// next spell, so one funded spell is cast at most once per call.
    /// </summary>
    public void InvokeEnemyMagic() {
        if (EnemySkills.ContainsKey(NextEnemySkillID)) {
            SpellStatus magic = EnemySkills[NextEnemySkillID];
            if (magic.fill >= MinCastFill) {
                int id = NextEnemySkillID;
                Debug.Log("Enemy Prepare For Cast" + NextEnemySkillID);

                FightCounter counter = FightController.Instance.getCounter(1);
                MagicSkillStat stat = BalanceController.GetEnemyMagicStat(id);

                EnemySpellBegin(stat);
                DecideEnemySkill();
            }
        }
    }

    public void DecideEnemySkill() {
        if (EnemySkills.Count > 0) {
            // Draws a key between 1 and Count inclusive; with three enemy spells it picks 1, 2 or
            // 3, and the indexer then reads that key from EnemySkills.
            int random = UnityEngine.Random.Range(1, EnemySkills.Count+1);
            SpellStatus status = EnemySkills[random];
            NextEnemySkillID = status.ID;
        }
    }

    /// <summary>
    /// Records the chosen magic even if the cast fails. Only when counter 4 covers the price is the
    /// pool spent and the spell sent to RandomAttack. A successful cast also completes tutorial
    /// step 6.
    /// </summary>
    public void SpellBegin(MagicSkillStat magic_stat) {
        CurrentMagic = magic_stat;

        FightCounter counter = FightController.Instance.getCounter(4);
        if (counter.Amount >= magic_stat.ActivationPrice) {
            FightController.Instance.SpendMagic(4, magic_stat.ActivationPrice);
            RandomAttack(magic_stat, true);
            Debug.Log("Skill casted: " + magic_stat.Name);
            if (TutorialController.InProgress && TutorialController.Step == 6) {
                TutorialController.Instance.FinishStep(6);
            }
        }
    }

    /// <summary>
    /// Mirrors SpellBegin for the enemy, paying from counter 1.
    /// </summary>
    public void EnemySpellBegin(MagicSkillStat magic_stat) {
        EnemyMagic = magic_stat;

        FightCounter counter = FightController.Instance.getCounter(1);
        if (counter.Amount >= magic_stat.ActivationPrice) {
            FightController.Instance.SpendMagic(1, magic_stat.ActivationPrice);
            RandomAttack(magic_stat, false);
            Debug.Log("Enemy skill casted: " + magic_stat.Name);
        }
    }

    /// <summary>
    /// For the player, harmful spells go to getRandomEnemy and positive ones to GetFriendTargets.
    /// For the enemy the two sides are swapped, so its positive spells land on its own heroes.
    /// </summary>
    public void RandomAttack(MagicSkillStat magic_stat, bool myattack) {
        int target_amount = magic_stat.TargetNumber;
        List<HeroAI> Enemies = new List<HeroAI>();
        if (myattack) {
            if (!magic_stat.Positive) {
                Enemies = FightController.Instance.getRandomEnemy(target_amount);
            } else {
                Enemies = FightController.Instance.GetFriendTargets(target_amount);
            }
        } else {
            if (!magic_stat.Positive) {
                Enemies = FightController.Instance.GetFriendTargets(target_amount);
            } else {
                Enemies = FightController.Instance.getRandomEnemy(target_amount);
            }
        }
        // Each non-null target's cast is delayed 0.2 s more than the one before. With three
        // targets the spells appear at 0, 0.2 and 0.4 seconds.
        float spawn_delay = 0f;
        foreach (HeroAI h in Enemies) {
            if (h != null) {
                FollowEnemy = true;
                SpellPrefab = BattleStorage.Instance.GetSpell(magic_stat.ID);
                SpellInput si = new SpellInput();
                si.SpellPrefab = SpellPrefab;
                si.targetEnemy = h;
                si.delay = spawn_delay;
                si.Cost = magic_stat.ActivationPrice;
                si.Magic = magic_stat;
                
                if (myattack) {
                    si.PlayerAttack = true;
                } else {
                    si.PlayerAttack = false;
                }

                spawn_delay += 0.2f;
                // The coroutine is started by name, so renaming InitSpell would break this call
                // without any compile error.
                StartCoroutine("InitSpell", si);
            }
        }
    }

    /// <summary>
    /// Waits for the staggered delay, casts, then clears both preparation flags.
    /// </summary>
    public IEnumerator InitSpell(SpellInput SpellInfo) {
        yield return new WaitForSeconds(SpellInfo.delay);
        CastSpell(SpellInfo);
        SpellPrepared = false;
        SpellReady = false;
    }

    /// <summary>
    /// The spell object is spawned directly at the target's position. Its stat, its target point
    /// and its target hero are set on the MagicSpell component. Any sound on the spell follows the
    /// sound volume setting.
    /// </summary>
    public void CastSpell(SpellInput SpellInfo) {
        Vector2 spell_trajectory_point = SpellInfo.targetEnemy.transform.position;
        Vector2 spell_hit_point = spell_trajectory_point;
        Vector2 spell_spawn_point = spell_trajectory_point;
        CurrentSpell = (GameObject)GameObject.Instantiate(SpellInfo.SpellPrefab, spell_spawn_point, Quaternion.identity);

        MagicSpell magic_spell = CurrentSpell.GetComponent<MagicSpell>();
        magic_spell.SetMagicStat(SpellInfo.Magic);
        
        AudioSource source = CurrentSpell.GetComponent<AudioSource>();
        if (source != null) {
            source.volume = MainController.SoundVolume;
        }

        magic_spell.SetTarget(spell_hit_point);
        magic_spell.SetTargetHero(SpellInfo.targetEnemy);
    }

    /// <summary>
    /// Copies the hero's hit count, damage dealt and taken, and remaining health into a statistic,
    /// and files it under the hero's team.
    /// </summary>
    public void AddBattleLog(HeroAI hero) {
        Hero profile = hero.GetHeroProfile();
        BattleStatistic stat = new BattleStatistic();
        stat.hero = profile;
        stat.Hits = hero.AttackCount;
        stat.Damage = hero.DamageDeal;
        stat.DamageTaken = hero.DamageTaken;
        stat.HealthLeft = hero.Health;
        stat.TeamID = hero.TeamID;
        BattleController.Instance.AddAnalytic(stat, hero.TeamID);
    }

    /// <summary>
    /// Appends to LogText, which ShowLog prints.
    /// </summary>
    public void AddPlayerLog() {
        LogText += "\n Player Spell Damage: " + FightController.Instance.PlayerDamageDeal;
    }

    public void ShowLog() {
        Debug.Log(LogText);
    }

    /// <summary>
    /// The source has the same x as the target, so the direction is straight up or down. Example:
    /// SpellPosition.y = 5 and target (2, 0) give source (2, 5) and distance 7.78, so the point
    /// returned is (2, -2.78), on the ground line.
    /// </summary>
    private Vector2 GetSpellTarget(Vector2 user_target) {
        Vector2 source = GetSpellSource(user_target);
        float dist_y = Mathf.Abs(source.y - GroundPosition.y);

        Vector2 trajectory = user_target - source;
        trajectory.Normalize();

        Vector2 way = source + trajectory * dist_y;
        return way;
    }

    private Vector2 GetSpellSource(Vector2 input) {
        return new Vector2(input.x, SpellPosition.y);
    }

    public void AddProfile(HeroAI hero) {

        if (hero != null) {
            if (hero.TeamID == 0) {
                Vector2 currentPos = LeftProfilePos;
                // Example: the third friendly card (Count 2) sits at x = -8.5 + 2 × 65 = 121.5.
                currentPos.x += FriendlyProfiles.Count * ProfileOffset;
                GameObject go = (GameObject)GameObject.Instantiate(FriendProfilePrefab, currentPos, Quaternion.identity);
                go.transform.SetParent(CharacterPanel.transform);
                go.transform.localPosition = currentPos;
                go.transform.localScale = FriendProfilePrefab.transform.localScale;
                BattleProfile profile = go.GetComponent<BattleProfile>();

                profile.SetHero(hero);
                FriendlyProfiles.Add(profile);
            } else {

                Vector2 currentPos = RightProfilePos;
                // The second enemy card sits at x = 750 - 65 = 685. The 180° turn about the Y axis
                // mirrors the card to face the friendly side.
                currentPos.x -= EnemyProfiles.Count * ProfileOffset;
                Quaternion rotation = Quaternion.identity;
                rotation.eulerAngles = new Vector3(0, 180, 0);
                GameObject go = (GameObject)GameObject.Instantiate(EnemyProfilePrefab, currentPos, rotation);

                go.transform.SetParent(CharacterPanel.transform);
                go.transform.localPosition = currentPos;
                go.transform.localScale = EnemyProfilePrefab.transform.localScale;
                BattleProfile profile = go.GetComponent<BattleProfile>();

                profile.SetHero(hero);

                EnemyProfiles.Add(profile);
            }
        }
    }

    /// <summary>
    /// The bar ratios are read before HP is clamped at zero; the clamped values are the ones used
    /// for the "current/initial" text. After that, every profile card refreshes itself.
    /// </summary>
    public void UpdateUI() {
        float p1 = (FightController.FriendHP / FightController.FriendHPInitial);
        HPBar1.SetProgress(p1);

        float p2 = (FightController.EnemyHP / FightController.EnemyHPInitial);
        HPBar2.SetProgress(p2);

        if (FightController.FriendHP < 0) {
            FightController.FriendHP = 0;
        }
        if (FightController.EnemyHP < 0) {
            FightController.EnemyHP = 0;
        }

        Hp1Status.text = "" + (int)FightController.FriendHP + "/" + (int)FightController.FriendHPInitial;
        Hp2Status.text = "" + (int)FightController.EnemyHP + "/" + (int)FightController.EnemyHPInitial;
        
        foreach (BattleProfile bp in FriendlyProfiles) {
            bp.UpdateInfo();
        }
        foreach (BattleProfile bp in EnemyProfiles) {
            bp.UpdateInfo();
        }
    }

    public void ToMainScene() {
        StartCoroutine("UnloadBattleScene");
    }

    /// <summary>
    /// Logs with code 2 and waits until the end of the frame. It then unloads the battle scene,
    /// frees unused assets, and asks MainController to open the main scene.
    /// </summary>
    public IEnumerator UnloadBattleScene() {
        ServerController.Instance.SendLog(2, "Battle Scene Unloading");
        yield return new WaitForEndOfFrame();
        SceneManager.UnloadScene("battle");
        Resources.UnloadUnusedAssets();
        MainController.Instance.OpenMainScene();
    }

    /// <summary>
    /// Prints the progress value only while a load operation is held and has not finished.
    /// </summary>
    public void UpdateLoading() {
        if (SceneLoadingProgress != null && !SceneLoadingProgress.isDone) {
            Debug.Log(SceneLoadingProgress.progress);
        }
    }

    /// <summary>
    /// Leaves the battle only when a MainController instance exists; otherwise it does nothing.
    /// </summary>
    public void CloseBattle() {
        if (MainController.Instance != null) {
            
            ToMainScene();
        }
    }

    /// <summary>
    /// Holds everything one staggered cast needs while it waits inside the InitSpell coroutine.
    /// </summary>
    public class SpellInput {
        public GameObject SpellPrefab;
        public HeroAI targetEnemy;
        public float delay;
        public bool PlayerAttack = true;
        public int Cost;
        public MagicSkillStat Magic;
    }
}
