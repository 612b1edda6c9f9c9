// Stand-in for Unity's Input, Touch, TouchPhase, KeyCode and Screen: there is no input device here, so every query answers "nothing".
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		A = 97,
		D = 100,
		E = 101,
		F = 102,
		L = 108,
		O = 111,
		Q = 113,
		R = 114,
		S = 115,
		W = 119,
		X = 120
	}

	public static class Input
	{
		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch GetTouch(int index)
		{
			return new Touch();
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return false;
		}
	}

	public static class Screen
	{
		// The phone screen the game's layout is made for; the host may change it.
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}
}
