// The tests' host: one server stand-in and one engine run for the whole test process, started as example/ starts the game.
using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameWorld
{
	static GameServerHost server;

	// Extra scene scripts a test places, by scene name, after the start's own (example/Scenes.cs).
	public static readonly Dictionary<string, Action> ScenePlacers = new Dictionary<string, Action>();

	public static GameServerHost Server
	{
		get
		{
			Start();
			return server;
		}
	}

	public static string Root
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			{
				dir = Path.GetDirectoryName(dir);
			}
			return dir;
		}
	}

	// Starts the server stand-in, points the game at it, and places the first scene, as the start does.
	public static void Start()
	{
		if (server != null)
		{
			return;
		}
		string data = Path.Combine(Root, "data");
		server = GameServerHost.Start(data);
		Environment.SetEnvironmentVariable("GAME_LOGIN_URL", server.LoginUrl);
		EngineHost.Init(data, Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
		MuseStandIn.MusePlatform.Install();
		EngineHost.OnSceneLoad = name =>
		{
			Scenes.Place(name);
			Action extra;
			if (ScenePlacers.TryGetValue(name, out extra))
			{
				extra();
			}
		};
		Application.LoadLevel("PlatformLogin");
	}

	// Runs frames until done() holds or the game-time limit passes.
	public static bool Run(Func<bool> done, float seconds = 60f)
	{
		Start();
		return EngineHost.RunUntil(done, seconds);
	}

	// Runs frames for a stretch of game time.
	public static void Wait(float seconds)
	{
		float end = Time.time + seconds;
		Run(() => Time.time >= end, seconds + 1f);
	}

	// From the first scene to the ready title screen (login, content, tables, role check).
	public static void ToTitle()
	{
		Start();
		Assert.True(Run(Program.TitleScreenReady, 120f), "title screen not reached");
	}
}
