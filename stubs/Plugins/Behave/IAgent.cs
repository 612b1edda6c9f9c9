// Stands in for the Behave runtime's agent interface (the members the game's agents implement).
namespace Behave.Runtime
{
	public interface IAgent
	{
		/// <summary>Default handler for an action the agent has no own Init/Tick handler for.</summary>
		BehaveResult Tick(Tree sender, bool init);

		/// <summary>Called when the tree starts a new pass from its root.</summary>
		void Reset(Tree sender);

		/// <summary>Picks the index in IDs of the child a priority selector runs.</summary>
		int SelectTopPriority(Tree sender, params int[] IDs);
	}
}
