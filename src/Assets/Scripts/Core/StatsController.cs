/*
 * Static game limits: training price, team sizes and maximum reputation.
 */
using UnityEngine;

public class StatsController : MonoBehaviour {

    static int TrainingPrice =1000;
    public static int MaxTeamMembers=36;
    public static int BattleTeamSize = 5;
    public static int MaxReputation = 200;
}
