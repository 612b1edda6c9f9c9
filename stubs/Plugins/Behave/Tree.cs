// Stands in for the Behave runtime's Tree base class that generated tree classes derive from.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Behave.Runtime
{
	/// <summary>
	/// A generated tree derives from this, passes its agent and tick frequency (ticks per second) to
	/// the constructor and overrides TickRoot with its node structure, built from Action, Sequence
	/// and Selector. The agent's handlers are found by name: Init&lt;Name&gt;Action and
	/// Tick&lt;Name&gt;Action, each BehaveResult X(Tree).
	/// </summary>
	public abstract class Tree
	{
		readonly IAgent owner;
		bool running;
		readonly HashSet<int> runningActions = new HashSet<int>();
		readonly Dictionary<string, MethodInfo> handlers = new Dictionary<string, MethodInfo>();

		protected Tree(IAgent owner, float frequency)
		{
			this.owner = owner;
			Frequency = frequency;
		}

		public IAgent Owner
		{
			get { return owner; }
		}

		/// <summary>Ticks per second.</summary>
		public float Frequency { get; protected set; }

		/// <summary>
		/// One tick of the whole tree. A pass that is not still Running ends there; the next tick
		/// starts a new pass, which first calls the agent's Reset.
		/// </summary>
		public BehaveResult Tick()
		{
			if (!running)
			{
				owner.Reset(this);
			}
			BehaveResult result = TickRoot();
			running = result == BehaveResult.Running;
			return result;
		}

		/// <summary>The tree's nodes; subclasses override. Without nodes the agent's Tick(tree, init) runs.</summary>
		protected virtual BehaveResult TickRoot()
		{
			return owner.Tick(this, !running);
		}

		/// <summary>
		/// An action node. When it starts, the agent's Init&lt;name&gt;Action runs first and a
		/// Failure there fails the action; then Tick&lt;name&gt;Action runs, and on later ticks only
		/// that one while it answers Running. An agent without these handlers gets Tick(tree, init).
		/// </summary>
		protected BehaveResult Action(int id, string name)
		{
			bool init = !runningActions.Contains(id);
			if (init)
			{
				MethodInfo initHandler = Handler("Init" + name + "Action");
				if (initHandler != null && (BehaveResult)initHandler.Invoke(owner, new object[] { this }) == BehaveResult.Failure)
				{
					return BehaveResult.Failure;
				}
			}
			MethodInfo tickHandler = Handler("Tick" + name + "Action");
			BehaveResult result = tickHandler != null
				? (BehaveResult)tickHandler.Invoke(owner, new object[] { this })
				: owner.Tick(this, init);
			if (result == BehaveResult.Running)
			{
				runningActions.Add(id);
			}
			else
			{
				runningActions.Remove(id);
			}
			return result;
		}

		/// <summary>Runs the children in order until one does not succeed; that one's result is the answer.</summary>
		protected static BehaveResult Sequence(params Func<BehaveResult>[] children)
		{
			foreach (Func<BehaveResult> child in children)
			{
				BehaveResult result = child();
				if (result != BehaveResult.Success)
				{
					return result;
				}
			}
			return BehaveResult.Success;
		}

		/// <summary>Runs the children in order until one does not fail; that one's result is the answer.</summary>
		protected static BehaveResult Selector(params Func<BehaveResult>[] children)
		{
			foreach (Func<BehaveResult> child in children)
			{
				BehaveResult result = child();
				if (result != BehaveResult.Failure)
				{
					return result;
				}
			}
			return BehaveResult.Failure;
		}

		MethodInfo Handler(string methodName)
		{
			MethodInfo method;
			if (!handlers.TryGetValue(methodName, out method))
			{
				method = owner.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
					null, new Type[] { typeof(Tree) }, null);
				handlers[methodName] = method;
			}
			return method;
		}
	}
}
