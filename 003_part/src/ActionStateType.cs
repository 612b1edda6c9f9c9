/// <summary>
/// The kind of an animator parameter.
/// </summary>
public enum ActionStateType
{
	Bool,
	Float,
	Integer,
	Vector,
}
