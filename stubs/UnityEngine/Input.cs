// Stand-in for Unity's Input, Touch, TouchPhase, KeyCode and Screen: touches are the ones a host puts down and lifts (EngineHost.TouchDown/Up); a key is down for the frame after the host presses it (EngineHost.KeyDown).
using System.Collections.Generic;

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
		// The host's fingers; a change shows in the next frame, as the device reports it then.
		class Finger
		{
			public Touch touch;
			public int frame;
		}

		static readonly List<Finger> fingers = new List<Finger>();

		// Began and Moved last one frame (then Stationary); an Ended touch is gone the frame after.
		static List<Touch> Current()
		{
			List<Touch> list = new List<Touch>();
			lock (fingers)
			{
				foreach (Finger f in fingers.ToArray())
				{
					if (Time.frameCount > f.frame + 1)
					{
						if (f.touch.phase == TouchPhase.Ended || f.touch.phase == TouchPhase.Canceled)
						{
							fingers.Remove(f);
							continue;
						}
						f.touch.phase = TouchPhase.Stationary;
						f.touch.deltaPosition = Vector2.zero;
					}
					else if (Time.frameCount <= f.frame)
					{
						continue;
					}
					list.Add(f.touch);
				}
			}
			return list;
		}

		internal static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			lock (fingers)
			{
				Finger f = fingers.Find(x => x.touch.fingerId == fingerId);
				if (f != null && phase == TouchPhase.Began)
				{
					fingers.Remove(f);
					f = null;
				}
				if (f == null && phase != TouchPhase.Began)
				{
					return;
				}
				if (f == null)
				{
					f = new Finger();
					f.touch.fingerId = fingerId;
					f.touch.position = position;
					fingers.Add(f);
				}
				f.touch.deltaPosition = position - f.touch.position;
				f.touch.position = position;
				f.touch.phase = phase;
				f.frame = Time.frameCount;
			}
		}

		internal static Vector2 TouchPosition(int fingerId)
		{
			lock (fingers)
			{
				Finger f = fingers.Find(x => x.touch.fingerId == fingerId);
				return f != null ? f.touch.position : Vector2.zero;
			}
		}

		public static int touchCount
		{
			get { return Current().Count; }
		}

		public static Touch GetTouch(int index)
		{
			return Current()[index];
		}

		// The frame each key was last pressed in by the host.
		static readonly Dictionary<KeyCode, int> keys = new Dictionary<KeyCode, int>();

		internal static void PressKey(KeyCode key)
		{
			lock (keys)
			{
				keys[key] = Time.frameCount;
			}
		}

		public static bool GetKeyDown(KeyCode key)
		{
			lock (keys)
			{
				int frame;
				return keys.TryGetValue(key, out frame) && Time.frameCount == frame + 1;
			}
		}
	}

	public static class Screen
	{
		// The phone screen the game's layout is made for; the host may change it.
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}
}
