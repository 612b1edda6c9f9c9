using Behave.Runtime;

/// <summary>
/// The avatar's tree (Player_Player_Behave): the dead branch while Avatar_AI starts a death, else the
/// battle branch, OnBattle then New_action. It has no priority selector or decorator (the library's
/// PriorityType and DecoratorType hold only Unknown), so SelectTopPriority is never asked.
/// </summary>
public class BTAvatar_BehaveC0T0 : Tree
{
	public BTAvatar_BehaveC0T0(IAgent agent) : base(agent, 10f)
	{
	}

	protected override BehaveResult TickRoot()
	{
		return Selector(
			() => Action((int)BLAvatar_Behave.ActionType.Dead, "Dead"),
			() => Sequence(
				() => Action((int)BLAvatar_Behave.ActionType.OnBattle, "OnBattle"),
				() => Action((int)BLAvatar_Behave.ActionType.New_action, "New_action")));
	}
}
