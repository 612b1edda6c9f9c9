// The start: runs the server stand-in, points the game at it, places the first scene and runs frames up to the title screen
// (with --quit, then presses Back and answers yes to leave, as a player does).
using System;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string root = FindRoot();
		string data = Path.Combine(root, "data");
		using (GameServerHost server = GameServerHost.Start(data))
		{
			Environment.SetEnvironmentVariable("GAME_LOGIN_URL", server.LoginUrl);
			EngineHost.Init(data, Path.Combine(Path.GetTempPath(), "game-persistent-" + Environment.ProcessId));
			MuseStandIn.MusePlatform.Install();
			EngineHost.OnSceneLoad = Scenes.Place;
			EngineHost.OnAssetLoad = Scenes.Asset;
			Application.LoadLevel("PlatformLogin");

			bool ready = EngineHost.RunUntil(TitleScreenReady, 120f);

			Console.WriteLine("---- start finished");
			Console.WriteLine("scene:          " + Application.loadedLevelName);
			Console.WriteLine("logged in:      " + LoginController.Instance.CheckLoginResult());
			Console.WriteLine("game service:   " + WebServices.Instance.mGameService.Url);
			Console.WriteLine("tables loaded:  " + StaticTableMgr.getIsDataDone());
			Console.WriteLine("role checked:   " + NetworkConst.Instance.bHasCheckedCreateRole + " (role exists: " + NetworkConst.Instance.bIsCreatedRole + ")");
			FristPage title = (FristPage)UnityEngine.Object.FindObjectOfType(typeof(FristPage));
			object destination = title == null ? null : typeof(FristPage).GetField("ScName", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(title);
			Console.WriteLine("destination:    " + destination);
			Console.WriteLine("title ready:    " + ready);
			if (ready && Array.IndexOf(args, "--quit") >= 0)
			{
				// The player's Back key, then "yes" on the game's "leave?" choice: the game ends the process itself.
				EngineHost.KeyDown(KeyCode.Escape);
				EngineHost.RunUntil(() => Singleton<MessageUIMgr>.instance().ChoiceSystemKeyWord == "EscapeLeveMessage", 10f);
				GameObject.Find("__LoadingMgr__").SendMessage("ChoiceYes");
				EngineHost.RunUntil(() => false, 10f);
				Console.WriteLine("game still running after its quit");
				return 1;
			}
			return ready ? 0 : 1;
		}
	}

	// The title screen is ready when "tap to start" shows on StartPage: login done, tables loaded, role checked.
	public static bool TitleScreenReady()
	{
		GameObject tap = GameObject.Find("TapToStart");
		return Application.loadedLevelName == "StartPage" && tap != null && tap.activeSelf && StaticTableMgr.getIsDataDone()
			&& LoginController.Instance.CheckLoginResult() && NetworkConst.Instance.bHasCheckedCreateRole;
	}

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir ?? Directory.GetCurrentDirectory();
	}
}
