// Stand-in for UnityEngine.Time: game time advanced by EngineHost.Step, scaled by timeScale; deltaTime is the fixed step inside FixedUpdate.
namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		internal static double levelStart;
		internal static float delta;
		internal static bool inFixedUpdate;

		public static float time
		{
			get { return (float)now; }
		}

		internal static double timeAsDouble
		{
			get { return now; }
		}

		public static float deltaTime
		{
			get { return inFixedUpdate ? fixedDeltaTime : delta; }
		}

		public static float timeScale { get; set; } = 1f;

		internal static float fixedDeltaTime = 0.02f;

		public static float timeSinceLevelLoad
		{
			get { return (float)(now - levelStart); }
		}

		internal static int frameCount;
	}
}
