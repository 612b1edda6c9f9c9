using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The logged-in player's state: profile, currencies, energy, backpack sizes, tutorial progress and
/// the GM messages. It takes the player attributes and the energy sync that the network layer
/// announces (GetPlayerAttrRes, SyncEnergy) and tells the header UI through the Event_Set_* events.
/// </summary>
public class PlayerInfo : Singleton<PlayerInfo>
{
	public int AccountID;
	public string PlayerName = string.Empty;
	public int PlayerLevel;
	public int PlayerExp;
	public int PlayerSex;
	public int PlayerEnerge;
	//出戰前的體力, 升級訊息用
	public int OldEnergy;
	//升級送的體力與其他升級訊息 (BattleFinishControl 填入)
	public int LevelUpEnergy;
	public string OtherLevelUpMsg = string.Empty;
	public int PlayerGameMoney;
	public int PlayerGem;
	public int FriendValue;
	public int TeamID;
	//新手教學進度, -2 = 已完成
	public int NewPlayerState;
	//購買的額外格數, 加上 Config 的 Start*Size
	public int EqBackpackSize;
	public int ItemBackpackSize;
	public int PetBackpackSize;
	public int FriendSize;
	public string strGTName = string.Empty;
	public string strSnsID = string.Empty;
	public string strImageURL = string.Empty;
	public int IsInstallPush;
	public List<bool> OldPetCollection = new List<bool>();
	//下次回復體力的時間
	public DateTime RecoverTimePoint = DateTime.Now;
	public Dictionary<eBulletinType, BulletinData> dictTittleMap = new Dictionary<eBulletinType, BulletinData>();
	//GM訊息: 種類或編號 -> 內容
	public Dictionary<int, List<string>> dictGMMessage = new Dictionary<int, List<string>>();

	/// <summary>
	/// Energy is full at Config MaxEnergy; no recovery countdown runs then.
	/// </summary>
	public bool EnergyFull
	{
		get { return PlayerEnerge >= Convert.ToInt32(Config.instance().Get("MaxEnergy")); }
	}

