/*
 * Plain data for one clan level: experience limit, member and co-leader caps, and bonus figures.
 */
using UnityEngine;

public class ClanLevelInfo {

    public int level;
    public int exp_limit;
    public int max_members;
    public int coleader_count;
    public float bonus_training_points;
    public float quest_point_limit;
    public float tax_bonus_leader;
    public float tax_bonus_coleader;
    public float tax_bonus_member;
	   
}
