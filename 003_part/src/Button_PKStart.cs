/*
 * Starts a PK match when clicked. The click is refused while a start is pending or when the PK
 * team exceeds its cost. Otherwise it sets the scene info for pkScene and asks the PK data manager
 * to check revenge data for the chosen account. Reset, network error and start failure events
 * clear the StartGame latch.
 */
using System;
using UnityEngine;

public class Button_PKStart : MonoBehaviour
{
	bool StartGame = false;

	void Awake()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Game_Start_Reset, this.GameStartReset);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Network_Error, this.GameStartReset);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_PK_StartFaild, this.GameStartReset);
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_PK_StartComplete, this.PK_StartComplete);
	}

	void OnClick()
	{
		if (StartGame)
			return;

		if (PetTeamManager.instance.OverCost(eTeamType.TeamType_PKList))
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_Control_Not_Enough2"));
			return;
		}
		
		PetTeamManager.instance.SetUsedTeamID(-1, true);
		// The latch is set before the request, so repeated clicks do nothing until a reset event
		// arrives.
		StartGame = true;

		PetTeamManager.instance.cleanPetList();
		ProcessingInfo.instance.Type = 1;
		ProcessingInfo.instance.SceneID = 1087;
		ProcessingInfo.instance.SceneName = "pkScene";

		Singleton<PKDataMgr>.instance().ChkRevengeDataReady(ProcessingInfo.instance.PK_AccountID);
	}

	private void PK_StartComplete(string EventName, object[] args)
	{
		TreasureNPCMgr.instance.CallSetGameStartInfo(true);
	}

	private void GameStartReset(string EventName, object[] args)
	{
		StartGame = false;
	}
}
