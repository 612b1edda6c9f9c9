/*
 * Displays one friend ranking row with name, score, rank, an energy gift button and an avatar
 * downloaded from a URL. Awake keeps the avatar's initial texture as the fallback for friends
 * without a URL. SendEnergy sends at most once per enabled state because it turns the button off
 * before sending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FriendRankUnit : MonoBehaviour {
	
	private UILabel Name_UI;
	
	private UILabel Score_UI;
	
	private UILabel Rank_UI;
	
	private UISlicedSprite Button_Pic_UI;
	
	private UITexture PlayerIcon_UI;
	
	private Texture BradeTecIcon;
	
	private bool enable;
	
	public int ID;
	
	#region Memory
	
	void OnDestroy()
	{
		Name_UI = null;
		Score_UI = null;
		Rank_UI = null;
		Button_Pic_UI = null;
		PlayerIcon_UI = null;
	
		BradeTecIcon = null;
	}
	#endregion
	
	void Awake()
	{
		Name_UI = transform.FindChild("Label_Name").GetComponent<UILabel>();
		
		Score_UI = transform.FindChild("Label_PlayerScore").GetComponent<UILabel>();
		
		Rank_UI = transform.FindChild("Label_PlayerRank").GetComponent<UILabel>();
		
		Button_Pic_UI = transform.FindChild("Friend_ButtonHandsel").GetComponent<UISlicedSprite>();
		
		PlayerIcon_UI = transform.FindChild("Player_Icon").GetComponent<UITexture>();
		
		// The default avatar, restored when SetIcon gets an empty URL.
		BradeTecIcon = PlayerIcon_UI.mainTexture;
	}
	
	public void SetRank(int Rank)
	{
		// For example, rank 3 shows as "No.3".
		Rank_UI.text = "No." + Rank.ToString();
	}
	
	public void SetScore(int Score)
	{
		
		Score_UI.text = Score.ToString();
	}
	
	public void SetName(string Name)
	{
		Name_UI.text = Name;
	}
	
	public void SetAddEnergy(bool Enable)
	{
		enable = Enable;
		if(enable)
		{
			Button_Pic_UI.spriteName = "Common_Friend_Friendship3";
		}
		else
		{
			Button_Pic_UI.spriteName = "Common_Friend_Friendship4";
		}
	}
	
	
	
	//取得玩家在社交平台的頭像
	public void SetIcon(string URL)
	{
		//如果是空的，使用遊戲內預設頭像
		List<string> PlayerIcon = new List<string>();
		if(URL == string.Empty)
		{
			PlayerIcon_UI.mainTexture = BradeTecIcon;
			return;
		}
		
		PlayerIcon.Add(URL);
		// Only one URL is requested, and the texture is applied later in
		// DownloadPlayerIconCompleted.
		DownloadMgr.instance().DownloadRes(PlayerIcon, DownloadPlayerIconCompleted, null, false, true, false);
	}
	
	//圖示下載完成
	public void DownloadPlayerIconCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		// Failed downloads are ignored, leaving the current texture; the null check covers a row
		// destroyed before the download finished.
		foreach(UnityEngine.Object texture2D in successPath.Values)
		{
			if(PlayerIcon_UI != null)
				PlayerIcon_UI.mainTexture = texture2D as Texture2D;
		}
	}
	
	public void SendEnergy()
	{
		// Sending again is blocked until SetAddEnergy(true) is called.
		if(enable)
		{
			SetAddEnergy(false);
			FriendDataMgr.instance().SendEnergyToFriend( ID, FriendValueSource.StageStart );
		}
	}
}