	private PlayerInfo()
	{
		WebServices.Instance.mGameService.Player_SetNewPlayerStateCompletedEX += new GameService.CompleteCallback(Player_SetNewPlayerStateComplete);
		WebServices.Instance.mGameService.GM_GetGMMessageCompletedEX += new GameService.CompleteCallback(GM_GetGMMessageComplete);
		WebServices.Instance.mGameService.GM_GetAllGMMessageCompletedEX += new GameService.CompleteCallback(GM_GetAllGMMessageComplete);
		RegisterEvent();
	}

	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, ReceiveNetWork);
	}

	private void ReceiveNetWork(string eventName, params object[] args)
	{
		string strType = (string)args[0];
		if (strType == "GetPlayerAttrRes")
		{
			SetPlayerAttr(args[1] as Dictionary<string, object>);
		}
		else if (strType == "SyncEnergy")
		{
			// LeftEnergy, then PassTime (seconds since the last recovery).
			List<object> energyInfo = args[1] as List<object>;
			PlayerEnerge = Convert.ToInt32(energyInfo[0]);
			SetRecoverTimePoint(Convert.ToInt32(energyInfo[1]));
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Energy, PlayerEnerge);
		}
		else if (strType == "BuyGemRes")
		{
			// The server's gems less the local count (the gem sync).
			PlayerGem += Convert.ToInt32(args[1]);
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Coin_Money, PlayerGem);
		}
	}

	/// <summary>
	/// Applies the attributes the server sent and tells the header; the level event carries the new
	/// and the previous level, so a rise shows the level-up message.
	/// </summary>
	private void SetPlayerAttr(Dictionary<string, object> attr)
	{
		int iOldLevel = PlayerLevel;
		PlayerName = attr["PlayerName"].ToString();
		PlayerSex = Convert.ToInt32(attr["PlayerSex"]);
		PlayerLevel = Convert.ToInt32(attr["PlayerLevel"]);
		PlayerExp = Convert.ToInt32(attr["PlayerExp"]);
		PlayerEnerge = Convert.ToInt32(attr["PlayerEnerge"]);
		SetRecoverTimePoint(Convert.ToInt32(attr["PlayerPassedRecoverTimer"]));
		PlayerGameMoney = Convert.ToInt32(attr["PlayerGameMoney"]);
		PlayerGem = Convert.ToInt32(attr["PlayerGem"]);
		NewPlayerState = Convert.ToInt32(attr["NewPlayerState"]);
		FriendValue = Convert.ToInt32(attr["FriendValue"]);

		Singleton<PetBookMgr>.instance().SetPetCollectFromDB(attr["PetCollection"].ToString());
		Singleton<PetBookMgr>.instance().LoadComplete = true;

		int iMaxExp = EntityManager.Instance.ExpCostTable.ReadField_AsInt("Play_exp", PlayerLevel);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Level, PlayerLevel, iOldLevel);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_PlayerName, PlayerName);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_GameMoney, PlayerGameMoney);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Coin_Money, PlayerGem);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Exp, (float)PlayerExp / iMaxExp);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Energy, PlayerEnerge);
	}

	/// <summary>
	/// The next energy recovery comes one Config RecoverCycleTime after the last, of which
	/// iPassedSeconds have already gone by.
	/// </summary>
	public void SetRecoverTimePoint(int iPassedSeconds)
	{
		int iCycle = Convert.ToInt32(Config.instance().Get("RecoverCycleTime"));
		RecoverTimePoint = DateTime.Now.AddSeconds(iCycle - iPassedSeconds);
	}

	/// <summary>
	/// Keeps the tutorial step and saves it on the server.
	/// </summary>
	public void Set_NewPlayerState(int iState)
	{
		NewPlayerState = iState;
		WebServices.Instance.mGameService.Player_SetNewPlayerStateAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, iState, iState);
	}

	private void Player_SetNewPlayerStateComplete(int errorCode, object result, object userState)
	{
		var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		NetworkCompleteFunction.Instance.CheckServerError(Json_Object);
	}

	public void GetGMFromServer()
	{
		WebServices.Instance.mGameService.GM_GetGMMessageAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}

	public void GetAllGMFromServer()
	{
		WebServices.Instance.mGameService.GM_GetAllGMMessageAsyncEX(WebServices.Instance.sessionKey, WebServices.Instance.OTP, null);
	}

	/// <summary>
	/// The newest messages: replaces the types the reply names and keeps the rest.
	/// </summary>
	private void GM_GetGMMessageComplete(int errorCode, object result, object userState)
	{
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_GetGMFromServer);
		var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
		{
			return;
		}
		SetGMMessage(Json_Object);
	}

	/// <summary>
	/// Every message: the reply replaces all held messages.
	/// </summary>
	private void GM_GetAllGMMessageComplete(int errorCode, object result, object userState)
	{
		Singleton<LoginProtocolMgr>.instance().ReportProtocolFinish(Const.Login_GetAllGMFromServer);
		var Json_Object = Json.Deserialize(result.ToString()) as Dictionary<string, object>;
		if (NetworkCompleteFunction.Instance.CheckServerError(Json_Object))
		{
			return;
		}
		dictGMMessage.Clear();
		SetGMMessage(Json_Object);
	}

	/// <summary>
	/// "GMMessage" holds, as JSON text, an object from the message type or id to its text or a list
	/// of texts: {"0":["..."],"99":"picUrl;linkUrl","101":"..."}.
	/// </summary>
	private void SetGMMessage(Dictionary<string, object> Json_Object)
	{
		if (!Json_Object.ContainsKey("GMMessage"))
		{
			return;
		}
		var dictMsg = Json.Deserialize(Json_Object["GMMessage"].ToString()) as Dictionary<string, object>;
		foreach (KeyValuePair<string, object> kvp in dictMsg)
		{
			List<string> listMsg = new List<string>();
			List<object> listValue = kvp.Value as List<object>;
			if (listValue != null)
			{
				foreach (object msg in listValue)
				{
					listMsg.Add(TxtColorMgr.TxTColorMap(msg.ToString()));
				}
			}
			else
			{
				listMsg.Add(TxtColorMgr.TxTColorMap(kvp.Value.ToString()));
			}
			dictGMMessage[Convert.ToInt32(kvp.Key)] = listMsg;
		}
	}

	/// <summary>
	/// The texts of one message type or id, one per line; string.Empty when there is none.
	/// </summary>
	public string GetGMMsg(int iType)
	{
		if (!dictGMMessage.ContainsKey(iType))
		{
			return string.Empty;
		}
		return string.Join("\n", dictGMMessage[iType].ToArray());
	}

	/// <summary>
	/// The system bulletins, the messages numbered above 100, one per line.
	/// </summary>
	public string GetGM_Message()
	{
		string strMsg = string.Empty;
		foreach (int iID in dictGMMessage.Keys)
		{
			if (iID <= 100)
			{
				continue;
			}
			if (strMsg != string.Empty)
			{
				strMsg += "\n";
			}
			strMsg += GetGMMsg(iID);
		}
		return strMsg;
	}
}
