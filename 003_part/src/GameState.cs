/// <summary>
/// Whether the game runs or is paused.
/// </summary>
public enum GameState
{
	NORMAL,
	PAUSED,
}
