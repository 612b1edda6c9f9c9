/*
 * Represents one row in an arena player list. Setting ID reads entry id from the list named by
 * Arena_ListType, starts a download of the player icon or falls back to the default texture, and
 * fills the name, level and rank labels. Ordinary lists also show the leader pet's icon, quality,
 * star count and score. The Revenge list instead shows a won or lost sprite, the revenge button
 * and the days since the battle. Clicks check PK points and self-challenge before storing the
 * opponent in ProcessingInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyUnit : MonoBehaviour
{
	/// <summary>
	/// Opponent's account, compared with the player's own in PKStart and copied into ProcessingInfo
	/// when the checks pass.
	/// </summary>
	private int AccountID = 0;

	private GameObject Button;
	// Owner's icon
	public UITexture PlayerIcon_UI;
	// Default image
	private Texture BradeTecIcon;
	public UILabel Revenged;
	public UILabel Ranking;
	private int id;
	private bool Win = false;
	private string Name;

	void OnDestroy()
	{
		Button = null;
		PlayerIcon_UI = null;
		BradeTecIcon = null;
		Revenged = null;
		Ranking = null;
	}

	public int ID
	{
		set
		{
			id = value;
			transform.parent.name = id.ToString();
			PKData data = null;
			// The revenge button is looked up once and then cached; only the Revenge list sets it.
			if (ProcessingInfo.instance.Arena_ListType == "Revenge" && Button == null)
				Button = transform.parent.FindChild("Button_Revenge").gameObject;
			switch (ProcessingInfo.instance.Arena_ListType)
			{
				case "Challenger":
					data = Singleton<PKDataMgr>.instance().GetChallengeList()[id];
					break;
				case "GlobalBillBoard":
					data = Singleton<PKDataMgr>.instance().GetGlobalBillBoard()[id];
					break;
				case "Friend":
					data = Singleton<FriendDataMgr>.instance().GetFriendPKRankList()[id];
					break;
				case "Revenge":
					data = Singleton<PKDataMgr>.instance().GetRevengeList()[id];
					break;
			}
			//At the begining , resource 's not download , set default image at first.
			if (BradeTecIcon == null)
				BradeTecIcon = PlayerIcon_UI.mainTexture;
			//Set owner's icon
			if (data.PlayerIcon != string.Empty)
			{
				List<string> uris = new List<string>();
				uris.Add(data.PlayerIcon);
				DownloadMgr.instance().DownloadRes(uris, DownloadPlayerIconCompleted, null, false, true, false);
			}
			//If owner's icon unavilend, adopt default.
			else
				PlayerIcon_UI.mainTexture = BradeTecIcon;
			int PetID = data.LeaderPetID;
			string info = string.Empty;
			AccountID = data.AccountID;
			transform.parent.FindChild("Name").GetComponent<UILabel>().text = Name = data.PlayerName;
			transform.parent.FindChild("LVNum").GetComponent<UILabel>().text = data.PlayerLv.ToString();
			transform.parent.FindChild("RankingText").GetComponent<UILabel>().text = Singleton<PKDataMgr>.instance().GetPKRankText(data.PlayerRank);
			UISprite Rank = transform.parent.FindChild("Ranking").GetComponent<UISprite>();
			if (ProcessingInfo.instance.Arena_ListType != "Revenge")
			{
				transform.parent.FindChild("PetIcon").GetComponent<UISprite>().spriteName = EntityManager.Instance.PetTable.ReadField_AsString("Icon", PetID);
				UISprite Start = transform.parent.FindChild("PetQuality").GetComponent<UISprite>();
				if (Singleton<ItemMgr>.instance().GetQualitySpriteNameByItemID(PetID, out info))
				{
					Start.enabled = true;
					Start.spriteName = info;
				}
				else
					Start.enabled = false;
				transform.parent.FindChild("StarNum").GetComponent<UILabel>().text = EntityManager.Instance.PetTable.ReadField_AsString("Pet_star", PetID);
				transform.parent.FindChild("ScoreNum").GetComponent<UILabel>().text = data.PlayerScore.ToString();
				// The displayed position is one-based, so index 0 shows as 1.
				if (Ranking != null)
					Ranking.text = (id + 1).ToString();
			}
			else
			{
				Win = data.IsWin;
				if(data.IsWin)
				{
					Rank.spriteName = "Common_Main_Race29";
					Button.SetActive(false);
					Revenged.enabled = false;
				}
				else
				{
					Rank.spriteName = "Common_Main_Race28";
					Button.SetActive(!data.RevengeSuccess);
					Revenged.enabled =  data.RevengeSuccess;
				}
				// In the Revenge list, the ScoreNum label holds whole days since the battle
				// instead of a score. A battle 2.7 days ago shows 2, because the cast to int
				// truncates.
				transform.parent.FindChild("ScoreNum").GetComponent<UILabel>().text = ((int)(DateTime.Now - data.BattleTime).TotalDays).ToString();
			}
		}
	}

	public void DownloadPlayerIconCompleted(Dictionary<string, object> successPath, List<string> failedPath, object userState)
	{
		foreach (UnityEngine.Object obj in successPath.Values)
		{
			if (PlayerIcon_UI != null)
			{
				PlayerIcon_UI.name += transform.parent.parent.childCount.ToString() ;
				// Each successful download gets its own new material using the Unlit/Transparent
				// Colored shader, with the downloaded texture assigned to it.
				PlayerIcon_UI.material = new Material(Shader.Find("Unlit/Transparent Colored"));
				PlayerIcon_UI.material.mainTexture = obj as Texture2D;
			}
		}
	}
	/// <summary>
	/// Only the Challenger list starts a match on a row click. Other lists disable this object's
	/// Button_Return component instead.
	/// </summary>
	void OnClick()
	{
		if (ProcessingInfo.instance.Arena_ListType == "Challenger")
		{
			ProcessingInfo.instance.PK_RevangeID = -1;
			PKStart();
		}
		else
			GetComponent<Button_Return>().enabled = false;
	}

	/// <summary>
	/// Only a lost battle can be retried. Its list index becomes PK_RevangeID before the checks in
	/// PKStart run.
	/// </summary>
	void ButtonClick()
	{
		if (!Win)
		{
			ProcessingInfo.instance.PK_RevangeID = id;
			PKStart();
			GetComponent<Button_Return>().OnClick();
		}
	}

	void PKStart()
	{
		// With no PK points, the player is offered a star purchase at the configured gem price and
		// Button_Return is disabled. The same disabling happens when the row is the player's own
		// account.
		if (Singleton<PKDataMgr>.instance().PKPoint == 0)
		{
			int PKStarGemPrice =int.Parse(Config.instance().Get("AreanStarGem"));
			string ChkMsg = string.Format(StringMap.instance().Get("Shop_ChkBuy_AreanStar"), PKStarGemPrice);
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, ChkMsg, "BuyArenaStar");
			GetComponent<Button_Return>().enabled = false;
			return;
		}
		if (AccountID == Singleton<PlayerInfo>.instance().AccountID)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Msg_Not_PK_SELF"));
			GetComponent<Button_Return>().enabled = false;
			return;
		}
		PetTeamManager.instance.FriendPet.ID = 0;
		ProcessingInfo.instance.PK_AccountID = AccountID;
		ProcessingInfo.instance.PKName = Name;
		// Button_Return is enabled only after both checks have passed.
		GetComponent<Button_Return>().enabled = true;
	}
}
