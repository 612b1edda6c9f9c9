/*
 * Wraps a set of server web methods as fire-and-forget JSON POST calls. Each public AsyncEX method
 * packs its arguments into a string-to-string dictionary, serializes it with getContent, and hands
 * the method name, body and a fresh reqState to asmxPost. asmxPost sends the body to Url plus "/"
 * plus the method name and aborts the request if no response arrives within a timeout. On HTTP 200
 * it passes the "d" member of the reply to the handlers captured in reqState. Failures go to
 * HandleError, which turns them into error codes for NetworkCompleteFunction, resends some calls
 * at once and parks others in RetryQueue, using RetryMap as a per-method failure counter. Parked
 * calls are only sent again when checkRetryData is called, and they go out with the session values
 * current at that time.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections.Generic;

/// <summary>
/// Url has to be set to the service base before the first call, because every request URI is built
/// from it at send time. A handler on a CompletedEX event is bound to a call only if it was
/// subscribed before the matching AsyncEX method ran.
/// </summary>
public class GameService {
	/// <summary>
	/// Carries one logical call through all of its send attempts: the method name and
	/// HttpWebRequest of the latest attempt, the completion handlers, the caller's userState, and
	/// the AID used for progress reports. asmxPost, HandleError and checkRetryData reuse the same
	/// instance for every resend, so a retried call still reaches the handlers and userState it
	/// started with.
	/// </summary>
	protected class reqState
	{
		/// <summary>
		/// Set by asmxPost at the start of every attempt and read by StartSendProtocol for the ID
		/// lookup and by HandleError for log lines and error reports.
		/// </summary>
		public string methodName;
		/// <summary>
		/// Replaced only after an attempt has fully written its body; the response callback and the
		/// timeout registration both read it straight after, so they always act on the newest
		/// attempt's request.
		/// </summary>
		public HttpWebRequest request;
		/// <summary>
		/// Combining the service event into this field copies that event's handler list as it
		/// stands at call time, because delegates are immutable. Stays null when the service event
		/// had no subscribers, in which case the call still runs but no one hears the result.
		/// </summary>
		public event CompleteCallback callback;
		/// <summary>
		/// Opaque to this class; returned unchanged as the third argument of the handlers so a
		/// caller can tell its calls apart.
		/// </summary>
		public object userState;
		/// <summary>
		/// -1 until the first StartSendProtocol. After that it holds whatever GetID returned for
		/// the method name, and it is fetched again on each resend, so the Failure and Finish
		/// reports refer to the latest attempt.
		/// </summary>
		private int AID = -1;

		/// <summary>
		/// Runs before the request is built, so even an attempt whose setup throws already has an
		/// AID for the Failure report made by addRetryQueue.
		/// </summary>
		public void StartSendProtocol()
		{
			AID = Singleton<ActionModify>.instance().GetID(methodName);
		}

		/// <summary>
		/// Reached through addRetryQueue, which calls it each time a failed attempt is parked or
		/// found already parked. The report therefore covers every such failure, not just the
		/// first.
		/// </summary>
		public void SetFailure()
		{
			Singleton<ActionModify>.instance().ReportResult(AID, "Failure");
		}

		/// <summary>
		/// Reports Finish before the handlers run, so the report is made even if a handler throws.
		/// In this class it is called only from the success branch of the response callback and
		/// only with errorCode 0; error outcomes go to NetworkCompleteFunction instead of the
		/// handlers.
		/// </summary>
		public void finishcallback(int errorCode, object result) {
			Singleton<ActionModify>.instance().ReportResult(AID, "Finish");
			// With no handlers captured, the call ends after the Finish report and result is
			// dropped.
			if (null != callback)
				callback(errorCode, result, userState);
		}
	}	

	/// <summary>
	/// One parked call: the method name, the JSON body as it was first built, and the reqState
	/// whose handlers should receive the reply once checkRetryData sends it again.
	/// </summary>
	private class RetryData
	{
		public string MethodName;
		/// <summary>
		/// Still holds the sessionKey and OTP from the moment the call was made; checkRetryData
		/// overwrites both before resending.
		/// </summary>
		public string Content;
		public reqState state;
	}

	/// <summary>
	/// errorCode is 0 on every call this class makes. result is the "d" member of the deserialized
	/// reply, which can be any JSON value the Json parser yields, and userState is whatever the
	/// caller passed to the AsyncEX method.
	/// </summary>
	public delegate void CompleteCallback(int errorCode,object result , object userState );
	/// <summary>
	/// Joined with "/" and the method name, so a value that already ends in a slash produces a
	/// double slash in the request URI.
	/// </summary>
	public string  Url = string.Empty;
	/// <summary>
	/// Failure count per method name, shared by every call of that method, including concurrent
	/// ones. Any response read without an exception resets it to 0. HandleError uses the same
	/// counter to cap immediate resends after unreadable error replies and to escalate repeated
	/// timeouts. It is read and written from response callbacks, not from the caller's thread.
	/// </summary>
	Dictionary<string, int> RetryMap = new Dictionary<string, int>();
	/// <summary>
	/// Holds at most one entry per method name because addRetryQueue skips names already present.
	/// checkRetryData replaces the whole list before it resends anything.
	/// </summary>
	private List<RetryData> RetryQueue = new List<RetryData>();
	
    #region EX
	/// <summary>
	/// Each event pairs with the AsyncEX method of the same stem. Subscribe before calling that
	/// method, because the method copies the event's handlers into the call's reqState. Removing a
	/// handler after the call has started does not stop it from receiving that call's result.
	/// </summary>
	public event CompleteCallback Player_Get_PetAchievementGiftCompletedEX;
	public event CompleteCallback Player_GetGameTowerFriendCompletedEX;
	public event CompleteCallback Friend_GetRandomPlayerCompletedEX;
	public event CompleteCallback BBToRetrieveInventoryCompletedEX;
	public event CompleteCallback Equip_CombinationCompletedEX;
	public event CompleteCallback TimerCallWebMethodCompletedEX;
	public event CompleteCallback UnitTest_EquipStrength_TwoCompletedEX;
	public event CompleteCallback EndBattleCompletedEX;
	public event CompleteCallback Shop_HappyRotateCompletedEX;
	public event CompleteCallback Friend_GetDetailInfoCompletedEX;
	public event CompleteCallback UnitTest_EquipEvolutionCompletedEX;
	public event CompleteCallback Pet_Reset_SkillCompletedEX;
	public event CompleteCallback BillBoard_GetTWTop50CompletedEX;
	public event CompleteCallback Friend_NeedEnergyCompletedEX;
	/// <summary>
	/// A different server method and event from BillBoard_GetTWTop50CompletedEX. The names differ
	/// only by the underscore, so handlers on one never receive replies meant for the other.
	/// </summary>
	public event CompleteCallback BillBoard_GetTWTop50_CompletedEX;
	public event CompleteCallback LoginWriteLogCompletedEX;
	public event CompleteCallback TransPKAwardToAchieveAwardCompletedEX;
	public event CompleteCallback CBToGetNewOTPCompletedEX;
	public event CompleteCallback UnitTest_HappyRotateCompletedEX;
	public event CompleteCallback PK_StartCompletedEX;
	public event CompleteCallback FB_QueryInstallPushCompletedEX;
	public event CompleteCallback Friend_GetFriendInfoCompletedEX;
	public event CompleteCallback UnitTest_AllCompletedEX;
	public event CompleteCallback Player_SetNewPlayerStateCompletedEX;
	public event CompleteCallback Player_SyncPKPointCompletedEX;
	public event CompleteCallback Friend_SendAddFriendResultCompletedEX;
	public event CompleteCallback Shop_SellMultiItemCompletedEX;
	public event CompleteCallback Pet_UpdateCollectionCompletedEX;
	public event CompleteCallback Exchange_GetAllRestTimeCompletedEX;
	public event CompleteCallback Common_InsertDirtyDataCompletedEX;
	public event CompleteCallback Player_GetAchievementGift_CompletedEX;
	public event CompleteCallback Player_GetItemBackpackInfoCompletedEX;
	public event CompleteCallback Shop_EquipStrengthSaveServerTwoCompletedEX;
	public event CompleteCallback Shop_EquipUpgradeCompletedEX;
	public event CompleteCallback Gift_ReceiveGift_CompletedEX;
	public event CompleteCallback Friend_GiveEnergyCompletedEX;
	public event CompleteCallback Pet_RandomItemCompletedEX;
	public event CompleteCallback checkIsInBattleCompletedEX;
	public event CompleteCallback PK_GetFightingTeamInfoCompletedEX;
	public event CompleteCallback Test_StageIsOpenCompletedEX;
	public event CompleteCallback Pet_CompositingCompletedEX;
	public event CompleteCallback Friend_GetSpaceSelfCompletedEX;
	public event CompleteCallback Player_GetEquipBackpackInfoCompletedEX;
	public event CompleteCallback Pet_SetUsedTeamIndexCompletedEX;
	public event CompleteCallback Friend_FBPOEnergyCompletedEX;
	/// <summary>
	/// Paired with the account-ID form Player_GetEquipBackpackInfo_, not with the session form
	/// Player_GetEquipBackpackInfo, whose replies go to the event without the underscore.
	/// </summary>
	public event CompleteCallback Player_GetEquipBackpackInfo_CompletedEX;
	public event CompleteCallback Pet_SetTeamMemberCompletedEX;
	public event CompleteCallback Shop_EquipStrengthServerTwoCompletedEX;
	public event CompleteCallback GM_ReportPlayerDeviceCompletedEX;
	public event CompleteCallback UnitTest_DropItemBySceneIDCompletedEX;
	public event CompleteCallback BoardCast_GetGMMsgIDCompletedEX;
	public event CompleteCallback Player_SyncServerEnergyCompletedEX;
	public event CompleteCallback Friend_SynClientFriendValueCompletedEX;
	public event CompleteCallback GM_GetGMMessage_CompletedEX;
	public event CompleteCallback PK_EndCompletedEX;
	public event CompleteCallback Player_CheckCreateRoleCompletedEX;
	public event CompleteCallback readFinishActivitySceneCompletedEX;
	public event CompleteCallback Player_CreateRoleSetInfoCompletedEX;
	public event CompleteCallback Exchange_ChangeItemCompletedEX;
	public event CompleteCallback Shop_HappyRotate_TwoCompletedEX;
	public event CompleteCallback Friend_AddRecommanderCompletedEX;
	public event CompleteCallback BBToGetFriendCompletedEX;
	public event CompleteCallback Friend_DeleteFriendCompletedEX;
	public event CompleteCallback GM_DeletePlayerCompletedEX;
	public event CompleteCallback Pet_SetTeamEquipCompletedEX;
	public event CompleteCallback Player_GetPlayerAttrCompletedEX;
	public event CompleteCallback Player_GetGameTowerGiftCompletedEX;
	public event CompleteCallback BBToAwardValueChangeCompletedEX;
	public event CompleteCallback Net_GetAccountIDCompletedEX;
	public event CompleteCallback Shop_SynGemNumberCompletedEX;
	public event CompleteCallback Friend_GetMaxOutPoseCompletedEX;
	public event CompleteCallback Friend_GetSpaceTop4CompletedEX;
	public event CompleteCallback Pet_SetEquipmentCompletedEX;
	public event CompleteCallback GM_GCCompletedEX;
	public event CompleteCallback Pet_Reset_Skill_CompletedEX;
	public event CompleteCallback Friend_GetFriendInfo_NewCompletedEX;
	public event CompleteCallback BillBoard_SortPreTWCompletedEX;
	public event CompleteCallback FB_UpdateInstallPushCompletedEX;
	public event CompleteCallback Friend_FBPOFriendValueCompletedEX;
	public event CompleteCallback readFinishBattleSceneCompletedEX;
	public event CompleteCallback Pet_GetAllPetInfoCompletedEX;
	public event CompleteCallback ContinuteBattleCompletedEX;
	public event CompleteCallback StartBattleCompletedEX;
	public event CompleteCallback Pet_EvolutionCompletedEX;
	public event CompleteCallback LeaveBattleCompletedEX;
	public event CompleteCallback BoardCast_GetGMMsgListByIDListCompletedEX;
	public event CompleteCallback UnitTest_EndLineCompletedEX;
	public event CompleteCallback Shop_BuyEnergyCompletedEX;
	public event CompleteCallback Gift_ReceiveGiftCompletedEX;
	public event CompleteCallback Shop_ChangeGemToMoneyCompletedEX;
	public event CompleteCallback GM_GetGMMessageCompletedEX;
	public event CompleteCallback GM_ReportDeadLogCompletedEX;
	public event CompleteCallback Gift_GetAllGiftCompletedEX;
	public event CompleteCallback GM_ReportAnalyzeLogCompletedEX;
	public event CompleteCallback Pet_ReplaceCompletedEX;
	public event CompleteCallback PK_GetChallengeListCompletedEX;
	public event CompleteCallback Player_CheckAchievementCompletedEX;
	public event CompleteCallback Pet_SetTeamLeaderCompletedEX;
	public event CompleteCallback Friend_GetSpaceSelf_CompletedEX;
	public event CompleteCallback Friend_GetAllAddFriendReqCompletedEX;
	public event CompleteCallback BoardCast_GetMsgIDCompletedEX;
	public event CompleteCallback Player_GetAchievementCompletedEX;
	public event CompleteCallback BoardCast_GetMsgListByIDListCompletedEX;
	public event CompleteCallback getNormalBonusCompletedEX;
	public event CompleteCallback Shop_BuyBackpackCompletedEX;
	public event CompleteCallback Shop_EquipDestroyCompletedEX;
	public event CompleteCallback Player_GetAchievementGiftCompletedEX;
	public event CompleteCallback Friend_SendAddFriendReqCompletedEX;
	public event CompleteCallback Pet_GetAllTeamInfoCompletedEX;
	public event CompleteCallback BoardCast_ItemCompletedEX;
	public event CompleteCallback Shop_BuyPKPointCompletedEX;
	public event CompleteCallback GM_ReportCriticalLogCompletedEX;
	public event CompleteCallback GM_GetAllGMMessageCompletedEX;
	public event CompleteCallback GM_SynDirtyDataCompletedEX;
	public event CompleteCallback TransPKInfoToRevengeTableCompletedEX;
	/// <summary>
	/// Fires for the argument-free BillBoard_GetDayTop50_ call. The session-based
	/// BillBoard_GetDayTop50 reports through BillBoard_GetDayTop50CompletedEX instead.
	/// </summary>
	public event CompleteCallback BillBoard_GetDayTop50_CompletedEX;
	public event CompleteCallback Friend_GetParentStageCompletedEX;
	public event CompleteCallback Friend_GetFriendNumberCompletedEX;
	public event CompleteCallback Equip_Reset_SubCompletedEX;
	public event CompleteCallback PK_GetSelfPKDataCompletedEX;
	public event CompleteCallback BillBoard_GetDayTop50CompletedEX;
	public event CompleteCallback Pet_ReplaceElementCompletedEX;
	public event CompleteCallback getActiveBonusCompletedEX;
	public event CompleteCallback Gift_SendPlayerCompletedEX;
	public event CompleteCallback CBToGetNewLCCompletedEX;
	public event CompleteCallback BillBoard_GetPlayerInfoCompletedEX;
	public event CompleteCallback TestBroadCastMsgCompletedEX;
	public event CompleteCallback TestBroadCastMsgToOneCompletedEX;
	public event CompleteCallback BillBoard_SortPreDayCompletedEX;
	public event CompleteCallback Pet_SellPetFromClientCompletedEX;

	/// <summary>
	/// Builds the body from sessionKey, OTP and JsonStr, copies the current handlers of the
	/// matching event into a new reqState, and posts to the server method of the same name. It
	/// returns as soon as the send is under way, and the result arrives later on the handlers.
	/// ToString is called on every argument, so each string argument must be non-null: a null
	/// throws NullReferenceException here, before anything is sent or parked. JsonStr travels as a
	/// JSON string value, not as a nested object.
	/// </summary>
	public void Player_Get_PetAchievementGiftAsyncEX(string sessionKey, string OTP, string JsonStr, object userState)
	{
		// A fresh dictionary per call. The keys are sent verbatim as the server's parameter names,
		// so their spelling and case have to match the server method exactly.
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("JsonStr", JsonStr.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		// This copies the event's handlers as they are right now. Handlers subscribed after this
		// line do not see this call's result.
		state.callback += Player_Get_PetAchievementGiftCompletedEX;
		// The name given here is both the URI suffix and the key for RetryMap and RetryQueue, so
		// it must match the server method's name exactly.
		asmxPost("Player_Get_PetAchievementGift", content, state);
	}

	/// <summary>
	/// Identifies the player by iAccountID instead of sessionKey and OTP, so the body has a single
	/// field. For example, 42 is sent as the text "42", because every value goes through ToString.
	/// </summary>
	public void Player_GetGameTowerFriendAsyncEX(int iAccountID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetGameTowerFriendCompletedEX;
		asmxPost("Player_GetGameTowerFriend", content, state);
	}

	/// <summary>
	/// Sends only the two session fields. Their values are fixed into the body at this point; if
	/// the call gets parked, checkRetryData later swaps in whatever values WebServices.Instance
	/// holds then.
	/// </summary>
	public void Friend_GetRandomPlayerAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetRandomPlayerCompletedEX;
		asmxPost("Friend_GetRandomPlayer", content, state);
	}

	/// <summary>
	/// Carries gameID and apNumber but no session fields. If this call is ever parked and resent by
	/// checkRetryData, sessionKey and OTP are added to its body, because that method sets them
	/// unconditionally.
	/// </summary>
	public void BBToRetrieveInventoryAsyncEX(int gameID, int apNumber, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("gameID", gameID.ToString());
		dic.Add("apNumber", apNumber.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BBToRetrieveInventoryCompletedEX;
		asmxPost("BBToRetrieveInventory", content, state);
	}

	/// <summary>
	/// jsonInfo is passed through untouched as a string value. Any structure inside it is the
	/// caller's responsibility and is not checked here.
	/// </summary>
	public void Equip_CombinationAsyncEX(string sessionKey, string OTP, string jsonInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("jsonInfo", jsonInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Equip_CombinationCompletedEX;
		asmxPost("Equip_Combination", content, state);
	}

	/// <summary>
	/// With no arguments, the dictionary is empty and the body is an empty JSON object. The call
	/// still goes through the same send, timeout and retry handling as the others.
	/// </summary>
	public void TimerCallWebMethodAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += TimerCallWebMethodCompletedEX;
		asmxPost("TimerCallWebMethod", content, state);
	}

	/// <summary>
	/// Same argument-free shape as TimerCallWebMethodAsyncEX; only the method name and the event
	/// differ.
	/// </summary>
	public void UnitTest_EquipStrength_TwoAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += UnitTest_EquipStrength_TwoCompletedEX;
		asmxPost("UnitTest_EquipStrength_Two", content, state);
	}

	/// <summary>
	/// Score is sent in decimal text form: 1500 becomes "1500", and a negative score keeps its
	/// minus sign.
	/// </summary>
	public void EndBattleAsyncEX(string sessionKey, string OTP, int Score, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("Score", Score.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += EndBattleCompletedEX;
		asmxPost("EndBattle", content, state);
	}

	/// <summary>
	/// Sends five fields. AdditionalItemListJson_ must be a non-null string even when there is
	/// nothing extra to send, because its ToString call would throw on null.
	/// </summary>
	public void Shop_HappyRotateAsyncEX(string sessionKey, string OTP, string RotateType, int iRotateTime_, string AdditionalItemListJson_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("RotateType", RotateType.ToString());
		dic.Add("iRotateTime_", iRotateTime_.ToString());
		dic.Add("AdditionalItemListJson_", AdditionalItemListJson_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_HappyRotateCompletedEX;
		asmxPost("Shop_HappyRotate", content, state);
	}

	public void Friend_GetDetailInfoAsyncEX(string sessionKey, string OTP, string JsonStr, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("JsonStr", JsonStr.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetDetailInfoCompletedEX;
		asmxPost("Friend_GetDetailInfo", content, state);
	}

	public void UnitTest_EquipEvolutionAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += UnitTest_EquipEvolutionCompletedEX;
		asmxPost("UnitTest_EquipEvolution", content, state);
	}

	/// <summary>
	/// Session-based form. Pet_Reset_Skill_AsyncEX sends the same jsonPetInfo under an account ID
	/// instead, and reports through its own event.
	/// </summary>
	public void Pet_Reset_SkillAsyncEX(string sessionKey, string OTP, string jsonPetInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("jsonPetInfo", jsonPetInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_Reset_SkillCompletedEX;
		asmxPost("Pet_Reset_Skill", content, state);
	}

	/// <summary>
	/// Takes the session pair, unlike BillBoard_GetTWTop50_AsyncEX further down, which sends an
	/// empty body to a differently named method.
	/// </summary>
	public void BillBoard_GetTWTop50AsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BillBoard_GetTWTop50CompletedEX;
		asmxPost("BillBoard_GetTWTop50", content, state);
	}

	/// <summary>
	/// iTargetID_ goes out as decimal text next to the session pair; the server parameter name
	/// keeps the trailing underscore.
	/// </summary>
	public void Friend_NeedEnergyAsyncEX(string sessionKey, string OTP, int iTargetID_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iTargetID_", iTargetID_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_NeedEnergyCompletedEX;
		asmxPost("Friend_NeedEnergy", content, state);
	}

	/// <summary>
	/// The argument-free counterpart of BillBoard_GetTWTop50AsyncEX. It has its own RetryMap
	/// counter because the method name differs by the underscore.
	/// </summary>
	public void BillBoard_GetTWTop50_AsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BillBoard_GetTWTop50_CompletedEX;
		asmxPost("BillBoard_GetTWTop50_", content, state);
	}

	public void LoginWriteLogAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += LoginWriteLogCompletedEX;
		asmxPost("LoginWriteLog", content, state);
	}

	public void TransPKAwardToAchieveAwardAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += TransPKAwardToAchieveAwardCompletedEX;
		asmxPost("TransPKAwardToAchieveAward", content, state);
	}

	/// <summary>
	/// Sends the current OTP like the other session calls. Nothing in this class reads the reply
	/// into WebServices.Instance; whatever the reply holds is left to the handlers.
	/// </summary>
	public void CBToGetNewOTPAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += CBToGetNewOTPCompletedEX;
		asmxPost("CBToGetNewOTP", content, state);
	}

	/// <summary>
	/// The only field is iNumber, which is sent in decimal text form.
	/// </summary>
	public void UnitTest_HappyRotateAsyncEX(int iNumber, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iNumber", iNumber.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += UnitTest_HappyRotateCompletedEX;
		asmxPost("UnitTest_HappyRotate", content, state);
	}

	/// <summary>
	/// JsonInfo is opaque text to this class, as it is in PK_GetFightingTeamInfoAsyncEX and
	/// PK_EndAsyncEX, which send it under the same key.
	/// </summary>
	public void PK_StartAsyncEX(string sessionKey, string OTP, string JsonInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("JsonInfo", JsonInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += PK_StartCompletedEX;
		asmxPost("PK_Start", content, state);
	}

	public void FB_QueryInstallPushAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += FB_QueryInstallPushCompletedEX;
		asmxPost("FB_QueryInstallPush", content, state);
	}

	public void Friend_GetFriendInfoAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetFriendInfoCompletedEX;
		asmxPost("Friend_GetFriendInfo", content, state);
	}

	public void UnitTest_AllAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += UnitTest_AllCompletedEX;
		asmxPost("UnitTest_All", content, state);
	}

	/// <summary>
	/// iNewPlayerState is sent as decimal text, so 3 arrives as "3"; its range is not checked here.
	/// </summary>
	public void Player_SetNewPlayerStateAsyncEX(string sessionKey, string OTP, int iNewPlayerState, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iNewPlayerState", iNewPlayerState.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_SetNewPlayerStateCompletedEX;
		asmxPost("Player_SetNewPlayerState", content, state);
	}

	public void Player_SyncPKPointAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_SyncPKPointCompletedEX;
		asmxPost("Player_SyncPKPoint", content, state);
	}

	/// <summary>
	/// The key is TargerID_ exactly as written. It is sent as the parameter name, so changing its
	/// spelling changes what the server receives. IsAgree is an int, sent as its decimal text.
	/// </summary>
	public void Friend_SendAddFriendResultAsyncEX(string sessionKey, string OTP, int TargerID_, int IsAgree, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("TargerID_", TargerID_.ToString());
		dic.Add("IsAgree", IsAgree.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_SendAddFriendResultCompletedEX;
		asmxPost("Friend_SendAddFriendResult", content, state);
	}

	/// <summary>
	/// strDictionary is a single string value, whatever its inner format. It is not merged into the
	/// body's own dictionary.
	/// </summary>
	public void Shop_SellMultiItemAsyncEX(string sessionKey, string OTP, string strDictionary, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strDictionary", strDictionary.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_SellMultiItemCompletedEX;
		asmxPost("Shop_SellMultiItem", content, state);
	}

	public void Pet_UpdateCollectionAsyncEX(string sessionKey, string OTP, string strPetIndexList, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strPetIndexList", strPetIndexList.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_UpdateCollectionCompletedEX;
		asmxPost("Pet_UpdateCollection", content, state);
	}

	public void Exchange_GetAllRestTimeAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Exchange_GetAllRestTimeCompletedEX;
		asmxPost("Exchange_GetAllRestTime", content, state);
	}

	/// <summary>
	/// No session fields, just the account ID and DirtyString. If this call is parked and resent,
	/// checkRetryData adds session fields to it.
	/// </summary>
	public void Common_InsertDirtyDataAsyncEX(int iAccountID, string DirtyString, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("DirtyString", DirtyString.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Common_InsertDirtyDataCompletedEX;
		asmxPost("Common_InsertDirtyData", content, state);
	}

	/// <summary>
	/// The account-ID form with the trailing underscore. Player_GetAchievementGiftAsyncEX sends
	/// iAchievementID with the session pair to a different method.
	/// </summary>
	public void Player_GetAchievementGift_AsyncEX(int iAccountID, int iAchievementID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("iAchievementID", iAchievementID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetAchievementGift_CompletedEX;
		asmxPost("Player_GetAchievementGift_", content, state);
	}

	public void Player_GetItemBackpackInfoAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetItemBackpackInfoCompletedEX;
		asmxPost("Player_GetItemBackpackInfo", content, state);
	}

	public void Shop_EquipStrengthSaveServerTwoAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_EquipStrengthSaveServerTwoCompletedEX;
		asmxPost("Shop_EquipStrengthSaveServerTwo", content, state);
	}

	public void Shop_EquipUpgradeAsyncEX(string sessionKey, string OTP, string jsonInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("jsonInfo", jsonInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_EquipUpgradeCompletedEX;
		asmxPost("Shop_EquipUpgrade", content, state);
	}

	/// <summary>
	/// Account-ID form of Gift_ReceiveGiftAsyncEX. MailID_ keeps its trailing underscore as the key
	/// in both.
	/// </summary>
	public void Gift_ReceiveGift_AsyncEX(int iAccountID, int MailID_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("MailID_", MailID_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Gift_ReceiveGift_CompletedEX;
		asmxPost("Gift_ReceiveGift_", content, state);
	}

	/// <summary>
	/// Two ints follow the session pair, iTargetID_ and iType, each in decimal text form.
	/// </summary>
	public void Friend_GiveEnergyAsyncEX(string sessionKey, string OTP, int iTargetID_, int iType, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iTargetID_", iTargetID_.ToString());
		dic.Add("iType", iType.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GiveEnergyCompletedEX;
		asmxPost("Friend_GiveEnergy", content, state);
	}

	public void Pet_RandomItemAsyncEX(string sessionKey, string OTP, string strPetUIDList, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strPetUIDList", strPetUIDList.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_RandomItemCompletedEX;
		asmxPost("Pet_RandomItem", content, state);
	}

	public void checkIsInBattleAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += checkIsInBattleCompletedEX;
		asmxPost("checkIsInBattle", content, state);
	}

	public void PK_GetFightingTeamInfoAsyncEX(string sessionKey, string OTP, string JsonInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("JsonInfo", JsonInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += PK_GetFightingTeamInfoCompletedEX;
		asmxPost("PK_GetFightingTeamInfo", content, state);
	}

	public void Test_StageIsOpenAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Test_StageIsOpenCompletedEX;
		asmxPost("Test_StageIsOpen", content, state);
	}

	/// <summary>
	/// Five fields. The two ints come first, then strNeedItemUID as a single string, all under the
	/// key names shown.
	/// </summary>
	public void Pet_CompositingAsyncEX(string sessionKey, string OTP, int iPetDBID, int iPetID, string strNeedItemUID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iPetDBID", iPetDBID.ToString());
		dic.Add("iPetID", iPetID.ToString());
		dic.Add("strNeedItemUID", strNeedItemUID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_CompositingCompletedEX;
		asmxPost("Pet_Compositing", content, state);
	}

	public void Friend_GetSpaceSelfAsyncEX(string sessionKey, string OTP, int SpaceID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("SpaceID", SpaceID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetSpaceSelfCompletedEX;
		asmxPost("Friend_GetSpaceSelf", content, state);
	}

	public void Player_GetEquipBackpackInfoAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetEquipBackpackInfoCompletedEX;
		asmxPost("Player_GetEquipBackpackInfo", content, state);
	}

	/// <summary>
	/// iUsedIdx_ is not range-checked here; any int, including a negative one, is sent as its
	/// decimal text.
	/// </summary>
	public void Pet_SetUsedTeamIndexAsyncEX(string sessionKey, string OTP, int iUsedIdx_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iUsedIdx_", iUsedIdx_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_SetUsedTeamIndexCompletedEX;
		asmxPost("Pet_SetUsedTeamIndex", content, state);
	}

	public void Friend_FBPOEnergyAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_FBPOEnergyCompletedEX;
		asmxPost("Friend_FBPOEnergy", content, state);
	}

	/// <summary>
	/// Takes an account ID instead of the session pair, and its result goes to the event with the
	/// trailing underscore.
	/// </summary>
	public void Player_GetEquipBackpackInfo_AsyncEX(int iAccountID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetEquipBackpackInfo_CompletedEX;
		asmxPost("Player_GetEquipBackpackInfo_", content, state);
	}

	/// <summary>
	/// Seven fields. sLeaderPetIdx_ is a short but is sent as plain decimal text like the ints, so
	/// -1 becomes "-1".
	/// </summary>
	public void Pet_SetTeamMemberAsyncEX(string sessionKey, string OTP, int iTeamIdx_, short sLeaderPetIdx_, int iPetDBID_1, int iPetDBID_2, int iPetDBID_3, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iTeamIdx_", iTeamIdx_.ToString());
		dic.Add("sLeaderPetIdx_", sLeaderPetIdx_.ToString());
		dic.Add("iPetDBID_1", iPetDBID_1.ToString());
		dic.Add("iPetDBID_2", iPetDBID_2.ToString());
		dic.Add("iPetDBID_3", iPetDBID_3.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_SetTeamMemberCompletedEX;
		asmxPost("Pet_SetTeamMember", content, state);
	}

	public void Shop_EquipStrengthServerTwoAsyncEX(string sessionKey, string OTP, string strInfoJson, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strInfoJson", strInfoJson.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_EquipStrengthServerTwoCompletedEX;
		asmxPost("Shop_EquipStrengthServerTwo", content, state);
	}

	public void GM_ReportPlayerDeviceAsyncEX(string sessionKey, string OTP, string strDeviceInfo_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strDeviceInfo_", strDeviceInfo_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_ReportPlayerDeviceCompletedEX;
		asmxPost("GM_ReportPlayerDevice", content, state);
	}

	/// <summary>
	/// SceneID and Times are the whole body; there are no session fields.
	/// </summary>
	public void UnitTest_DropItemBySceneIDAsyncEX(int SceneID, int Times, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("SceneID", SceneID.ToString());
		dic.Add("Times", Times.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += UnitTest_DropItemBySceneIDCompletedEX;
		asmxPost("UnitTest_DropItemBySceneID", content, state);
	}

	/// <summary>
	/// MaxSerial is already a string, so its text is sent as given with no numeric conversion.
	/// BoardCast_GetMsgIDAsyncEX sends the same three keys to a different method.
	/// </summary>
	public void BoardCast_GetGMMsgIDAsyncEX(string sessionKey, string OTP, string MaxSerial, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("MaxSerial", MaxSerial.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BoardCast_GetGMMsgIDCompletedEX;
		asmxPost("BoardCast_GetGMMsgID", content, state);
	}

	public void Player_SyncServerEnergyAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_SyncServerEnergyCompletedEX;
		asmxPost("Player_SyncServerEnergy", content, state);
	}

	public void Friend_SynClientFriendValueAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_SynClientFriendValueCompletedEX;
		asmxPost("Friend_SynClientFriendValue", content, state);
	}

	/// <summary>
	/// Account-ID form of GM_GetGMMessageAsyncEX, with its own event and its own RetryMap counter.
	/// </summary>
	public void GM_GetGMMessage_AsyncEX(int iAccountID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_GetGMMessage_CompletedEX;
		asmxPost("GM_GetGMMessage_", content, state);
	}

	/// <summary>
	/// Sends the same three keys as PK_StartAsyncEX; only the method name and the event differ.
	/// </summary>
	public void PK_EndAsyncEX(string sessionKey, string OTP, string JsonInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("JsonInfo", JsonInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += PK_EndCompletedEX;
		asmxPost("PK_End", content, state);
	}

	public void Player_CheckCreateRoleAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_CheckCreateRoleCompletedEX;
		asmxPost("Player_CheckCreateRole", content, state);
	}

	public void readFinishActivitySceneAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += readFinishActivitySceneCompletedEX;
		asmxPost("readFinishActivityScene", content, state);
	}

	/// <summary>
	/// ucSex_ is a byte and is sent as text from "0" to "255". strName_ is a string value and, like
	/// every body, it is turned into bytes by the ASCII encoding in asmxPost.
	/// </summary>
	public void Player_CreateRoleSetInfoAsyncEX(string sessionKey, string OTP, string strName_, byte ucSex_, int iPetID_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strName_", strName_.ToString());
		dic.Add("ucSex_", ucSex_.ToString());
		dic.Add("iPetID_", iPetID_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_CreateRoleSetInfoCompletedEX;
		asmxPost("Player_CreateRoleSetInfo", content, state);
	}

	public void Exchange_ChangeItemAsyncEX(string sessionKey, string OTP, string Jsonstr, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("Jsonstr", Jsonstr.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Exchange_ChangeItemCompletedEX;
		asmxPost("Exchange_ChangeItem", content, state);
	}

	/// <summary>
	/// Same five fields as Shop_HappyRotateAsyncEX, but they go to Shop_HappyRotate_Two, and the
	/// reply is reported through Shop_HappyRotate_TwoCompletedEX.
	/// </summary>
	public void Shop_HappyRotate_TwoAsyncEX(string sessionKey, string OTP, string RotateType, int iRotateTime_, string AdditionalItemListJson_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("RotateType", RotateType.ToString());
		dic.Add("iRotateTime_", iRotateTime_.ToString());
		dic.Add("AdditionalItemListJson_", AdditionalItemListJson_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_HappyRotate_TwoCompletedEX;
		asmxPost("Shop_HappyRotate_Two", content, state);
	}

	public void Friend_AddRecommanderAsyncEX(string sessionKey, string OTP, int iToAccountID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iToAccountID", iToAccountID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_AddRecommanderCompletedEX;
		asmxPost("Friend_AddRecommander", content, state);
	}

	/// <summary>
	/// lastTouch is sent as given, next to gameID and apNumber. No session fields are included.
	/// </summary>
	public void BBToGetFriendAsyncEX(int gameID, int apNumber, string lastTouch, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("gameID", gameID.ToString());
		dic.Add("apNumber", apNumber.ToString());
		dic.Add("lastTouch", lastTouch.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BBToGetFriendCompletedEX;
		asmxPost("BBToGetFriend", content, state);
	}

	public void Friend_DeleteFriendAsyncEX(string sessionKey, string OTP, int TargetID_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("TargetID_", TargetID_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_DeleteFriendCompletedEX;
		asmxPost("Friend_DeleteFriend", content, state);
	}

	public void GM_DeletePlayerAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_DeletePlayerCompletedEX;
		asmxPost("GM_DeletePlayer", content, state);
	}

	/// <summary>
	/// iEquipIdx_ is a ulong and is sent as text, so even 18446744073709551615 arrives with all 20
	/// digits instead of as a JSON number.
	/// </summary>
	public void Pet_SetTeamEquipAsyncEX(string sessionKey, string OTP, int iTeamIdx_, short sEquipSlot_, ulong iEquipIdx_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iTeamIdx_", iTeamIdx_.ToString());
		dic.Add("sEquipSlot_", sEquipSlot_.ToString());
		dic.Add("iEquipIdx_", iEquipIdx_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_SetTeamEquipCompletedEX;
		asmxPost("Pet_SetTeamEquip", content, state);
	}

	public void Player_GetPlayerAttrAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetPlayerAttrCompletedEX;
		asmxPost("Player_GetPlayerAttr", content, state);
	}

	public void Player_GetGameTowerGiftAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetGameTowerGiftCompletedEX;
		asmxPost("Player_GetGameTowerGift", content, state);
	}

	/// <summary>
	/// Four ints and no session fields. Condition and Change are sent as decimal text, so a
	/// negative Change such as -5 becomes "-5".
	/// </summary>
	public void BBToAwardValueChangeAsyncEX(int gameID, int apNumber, int Condition, int Change, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("gameID", gameID.ToString());
		dic.Add("apNumber", apNumber.ToString());
		dic.Add("Condition", Condition.ToString());
		dic.Add("Change", Change.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BBToAwardValueChangeCompletedEX;
		asmxPost("BBToAwardValueChange", content, state);
	}

	public void Net_GetAccountIDAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Net_GetAccountIDCompletedEX;
		asmxPost("Net_GetAccountID", content, state);
	}

	public void Shop_SynGemNumberAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_SynGemNumberCompletedEX;
		asmxPost("Shop_SynGemNumber", content, state);
	}

	public void Friend_GetMaxOutPoseAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetMaxOutPoseCompletedEX;
		asmxPost("Friend_GetMaxOutPose", content, state);
	}

	public void Friend_GetSpaceTop4AsyncEX(string sessionKey, string OTP, int SpaceID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("SpaceID", SpaceID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetSpaceTop4CompletedEX;
		asmxPost("Friend_GetSpaceTop4", content, state);
	}

	/// <summary>
	/// Six fields, the largest session-based body after Pet_SetTeamMember and StartBattle.
	/// iItemDBID and iItemID are separate ints.
	/// </summary>
	public void Pet_SetEquipmentAsyncEX(string sessionKey, string OTP, int iPetID, int iPos, int iItemDBID, int iItemID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iPetID", iPetID.ToString());
		dic.Add("iPos", iPos.ToString());
		dic.Add("iItemDBID", iItemDBID.ToString());
		dic.Add("iItemID", iItemID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_SetEquipmentCompletedEX;
		asmxPost("Pet_SetEquipment", content, state);
	}

	/// <summary>
	/// Argument-free, so the body is an empty JSON object.
	/// </summary>
	public void GM_GCAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_GCCompletedEX;
		asmxPost("GM_GC", content, state);
	}

	/// <summary>
	/// Account-ID form of Pet_Reset_SkillAsyncEX, sending the same jsonPetInfo string.
	/// </summary>
	public void Pet_Reset_Skill_AsyncEX(int iAccountID, string jsonPetInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("jsonPetInfo", jsonPetInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_Reset_Skill_CompletedEX;
		asmxPost("Pet_Reset_Skill_", content, state);
	}

	public void Friend_GetFriendInfo_NewAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetFriendInfo_NewCompletedEX;
		asmxPost("Friend_GetFriendInfo_New", content, state);
	}

	public void BillBoard_SortPreTWAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BillBoard_SortPreTWCompletedEX;
		asmxPost("BillBoard_SortPreTW", content, state);
	}

	/// <summary>
	/// strFBIDList is one string value. Whatever list format it uses is up to the caller.
	/// </summary>
	public void FB_UpdateInstallPushAsyncEX(string sessionKey, string OTP, string strFBIDList, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strFBIDList", strFBIDList.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += FB_UpdateInstallPushCompletedEX;
		asmxPost("FB_UpdateInstallPush", content, state);
	}

	public void Friend_FBPOFriendValueAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_FBPOFriendValueCompletedEX;
		asmxPost("Friend_FBPOFriendValue", content, state);
	}

	public void readFinishBattleSceneAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += readFinishBattleSceneCompletedEX;
		asmxPost("readFinishBattleScene", content, state);
	}

	public void Pet_GetAllPetInfoAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_GetAllPetInfoCompletedEX;
		asmxPost("Pet_GetAllPetInfo", content, state);
	}

	public void ContinuteBattleAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += ContinuteBattleCompletedEX;
		asmxPost("ContinuteBattle", content, state);
	}

	/// <summary>
	/// Four ints follow the session pair. FriendAccountID is sent in decimal text form like the
	/// rest, so 0 arrives as "0".
	/// </summary>
	public void StartBattleAsyncEX(string sessionKey, string OTP, int BattleType, int SceneKey, int TeamIdx, int FriendAccountID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("BattleType", BattleType.ToString());
		dic.Add("SceneKey", SceneKey.ToString());
		dic.Add("TeamIdx", TeamIdx.ToString());
		dic.Add("FriendAccountID", FriendAccountID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += StartBattleCompletedEX;
		asmxPost("StartBattle", content, state);
	}

	/// <summary>
	/// strNeedItemUIDList is a single string value sent after the two int fields.
	/// </summary>
	public void Pet_EvolutionAsyncEX(string sessionKey, string OTP, int iPetIdx_, int iNewPetID_, string strNeedItemUIDList, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iPetIdx_", iPetIdx_.ToString());
		dic.Add("iNewPetID_", iNewPetID_.ToString());
		dic.Add("strNeedItemUIDList", strNeedItemUIDList.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_EvolutionCompletedEX;
		asmxPost("Pet_Evolution", content, state);
	}

	public void LeaveBattleAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += LeaveBattleCompletedEX;
		asmxPost("LeaveBattle", content, state);
	}

	public void BoardCast_GetGMMsgListByIDListAsyncEX(string sessionKey, string OTP, string jsonID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("jsonID", jsonID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BoardCast_GetGMMsgListByIDListCompletedEX;
		asmxPost("BoardCast_GetGMMsgListByIDList", content, state);
	}

	public void UnitTest_EndLineAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += UnitTest_EndLineCompletedEX;
		asmxPost("UnitTest_EndLine", content, state);
	}

	public void Shop_BuyEnergyAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_BuyEnergyCompletedEX;
		asmxPost("Shop_BuyEnergy", content, state);
	}

	public void Gift_ReceiveGiftAsyncEX(string sessionKey, string OTP, int MailID_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("MailID_", MailID_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Gift_ReceiveGiftCompletedEX;
		asmxPost("Gift_ReceiveGift", content, state);
	}

	public void Shop_ChangeGemToMoneyAsyncEX(string sessionKey, string OTP, string strMoneyIndex, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strMoneyIndex", strMoneyIndex.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_ChangeGemToMoneyCompletedEX;
		asmxPost("Shop_ChangeGemToMoney", content, state);
	}

	public void GM_GetGMMessageAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_GetGMMessageCompletedEX;
		asmxPost("GM_GetGMMessage", content, state);
	}

	/// <summary>
	/// Two strings follow the session pair, jsonIntList and strInfo. Both must be non-null.
	/// </summary>
	public void GM_ReportDeadLogAsyncEX(string sessionKey, string OTP, string jsonIntList, string strInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("jsonIntList", jsonIntList.ToString());
		dic.Add("strInfo", strInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_ReportDeadLogCompletedEX;
		asmxPost("GM_ReportDeadLog", content, state);
	}

	public void Gift_GetAllGiftAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Gift_GetAllGiftCompletedEX;
		asmxPost("Gift_GetAllGift", content, state);
	}

	/// <summary>
	/// Same four parameters as GM_ReportCriticalLogAsyncEX, sent to GM_ReportAnalyzeLog instead.
	/// There are no session fields here.
	/// </summary>
	public void GM_ReportAnalyzeLogAsyncEX(int iAccountID, int iVersion_, string strMobileInfo_, string strCriticalLog_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("iVersion_", iVersion_.ToString());
		dic.Add("strMobileInfo_", strMobileInfo_.ToString());
		dic.Add("strCriticalLog_", strCriticalLog_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_ReportAnalyzeLogCompletedEX;
		asmxPost("GM_ReportAnalyzeLog", content, state);
	}

	/// <summary>
	/// Both list arguments travel as plain strings, and their pairing is not checked here.
	/// </summary>
	public void Pet_ReplaceAsyncEX(string sessionKey, string OTP, string strPetUIDList, string strPetItemIDList, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strPetUIDList", strPetUIDList.ToString());
		dic.Add("strPetItemIDList", strPetItemIDList.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_ReplaceCompletedEX;
		asmxPost("Pet_Replace", content, state);
	}

	public void PK_GetChallengeListAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += PK_GetChallengeListCompletedEX;
		asmxPost("PK_GetChallengeList", content, state);
	}

	public void Player_CheckAchievementAsyncEX(int iAccountID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_CheckAchievementCompletedEX;
		asmxPost("Player_CheckAchievement", content, state);
	}

	/// <summary>
	/// sPerSlot_ is a short and is sent as decimal text, like sEquipSlot_ in
	/// Pet_SetTeamEquipAsyncEX.
	/// </summary>
	public void Pet_SetTeamLeaderAsyncEX(string sessionKey, string OTP, int iTeamIdx_, short sPerSlot_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iTeamIdx_", iTeamIdx_.ToString());
		dic.Add("sPerSlot_", sPerSlot_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_SetTeamLeaderCompletedEX;
		asmxPost("Pet_SetTeamLeader", content, state);
	}

	/// <summary>
	/// Account-ID form of Friend_GetSpaceSelfAsyncEX. SpaceID keeps the same key in both.
	/// </summary>
	public void Friend_GetSpaceSelf_AsyncEX(int iAccountID, int SpaceID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("SpaceID", SpaceID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetSpaceSelf_CompletedEX;
		asmxPost("Friend_GetSpaceSelf_", content, state);
	}

	public void Friend_GetAllAddFriendReqAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetAllAddFriendReqCompletedEX;
		asmxPost("Friend_GetAllAddFriendReq", content, state);
	}

	public void BoardCast_GetMsgIDAsyncEX(string sessionKey, string OTP, string MaxSerial, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("MaxSerial", MaxSerial.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BoardCast_GetMsgIDCompletedEX;
		asmxPost("BoardCast_GetMsgID", content, state);
	}

	public void Player_GetAchievementAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetAchievementCompletedEX;
		asmxPost("Player_GetAchievement", content, state);
	}

	public void BoardCast_GetMsgListByIDListAsyncEX(string sessionKey, string OTP, string jsonID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("jsonID", jsonID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BoardCast_GetMsgListByIDListCompletedEX;
		asmxPost("BoardCast_GetMsgListByIDList", content, state);
	}

	public void getNormalBonusAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += getNormalBonusCompletedEX;
		asmxPost("getNormalBonus", content, state);
	}

	/// <summary>
	/// ucBuyBackpackType_ is a byte, so only the values 0 to 255 can be sent.
	/// </summary>
	public void Shop_BuyBackpackAsyncEX(string sessionKey, string OTP, byte ucBuyBackpackType_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("ucBuyBackpackType_", ucBuyBackpackType_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_BuyBackpackCompletedEX;
		asmxPost("Shop_BuyBackpack", content, state);
	}

	public void Shop_EquipDestroyAsyncEX(string sessionKey, string OTP, string strInfo, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strInfo", strInfo.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_EquipDestroyCompletedEX;
		asmxPost("Shop_EquipDestroy", content, state);
	}

	public void Player_GetAchievementGiftAsyncEX(string sessionKey, string OTP, int iAchievementID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iAchievementID", iAchievementID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Player_GetAchievementGiftCompletedEX;
		asmxPost("Player_GetAchievementGift", content, state);
	}

	public void Friend_SendAddFriendReqAsyncEX(string sessionKey, string OTP, int TargerID_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("TargerID_", TargerID_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_SendAddFriendReqCompletedEX;
		asmxPost("Friend_SendAddFriendReq", content, state);
	}

	public void Pet_GetAllTeamInfoAsyncEX(string sessionKey, string OTP, int iTeamIdxToGet_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("iTeamIdxToGet_", iTeamIdxToGet_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_GetAllTeamInfoCompletedEX;
		asmxPost("Pet_GetAllTeamInfo", content, state);
	}

	/// <summary>
	/// Four fields and no session pair. KeyWord and Additional must be non-null strings.
	/// </summary>
	public void BoardCast_ItemAsyncEX(int iAccountID, int ItemID, string KeyWord, string Additional, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("ItemID", ItemID.ToString());
		dic.Add("KeyWord", KeyWord.ToString());
		dic.Add("Additional", Additional.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BoardCast_ItemCompletedEX;
		asmxPost("BoardCast_Item", content, state);
	}

	public void Shop_BuyPKPointAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Shop_BuyPKPointCompletedEX;
		asmxPost("Shop_BuyPKPoint", content, state);
	}

	/// <summary>
	/// Same body keys as GM_ReportAnalyzeLogAsyncEX, posted to GM_ReportCriticalLog with its own
	/// event and retry counter.
	/// </summary>
	public void GM_ReportCriticalLogAsyncEX(int iAccountID, int iVersion_, string strMobileInfo_, string strCriticalLog_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("iAccountID", iAccountID.ToString());
		dic.Add("iVersion_", iVersion_.ToString());
		dic.Add("strMobileInfo_", strMobileInfo_.ToString());
		dic.Add("strCriticalLog_", strCriticalLog_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_ReportCriticalLogCompletedEX;
		asmxPost("GM_ReportCriticalLog", content, state);
	}

	public void GM_GetAllGMMessageAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_GetAllGMMessageCompletedEX;
		asmxPost("GM_GetAllGMMessage", content, state);
	}

	public void GM_SynDirtyDataAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += GM_SynDirtyDataCompletedEX;
		asmxPost("GM_SynDirtyData", content, state);
	}

	/// <summary>
	/// No arguments, so the body is an empty JSON object.
	/// </summary>
	public void TransPKInfoToRevengeTableAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += TransPKInfoToRevengeTableCompletedEX;
		asmxPost("TransPKInfoToRevengeTable", content, state);
	}

	public void BillBoard_GetDayTop50_AsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BillBoard_GetDayTop50_CompletedEX;
		asmxPost("BillBoard_GetDayTop50_", content, state);
	}

	public void Friend_GetParentStageAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetParentStageCompletedEX;
		asmxPost("Friend_GetParentStage", content, state);
	}

	public void Friend_GetFriendNumberAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Friend_GetFriendNumberCompletedEX;
		asmxPost("Friend_GetFriendNumber", content, state);
	}

	public void Equip_Reset_SubAsyncEX(string sessionKey, string OTP, string jsonEquip, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("jsonEquip", jsonEquip.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Equip_Reset_SubCompletedEX;
		asmxPost("Equip_Reset_Sub", content, state);
	}

	public void PK_GetSelfPKDataAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += PK_GetSelfPKDataCompletedEX;
		asmxPost("PK_GetSelfPKData", content, state);
	}

	public void BillBoard_GetDayTop50AsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BillBoard_GetDayTop50CompletedEX;
		asmxPost("BillBoard_GetDayTop50", content, state);
	}

	/// <summary>
	/// PetUID is an int while ItemUID is a ulong. Both are sent as decimal text, so neither loses
	/// digits.
	/// </summary>
	public void Pet_ReplaceElementAsyncEX(string sessionKey, string OTP, int PetUID, ulong ItemUID, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("PetUID", PetUID.ToString());
		dic.Add("ItemUID", ItemUID.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_ReplaceElementCompletedEX;
		asmxPost("Pet_ReplaceElement", content, state);
	}

	public void getActiveBonusAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += getActiveBonusCompletedEX;
		asmxPost("getActiveBonus", content, state);
	}

	/// <summary>
	/// Six fields. nFromAccountID and iType_ are sent as ints in text form, while strMailTitle_ and
	/// strValue_ are strings sent as given.
	/// </summary>
	public void Gift_SendPlayerAsyncEX(string sessionKey, string OTP, int nFromAccountID, string strMailTitle_, int iType_, string strValue_, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("nFromAccountID", nFromAccountID.ToString());
		dic.Add("strMailTitle_", strMailTitle_.ToString());
		dic.Add("iType_", iType_.ToString());
		dic.Add("strValue_", strValue_.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Gift_SendPlayerCompletedEX;
		asmxPost("Gift_SendPlayer", content, state);
	}

	public void CBToGetNewLCAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += CBToGetNewLCCompletedEX;
		asmxPost("CBToGetNewLC", content, state);
	}

	public void BillBoard_GetPlayerInfoAsyncEX(string sessionKey, string OTP, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BillBoard_GetPlayerInfoCompletedEX;
		asmxPost("BillBoard_GetPlayerInfo", content, state);
	}

	/// <summary>
	/// Msg is the only field, with no session pair.
	/// </summary>
	public void TestBroadCastMsgAsyncEX(string Msg, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("Msg", Msg.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += TestBroadCastMsgCompletedEX;
		asmxPost("TestBroadCastMsg", content, state);
	}

	/// <summary>
	/// ApNumber and Msg are sent together, without session fields.
	/// </summary>
	public void TestBroadCastMsgToOneAsyncEX(int ApNumber, string Msg, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("ApNumber", ApNumber.ToString());
		dic.Add("Msg", Msg.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += TestBroadCastMsgToOneCompletedEX;
		asmxPost("TestBroadCastMsgToOne", content, state);
	}

	public void BillBoard_SortPreDayAsyncEX(object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += BillBoard_SortPreDayCompletedEX;
		asmxPost("BillBoard_SortPreDay", content, state);
	}

	/// <summary>
	/// Both lists are separate string values. Whether they line up entry by entry is not checked
	/// here.
	/// </summary>
	public void Pet_SellPetFromClientAsyncEX(string sessionKey, string OTP, string strPetUIDList, string strPetIDList, object userState)
	{
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("sessionKey", sessionKey.ToString());
		dic.Add("OTP", OTP.ToString());
		dic.Add("strPetUIDList", strPetUIDList.ToString());
		dic.Add("strPetIDList", strPetIDList.ToString());
		string content = getContent(dic);
		reqState state = new reqState();
		state.userState = userState;
		state.callback += Pet_SellPetFromClientCompletedEX;
		asmxPost("Pet_SellPetFromClient", content, state);
	}

    #endregion

    /// <summary>
    /// Runs on a thread-pool thread when the wait registered in asmxPost ends. timedOut is true
    /// only when the response had not completed within Const.Service_TimeOut. Abort then makes
    /// EndGetResponse throw a WebException with status RequestCanceled, which HandleError treats as
    /// a timeout. If the response finished first, the wait handle is already signalled, timedOut is
    /// false, and nothing happens.
    /// </summary>
    private static void TimeoutCallback(object state, bool timedOut)
    {
        if (timedOut)
        {
            // The object registered is state.request of that attempt. Anything that is not an
            // HttpWebRequest casts to null and is ignored.
            HttpWebRequest request = state as HttpWebRequest;
            if (request != null)
            {
                request.Abort();
            }
        }
    }

	/// <summary>
	/// Reports Failure before checking for duplicates, so every failed attempt is reported. Only
	/// the first parked call per method name is kept. For example, if two Friend_GiveEnergy calls
	/// with different iTargetID_ both fail, only the first body and reqState are resent, and the
	/// second call's handlers never hear back.
	/// </summary>
	private void addRetryQueue(string methodName ,string content , reqState state)
	{
		state.SetFailure();
		for( int i=0;i<RetryQueue.Count;i++ )
		{
			// The comparison is by method name only; the body and userState play no part.
			if(RetryQueue[i].MethodName == methodName )	return;
		}
		RetryData rdata = new RetryData();
		rdata.MethodName = methodName;
		rdata.Content = content;
		rdata.state = state;
		RetryQueue.Add(rdata);
	}
	
	/// <summary>
	/// Sends one attempt for state and returns without waiting for the reply. It is called by every
	/// AsyncEX method, by HandleError for immediate resends and by checkRetryData. Building the
	/// URI, setting headers and writing the body happen synchronously on the calling thread; only
	/// the response is awaited asynchronously.
	/// </summary>
	protected void asmxPost(string methodName, string content , reqState state) {
		try
		{
			// Set before StartSendProtocol, which looks up the AID by this name.
			state.methodName = methodName;
			//準備發送請求用的封包
			state.StartSendProtocol();
			// Url is joined with a literal "/". For example, a base ending in "/Svc" and the
			// method EndBattle give ".../Svc/EndBattle".
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url + "/" + methodName);
			req.AllowAutoRedirect = true;
			// Sends the body straight after the headers instead of waiting for an interim 100
			// Continue reply, which saves a round trip per call.
			req.ServicePoint.Expect100Continue = false;
			req.Method = "POST";
			// ContentLength must equal the number of bytes written below. The ASCII encoder gives
			// one byte per character, so the length equals the content's character count.
			byte[] bytes = System.Text.Encoding.ASCII.GetBytes(content);
			req.ContentLength = bytes.Length;
			// The reply is expected as JSON with a "d" member, which the response callback reads.
			req.ContentType = "application/json; charset=utf-8";
			// GetRequestStream opens the connection, so an unreachable host or a bad URI fails
			// here, inside the try, and ends in the -1005 branch.
			Stream s = req.GetRequestStream();
			s.Write(bytes, 0, bytes.Length);
			s.Close();
			// Stored only after the body is fully written. If setup fails, state.request keeps
			// whatever an earlier attempt left there, or null, and the code below is never
			// reached.
			state.request = req;
		}
		catch(Exception)
		{
			// A setup failure parks the call and reports -1005 at once. No timeout is registered
			// and RetryMap is not touched, so this path never triggers an immediate resend.
			addRetryQueue( methodName , content , state );
			NetworkCompleteFunction.Instance.CheckErrorCodeType (-1005 , "No Network!!" , state.methodName);
            return;
		}
		// state is passed as AsyncState and read back inside the callback. The lambda also
		// captures methodName and content so that HandleError can resend or park exactly this
		// body.
		IAsyncResult cResult = state.request.BeginGetResponse(new AsyncCallback((cAsyncResult) => {
        	string result = string.Empty;	
        	//取得回應的字串
            reqState myState = (reqState)cAsyncResult.AsyncState;            
            try
            {
				// Status codes of 400 and above make EndGetResponse throw a WebException, so the
				// check below only separates 200 from other non-error statuses.
				HttpWebResponse response = (HttpWebResponse)myState.request.EndGetResponse(cAsyncResult);                
                if (null != response && response.StatusCode == HttpStatusCode.OK)
                {
					StreamReader resStream = new StreamReader(response.GetResponseStream());
                    result = resStream.ReadToEnd();
					resStream.Close();

					// If the reply is not a JSON object, jsonResult is null, and a missing "d"
					// throws KeyNotFoundException. Either way the call ends in HandleError with
					// code -1002.
					var jsonResult = Json.Deserialize(result) as Dictionary<string, object>;
					// The handlers run on the response callback thread. An exception thrown inside
					// a handler is caught below and reported as -1002, even though Finish has
					// already been reported.
					myState.finishcallback(0, jsonResult["d"]);
				}
				else
				{
					// A non-200 status that does not throw leads to neither a handler call nor an
					// error report. The caller hears nothing, yet the counter is still reset
					// below.
					Debug.LogError("http get response error!");
				}

				response.Close();

				// Any response read without an exception resets the method's counter. This ends
				// both the escalation of repeated timeouts and the run of immediate resends.
				RetryMap[methodName] = 0;

			}
            catch(Exception err)
			{
				Debug.LogError("web error!");
				// Runs on the same callback thread. Any resend that HandleError makes therefore
				// does its synchronous setup there.
				HandleError(err , myState , methodName , content);
			} 			
        }), state);
		// Registered once per attempt with executeOnlyOnce set, so each wait fires at most one
		// TimeoutCallback. The request passed is this attempt's, so an abort cannot hit a later
		// resend.
		ThreadPool.RegisterWaitForSingleObject(cResult.AsyncWaitHandle, new WaitOrTimerCallback(TimeoutCallback), state.request, Const.Service_TimeOut, true);
	}


    /// <summary>
    /// Turns a failed attempt into one error code for NetworkCompleteFunction. A timeout gives
    /// -1004, or 1 when it is the second in a row. A readable error reply gives its own code, or
    /// -1001 when that code is 0. An unreadable reply gives -1003 after the resends run out, and
    /// anything that is not a WebException gives -1002. Every path ends in exactly one
    /// CheckErrorCodeType call, except the branch that resends immediately.
    /// </summary>
    private void HandleError(Exception cErr ,reqState state , string methodName , string content)
    {
        int errorCode = 0;
        string message = string.Empty;

			// state.methodName equals the methodName argument here, because asmxPost set it for
			// this attempt.
			Debug.LogError("error method:"+state.methodName);

        if (cErr is WebException)
        {
            WebException err = cErr as WebException;
            // RequestCanceled is the status that Abort in TimeoutCallback produces, so this branch
            // handles timeouts.
            if (err.Status == WebExceptionStatus.RequestCanceled) 
            {
				Debug.LogError("web error RequestCanceled");
				// Parked in both outcomes below, so checkRetryData can still resend the call even
				// after code 1 is reported.
				addRetryQueue( methodName , content , state );
				if(!RetryMap.ContainsKey(methodName)){
					RetryMap[methodName] = 0;	
				}
				// Trace: the first timeout takes the count from 0 to 1 and reports -1004; a second
				// one in a row takes it to 2, resets it and reports 1; a third starts over at
				// -1004. The counter is shared with the unreadable-reply branch, so after two
				// immediate resends a single timeout already reports 1.
				RetryMap[methodName]++;
				if(RetryMap[methodName] > 1 )
				{
					RetryMap[methodName] = 0;
					errorCode = 1;
					message = cErr.Message;
				}
				else
				{
					errorCode = -1004;
					message = cErr.Message;
				}
            }
            else
            {
            	// err.Response is null for failures that never got a reply, such as a refused
            	// connection. Calling GetResponseStream on it then throws and lands in the catch
            	// below as -1003.
            	try {
					StreamReader resStream = new StreamReader(err.Response.GetResponseStream());
					var result = resStream.ReadToEnd();	
            	
					// Adds the raw error body to BugReport.listLogMsg at CRITICAL priority before
					// trying to parse it, so it is kept even when parsing fails.
					BugReport.listLogMsg.Add(string.Format("[WebException][Default][{0}]:{1}", LogPriority.CRITICAL, result));

					Debug.Log("Error Source String:" + result);
					resStream.Close();

					// Expects an outer object whose "Message" is itself JSON text holding
					// "Message" and "ErrorCode". ErrorCode must be a string such as "12". A
					// numeric 12 makes the as-cast null, int.Parse(null) throws, and the catch
					// takes over.
					var resJson = Json.Deserialize(result) as Dictionary<string, object>;
					var JsonMessage = resJson["Message"] as string;
					var MessageJson = Json.Deserialize(JsonMessage) as Dictionary<string, object>;
					message = MessageJson["Message"] as string;
					errorCode = int.Parse(MessageJson["ErrorCode"] as string);
            	}
				catch{
						// Any failure while reading or parsing the body lands here. message is
						// still empty at this point, so the eventual report carries an empty
						// message.
						errorCode = -1003;
						if(!RetryMap.ContainsKey(methodName)){
							RetryMap[methodName] = 0;	
						}
						// Trace: counts 0, 1, 2 and 3 each allow a resend, so four resends happen.
						// The fifth failure in a row, at count 4, resets the counter and reports
						// -1003. Each resend reuses the original body with its old session values,
						// unlike checkRetryData.
						if( RetryMap[methodName] <= 3 )
						{
							RetryMap[methodName]++;
							// The resend starts on this callback thread and gets its own timeout
							// registration; its failures come back through this method.
							asmxPost(methodName , content,state);
						}
						else
						{
							RetryMap[methodName] = 0;
							NetworkCompleteFunction.Instance.CheckErrorCodeType (errorCode , message , state.methodName);
						}
						// The log entry masks sessionKey and OTP via getLogContent. It is written
						// for both the resend and the final-report branch.
						BugReport.listLogMsg.Add(string.Format("NetWorkError MethodName = {0} , content = {1}", methodName , getLogContent(content)));
						return;
				}

                // A parsed ErrorCode of 0 would read as success to the error handler, so it is
                // replaced by -1001.
                if (errorCode == 0)
                {
                    errorCode = -1001;
                }

                // Only an empty message falls back to the exception text. A null inner Message is
                // passed on as null.
                if (message == string.Empty)
                {
                    message = cErr.Message;
                }
            }
        }
        else
        {
            // Covers everything that is not a WebException, such as a JSON or key error in the
            // success branch or an exception thrown by a handler.
            errorCode = -1002;
            message = cErr.Message;
        }

			Debug.LogError("errCode:"+errorCode);
			Debug.LogError("message:"+message);
			Debug.LogError("error: "+cErr);
		// This is the single report for every path that reaches the end. The caller's CompletedEX
		// handlers are not called on any error path.
		NetworkCompleteFunction.Instance.CheckErrorCodeType(errorCode,message, state.methodName);
    }

	/// <summary>
	/// Every value in args is already a string, so each field is sent as a JSON string. For
	/// example, an int 7 is sent as "7", not 7.
	/// </summary>
	protected string getContent(Dictionary<string, string> args)
	{
		return Json.Serialize(args);
	}

	/// <summary>
	/// Returns an empty string when content is not a JSON object. Keys absent from the body stay
	/// absent, so bodies without session fields are logged unchanged apart from re-serialization.
	/// </summary>
	private string getLogContent(string content)
	{
		var logDic = Json.Deserialize(content) as Dictionary<string, object>;
		if (logDic == null) return string.Empty;
		if (logDic.ContainsKey("sessionKey")) logDic["sessionKey"] = "***";
		if (logDic.ContainsKey("OTP")) logDic["OTP"] = "***";
		return Json.Serialize(logDic);
	}

	/// <summary>
	/// Sends each parked call once more with the session values currently in WebServices.Instance.
	/// It reuses the stored reqState, so the original handlers and userState receive the reply.
	/// Nothing in this class calls it, so the owner has to decide when parked calls go out again.
	/// RetryMap is left as it is.
	/// </summary>
	public void checkRetryData()
	{
		if( RetryQueue.Count == 0 ) return;

		// The queue is swapped out before resending, so a resend that fails again at once is
		// queued anew for the next call.
		List<RetryData> pending = RetryQueue;
		RetryQueue = new List<RetryData>();
		for( int i = 0 ; i < pending.Count;i++ )
		{
			// The logged body has sessionKey and OTP masked; the real values are written in the
			// next lines.
			Debug.Log("RetryQueue Content = "+ getLogContent(pending[i].Content));
			var tmpDic = Json.Deserialize(pending[i].Content) as Dictionary<string , object>;
			// Assigning through the indexer adds the key when it is missing. Parked calls of
			// methods that take no session, such as BBToGetFriend, are therefore resent with
			// sessionKey and OTP added to their body.
			tmpDic["sessionKey"] = WebServices.Instance.sessionKey;
			tmpDic["OTP"] = WebServices.Instance.OTP;
			var retryContent = Json.Serialize(tmpDic);
			// A resend that fails during setup or times out is parked through addRetryQueue into
			// the new list, so it waits for the next checkRetryData call.
			asmxPost( pending[i].MethodName , retryContent , pending[i].state );
		}	
	}
}
