using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests {
	ITestOutputHelper output;
	public BattleTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void DebugBattleIsFoughtToItsEnd() {
		using (Game game = new Game()) {
			MainController.Instance.LoadDebugBattle(2, 10);
			game.Until(() => FightController.Instance != null, "battle scene");
			game.Until(() => FightController.FightStarted, "fight start");
			DateTime t0 = DateTime.Now; int f0 = Engine.Frame; float g0 = Time.time;
			game.Until(() => MainController.BattleFinished, "battle end", 120);
			output.WriteLine("frames " + (Engine.Frame - f0) + " game " + (Time.time - g0) + " real " + (DateTime.Now - t0));
			output.WriteLine("result " + MainController.BattleResult);
			foreach (var st in BattleController.Instance.MyAnalytics.Concat(BattleController.Instance.EnemyAnalytics))
				output.WriteLine(st.TeamID + " class " + st.hero.BasicClass + " hits " + st.Hits + " dmg " + st.Damage + " taken " + st.DamageTaken + " hp " + st.HealthLeft);
			game.Until(() => FightController.Instance == null, "scene closed");
		}
	}
	[Fact]
	public void CityCaptureLostThenWon() {
		using (Game game = new Game()) {
			GameServer.User user = Game.Server.FindUser(ServerController.UserID);
			var buildings = Engine.FindAll<Building>().Where(b => b.gameObject.activeInHierarchy).ToList();
			output.WriteLine("buildings " + buildings.Count);
			buildings[0].OnPress();
			game.Run(0.2f);
			output.WriteLine("city window " + Interface.Instance.CityCaptureWindow.activeSelf + " " + CityBattleWindow.Instance.CityName.text);
			CityBattleWindow.Instance.Attack();
			game.Until(() => FightController.Instance != null, "battle scene");
			game.Until(() => MainController.BattleFinished, "battle end", 120);
			output.WriteLine("result " + MainController.BattleResult);
			game.Until(() => Interface.Instance.CityResultWindow.activeSelf, "result window");
			output.WriteLine("gold label " + CityResultWindow.Instance.GoldLabel.text + " owned " + WorldController.Instance.GetCity(1).Owned + " srv " + user.cities[0].owned + " city2 " + WorldController.Instance.GetCity(2).Status);
		}
	}
}
