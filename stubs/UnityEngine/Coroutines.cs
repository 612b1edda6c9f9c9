// Stand-in for Unity's coroutine types (YieldInstruction, Coroutine, WaitForSeconds, AsyncOperation) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal volatile bool done;

		public bool isDone
		{
			get { return done; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal object current;
		internal double resumeAt;
		internal int lastFrame = -1;
	}

	// Runs coroutines and Invoke timers once per frame on the engine thread.
	internal static class Scheduler
	{
		class InvokeTimer
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
		}

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<InvokeTimer> timers = new List<InvokeTimer>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				return null;
			}
			if (!owner.gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			running.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			c.lastFrame = Time.frameCount;
			try
			{
				if (!c.routine.MoveNext())
				{
					c.done = true;
					return;
				}
			}
			catch (Exception e)
			{
				c.done = true;
				Debug.LogException(e);
				return;
			}
			object y = c.routine.Current;
			if (y is WaitForSeconds)
			{
				// The wait counts game time, which EngineHost.Step advances by a fixed step per
				// frame, so it lasts a set number of frames however much wall time passes.
				c.resumeAt = Time.timeAsDouble + ((WaitForSeconds)y).seconds;
			}
			else if (y is IEnumerator)
			{
				y = Start(c.owner, (IEnumerator)y, null);
			}
			c.current = y;
		}

		static bool Ready(Coroutine c)
		{
			object y = c.current;
			if (y == null)
			{
				return true;
			}
			if (y is WaitForSeconds)
			{
				return Time.timeAsDouble >= c.resumeAt;
			}
			if (y is WWW)
			{
				return ((WWW)y).isDone;
			}
			if (y is AsyncOperation)
			{
				return ((AsyncOperation)y).isDone;
			}
			if (y is Coroutine)
			{
				return ((Coroutine)y).done;
			}
			return true;
		}

		internal static void RunCoroutines()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || c.lastFrame == Time.frameCount)
				{
					continue;
				}
				if (Object.IsNull(c.owner) || !c.owner.gameObject.Live)
				{
					c.done = true;
					continue;
				}
				if (Ready(c))
				{
					Advance(c);
				}
			}
			running.RemoveAll(c => c.done);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in running)
			{
				if (ReferenceEquals(c.owner, owner) && c.methodName == methodName)
				{
					c.done = true;
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running)
			{
				if (ReferenceEquals(c.owner, owner))
				{
					c.done = true;
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			InvokeTimer t = new InvokeTimer();
			t.owner = owner;
			t.method = method;
			t.due = Time.timeAsDouble + delay;
			timers.Add(t);
		}

		internal static void RunInvokes()
		{
			foreach (InvokeTimer t in timers.ToArray())
			{
				if (!timers.Contains(t) || Time.timeAsDouble < t.due)
				{
					continue;
				}
				timers.Remove(t);
				if (!Object.IsNull(t.owner))
				{
					// A missing method is skipped without any message, where Unity logs an error
					// that the Invoke couldn't be called.
					Messages.Call(t.owner, t.method, null, false);
				}
			}
			timers.RemoveAll(t => Object.IsNull(t.owner));
		}

		internal static void Clear()
		{
			foreach (Coroutine c in running)
			{
				c.done = true;
			}
			running.Clear();
			timers.Clear();
		}
	}
}
