/*
 * Tracks the scene stack as a list of stage names: PushStage appends a name, GetStage reads the
 * last entry, and PopStage removes it and returns the new top, or Login once the stack is empty.
 */
using System;
using System.Collections.Generic;

// 定義遊戲裡的場景的types
public class Stage
{
	public static string Connecting  = "Connecting";
	public static string Login       = "Login";
	public static string OutScreen   = "OutScreen";
	public static string InScreen    = "InScreen";
}

// 管理場景狀態
// 以stack記錄場景，Push加入，Pop移除
public class StageMgr : Singleton<StageMgr>
{
	private List<string> StageList;
	
	private StageMgr()
	{
		StageList = new List<string>();
	}

	// 加入新場景
	public void PushStage(string Now)
	{
		StageList.Add(Now);
	}

    /// <summary>
    /// Needs at least one pushed stage, because on an empty list the index -1 throws.
    /// </summary>
    public string GetStage()
    {
        return StageList[StageList.Count - 1];
    }
	
	// 移除目前場景，回傳前一個場景
	// 沒有場景時回傳Login
	public string PopStage()
	{
		if ( StageList.Count <= 0 )
		{
			return Stage.Login;
		}
		
		StageList.RemoveAt(StageList.Count-1);
		
		if ( StageList.Count <= 0 )
		{
			return Stage.Login;
		}
		
		return GetStage();
	}
}
