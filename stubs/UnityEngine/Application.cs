// Stand-in for UnityEngine.Application and RuntimePlatform: paths, platform, level loading (done by EngineHost at the frame's end), log callback.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static volatile LogCallback logHandler;
		internal static string persistentPath;

		public static string persistentDataPath
		{
			get { return persistentPath; }
		}

		public static string dataPath
		{
			get { return EngineHost.DataFolder; }
		}

		public static string streamingAssetsPath
		{
			get { return System.IO.Path.Combine(EngineHost.DataFolder, "StreamingAssets"); }
		}

		public static RuntimePlatform platform
		{
			// Always Android here, unlike Unity, which reports the platform it is running on.
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string loadedLevelName { get; internal set; } = "";

		public static int loadedLevel { get; internal set; }

		public static void LoadLevel(string name)
		{
			EngineHost.RequestScene(name);
		}

		public static void LoadLevel(int index)
		{
			EngineHost.RequestScene(EngineHost.LevelName(index));
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return EngineHost.RequestScene(name);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return EngineHost.RequestScene(EngineHost.LevelName(index));
		}

		// The host decides what quitting means; the request is logged and recorded in EngineHost.QuitRequested.
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineHost.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			// Here the URL is only logged and stored in EngineHost.OpenedUrl, where Unity opens it
			// in the browser.
			Debug.Log("Application.OpenURL " + url);
			EngineHost.OpenedUrl = url;
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			logHandler = handler;
		}
	}
}
