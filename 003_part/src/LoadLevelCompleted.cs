/// <summary>
/// Receives a bool result and an untyped userState object; returns nothing.
/// </summary>
public delegate void LoadLevelCompleted(bool result, object userState);
