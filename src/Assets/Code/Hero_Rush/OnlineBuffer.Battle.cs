using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public partial class OnlineBuffer {
	public City ParseCity(JSONNode node) { return null; }
	public void LoadNPCHeroes(List<NPCStat> list) { }
	public float GetDifficultyValue() { return 0f; }
	public static void SetCityUnderSiege(City city) { }
	public static City GetCityUnderSiege() { return null; }
	public static void FinishSiege() { }
}
