/*
 * Start runs in a fixed order: it first registers the battle scene's builder and then passes every
 * script's scene values to Engine.SceneValues, and only after that builds the camera, the event
 * system, the canvas with its panels and windows, the map, the controllers and the tutorial
 * windows. Most groups are made inactive, given their components and values, then activated, so
 * each script wakes with its whole object in place. The Set* methods only pass setters to
 * Engine.SceneValues; the helpers Child, Under, Window, Part, LabelButton and SceneRoot make the
 * objects those setters point at. The battle scene reuses one set of prefabs held in static fields
 * across its builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The game's start. The scene files are not here: this builds the main scene's objects with the
// scripts on them and the values the scene sets (windows, prefabs, list sizes), and registers the
// builder of the "battle" scene. Fields the scene would fill and that are not set here are filled by
// the engine as it wakes each script.
public static class GameStart {

	// Each window of the interface and the script on it
	static readonly Dictionary<string, Type> Windows = new Dictionary<string, Type> {
		{ "StartQuestWindow", typeof(QuestStartWindow) }, { "TrainingWindow", typeof(TrainingWindow) },
		{ "QuestWindow", typeof(QuestWindow) }, { "HireWindow", typeof(HireWindow) },
		{ "HireResultWindow", typeof(HireResultWindow) }, { "ClassWindow", typeof(ClassWindow) },
		{ "HeroShopWindow", typeof(HeroShop) }, { "ResultWindow", typeof(VictoryWindow) },
		{ "FlagWindow", typeof(FlagWindow) }, { "LeagueStartWindow", typeof(LeagueStartPanel) },
		{ "BattlePanel", typeof(BattlePanel) }, { "LeagueListWindow", typeof(LeagueList) },
		{ "LeagueInfoWindow", typeof(LeagueInfoWindow) }, { "LeagueAllWindow", typeof(AllLeaguesWindow) },
		{ "LeagueRewardWindow", typeof(LeagueRewardWindow) }, { "ClanWarListWindow", typeof(ClanWarList) },
		{ "ClanWindow", typeof(ClanWindow) }, { "ScienceSkillWindow", typeof(ScienceSkillList) },
		{ "ScienceSelectWindow", typeof(ScienceSelect) }, { "ScienceGeneralWindow", typeof(ScienceGeneral) },
		{ "ClanSearchWindow", typeof(ClanSearchWindow) }, { "ClanStatsWindow", typeof(ClanStatistics) },
		{ "TaxesWindow", typeof(TaxesWindow) }, { "BuildingsWindow", typeof(BuildingsWindow) },
		{ "CityCaptureWindow", typeof(CityBattleWindow) }, { "StatScienceWindow", typeof(StatScienceWindow) },
		{ "SpellScienceWindow", typeof(BattleScienceWindow) }, { "LevelUpWindow", typeof(LevelWindow) },
		{ "PlayerWindow", typeof(ProfileWindow) }, { "ResorceShopWindow", typeof(ResourceShop) },
		{ "PackageShopWindow", typeof(PackageShop) }, { "StatusPanelMain", typeof(MainStatusPanel) },
		{ "StatusPanel", typeof(StatusPanel) }, { "HeroWindow", typeof(HeroWindow) },
		{ "TeamWindow", typeof(TeamManager) }, { "ClanEditWindow", typeof(ClanEditor) },
		{ "CityResultWindow", typeof(CityResultWindow) }, { "SettingWindow", typeof(SettingWindow) },
		{ "SlotWindow", typeof(SlotWindow) }, { "TrainingShopWindow", typeof(TrainingPointShop) },
		{ "QuestShopWindow", typeof(QuestShop) }, { "ReportWindow", typeof(ReportWindow) },
		{ "TaskWindow", typeof(TaskWindow) }, { "TradingWindow", typeof(TradingWindow) },
	};

	// The message windows by their code
	static readonly Type[] MessageWindows = {
		typeof(WarningWindow), typeof(PurchaseConfirm), typeof(PurchaseConfirm), typeof(UseConfirm),
		typeof(NeedResourceWindow), typeof(NextIslandMessage), typeof(UpRarityMessage), typeof(BuildingConfirm)
	};

	// The card each list shows
	static void SetListCards() {
		Engine.SceneValues<TaskWindow>(l => l.CardPrefab = Engine.Prefab("TaskCard", typeof(TaskCard)));
		Engine.SceneValues<HireWindow>(l => l.CardPrefab = Engine.Prefab("HireCard", typeof(HireCard)));
		Engine.SceneValues<IslandList>(l => l.CardPrefab = Engine.Prefab("IslandCard", typeof(IslandCard)));
		Engine.SceneValues<LanguageList>(l => l.CardPrefab = Engine.Prefab("LanguageCard", typeof(LanguageCard)));
		Engine.SceneValues<QuestWindow>(l => l.CardPrefab = Engine.Prefab("FractionCard", typeof(FractionCard)));
		Engine.SceneValues<ClanWindow>(l => l.CardPrefab = Engine.Prefab("ClanMemberCard", typeof(ClanMemberCard)));
		Engine.SceneValues<ClanSearchWindow>(l => l.CardPrefab = Engine.Prefab("ClanSearchCard", typeof(ClanSearchCard)));
		Engine.SceneValues<ClanStatistics>(l => l.CardPrefab = Engine.Prefab("ClanStatisticsCard", typeof(ClanStatisticsCard)));
		Engine.SceneValues<ClanWarList>(l => l.CardPrefab = Engine.Prefab("ClanWarMember", typeof(ClanWarMember)));
		Engine.SceneValues<LeagueList>(l => l.CardPrefab = Engine.Prefab("MemberCard", typeof(MemberCard)));
		Engine.SceneValues<LeagueInfoWindow>(l => l.CardPrefab = Engine.Prefab("LeagueRewardInfo", typeof(LeagueRewardInfo)));
		Engine.SceneValues<PackageShop>(l => l.CardPrefab = Engine.Prefab("PackageCard", typeof(PackageCard)));
		// ResourcePanelPrefab runs inside the setter, so the prefab with its two offer cards is
		// built when ResourceShop gets its values, not when this line runs.
		Engine.SceneValues<ResourceShop>(l => l.CardPrefab = ResourcePanelPrefab());
		Engine.SceneValues<ScienceSkillList>(l => l.CardPrefab = Engine.Prefab("SkillCard", typeof(SkillCard)));
		Engine.SceneValues<TextList>(l => l.CardPrefab = Engine.Prefab("TypeCard", typeof(TypeCard)));
		// ProfileWindow gets more values in SetWorld, and HeroPanel below gets more in SetHeroes.
		Engine.SceneValues<ProfileWindow>(w => {
			w.CardPrefab = Engine.Prefab("AchievementCard", typeof(AchievementCard));
			w.SlideObject.SetActive(true);
		});
		Engine.SceneValues<HeroPanel>(p => {
			p.CardPrefab = Engine.Prefab("HeroCard", typeof(HeroCard));
			p.ScrollGroup.SetActive(true);
		});
		Engine.SceneValues<MemberList>(l => l.SlideObject.SetActive(true));
	}

	// Values the main scene sets on its scripts
	static void SetMainScene() {
		// The console window is made inactive, and its DebugText label is a child of it, so the
		// label shows only when the console does.
		Engine.SceneValues<ServerController>(s => {
			s.ConsoleWindow = Child(s.gameObject, "ConsoleWindow");
			s.ConsoleWindow.SetActive(false);
			s.DebugText = Child(s.ConsoleWindow, "DebugText").AddComponent<Text>();
			s.RandomNames = new[] { "Arvel", "Brenna", "Corwin", "Dalia", "Edric", "Fenna" };
		});
		Engine.SceneValues<FlagWindow>(w => {
			// Ten flag buttons named Flag1 to Flag10, added to ButtonList in that order, so a
			// flag's number is its list index plus one.
			for (int flag = 1; flag <= 10; flag++) {
				w.ButtonList.Add(Child(w.gameObject, "Flag" + flag).AddComponent<Button>());
			}
		});
		Engine.SceneValues<MapController>(m => {
			// The hex prefabs are named "0" to "19", so hex n sits at index n of HexesList.
			for (int hex = 0; hex < 20; hex++) {
				m.HexesList.Add(Engine.Prefab("" + hex, typeof(SpriteRenderer)));
			}
			m.CloudList.Add(Engine.Prefab("Cloud", typeof(SpriteRenderer)));
			m.MapImage.SetActive(true);
			m.ScrollObject.SetActive(true);
		});
	}

	/// <summary>
	/// The battle builder and all scene values are registered before any object below is created,
	/// so each script made here finds its values when it wakes.
	/// </summary>
	public static void Start() {
		Engine.RegisterScene("battle", BuildBattleScene);
		SetListCards();
		SetMainScene();
		SetHeroes();
		SetWorld();
		SetQuests();
		SetSciences();
		SetClans();

		new GameObject("Main Camera").AddComponent<Camera>();
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// The canvas stays inactive while its scripts and the HeroPanel, ManagePanel and Chat
		// children are added, so all of them wake together once it is activated.
		GameObject canvas = new GameObject("Canvas");
		canvas.SetActive(false);
		canvas.AddComponent<Canvas>();
		Interface ui = canvas.AddComponent<Interface>();
		StaticContent content = canvas.AddComponent<StaticContent>();
		Child(canvas, "HeroPanel").AddComponent<HeroPanel>();
		Child(canvas, "ManagePanel").AddComponent<ManagePanel>();
		Child(canvas, "Chat").AddComponent<ChatMover>();
		canvas.SetActive(true);

		// Each key must be the exact name of a public GameObject field of Interface: GetField
		// returns null for any other name, and GetValue then throws. This runs after the canvas is
		// active, so the fields already hold their objects.
		foreach (KeyValuePair<string, Type> window in Windows) {
			GameObject obj = (GameObject)typeof(Interface).GetField(window.Key).GetValue(ui);
			obj.AddComponent(window.Value);
		}
		// Codes start at 1 and index MessageWindows at code - 1: code 4 makes "MessageWindow4"
		// with UseConfirm, and codes 2 and 3 both get PurchaseConfirm. The cast requires every
		// listed type to be a WarningWindow, and ui.MessageWindows ends up in code order.
		for (int code = 1; code <= MessageWindows.Length; code++) {
			GameObject obj = Child(canvas, "MessageWindow" + code);
			// The window is inactive while it gets its CanvasGroup, its Code and its filled
			// fields, so it wakes with all of them set.
			obj.SetActive(false);
			obj.AddComponent<CanvasGroup>();
			WarningWindow window = (WarningWindow)obj.AddComponent(MessageWindows[code - 1]);
			window.Code = code;
			Engine.Fill(window);
			ui.MessageWindows.Add(window);
		}
		ui.StatusPanelMain.SetActive(true);
		ui.BottomPanel.SetActive(true);

		// The map stays inactive until both PinchZoom and MapController are on it, so they wake
		// together.
		GameObject map = new GameObject("Map");
		map.SetActive(false);
		map.AddComponent<gs.PinchZoom>();
		map.AddComponent<MapController>();
		map.SetActive(true);
		content.Content.Add(map);
		content.Content.Add(ui.StatusPanelMain);
		content.Content.Add(ui.BottomPanel);
		// HeroPanel.Instance is read only after the canvas has been activated and its HeroPanel
		// child woke.
		content.Content.Add(HeroPanel.Instance.gameObject);

		GameObject controllers = new GameObject("Controllers");
		// The holder stays inactive until all twenty controllers are added, so each controller
		// wakes with every other controller already on the same object.
		controllers.SetActive(false);
		foreach (Type type in new[] {
			typeof(Storage), typeof(TextController), typeof(BalanceController), typeof(OnlineBuffer), typeof(WorldController),
			typeof(SoundController), typeof(ShopController), typeof(Player), typeof(ScienceController), typeof(TrainingController),
			typeof(QuestController), typeof(LeagueController), typeof(ClanController), typeof(ClanWarController),
			typeof(ChatController), typeof(MagicController), typeof(BattleController), typeof(TutorialController),
			typeof(MainController), typeof(ServerController) }) {
			controllers.AddComponent(type);
		}
		controllers.SetActive(true);

		TutorialController tutorial = TutorialController.Instance;
		// Window runs its setter right away, so each lambda sets Code from the current loop value:
		// code 5 makes "Tutorial5" and "TutorialBack5", both inactive with Code 5.
		for (int code = 1; code <= 23; code++) {
			tutorial.TutorialWindows.Add(Window<TutorialWindow>(tutorial.AllTutorial, "Tutorial" + code, w => w.Code = code));
			tutorial.TutorialBack.Add(Window<TutorialWindow>(tutorial.AllTutorial, "TutorialBack" + code, w => w.Code = code));
		}
	}

	/// <summary>
	/// With worldPositionStays false the child keeps its local position, rotation and scale and so
	/// sits at its parent's origin.
	/// </summary>
	static GameObject Child(GameObject parent, string name) {
		GameObject obj = new GameObject(name);
		obj.transform.SetParent(parent.transform, false);
		return obj;
	}

	// Labels that sit in the part of the window that shows them
	static void Under(GameObject part, params Component[] labels) {
		// Reparenting with worldPositionStays false keeps each label's local placement, and a
		// label then shows and hides with the part it sits in.
		foreach (Component label in labels) {
			label.transform.SetParent(part.transform, false);
		}
	}

	// An inactive child window carrying T, with its scene values
	static T Window<T>(GameObject parent, string name, Action<T> set) where T : Component {
		// The object stays inactive, so T wakes only after set has run and the caller activates
		// it; the window is returned inactive.
		GameObject obj = Child(parent, name);
		obj.SetActive(false);
		T window = obj.AddComponent<T>();
		set(window);
		return window;
	}

	#region Heroes
	static void SetHeroes() {
		Engine.SceneValues<HeroPanel>(p => {
			// The scroll group and the button panel move under the scroll area, so they scroll
			// together with it.
			p.ScrollGroup.transform.SetParent(p.ScrollArea.transform, false);
			p.ButtonPanel.transform.SetParent(p.ScrollArea.transform, false);
		});
		// A hero card's labels sit in the state they belong to
		Engine.SceneValues<HeroCard>(c => {
			Under(c.ActiveState, c.NameLabel, c.LevelLabel);
			Under(c.EmptyState, c.CenterLabel);
			Under(c.LockedState, c.NeedLevelLabel, c.NeedLevelText);
			Under(c.BuySlotState, c.SlotPrice, c.BuySlotText);
		});
		Engine.SceneValues<ManagePanel>(p => {
			// The Buttons object starts inactive, and only ManagePanel.ShowButtons activates it.
			// Layer has to be set here because ManagePanel.Awake stores Layer.sortingOrder as the
			// order that ToDefaultLayer restores.
			p.Buttons = Child(p.gameObject, "Buttons");
			p.Buttons.SetActive(false);
			p.Layer = p.Buttons.AddComponent<Canvas>();
			p.LevelButton = LabelButton(p.Buttons, "LevelButton", "Level up");
			p.ClassButton = LabelButton(p.Buttons, "ClassButton", "Class up");
			p.RarityButton = LabelButton(p.Buttons, "RarityButton", "Raise rarity");
			p.MaxLevelButton = LabelButton(p.Buttons, "MaxLevelButton", "Max level");
			p.TrainButton = LabelButton(p.Buttons, "TrainButton", "Train");
			p.FromTeamButton = LabelButton(p.Buttons, "FromTeamButton", "From team");
			p.ToTeamButton = LabelButton(p.Buttons, "ToTeamButton", "To team");
		});
		Engine.SceneValues<TeamManager>(t => {
			t.ManageButtons = Child(t.gameObject, "ManageButtons");
			// Only the to-team and from-team buttons are kept, as GameObjects; the Sell, Use and
			// Profile buttons exist only as children of ManageButtons.
			t.ToTeamButton = LabelButton(t.ManageButtons, "ToTeamButton", "To team").gameObject;
			t.FromTeamButton = LabelButton(t.ManageButtons, "FromTeamButton", "From team").gameObject;
			LabelButton(t.ManageButtons, "SellButton", "Sell");
			LabelButton(t.ManageButtons, "UseButton", "Use");
			LabelButton(t.ManageButtons, "ProfileButton", "Profile");
			// Six team cards, Card1 to Card6, added to TeamList in order.
			for (int card = 1; card <= 6; card++) {
				t.TeamList.Add(Child(t.gameObject, "Card" + card).AddComponent<CardHeroTeam>());
			}
		});
		Engine.SceneValues<HeroWindow>(w => {
			Child(w.LevelButton, "Label").AddComponent<Text>().text = "Level up";
			Child(w.ClassButton, "Label").AddComponent<Text>().text = "Class up";
			Child(w.RarityButton, "Label").AddComponent<Text>().text = "Raise rarity";
		});
		Engine.SceneValues<CardHeroTeam>(c => Child(c.TeamMark, "Label").AddComponent<Text>().text = "In team");
		Engine.SceneValues<HireResultWindow>(w => {
			// The number of cards is the length of CardArray, which the window already has; names
			// are 1-based, so slot 0 gets "HeroCard1".
			for (int card = 0; card < w.CardArray.Length; card++) {
				w.CardArray[card] = Child(w.gameObject, "HeroCard" + (card + 1)).AddComponent<HireHeroCard>();
			}
		});
		Engine.SceneValues<ClassWindow>(w => {
			w.CardList.Add(Child(w.gameObject, "ClassCard1").AddComponent<ClassCard>());
			w.CardList.Add(Child(w.gameObject, "ClassCard2").AddComponent<ClassCard>());
		});
		// The trainings of the first two tabs (static.json has ids 1-12)
		Engine.SceneValues<TrainingWindow>(w => {
			// Ids 1 to 6 go under EasyTrainings and ids 7 to 12 under MediumTrainings, so id 7
			// becomes "Training7" in the medium tab. Each one's Button comes before its
			// TrainingButton, and ButtonList keeps id order.
			for (int id = 1; id <= 12; id++) {
				GameObject button = Child(id <= 6 ? w.EasyTrainings : w.MediumTrainings, "Training" + id);
				button.AddComponent<Button>();
				TrainingButton training = button.AddComponent<TrainingButton>();
				training.TrainingID = id;
				w.ButtonList.Add(training);
			}
		});
		Engine.SceneValues<TrainingPointShop>(s => {
			for (int card = 1; card <= 3; card++) {
				s.CardList.Add(Child(s.gameObject, "PointCard" + card).AddComponent<TrainingPointCard>());
			}
		});
	}

	// The resource shop's card: a gold offer and a crystal offer
	static GameObject ResourcePanelPrefab() {
		GameObject prefab = Engine.Prefab("ResourcePanel", typeof(ResourcePanel));
		ResourcePanel panel = prefab.GetComponent<ResourcePanel>();
		// Both offer cards are children of the prefab, so every copy of the prefab carries its own
		// pair.
		panel.GoldCard = Child(prefab, "GoldCard").AddComponent<ResourceCard>();
		panel.CrystalCard = Child(prefab, "CrystalCard").AddComponent<ResourceCard>();
		// Each card is its own buy button
		foreach (ResourceCard card in new[] { panel.GoldCard, panel.CrystalCard }) {
			card.gameObject.AddComponent<ActionButton>();
			// Assigning a tag throws unless "Button" is defined in the project's tag list.
			card.tag = "Button";
		}
		return prefab;
	}

	// A button with its label
	static Button LabelButton(GameObject parent, string name, string label) {
		GameObject obj = Child(parent, name);
		Child(obj, "Label").AddComponent<Text>().text = label;
		// The label is a child named "Label"; only the Button is returned, and callers get its
		// object through .gameObject.
		return obj.AddComponent<Button>();
	}
	#endregion

	#region World
	static void SetWorld() {
		Engine.SceneValues<Storage>(s => {
			// City prefabs City1 to City6 get a Building each, and CityObjects holds them in that
			// order, type n at index n - 1.
			for (int type = 1; type <= 6; type++) {
				s.CityObjects.Add(Engine.Prefab("City" + type, typeof(Building)));
			}
			// Each event prefab is named after its enum value, "EventHire" for example, and its
			// EventObject is told its own type, so EventObjects holds Hire, Exchange and Siege in
			// that order.
			foreach (TypeOfEvent type in new[] { TypeOfEvent.Hire, TypeOfEvent.Exchange, TypeOfEvent.Siege }) {
				GameObject obj = Engine.Prefab("Event" + type, typeof(EventObject), typeof(SpriteRenderer));
				obj.GetComponent<EventObject>().Type = type;
				s.EventObjects.Add(obj);
			}
		});
		Engine.SceneValues<TaxesWindow>(w => Child(w.gameObject, "IslandList").AddComponent<IslandList>());
		Engine.SceneValues<BuildingsPanel>(p => {
			for (int id = 1; id <= 6; id++) {
				// BuildingCard gets TypeID 1 to 6 in order, and cardList index n - 1 holds type n.
				BuildingCard card = Child(p.gameObject, "Building" + id).AddComponent<BuildingCard>();
				card.TypeID = id;
				p.cardList.Add(card);
			}
		});
		Engine.SceneValues<BuildingCard>(c => Under(c.bottom, c.priceCoinsText));
		// The slider's new value is ignored; OnSliderChange is called on every change.
		Engine.SceneValues<TradingWindow>(w => w.ExchangeSlider.onValueChanged.AddListener(value => w.OnSliderChange()));
		Engine.SceneValues<SettingWindow>(w => {
			w.LanguageList.AddComponent<LanguageList>();
			// The sliders pass their float values straight to SetVolume and SetMusic.
			w.SoundSlider.onValueChanged.AddListener(w.SetVolume);
			w.MusicSlider.onValueChanged.AddListener(w.SetMusic);
		});
		Engine.SceneValues<CityResultWindow>(w => {
			Under(w.RewardPanel, w.GoldLabel, w.CryLabel, w.ExpLabel);
			Under(w.WinBack, w.WinLabel);
			Under(w.LooseBack, w.LooseLabel);
		});
		Engine.SceneValues<TaskCard>(c => Under(c.ProgressPanel, c.ProgressNow));
		Engine.SceneValues<ProfileWindow>(w => {
			// The profile's hero cards are named Hero0 to Hero4, from 0 and not from 1 like the
			// other lists.
			for (int i = 0; i < 5; i++) {
				w.HeroesList.Add(Child(w.gameObject, "Hero" + i).AddComponent<HeroProfileCard>());
			}
		});
	}
	#endregion

	#region Battle
	// The prefabs of battles, made once: active under an inactive holder so that their copies wake
	static GameObject BattleAssets;
	/// <summary>
	/// Missile&lt;Arrow&gt; first, then Missile&lt;MagicBall&gt;, as made at first build.
	/// </summary>
	static GameObject[] BattleWeapons;
	/// <summary>
	/// Spell n is at index n - 1.
	/// </summary>
	static GameObject[] BattleSpells;

	// The "battle" scene: the store of weapons and spells, the fight with the six places of each team (back
	// places 1-3, front places 4-6, each on a line), and the interface with its bars, hero icons and spell buttons
	static void BuildBattleScene() {
		// The assets are built only on the first build of the scene; every later build adds the
		// same objects to the new BattleStorage.
		if (BattleAssets == null) {
			// BattleAssets has to exist before Missile and the Child calls below use it as their
			// parent.
			BattleAssets = Engine.Prefab("BattleAssets");
			// Arrows carry AttackType.Range and a collider 0.2 high; magic balls carry
			// AttackType.Magic and one 0.5 high.
			BattleWeapons = new[] { Missile<Arrow>(AttackType.Range, 0.2f), Missile<MagicBall>(AttackType.Magic, 0.5f) };
			BattleSpells = new GameObject[4];
			for (int id = 1; id <= 4; id++) {
				BattleSpells[id - 1] = Child(BattleAssets, "Spell" + id);
				BattleSpells[id - 1].AddComponent<MagicSpell>().SpellID = id;
			}
			Child(BattleAssets, "FriendProfile").AddComponent<BattleProfile>();
			Child(BattleAssets, "EnemyProfile").AddComponent<BattleProfile>();
		}
		// Each setter runs while its root is still inactive, so each root script wakes with these
		// values.
		SceneRoot<BattleStorage>(s => {
			s.WeaponList.AddRange(BattleWeapons);
			s.SpellList.AddRange(BattleSpells);
			// Each of the four skill icon lists gets two sprites.
			foreach (List<Sprite> icons in new[] { s.SkillIcons1, s.SkillIcons2, s.SkillIcons3, s.SkillIcons4 }) {
				icons.Add(new Sprite());
				icons.Add(new Sprite());
			}
		});
		SceneRoot<FightController>(f => {
			float[] lines = { -3f, -1.5f, 0f };
			// For each place, one position is made for the left team and one for the right. Both
			// are named the same and both hang under the FightController.
			for (int place = 0; place < 6; place++) {
				foreach (List<BattlePosition> team in new[] { f.LeftPositions, f.RightPositions }) {
					BattlePosition position = Child(f.gameObject, "Position" + (place + 1)).AddComponent<BattlePosition>();
					position.Line = place % 3;
					position.transform.localPosition = new Vector3((team == f.LeftPositions ? -1f : 1f) * (place < 3 ? 6f : 4f), lines[place % 3], 0f);
					team.Add(position);
				}
			}
		});
		BattleInterface ui = SceneRoot<BattleInterface>(b => {
			// Icons for basic classes 1 to 5, in order, each with an Image.
			for (int basic = 1; basic <= 5; basic++) {
				BattleIcon icon = Child(b.gameObject, "HeroIcon" + basic).AddComponent<BattleIcon>();
				icon.gameObject.AddComponent<Image>();
				icon.BasicClass = basic;
				b.HeroIcons.Add(icon);
			}
			// Spell buttons 1 to 4 take the same ids as the spells in BattleSpells.
			for (int id = 1; id <= 4; id++) {
				Stores.MagicSkill button = Child(b.gameObject, "Skill" + id).AddComponent<Stores.MagicSkill>();
				button.gameObject.AddComponent<Image>();
				button.ID = id;
				b.SkillList.Add(button);
			}
			// These lookups depend on the names given to the profiles when the assets were first
			// built.
			b.FriendProfilePrefab = BattleAssets.transform.Find("FriendProfile").gameObject;
			b.EnemyProfilePrefab = BattleAssets.transform.Find("EnemyProfile").gameObject;
		});
		// This runs after SceneRoot has activated the interface, so the panel is shown once the
		// interface has woken.
		ui.CharacterPanel.SetActive(true);
		// The scene leaves the selected enemy unset
		UnityEngine.Object.DestroyImmediate(ui.SelectedEnemy.gameObject);
		// The field is cleared so the script does not keep a reference to the destroyed object.
		ui.SelectedEnemy = null;
	}

	// An arrow or a magic ball: a trigger flying from the hero to its enemy
	static GameObject Missile<T>(AttackType type, float size) where T : Missile {
		GameObject missile = Child(BattleAssets, typeof(T).Name);
		missile.AddComponent<T>().Type = (int)type;
		BoxCollider2D collider = missile.AddComponent<BoxCollider2D>();
		collider.isTrigger = true;
		// The collider is 0.5 wide, and its height is the size given for each missile type.
		collider.size = new Vector2(0.5f, size);
		return missile;
	}

	// A root object of the scene carrying T, with its scene values, woken once they are set
	static T SceneRoot<T>(Action<T> set) where T : Component {
		// The root is named after its script type, for example "FightController".
		GameObject obj = new GameObject(typeof(T).Name);
		obj.SetActive(false);
		T script = obj.AddComponent<T>();
		set(script);
		// Activation comes last, so the script wakes after set has run.
		obj.SetActive(true);
		return script;
	}
	#endregion

	#region Quests and league
	static void SetQuests() {
		// The result window's label sits in the back it belongs to
		Engine.SceneValues<VictoryWindow>(w => {
			Under(w.WinBack, w.WinLabel);
			Under(w.LooseBack, w.LooseLabel);
		});
		// The battle report: a card for each place of both teams
		Engine.SceneValues<ReportWindow>(w => {
			// Report cards MyHero1 to MyHero6 and EnemyHero1 to EnemyHero6, one for each place of
			// each team.
			for (int place = 1; place <= 6; place++) {
				w.MyHeroesList.Add(Child(w.gameObject, "MyHero" + place).AddComponent<ReportCard>());
				w.EnemyHeroesList.Add(Child(w.gameObject, "EnemyHero" + place).AddComponent<ReportCard>());
			}
		});
		Engine.SceneValues<QuestShop>(s => {
			// Three quest point cards, QuestPointCard1 to QuestPointCard3.
			for (int pack = 1; pack <= 3; pack++) {
				s.CardList.Add(Child(s.gameObject, "QuestPointCard" + pack).AddComponent<QuestPointCard>());
			}
		});
		// The big rank icons of the league reward (the clans' part gives the small ones)
		Engine.SceneValues<LeagueController>(c => c.RankIconsBig.AddRange(new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() }));
		Engine.SceneValues<BattlePanel>(p => {
			// Five marks, Mark1 to Mark5, in MarkList order.
			for (int mark = 1; mark <= 5; mark++) {
				p.MarkList.Add(Child(p.gameObject, "Mark" + mark).AddComponent<ImageSwitcher>());
			}
		});
		// A mark for each league type (three divisions), showing its lowest league
		Engine.SceneValues<AllLeaguesWindow>(w => {
			// (count + 2) / 3 is the number of leagues divided by 3, rounded up, and type t shows
			// league 3t - 2. With 10 leagues there are 4 marks, for leagues 1, 4, 7 and 10; with 9
			// there are 3 marks, for 1, 4 and 7; with 0 leagues there are none. The count is read
			// from BalanceController.Instance when these values are applied.
			for (int type = 1; type <= (BalanceController.Instance.GetLeaguesCount() + 2) / 3; type++) {
				LeagueMark mark = Child(w.gameObject, "LeagueMark" + type).AddComponent<LeagueMark>();
				mark.Type = 3 * type - 2;
				w.MarkList.Add(mark);
			}
		});
	}
	#endregion

	#region Sciences
	static void SetSciences() {
		Engine.SceneValues<ScienceController>(s => {
			// The controller gets one upgrade card, with icon id 1.
			GameObject card = Engine.Prefab("UpgradeCard", typeof(UpgradeCard));
			card.GetComponent<UpgradeCard>().UpgradeIconID = 1;
			s.UpgradeCards.Add(card);
		});
		Engine.SceneValues<ScienceSelect>(w => {
			foreach (ScienceType science in new[] { ScienceType.General, ScienceType.Stats, ScienceType.Heroes, ScienceType.Battle }) {
				// Window runs its setter right away, so each card takes the current science; it is
				// named after it, for example "GeneralCard", and shown only once Science is set.
				Window<ScienceTypeCard>(w.gameObject, science + "Card", c => c.Science = science).gameObject.SetActive(true);
			}
		});
		Engine.SceneValues<ScienceTypeCard>(c => {
			Under(c.LockedState, c.LevelLabel);
			Under(c.UnlockedState, c.NameLabel);
		});
		Engine.SceneValues<ScienceGeneral>(w => {
			// Destroy removes the object only at the end of the frame, but the field is cleared
			// straight away.
			UnityEngine.Object.Destroy(w.SelectedCard.gameObject);
			w.SelectedCard = null;
			Under(w.LevelSection, w.LevelLabel);
			// Tabs Tab1 to Tab4 and branches Branch1 to Branch4 are added side by side, so tab n
			// and branch n share index n - 1.
			for (int branch = 1; branch <= 4; branch++) {
				w.TabNames.Add(Child(w.gameObject, "Tab" + branch).AddComponent<Text>());
				w.BranchObjects.Add(Child(w.gameObject, "Branch" + branch).AddComponent<ScienceBranch>().gameObject);
			}
		});
		Engine.SceneValues<ScienceBranch>(b => b.ScrollObject.SetActive(true));
		Engine.SceneValues<StatScienceWindow>(w => {
			// Each stat panel gets its stat's id from HeroParameterTypes.
			w.StrSkill.StatID = (int)HeroParameterTypes.Strength;
			w.AgilSkill.StatID = (int)HeroParameterTypes.Agility;
			w.WisdomSkill.StatID = (int)HeroParameterTypes.Intelect;
		});
		Engine.SceneValues<ScienceSkillList>(l => {
			UnityEngine.Object.Destroy(l.CurrentSkills.gameObject);
			l.CurrentSkills = null;
			l.SkillBut2 = Part<SkillButton>(l, "SkillBut2");
			l.CheckBox2 = Part<Checkbox>(l, "CheckBox2");
			// One tab for each value of UpgradeType, named after it (the value's name followed by
			// "Tab"), and added to TabList in enum order.
			foreach (ScienceSkillList.UpgradeType type in Enum.GetValues(typeof(ScienceSkillList.UpgradeType))) {
				SkillTab tab = Part<SkillTab>(l, type + "Tab");
				tab.ClassType = type;
				l.TabList.Add(tab);
			}
			// This edits the card prefab that the ScienceSkillList setter in SetListCards assigns,
			// so CardPrefab has to be set before this runs; the changes then carry to every card
			// made from it.
			SkillCard card = l.CardPrefab.GetComponent<SkillCard>();
			card.ButtonUP = Part<SkillButton>(card, "ButtonUP");
			card.ButtonDown = Part<SkillButton>(card, "ButtonDown");
			card.UnlockButton = Child(card.gameObject, "UnlockButton");
			card.UnlockButton.AddComponent<UnlockButton>();
			card.UnlockPrice = Child(card.UnlockButton, "UnlockPrice").AddComponent<Text>();
		});
		Engine.SceneValues<BattleScienceWindow>(w => {
			// Each panel is filled while inactive, with its SpellID from 1 to 4 and its
			// StateControl, then shown and added to ScienceList in spell order.
			for (int spell = 1; spell <= 4; spell++) {
				BattleSciencePanel panel = Window<BattleSciencePanel>(w.gameObject, "Spell" + spell, p => {
					p.SpellID = spell;
					p.StateControl = Part<ArrowState>(p, "StateControl");
				});
				panel.gameObject.SetActive(true);
				w.ScienceList.Add(panel);
			}
		});
		Engine.SceneValues<HireCard>(c => Under(c.LockedState, c.NeedScienceLabel));
	}

	// A part of a window or card with its own look: a child carrying an Image and T
	static T Part<T>(Component owner, string name) where T : Component {
		// The Image is added before T, so T wakes with an Image already on its object.
		GameObject obj = Child(owner.gameObject, name);
		obj.AddComponent<Image>();
		return obj.AddComponent<T>();
	}
	#endregion

	#region Clans and chat
	static void SetClans() {
		// The top three's icons in the clan war list
		Engine.SceneValues<LeagueController>(l => l.RankIcons.AddRange(new[] { new Sprite(), new Sprite(), new Sprite() }));
		// The search's type list drops down when pressed
		Engine.SceneValues<ClanSearchWindow>(w => w.TypesList.gameObject.SetActive(false));
		Engine.SceneValues<ChatWindow>(w => {
			// Only the clan list is marked as not general; the general list keeps the value it
			// already has.
			w.clanList.isGeneral = false;
			// Each list gets its own prefab, whose cards carry the list's isGeneral flag.
			w.clanList.CardPrefab = ChatCardPrefab(false);
			w.generalList.CardPrefab = ChatCardPrefab(true);
		});
		// The card's action buttons are found by name under the pointer (ChatList)
		Engine.SceneValues<ChatAdditionalPanel>(p => {
			// These names are the ones the chat matches under the pointer, so a rename here
			// changes which action a press gets.
			p.acceptButton.name = "Accept";
			p.profileButton.name = "Profile";
			p.refuseButton.name = "Refuse";
			p.clanProfileButton.name = "ClanProfile";
			p.inviteButton.name = "Invite";
		});
	}

	// A chat card with its labels and panel (the chat's lists fill cards while the chat is hidden)
	static GameObject ChatCardPrefab(bool general) {
		GameObject prefab = Engine.Prefab("ChatCard", typeof(ChatCard));
		ChatCard card = prefab.GetComponent<ChatCard>();
		// Every label and the additional panel are children of the prefab, so each copy has its
		// own set.
		card.isGeneral = general;
		card.leagueIcon = Child(prefab, "leagueIcon").AddComponent<Image>();
		card.clanPosition = Child(prefab, "clanPosition").AddComponent<Text>();
		card.message = Child(prefab, "message").AddComponent<Text>();
		card.time = Child(prefab, "time").AddComponent<Text>();
		card.userName = Child(prefab, "userName").AddComponent<Text>();
		card.additionalPanel = Child(prefab, "additionalPanel").AddComponent<ChatAdditionalPanel>();
		return prefab;
	}
	#endregion
}
