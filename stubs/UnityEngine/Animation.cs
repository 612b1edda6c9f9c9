// Stand-in for Unity's legacy Animation (Animation, AnimationState, AnimationClip, AnimationCurve, WrapMode) and the Animator: states with a play clock, nothing is posed; the curve values and states a clip would give come from the host (EngineHost.SetCurve/SetAnimatorState).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public class AnimationClip : Object
	{
		// Seconds; a blank clip (one the repo does not hold) has length 0.
		public float length;
		public WrapMode wrapMode = WrapMode.Default;
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		public float weight = 1f;
		public int layer;
		public WrapMode wrapMode;
		private bool m_Enabled;
		private float m_Time;
		private float m_Stamp;
		private float m_StartStamp;

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		// Brings the clock up to now; a state that does not loop or clamp ends at its clip's end.
		internal void Advance()
		{
			float now = Time.time;
			if (m_Enabled)
			{
				m_Time += (now - m_Stamp) * speed;
				bool holds = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
				if (!holds && m_Time >= length && now > m_StartStamp)
				{
					m_Enabled = false;
					m_Time = 0f;
				}
			}
			m_Stamp = now;
		}

		public bool enabled
		{
			get
			{
				Advance();
				return m_Enabled;
			}
			set
			{
				Advance();
				if (value && !m_Enabled)
				{
					m_StartStamp = m_Stamp;
				}
				m_Enabled = value;
			}
		}

		public float time
		{
			get
			{
				Advance();
				return m_Time;
			}
			set
			{
				Advance();
				m_Time = value;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal void Start()
		{
			Advance();
			m_Time = 0f;
			m_StartStamp = m_Stamp;
			m_Enabled = true;
		}

		internal void Stop()
		{
			m_Enabled = false;
			m_Time = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		public bool playAutomatically = true;
		private AnimationClip m_Clip;
		private WrapMode m_WrapMode;
		private List<AnimationState> m_States = new List<AnimationState>();
		private List<string> m_Queued = new List<string>();
		// The component these states belong to; Instantiate shares this reference, so a copied component makes its own states on first use.
		private WeakReference<Animation> m_StatesOwner;

		private List<AnimationState> States
		{
			get
			{
				Animation owner;
				if (m_StatesOwner == null || !m_StatesOwner.TryGetTarget(out owner) || !ReferenceEquals(owner, this))
				{
					List<AnimationState> own = new List<AnimationState>();
					foreach (AnimationState s in m_States)
					{
						own.Add(new AnimationState { clip = s.clip, name = s.name, speed = s.speed, weight = s.weight, layer = s.layer, wrapMode = s.wrapMode });
					}
					m_States = own;
					m_Queued = new List<string>();
					m_StatesOwner = new WeakReference<Animation>(this);
				}
				return m_States;
			}
		}

		// The default clip; setting it also adds a state for it.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set
			{
				m_WrapMode = value;
				foreach (AnimationState s in States)
				{
					s.wrapMode = value;
				}
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States)
				{
					if (s.name == name)
					{
						return s;
					}
				}
				return null;
			}
		}

		// Starts the next queued state once nothing else plays.
		private void RunQueue()
		{
			if (m_Queued.Count == 0)
			{
				return;
			}
			foreach (AnimationState s in States)
			{
				if (s.enabled)
				{
					return;
				}
			}
			AnimationState next = this[m_Queued[0]];
			m_Queued.RemoveAt(0);
			if (next != null)
			{
				next.Start();
			}
		}

		public bool isPlaying
		{
			get
			{
				RunQueue();
				foreach (AnimationState s in States)
				{
					if (s.enabled)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			RunQueue();
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null)
			{
				return;
			}
			AnimationState s = this[newName];
			if (s == null)
			{
				s = new AnimationState();
				s.name = newName;
				States.Add(s);
			}
			s.clip = clip;
			s.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public int GetClipCount()
		{
			return States.Count;
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		// Stops the other states of the same layer.
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				return false;
			}
			foreach (AnimationState s in States)
			{
				if (s != target && s.layer == target.layer)
				{
					s.Stop();
				}
			}
			m_Queued.Clear();
			target.Start();
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		// Plays after the states playing now have ended.
		public AnimationState CrossFadeQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
			{
				return null;
			}
			if (!isPlaying)
			{
				s.Start();
			}
			else
			{
				m_Queued.Add(animation);
			}
			return s;
		}

		// Plays the state alongside the others.
		public void Blend(string animation)
		{
			AnimationState s = this[animation];
			if (s != null && !s.enabled)
			{
				s.Start();
			}
		}

		public void Stop()
		{
			m_Queued.Clear();
			foreach (AnimationState s in States)
			{
				s.Stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.Stop();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return States.ToArray().GetEnumerator();
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys ?? new Keyframe[0];
		}

		public int length
		{
			get { return keys.Length; }
		}

		// Hermite between the two keys around t; clamped outside the first and last key.
		public float Evaluate(float t)
		{
			if (keys.Length == 0)
			{
				return 0f;
			}
			if (t <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1];
				Keyframe b = keys[i];
				if (t <= b.time)
				{
					float dt = b.time - a.time;
					if (dt <= 0f)
					{
						return b.value;
					}
					float s = (t - a.time) / dt;
					float s2 = s * s;
					float s3 = s2 * s;
					return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
						+ (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	public struct AnimatorStateInfo
	{
		public int nameHash;
	}

	// Holds the parameters the scripts set; there is no state machine: the states and the curve-driven parameters are the host's.
	public class Animator : Behaviour
	{
		public float speed = 1f;
		private Dictionary<string, object> m_Params = new Dictionary<string, object>();
		internal readonly Dictionary<string, float> curves = new Dictionary<string, float>();
		internal int currentState;
		internal int nextState;

		public static int StringToHash(string name)
		{
			uint h = 2166136261u;
			foreach (char c in name)
			{
				h = (h ^ c) * 16777619u;
			}
			return (int)h;
		}

		// A parameter a clip's curve drives reads the curve's value.
		private T Get<T>(string name)
		{
			float c;
			if (typeof(T) == typeof(float) && curves.TryGetValue(name, out c))
			{
				return (T)(object)c;
			}
			object v;
			if (!m_Params.TryGetValue(name, out v))
			{
				return default(T);
			}
			// A number set as int reads as float and back (one parameter, whichever setter the script used last).
			if ((v is int || v is float) && (typeof(T) == typeof(int) || typeof(T) == typeof(float)))
			{
				return (T)Convert.ChangeType(v, typeof(T));
			}
			return v is T ? (T)v : default(T);
		}

		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetBool(string name, bool value) { m_Params[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetFloat(string name, float value) { m_Params[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		public void SetInteger(string name, int value) { m_Params[name] = value; }
		public Vector3 GetVector(string name) { return Get<Vector3>(name); }
		public void SetVector(string name, Vector3 value) { m_Params[name] = value; }

		public bool IsParameterControlledByCurve(string name)
		{
			return curves.ContainsKey(name);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = layerIndex == 0 ? currentState : 0 };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = layerIndex == 0 ? nextState : 0 };
		}

		public string GetLayerName(int layerIndex)
		{
			return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
		}
	}
}
