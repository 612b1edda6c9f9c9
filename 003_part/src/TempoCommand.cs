/// <summary>
/// A rhythm command; table values cast to it, so MakePower to ForWardAndAttack keep the numbers TempoControl gives.
/// </summary>
public enum TempoCommand
{
	NoCommand = 0,
	MakePower = 1,
	Jump = 2,
	Defeat = 3,
	GoBack = 4,
	ForWardAndAttack = 5,
	Turtorial_Foward,
	Turtorial_Attack,
	Turtorial_Back,
	Turtorial_Jump,
	Turtorial_Defend,
	Turtorial_Defend1,
	Turtorial_Super01,
	Turtorial_Super02,
	SuperSkill,
	NoAction,
}
