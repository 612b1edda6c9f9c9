/// <summary>
/// Receives a GameState value, NORMAL or PAUSED, and returns nothing.
/// </summary>
public delegate void GameStateChangeCallback(GameState state);
