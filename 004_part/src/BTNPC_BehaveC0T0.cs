using Behave.Runtime;

/// <summary>
/// The NPC's tree (NPC_NPC_Behave): the first action whose Init accepts runs, in NPC_AI's order of
/// precedence: Dead, Defence, Idle, Fight. It has no priority selector or decorator (the library's
/// PriorityType and DecoratorType hold only Unknown), so SelectTopPriority is never asked.
/// </summary>
public class BTNPC_BehaveC0T0 : Tree
{
	public BTNPC_BehaveC0T0(IAgent agent) : base(agent, 10f)
	{
	}

	protected override BehaveResult TickRoot()
	{
		return Selector(
			() => Action((int)BLNPC_Behave.ActionType.Dead, "Dead"),
			() => Action((int)BLNPC_Behave.ActionType.Defence, "Defence"),
			() => Action((int)BLNPC_Behave.ActionType.Idle, "Idle"),
			() => Action((int)BLNPC_Behave.ActionType.Fight, "Fight"));
	}
}
