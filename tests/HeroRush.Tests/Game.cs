using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

// Every test drives the one engine and game: none runs beside another
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the example runs it: the server stand-in in-process on a free port, and the game
// started through GameStart with its own data folder, run frame by frame.
public class Game : IDisposable {
	public static GameServer.Server Server;
	public readonly string Data = Path.Combine(Path.GetTempPath(), "herorush-" + Guid.NewGuid().ToString("N"));

	public Game() {
		if (Server == null) {
			Server = new GameServer.Server(GameServer.Server.FindData(AppContext.BaseDirectory));
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Server.Start(port);
		}
		Start();
	}

	// Starts the game anew on the same data folder, as a new run of the player would
	public void Start() {
		Engine.Reset(typeof(GameStart).Assembly);
		ServerController.ServerURL = "http://127.0.0.1:" + Server.Port;
		Application.persistentDataPath = Data;
		GameStart.Start();
		Until(() => !Interface.Instance.OnlineLoadingScreen.activeSelf, "login");
	}

	// Runs frames of 50 ms until the condition holds
	public void Until(Func<bool> condition, string what, float seconds = 30f) {
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!condition()) {
			if (DateTime.Now > end)
				throw new TimeoutException("waited for " + what);
			Engine.Step(0.05f);
			Thread.Sleep(1);
		}
	}

	// Runs frames for a while of game time
	public void Run(float seconds) {
		for (float t = 0; t < seconds; t += 0.05f) {
			Engine.Step(0.05f);
			Thread.Sleep(1);
		}
	}

	public void Dispose() {
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}
}
