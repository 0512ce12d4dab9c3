using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

// The static game data: loads it from the server's static file and serves it, with the game's art
public class Storage : MonoBehaviour {
	public static Storage Instance;
	public Dictionary<int, string> CountryDictionary = new Dictionary<int, string>();
	// The hero animation the windows show (the art is blank: one for every class)
	public GameObject HeroAnimation;

	private Dictionary<int, Island> IslandList = new Dictionary<int, Island>();
	private Dictionary<int, JSONNode> IslandMaps = new Dictionary<int, JSONNode>();
	private Dictionary<int, CityInfo> CityInfoList = new Dictionary<int, CityInfo>();
	private Dictionary<int, ClanLevelInfo> ClanLevels = new Dictionary<int, ClanLevelInfo>();
	private gs.HexInfo[,] MapHexes = new gs.HexInfo[0, 0];

	// The map's objects, set in the scene: a city's by its type (1-6), an event's by its type (1 hire, 2 exchange, 3 siege)
	public List<GameObject> CityObjects = new List<GameObject>();
	public List<GameObject> EventObjects = new List<GameObject>();

	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}

	public static void DestroyThis(GameObject obj) { Destroy(obj); }

	#region Static data
	// ParseStatic runs on every reconnect and loads the islands first: what the last load left is
	// dropped here, since BalanceController's Add* and its own loaders add without looking
	private void ClearStaticData() {
		BalanceController balance = BalanceController.Instance;
		IslandList.Clear();
		IslandMaps.Clear();
		CityInfoList.Clear();
		ClanLevels.Clear();
		CountryDictionary.Clear();

		balance.ClassTree.Clear();
		balance.ClassBonuses.Clear();
		balance.LevelBonuses.Clear();
		balance.RarityBonuses.Clear();
		balance.TrainingList.Clear();
		balance.BasicStats.Clear();
		balance.TrainingLimits.Clear();
		balance.UseBalance.Clear();
		balance.HireStats = new IndexedDictionary();
		balance.HeroShopBalance.Clear();
		balance.FactionList.Clear();
		balance.LevelStats.Clear();
		balance.LeagueList = new IndexedDictionary();
		balance.QuestGroupList.Clear();
		balance.GeneralScience.Clear();
		balance.GeneralScienceSize.Clear();
		balance.StatsScience.Clear();
		balance.SkillScience.Clear();
		foreach (BattleScienceBranch branch in balance.BattleScience.Values) {
			Destroy(branch);
		}
		balance.BattleScience.Clear();
		balance.AllEventsList.Clear();
		balance.ConstantList.Clear();
		balance.QuestPointLimits.Clear();
		balance.SlotList.Clear();
		balance.LevelPriceList.Clear();
		balance.RarePriceList.Clear();
		balance.StatPriceList.Clear();
		balance.TrainingPackList.Clear();
		balance.QuestPackList.Clear();
		balance.TaskDictionary.Clear();
		balance.TaskTypes.Clear();
		balance.CityBuildingList.Clear();
		balance.ClanWarRegions.Clear();
	}

	// [{id, name, description, condition_city, map {width, height, hexes [row y][x], cities [{city_id, x, y, city_type}]},
	//   cities [{id, name, description, gold_income, crystal_income, reward_xp, reward_gold, reward_crystals,
	//            occupation_price, condition_city_id, npcs}]}]
	public void LoadIslands(JSONNode node) {
		ClearStaticData();

		for (int i = 0; i < node.Count; i++) {
			JSONNode island_node = node[i];
			Island island = new Island(island_node["id"].AsInt, (string)island_node["name"]);
			island.Description = (string)island_node["description"];
			island.ConditionCity = island_node["condition_city"].AsInt;

			JSONNode map = island_node["map"];
			JSONNode positions = map["cities"];
			for (int j = 0; j < positions.Count; j++) {
				CityInfo info = new CityInfo();
				info.CityID = positions[j]["city_id"].AsInt;
				info.X = positions[j]["x"].AsInt;
				info.Y = positions[j]["y"].AsInt;
				info.CityType = positions[j]["city_type"].AsInt;
				CityInfoList.Add(info.CityID, info);
			}
			IslandMaps.Add(island.IslandID, map);

			JSONNode cities = island_node["cities"];
			for (int j = 0; j < cities.Count; j++) {
				JSONNode city_node = cities[j];
				City city = new City();
				city.ID = city_node["id"].AsInt;
				city.IslandID = island.IslandID;
				city.Name = (string)city_node["name"];
				city.Description = (string)city_node["description"];
				city.GoldIncome = city_node["gold_income"].AsInt;
				city.CrystalIncome = city_node["crystal_income"].AsInt;
				city.RewardXP = city_node["reward_xp"].AsInt;
				city.RewardGold = city_node["reward_gold"].AsInt;
				city.RewardCrystals = city_node["reward_crystals"].AsInt;
				city.OccupationPrice = city_node["occupation_price"].AsInt;
				city.ConditionCityID = city_node["condition_city_id"].AsInt;
				CityInfo info = GetCityInfo(city.ID);
				if (info != null) {
					city.CityType = info.CityType;
				}
				JSONNode npcs = city_node["npcs"];
				for (int n = 0; n < npcs.Count; n++) {
					city.AddNPC(ParseNPC(npcs[n]));
				}
				island.AddCity(city);
				island.LastCityID = city.ID;
			}

			IslandList.Add(island.IslandID, island);
		}

		WorldController.MaxIslandCount = IslandList.Count;
	}

	// {classes [{id, name, primary_stat_id, secondary_stat_id}],
	//  subclasses [{id, basic_class, class_level, price, required_level, name, description}] (each level in tree order),
	//  class_bonuses [{class_id, stat_id, value}], level_prices [{level, price}] (for every class),
	//  rarities [{id, type, max_level, price, max_rarity, name}]}
	public void LoadClassTree(JSONNode node) {
		BalanceController balance = BalanceController.Instance;

		JSONNode classes = node["classes"];
		for (int i = 0; i < classes.Count; i++) {
			Branch branch = new Branch();
			branch.Name = (string)classes[i]["name"];
			branch.primaryStatID = classes[i]["primary_stat_id"].AsInt;
			branch.secondaryStatID = classes[i]["secondary_stat_id"].AsInt;
			balance.ClassTree.Add(classes[i]["id"].AsInt, branch);
		}

		JSONNode subclasses = node["subclasses"];
		for (int i = 0; i < subclasses.Count; i++) {
			JSONNode sub_node = subclasses[i];
			SubClass sub = new SubClass(sub_node["id"].AsInt);
			sub.BasicClass = sub_node["basic_class"].AsInt;
			sub.ClassLevel = sub_node["class_level"].AsInt;
			sub.Price = sub_node["price"].AsInt;
			sub.RequiredLevel = sub_node["required_level"].AsInt;
			sub.ClassName = (string)sub_node["name"];
			sub.ClassDescription = (string)sub_node["description"];
			Branch branch = balance.getBranch(sub.BasicClass);
			sub.BasicName = branch.Name;
			branch.AddClass(sub);
		}

		JSONNode bonuses = node["class_bonuses"];
		for (int i = 0; i < bonuses.Count; i++) {
			int class_id = bonuses[i]["class_id"].AsInt;
			BonusEffect bonus = balance.GetClassBonus(class_id);
			if (bonus == null) {
				bonus = new BonusEffect();
				balance.AddClassBonus(class_id, bonus);
			}
			bonus.AddEffect(bonuses[i]["stat_id"].AsInt, bonuses[i]["value"].AsFloat);
		}

		JSONNode prices = node["level_prices"];
		for (int i = 0; i < classes.Count; i++) {
			int basic_id = classes[i]["id"].AsInt;
			for (int j = 0; j < prices.Count; j++) {
				balance.AddLevelBonus(new LevelBonus(basic_id, prices[j]["level"].AsInt, prices[j]["price"].AsInt, 0, 0, 0, 0));
			}
		}

		JSONNode rarities = node["rarities"];
		for (int i = 0; i < rarities.Count; i++) {
			JSONNode rarity = rarities[i];
			RareBonus bonus = new RareBonus(0, rarity["id"].AsInt, rarity["type"].AsInt, rarity["price"].AsInt, rarity["max_level"].AsInt, (string)rarity["name"]);
			bonus.MaxRarity = rarity["max_rarity"].AsBool;
			balance.AddRarityBonus(bonus);
		}
	}

	// [{id, name}]: the stats 1-13 (HeroParameterTypes)
	public void LoadBasicStats(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			BalanceController.Instance.AddStat(new BasicStat(node[i]["id"].AsInt, (string)node[i]["name"]));
		}
	}

	// [{id, name, required_science_id, training_points, gold, crystals, level, strength, agility, intellect, speed}]
	public void LoadTrainings(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode training = node[i];
			Stats stats = new Stats(training["strength"].AsInt, training["agility"].AsInt, training["intellect"].AsInt, training["speed"].AsInt);
			BalanceController.Instance.AddTraining(new TrainingStats(training["id"].AsInt, (string)training["name"], training["required_science_id"].AsInt,
				training["training_points"].AsInt, training["gold"].AsInt, training["crystals"].AsInt, training["level"].AsInt, stats));
		}
	}

	// [{other_parameters, basic_parameter}], by other_parameters ascending
	public void LoadTrainingLimits(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			BalanceController.Instance.AddTrainLimit(new TrainLimits(node[i]["basic_parameter"].AsInt, node[i]["other_parameters"].AsInt));
		}
	}

	// [{rarity_id, min_level, max_level, stat_min, stat_max, coefficient}]
	public void LoadHeroUseStats(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode use = node[i];
			BalanceController.Instance.AddHeroUseStat(new HeroUseStat(use["rarity_id"].AsInt, use["min_level"].AsInt, use["max_level"].AsInt,
				use["stat_min"].AsInt, use["stat_max"].AsInt, use["coefficient"].AsFloat));
		}
	}

	// [{id, name, description, search_price, required_science_id, ...}]; the rest (count, level_min/max,
	// rarity_min/max, stat_min/max, price_min/max) are the server's ranges for the candidates
	public void LoadHireStats(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode hire = node[i];
			BalanceController.Instance.AddHireStat(new HireStat(hire["id"].AsInt, (string)hire["name"], (string)hire["description"],
				hire["search_price"].AsInt, hire["required_science_id"].AsInt));
		}
	}

	// [{id, name, description}]
	public void LoadFactionStats(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			BalanceController.Instance.AddFactionStat(new FactionStat(node[i]["id"].AsInt, (string)node[i]["name"], (string)node[i]["description"]));
		}
	}

	// [{id, level, exp, gold, crystals}]: exp is the total experience that ends the level
	public void LoadLevelsStats(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode level = node[i];
			BalanceController.Instance.AddLevelStats(new LevelStat(level["id"].AsInt, level["level"].AsInt, level["exp"].AsInt,
				level["gold"].AsInt, level["crystals"].AsInt));
		}
	}

	// [{id, name, description, min_rating, max_rating, <reward>_gold, <reward>_crystals, <reward>_exp}] with the
	// rewards place_1, place_2, place_3, place_other, fight_win, fight_loss
	public void LoadLeagueStats(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode league = node[i];
			LeagueStat stat = new LeagueStat(league["id"].AsInt, (string)league["name"], (string)league["description"],
				league["min_rating"].AsInt, league["max_rating"].AsInt);
			stat.Reward1 = ParseLeagueReward(league, "place_1");
			stat.Reward2 = ParseLeagueReward(league, "place_2");
			stat.Reward3 = ParseLeagueReward(league, "place_3");
			stat.RewardOther = ParseLeagueReward(league, "place_other");
			stat.FightWin = ParseLeagueReward(league, "fight_win");
			stat.FightLoose = ParseLeagueReward(league, "fight_loss");
			BalanceController.Instance.AddLeagueStats(stat);
		}
	}

	private LeagueReward ParseLeagueReward(JSONNode league, string reward) {
		LeagueReward result = new LeagueReward(league[reward + "_gold"].AsInt, league[reward + "_crystals"].AsInt);
		result.Exp = league[reward + "_exp"].AsInt;
		return result;
	}

	// [{id, required_group_id, max_reputation, name, description, generation_min, generation_max,
	//   quests [{id, name, description, gold, crystals, exp, reputation, quest_points, npcs}]}]
	public void LoadQuestsGroups(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode group_node = node[i];
			QuestGroup group = new QuestGroup(group_node["id"].AsInt, group_node["required_group_id"].AsInt, group_node["max_reputation"].AsInt,
				(string)group_node["name"], (string)group_node["description"]);
			group.GenerationMin = group_node["generation_min"].AsInt;
			group.GenerationMax = group_node["generation_max"].AsInt;

			JSONNode quests = group_node["quests"];
			for (int j = 0; j < quests.Count; j++) {
				JSONNode quest_node = quests[j];
				Quest quest = new Quest(quest_node["id"].AsInt, group.ID, (string)quest_node["name"], (string)quest_node["description"]);
				quest.GoldReward = quest_node["gold"].AsInt;
				quest.CrystalReward = quest_node["crystals"].AsInt;
				quest.ExpReward = quest_node["exp"].AsInt;
				quest.ReputationReward = quest_node["reputation"].AsInt;
				quest.QuestPoints = quest_node["quest_points"].AsInt;
				JSONNode npcs = quest_node["npcs"];
				for (int n = 0; n < npcs.Count; n++) {
					quest.AddNPC(ParseNPC(npcs[n]));
				}
				group.AddQuest(quest);
			}

			BalanceController.Instance.AddQuestGroup(group);
		}
	}

	// An NPC team row: {id, basic_class, level, class_id, count, primary, secondary}
	private NPCStat ParseNPC(JSONNode npc) {
		return new NPCStat(npc["id"].AsInt, npc["basic_class"].AsInt, npc["level"].AsInt, npc["class_id"].AsInt, npc["count"].AsInt,
			npc["primary"].AsInt, npc["secondary"].AsInt);
	}

	// [{id, name, description, required_level, upgrades [{id, required_upgrade_id, required_level, reward_type,
	//   reward_value, price, name, description}]}]; the upgrades of a branch in order
	public void LoadGeneralScience(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode branch_node = node[i];
			GeneralScienceBranch branch = new GeneralScienceBranch(branch_node["id"].AsInt, (string)branch_node["name"],
				(string)branch_node["description"], branch_node["required_level"].AsInt);

			JSONNode upgrades = branch_node["upgrades"];
			for (int j = 0; j < upgrades.Count; j++) {
				JSONNode up = upgrades[j];
				branch.AddUpgrade(new GeneralUpgrade(up["id"].AsInt, up["required_upgrade_id"].AsInt, up["required_level"].AsInt,
					up["reward_type"].AsInt, up["reward_value"].AsFloat, up["price"].AsInt, (string)up["name"], (string)up["description"]));
			}

			BalanceController.Instance.AddGeneralBranch(branch);
		}
	}

	// [{id, required_level, name, description, upgrades [{id, stat_id, bonus, required_upgrade_id, required_level, price}]}]
	public void LoadStatsScience(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode branch_node = node[i];
			StatBranch branch = new StatBranch(branch_node["id"].AsInt, branch_node["required_level"].AsInt, (string)branch_node["name"],
				(string)branch_node["description"]);

			JSONNode upgrades = branch_node["upgrades"];
			for (int j = 0; j < upgrades.Count; j++) {
				JSONNode up = upgrades[j];
				branch.AddUpgrade(new StatUpgrade(up["id"].AsInt, up["stat_id"].AsInt, up["bonus"].AsFloat, up["required_upgrade_id"].AsInt,
					up["required_level"].AsInt, up["price"].AsInt));
			}

			BalanceController.Instance.AddStatBranch(branch);
		}
	}

	// [{id, required_level, name, description, upgrades [{id, required_upgrade_id, required_level, level, price, name,
	//   stat_id, value}]}]: a branch per basic class, its upgrades in pairs (the two choices of a level)
	public void LoadSkillScience(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode branch_node = node[i];
			SkillBranch branch = new SkillBranch(branch_node["id"].AsInt, branch_node["required_level"].AsInt, (string)branch_node["name"],
				(string)branch_node["description"]);

			JSONNode upgrades = branch_node["upgrades"];
			for (int j = 0; j < upgrades.Count; j++) {
				JSONNode up = upgrades[j];
				SkillUpgrade upgrade = new SkillUpgrade(up["id"].AsInt, up["required_upgrade_id"].AsInt, up["required_level"].AsInt,
					up["level"].AsInt, up["price"].AsInt, (string)up["name"], string.Empty);
				BonusEffect effect = new BonusEffect();
				effect.AddEffect(up["stat_id"].AsInt, up["value"].AsFloat);
				upgrade.SetEffect(effect);
				branch.AddSkill(upgrade);
			}

			BalanceController.Instance.AddSkillBranch(branch);
		}
	}

	// [{id, spell_name, desc_left_short, desc_left_long, desc_right_short, desc_right_long, required_level,
	//   skills [{id, level, required_level, dust, required_upgrade_id, spell1_price, spell1_damage, spell1_targets,
	//   spell2_price, spell2_damage, spell2_targets}]}]: a branch per spell 1-4, its skills by level
	public void ParseBattleScience(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode branch_node = node[i];
			BattleScienceBranch branch = gameObject.AddComponent<BattleScienceBranch>();
			branch.BranchID = branch_node["id"].AsInt;
			branch.SpellName = (string)branch_node["spell_name"];
			branch.DescLeftShort = (string)branch_node["desc_left_short"];
			branch.DescLeftLong = (string)branch_node["desc_left_long"];
			branch.DescRightShort = (string)branch_node["desc_right_short"];
			branch.DescRightLong = (string)branch_node["desc_right_long"];
			branch.NeedLevel = branch_node["required_level"].AsInt;

			JSONNode skills = branch_node["skills"];
			for (int j = 0; j < skills.Count; j++) {
				JSONNode skill_node = skills[j];
				BattleScienceSkill skill = new BattleScienceSkill();
				skill.ID = skill_node["id"].AsInt;
				skill.BranchID = branch.BranchID;
				skill.Level = skill_node["level"].AsInt;
				skill.NeedLevel = skill_node["required_level"].AsInt;
				skill.NeedDust = skill_node["dust"].AsInt;
				skill.NeedUpgradeID = skill_node["required_upgrade_id"].AsInt;
				skill.Spell1 = new SpellStats(skill_node["spell1_price"].AsInt, skill_node["spell1_damage"].AsInt, skill_node["spell1_targets"].AsInt);
				skill.Spell2 = new SpellStats(skill_node["spell2_price"].AsInt, skill_node["spell2_damage"].AsInt, skill_node["spell2_targets"].AsInt);
				branch.AddSkill(skill);
			}

			BalanceController.Instance.AddBattleBranch(branch);
		}
	}

	// [{id, type (TypeOfEvent), difficulty, generation_time, exchange_limit, name, description, gold, crystals, npcs}]
	public void ParseStaticEvents(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode event_node = node[i];
			GameEvent game_event = new GameEvent(event_node["id"].AsInt, event_node["difficulty"].AsInt);
			game_event.EventTypeID = event_node["type"].AsInt;
			game_event.EventGenerationTime = event_node["generation_time"].AsInt;
			game_event.ExchangeLimit = event_node["exchange_limit"].AsInt;
			game_event.EventName = (string)event_node["name"];
			game_event.EventDesc = (string)event_node["description"];
			game_event.GoldReward = event_node["gold"].AsInt;
			game_event.CrystalReward = event_node["crystals"].AsInt;
			JSONNode npcs = event_node["npcs"];
			for (int n = 0; n < npcs.Count; n++) {
				game_event.AddNPC(ParseNPC(npcs[n]));
			}
			BalanceController.Instance.AddEvent(game_event);
		}
	}

	// [{id, name}]: the name is shown as it is
	public void ParseCountries(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			CountryDictionary.Add(node[i]["id"].AsInt, (string)node[i]["name"]);
		}
	}

	// [{level, exp_limit, max_members, coleader_count, bonus_training_points, quest_point_limit,
	//   tax_bonus_leader, tax_bonus_coleader, tax_bonus_member}], every level from 1
	public void ParseClanLevels(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode level = node[i];
			ClanLevelInfo info = new ClanLevelInfo();
			info.level = level["level"].AsInt;
			info.exp_limit = level["exp_limit"].AsInt;
			info.max_members = level["max_members"].AsInt;
			info.coleader_count = level["coleader_count"].AsInt;
			info.bonus_training_points = level["bonus_training_points"].AsFloat;
			info.quest_point_limit = level["quest_point_limit"].AsFloat;
			info.tax_bonus_leader = level["tax_bonus_leader"].AsFloat;
			info.tax_bonus_coleader = level["tax_bonus_coleader"].AsFloat;
			info.tax_bonus_member = level["tax_bonus_member"].AsFloat;
			ClanLevels.Add(info.level, info);
		}
	}

	// [{id, price_crystals, name, description, ...}]: the premium offers 1 and 2; the rest (level, rarity_min/max,
	// stat_min/max) are the server's ranges for the hero
	public void LoadHeroShopBalance(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode offer = node[i];
			BalanceController.Instance.AddHeroShopStat(new HeroShopStat(offer["id"].AsInt, offer["price_crystals"].AsInt,
				(string)offer["name"], (string)offer["description"]));
		}
	}

	// In-app purchases are not sold in this version: nothing in the game reads them
	public void LoadInapps(JSONNode node) { }

	// [{id, index, need_level, need_gold, need_crystals}]
	public void LoadSlots(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			TeamSlot slot = new TeamSlot();
			slot.ID = node[i]["id"].AsInt;
			slot.Index = node[i]["index"].AsInt;
			slot.NeedLevel = node[i]["need_level"].AsInt;
			slot.NeedGold = node[i]["need_gold"].AsInt;
			slot.NeedCrystals = node[i]["need_crystals"].AsInt;
			BalanceController.Instance.AddSlotInfo(slot);
		}
	}

	// {levels [{level, bonus_buy, bonus_sell}], rarities [{rarity, bonus_buy, bonus_sell}],
	//  stats [{id, stat_sum_min, stat_sum_max, bonus_buy, bonus_sell}]}
	public void LoadSellBonuses(JSONNode node) {
		JSONNode levels = node["levels"];
		for (int i = 0; i < levels.Count; i++) {
			LevelPrice price = new LevelPrice();
			price.level = levels[i]["level"].AsInt;
			price.bonus_buy = levels[i]["bonus_buy"].AsInt;
			price.bonus_sell = levels[i]["bonus_sell"].AsInt;
			BalanceController.Instance.AddLevelPrice(price);
		}

		JSONNode rarities = node["rarities"];
		for (int i = 0; i < rarities.Count; i++) {
			RarePrice price = new RarePrice();
			price.rarity = rarities[i]["rarity"].AsInt;
			price.bonus_buy = rarities[i]["bonus_buy"].AsInt;
			price.bonus_sell = rarities[i]["bonus_sell"].AsInt;
			BalanceController.Instance.AddRarePrice(price);
		}

		JSONNode stats = node["stats"];
		for (int i = 0; i < stats.Count; i++) {
			StatPrice price = new StatPrice();
			price.id = stats[i]["id"].AsInt;
			price.stat_sum_min = stats[i]["stat_sum_min"].AsInt;
			price.stat_sum_max = stats[i]["stat_sum_max"].AsInt;
			price.bonus_buy = stats[i]["bonus_buy"].AsInt;
			price.bonus_sell = stats[i]["bonus_sell"].AsInt;
			BalanceController.Instance.AddStatPrice(price);
		}
	}

	// [{id, type_id, condition_level, condition_task_id, parameter_max, gold, exp, crystals}]
	public void LoadTaskBalance(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode task_node = node[i];
			TaskInfo task = new TaskInfo();
			task.ID = task_node["id"].AsInt;
			task.TypeID = task_node["type_id"].AsInt;
			task.ConditionLevel = task_node["condition_level"].AsInt;
			task.ConditionTaskID = task_node["condition_task_id"].AsInt;
			task.ParameterMax = task_node["parameter_max"].AsInt;
			task.RewardGold = task_node["gold"].AsInt;
			task.RewardExp = task_node["exp"].AsInt;
			task.RewardCrystals = task_node["crystals"].AsInt;
			BalanceController.Instance.AddTaskInfo(task);
		}
	}

	// [{id, name, description}]: the description key is "Tasks<id>.des", which TaskCard asks for
	public void LoadTaskTypes(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			TaskType task_type = new TaskType();
			task_type.ID = node[i]["id"].AsInt;
			task_type.Name = (string)node[i]["name"];
			task_type.Desc = (string)node[i]["description"];
			BalanceController.Instance.AddTaskType(task_type);
		}
	}

	// [{id, name, description, gold, crystals, exp, dust, quest_points, training_points, count,
	//   prices [{id, count, gold, crystals}]}]
	public void LoadBuildings(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode building = node[i];
			BuildingInfo info = new BuildingInfo();
			info.ID = building["id"].AsInt;
			info.Name = (string)building["name"];
			info.Desc = (string)building["description"];
			info.GoldReward = building["gold"].AsInt;
			info.CrystalReward = building["crystals"].AsInt;
			info.ExpReward = building["exp"].AsInt;
			info.DustReward = building["dust"].AsInt;
			info.QuestPoints = building["quest_points"].AsInt;
			info.TrainingPoints = building["training_points"].AsInt;
			info.BuildingCount = building["count"].AsInt;

			JSONNode prices = building["prices"];
			for (int j = 0; j < prices.Count; j++) {
				BuildingPrice price = new BuildingPrice();
				price.ID = prices[j]["id"].AsInt;
				price.BuildingID = info.ID;
				price.Count = prices[j]["count"].AsInt;
				price.ConditionGold = prices[j]["gold"].AsInt;
				price.ConditionCrystal = prices[j]["crystals"].AsInt;
				info.AddPrice(price);
			}

			BalanceController.Instance.AddCityBuilding(info);
		}
	}

	// [{id, name, description, is_default, bonuses [{id, clan_level, gold_min, gold_max, crystal_min, crystal_max}]}]
	public void ParseClanWars(JSONNode node) {
		for (int i = 0; i < node.Count; i++) {
			JSONNode region_node = node[i];
			ClanWarRegion region = new ClanWarRegion();
			region.ID = region_node["id"].AsInt;
			region.RegionName = (string)region_node["name"];
			region.Description = (string)region_node["description"];
			region.IsDefault = region_node["is_default"].AsInt;

			JSONNode bonuses = region_node["bonuses"];
			for (int j = 0; j < bonuses.Count; j++) {
				RegionBonus bonus = new RegionBonus();
				bonus.ID = bonuses[j]["id"].AsInt;
				bonus.ClanWarZoneID = region.ID;
				bonus.ClanLevel = bonuses[j]["clan_level"].AsInt;
				bonus.GoldMin = bonuses[j]["gold_min"].AsInt;
				bonus.GoldMax = bonuses[j]["gold_max"].AsInt;
				bonus.CrystalMin = bonuses[j]["crystal_min"].AsInt;
				bonus.CrystalMax = bonuses[j]["crystal_max"].AsInt;
				region.AddBonus(bonus);
			}

			BalanceController.Instance.AddClanWarRegion(region);
		}
	}
	#endregion

	#region Look-ups
	public Island GetIsland(int id) {
		Island island = null;
		IslandList.TryGetValue(id, out island);
		return island;
	}

	// The city's place on its island's map
	public CityInfo GetCityInfo(int id) {
		CityInfo info = null;
		CityInfoList.TryGetValue(id, out info);
		return info;
	}

	// A cell of the current island's map (ParseMap); around the map is open sea (type 0)
	public gs.HexInfo GetMapHex(int x, int y) {
		if (x >= 0 && y >= 0 && x < MapHexes.GetLength(0) && y < MapHexes.GetLength(1)) {
			return MapHexes[x, y];
		}
		gs.HexInfo sea = new gs.HexInfo();
		sea.X = x;
		sea.Y = y;
		return sea;
	}

	public ClanLevelInfo GetClanLevel(int level) {
		ClanLevelInfo info = null;
		ClanLevels.TryGetValue(level, out info);
		return info;
	}

	public string GetCountry(int id) {
		string name;
		if (CountryDictionary.TryGetValue(id, out name)) {
			return name;
		}
		return string.Empty;
	}

	// The languages are TextController's (ParseStatic hands locale_languages to it)
	private LanguageType FindLanguage(int id) {
		foreach (LanguageType language in TextController.Instance.LanguageList.Values) {
			if (language.ID == id) {
				return language;
			}
		}
		return null;
	}

	public string GetLanguage(int id) {
		LanguageType language = FindLanguage(id);
		return language != null ? language.Name : string.Empty;
	}

	public int GetLanguageCount() {
		return TextController.Instance.LanguageList.Count;
	}

	public string GetLanguageKey(int id) {
		LanguageType language = FindLanguage(id);
		return language != null ? language.Key : string.Empty;
	}

	// Gold per hour: the cities the player owns (none in riot, as Island.GetIncome counts them) and their buildings
	public float GetTotalIncome() {
		float income = 0;
		foreach (Island island in IslandList.Values) {
			foreach (KeyValuePair<int, object> pair in island.CityList) {
				City city = (City)pair.Value;
				if (city.Owned && !city.UnderRevolt) {
					income += city.GoldIncome;
				}
			}
		}
		return income + BalanceController.Instance.GetBuildingGoldBonus();
	}

	// The map of the current island for MapController.BuildMap: its size and its cells
	public void ParseMap() {
		JSONNode map = IslandMaps[WorldController.IslandID];
		int width = map["width"].AsInt;
		int height = map["height"].AsInt;
		JSONNode rows = map["hexes"];

		MapHexes = new gs.HexInfo[width, height];
		for (int y = 0; y < height; y++) {
			for (int x = 0; x < width; x++) {
				gs.HexInfo hex = new gs.HexInfo();
				hex.X = x;
				hex.Y = y;
				hex.HexType = rows[y][x].AsInt;
				MapHexes[x, y] = hex;
			}
		}

		MapController.Width = width;
		MapController.Height = height;
	}

	// Each city's status from the player's data: Riot under revolt, Captured when owned, Avaliable when it is its
	// island's first or its condition city is owned, else NotAvaliable; then each island recounts its captured cities
	public void UpdateAllCityStatus() {
		foreach (Island island in IslandList.Values) {
			int first_city = island.GetFirstCityID();
			foreach (KeyValuePair<int, object> pair in island.CityList) {
				City city = (City)pair.Value;
				if (city.UnderRevolt) {
					city.SetStatus(BuildingStatus.Riot);
				}
				else if (city.Owned) {
					city.SetStatus(BuildingStatus.Captured);
				}
				else if (city.ID == first_city || IsCityOwned(city.ConditionCityID)) {
					city.SetStatus(BuildingStatus.Avaliable);
				}
				else {
					city.SetStatus(BuildingStatus.NotAvaliable);
				}
			}
			island.GetIncome();
		}
	}

	private bool IsCityOwned(int city_id) {
		foreach (Island island in IslandList.Values) {
			City city = island.GetCity(city_id);
			if (city != null) {
				return city.Owned;
			}
		}
		return false;
	}
	#endregion

	#region Art
	// The prefabs of the art, made once each: placeholders carrying what the scripts need, active under an
	// inactive holder so that their copies wake
	private Dictionary<string, GameObject> ArtPrefabs = new Dictionary<string, GameObject>();
	private GameObject ArtHolder;

	private GameObject ArtPrefab(string key) {
		GameObject prefab;
		if (!ArtPrefabs.TryGetValue(key, out prefab)) {
			if (ArtHolder == null) {
				ArtHolder = Engine.Prefab("Art");
			}
			prefab = ArtChild(ArtHolder, key, 0f);
			ArtPrefabs.Add(key, prefab);
		}
		return prefab;
	}

	private static GameObject ArtChild(GameObject parent, string name, float y) {
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = new Vector3(0f, y, 0f);
		return child;
	}

	// A hero in battle: its Spine animation (an AnimationContainer playing its child SkeletonAnimation), its body,
	// and its blade (classes 1-3) or the place its arrows (class 4) or magic balls (class 5) start from
	public GameObject GetBattleAnimation(int basic_class, int sub_class) {
		string key = "BattleHero" + basic_class;
		if (!ArtPrefabs.ContainsKey(key)) {
			GameObject hero = ArtPrefab(key);
			HeroAI ai = hero.AddComponent<HeroAI>();
			AnimationContainer container = hero.AddComponent<AnimationContainer>();
			container.SetClassID(basic_class);
			GameObject skeleton = ArtChild(hero, "Skeleton", 0f);
			skeleton.AddComponent<MeshRenderer>();
			container.HeroAnimation = skeleton.AddComponent<Spine.Unity.SkeletonAnimation>();
			BoxCollider2D body = hero.AddComponent<BoxCollider2D>();
			body.size = new Vector2(1f, 2f);
			body.offset = new Vector2(0f, 1f);
			if (basic_class == 4 || basic_class == 5) {
				ai.TypeOfAttack = basic_class == 4 ? AttackType.Range : AttackType.Magic;
				ArtChild(hero, "WeaponPlace", 1f).AddComponent<WeaponPlace>();
			}
			else {
				ai.TypeOfAttack = AttackType.Meele;
				GameObject blade = ArtChild(hero, "Weapon", 1f);
				AttachedWeapon weapon = blade.AddComponent<AttachedWeapon>();
				weapon.Blade = blade.AddComponent<BoxCollider2D>();
				weapon.Blade.isTrigger = true;
				weapon.Blade.enabled = false;
				weapon.Blade.size = new Vector2(4.4f, 0.4f);
			}
		}
		return ArtPrefabs[key];
	}

	public GameObject GetHeroAnimation(int basic_class, int sub_class) { return HeroAnimation; }
	public GameObject GetHeroImage(int basic_class, int sub_class) { return null; }
	public GameObject GetBuilding(int id) { return id > 0 && id <= CityObjects.Count ? CityObjects[id - 1] : null; }
	public GameObject GetEventObject(int id) { return id > 0 && id <= EventObjects.Count ? EventObjects[id - 1] : null; }

	public BattleIcon GetHeroMiniIcon(int basic_class) {
		string key = "MiniIcon" + basic_class;
		if (!ArtPrefabs.ContainsKey(key)) {
			ArtPrefab(key).AddComponent<UnityEngine.UI.Image>();
			ArtPrefabs[key].AddComponent<BattleIcon>().BasicClass = basic_class;
		}
		return ArtPrefabs[key].GetComponent<BattleIcon>();
	}

	// Missing art is a blank placeholder
	public Sprite GetBattleScienceIcon(string name) { return new Sprite(); }
	public Sprite GetCityBuilding(int id) { return new Sprite(); }
	public Sprite GetClassIcon(int id) { return new Sprite(); }
	public Sprite GetHireIcon(int id) { return new Sprite(); }
	public Sprite GetIslandIcon(string name) { return new Sprite(); }
	public Sprite GetLeagueIcon(int id) { return new Sprite(); }
	public Sprite GetQuestGroupIcon(int id) { return new Sprite(); }
	public Sprite GetSkillIcon(int id) { return new Sprite(); }
	public Sprite GetStatIcon(int id) { return new Sprite(); }
	public Sprite GetTaskIcon(int id) { return new Sprite(); }
	public Sprite getProfile(int id) { return new Sprite(); }
	public Sprite getRankIcon(int id) { return new Sprite(); }
	#endregion
}
