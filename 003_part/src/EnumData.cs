
/// <summary>
/// Enums whose values are saved with ClientSaveFile.
/// </summary>
public static class EnumData
{
	// 背景音樂開關: GameSetting saves 1 for on, 0 for off
	public enum Music_Switch
	{
		Swich_Enable = 1,
	}
}
