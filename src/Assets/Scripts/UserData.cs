/*
 * Holds a user's full state: currencies, progress counters, int timestamps and a hero list that
 * starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserData
{			
	public int id;
	public int faction_id;
	public string name;
	public int gold;
	public int gems;
	public int magic_dust;
	public int quest_points;
	public int training_points;
	public int island_id;
	public int exp;
	public int level;
	public int trophies;
	public int league_id;
	public int tournament_timestamp;
	public int clan_war_timestamp;
	public int last_login_timestamp;
	public int last_action_timestamp;
	public int last_tax_timestamp;
	public int last_event_timestamp;
	public int last_quest_timestamp;
	public int last_quest_points_timestamp;

	public int maxTrainingPoints;
	public int BattlesWon;
	public int SiegesWon;
	public int HeroesConsumed;
	public int HeroesHired;

	public int TeamSlots;
	public List<Hero> HeroesList = new List<Hero>();

	public UserData()
	{
	}

	public void CleanHeroes()
	{
		// Replaces the list with a new empty one instead of clearing it, so any other reference to
		// the old list keeps its heroes.
		HeroesList = new List<Hero>();
	}
}
