/*
 * Holds the game's shared settings: compile-time constants for file extensions and update tags,
 * and a large set of public static strings, numbers and lists. The strings name events, server
 * calls, saved-record keys and format strings, and the numbers and lists size teams, pages and
 * layouts. Almost everything is read through the type itself with no instance. The static fields
 * are ordinary mutable fields, so a write anywhere is seen by every later reader. The only
 * instance path is the private constructor, which creates the static m_ConstMap dictionary, and
 * GetConst, which looks names up in that dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derives from Singleton&lt;Const&gt; but has a private constructor, so `new Const()` compiles
/// only inside this class; every member except GetConst is static and needs no instance.
/// </summary>
public class Const: Singleton<Const>
{
    /// <summary>
    /// The const members, from here through ShowMsg, are copied into calling code at compile time,
    /// so changing one means rebuilding its users. They are also the only members here usable as
    /// switch case labels. Each postfix includes its leading dot, so "hero" + FileType_Text_Postfix
    /// gives "hero.txt".
    /// </summary>
    public const string FileType_Asset_Bundle_Postfix = ".unity3D";
    public const string FileType_Text_Postfix = ".txt"; 
    public const string FileType_Bytes_Bundle_Postfix = ".bytes"; 
    public const string FileType_Texture_Postfix = ".texture"; 
    public const string FileType_Movie_Postfix = ".movie"; 

    public const string Update_Player_Attr = "PlayerAttr";
    public const string Update_Player_Energy = "Energy";

    public const string Update_Backpuack = "Backpack";
    public const string Update_Install_Push = "InstallPush";

    public const string Update_Friend_List = "FriendList";
    public const string Update_Freind_Req = "FriendReq";
    public const string Update_Gift = "UpdateGift";
    public const string Update_FriendValue = "FriendValue";
    public const string Player_UpdateCRC = "Player_UpdateCRC";
    public const string Player_Update_PKValue = "Player_Update_PKValue";

    public const string ClientActionList = "ClientActionList";

    public const string ShowMsg = "ShowMsg";

    /// <summary>
    /// From here on the strings are static fields rather than const. They can be reassigned at run
    /// time, and because they are shared, a reassignment changes the value for every later reader.
    /// Most values equal their field names, but some differ, and any string comparison sees the
    /// value.
    /// </summary>
    public static string Event_Equit_Change = "Event_Equit_Change";
    public static string Event_SP_End = "Event_SP_End";
    public static string Event_KB_End = "Event_KB_End";
    public static string Event_DA_End = "Event_DA_End";
    public static string Event_SP_Start = "Event_SP_Start";
    public static string Event_KB_Start = "Event_KB_Start";
    public static string Event_DA_Start = "Event_DA_Start";
    public static string Event_Relive = "Event_Relive";
    public static int AddMassBuffID = 1;
    public static int AddMassBuffID2 = 4;

    public static string Event_NPC_KILL = "Event_NPC_KILL";

    public static string Event_NPC_Enemy_Pass = "Event_NPC_Enemy_Pass";
    public static string Event_NPC_Add_Buff = "Event_NPC_Add_Buff";
    public static string Event_NPC_ChangeAttr = "Event_NPC_ChangeAttr";

    public static string Event_Start_Main = "Event_Start_Main";
    public static string m_strEvent_BKMusic_Switch = "Event_BKMusic_Switch";

    public static string Event_ClientSaveFile_SetString = "Event_ClientSaveFile_SetString";

    public static string Event_Center_Msg = "Event_Center_Msg";

    /// <summary>
    /// A display string rather than an event key, with no format placeholders, placed beside
    /// Event_Center_Msg.
    /// </summary>
    public static string Default_Center_Msg = "此功能尚未開放";


    /// <summary>
    /// Name-to-field table read by GetConst. It is static but assigned by the instance constructor,
    /// so it is null until the first Const instance exists.
    /// </summary>
    private static Dictionary<string, CConstField> m_ConstMap;

    //  ui
    public static string Event_Open_UI_Group = "Event_Open_UI_Group";
    public static string Event_Disable_Button_Group = "Event_Disable_Button_Group";
    public static string Event_Disable_Button_Register = "Event_Disable_Button_Register";
    public static string Event_Change_Team = "Event_Change_Team";
    public static string Event_UI_Click_Event = "Event_UI_Click_Event";
    public static string m_strEvent_Close_GMBullitin = "Event_Close_GMBullitin";
    public static string m_strEvent_Close_Pet_Card = "Event_Close_Pet_Card";
    public static string Event_Disable_Image_Button_Group = "Event_Disable_Image_Button_Group";

    //  Friend List
    public static string m_strMsg_FriendLV = "[FFFF00]LV : {0}[-]";
    /// <summary>
    /// The three leading spaces are part of the output, so 3 gives "   3" followed by the suffix
    /// text.
    /// </summary>
    public static string m_strMsg_Last_Login = "   {0} 天前";
    /// <summary>
    /// Two placeholders filled in order, so 5 and 50 give "5/50".
    /// </summary>
    public static string m_strMsg_FriendCount = "{0}/{1}";
    public static string m_strEvent_CallBack_UpdateUI = "Event_CallBack_UpdateUI";
    /// <summary>
    /// One placeholder, filled by string.Format in the middle of the address; the argument is
    /// inserted exactly as given, with no escaping.
    /// </summary>
    public static string m_strFacebookFacePicURL = "http://graph.facebook.com/{0}/picture";
    /// <summary>
    /// At 8 per page, 20 entries need ceil(20 / 8) = 3 pages, with 4 on the last.
    /// </summary>
    public static int m_iFriendNumberPerPage = 8;


    /// <summary>
    /// {0:00} pads to at least two digits: 3 gives "Fake_FrinedList_03", 12 gives
    /// "Fake_FrinedList_12", and 123 keeps all three digits.
    /// </summary>
    public static string FakeFriendListName = "Fake_FrinedList_{0:00}";

    public static string Event_Device_Input = "Event_Device_Input";

    public static string Event_Game_Logout = "Event_Game_Logout";
    public static string Event_Game_Retry_Login = "Event_Game_Retry_Login";
    /// <summary>
    /// PK成功
    /// </summary>
    public static string Event_PK_StartComplete = "Event_PK_StartComplete";
    /// <summary>
    /// PK失敗
    /// </summary>
    public static string Event_PK_StartFaild = "Event_PK_StartFaild";

    public static string Event_Network_Error = "Event_Network_Error";
    public static string Event_Network_Retry_Three_Time = "Event_Network_Retry_Three_Time";
    public static string Event_Receive_NetWork = "Event_Receive_NetWork";

    public static int Max_Happy_RotateTime_Second = 3;

    //  GameTower
    public static string Event_GameTower_Change = "Event_GameTower_Change";

    public static string Event_Send_Server_Info = "Event_Send_Server_Info";
    public static string Event_Exchange_Finish = "Event_Exchange_Finish";

    /// <summary>
    /// 在ExchangeCodeUpdate的資料更新完成後發出的callback
    /// </summary>
    public static string Event_Exchange_Info_Updated = "Event_Exchange_Info_Updated";

    public static string Event_Checked_Create_Role = "Event_Checked_Create_Role";
	//伺服器等待時間
	public static int Service_TimeOut = 15000;

    public static string PK_BillBoard = "PK_BillBoard";
    public static string PK_BillBoard_TimeStamp = "PK_BillBoard_TimeStamp";
    public static string RevengeMail_LastPKTime = "RevengeMail_LastPKTime";
    public static string Event_PKData_Ready = "Event_PKData_Ready";
    public static string Event_RevengeData_Ready = "Event_RevengeData_Ready";
	
	public static string AchievementGift_Fail = "AchievementGift_Fail";
    public static string AchievementGift_Success = "AchievementGift_Success";
    public static string Event_GetAchievementComplete = "Event_GetAchievementComplete";

    public static string Event_Load_Single_File = "Event_Load_Single_File";
    public static string Event_Load_File_List = "Event_Load_File_List";

    /// <summary>
    /// Keys for stored records, not events; their values drop the m_str prefix, so
    /// m_strRecord_FBIDList holds "Record_FBIDList".
    /// </summary>
    public static string m_strRecord_RecommandIndex = "Record_RecommandIndex";
    public static string m_strRecord_FBFriendMap = "Record_FBFriendMap";
    public static string m_strRecord_FBIDList = "Record_FBIDList";






    public static string Event_ComposeType_Change = "Event_ComposeType_Change";
    public static int Equip_Compare_End_Position = 815;

    //  new player
    public static string Event_Play_Mode_Select = "Play_Mode_Select";

    //  compose
    public static string Event_Compose_Change = "Event_Compose_Change";
    public static string m_strEvent_Compose_Select = "Event_Compose_Select";
    public static int MaxCompositeNum = 3;
    public static float Item_Addition = 1.5f;
    public static string Event_NewPlayer = "Event_NewPlayer";
    public static float PressTime = 0.5f;

    //  evolution
    public static int MaxEvolutionNum = 5;

    public static int Friend_Selected_Number = 10;

    /// <summary>
    /// Holds "CheckCreateRole", without the Event_ prefix. This is a different value from
    /// Event_Checked_Create_Role's, so the two are separate keys despite their similar names.
    /// </summary>
    public static string Event_Check_Create_Role = "CheckCreateRole";

    public static string Event_EquipItem_Change = "Event_EquipItem_Change";

    //  team ui
    public static string Event_Update_Pet_Num = "Event_Update_Pet_Num";

    //  UIButtonMessage
    public static string Event_Close_InfoMsgBox = "Close_MsgBox_Click";

    public static int Max_Star_Num = 10;

    public static string Event_Open_SkillPage = "Event_Open_SkillPage";

    public static float Dark_Color = 0.075f;

    /// <summary>
    /// Team sizing counts. Pet_In_Team_Number plus Item_In_Team_Number is 3 + 2 = 5, the same as
    /// Team_Number, and Pet_In_UsedTeam_Number is one more than Pet_In_Team_Number.
    /// </summary>
    public static int Team_Number = 5;
    public static int Pet_In_Team_Number = 3;
    public static int Item_In_Team_Number = 2;
    public static int Pet_In_UsedTeam_Number = 4;
    public static int Pet_Element_Number = 4;

    public static string Event_Change_Leader = "Change_Leader";

    public static string Event_Update_Equip = "Event_Update_Equip";

    public static string Event_Open_Introduction = "Event_Open_Introduction";

    public static string Event_Is_InBattle = "Event_Is_InBattle";

    public static string Event_UpdatePetUnit = "Event_UpdatePetUnit";
    public static string Event_RemovePetUnit = "Event_RemovePetUnit";

    public static string Event_UpdateEvolutionInfo = "Event_UpdateEvolutionInfo";
    public static string Event_UpdateComposeInfo = "Event_UpdateComposeInfo";
    public static string TeamComposeList = "TeamComposeList";

    public static string Event_ShowInfo_MsgBox = "ShowInfo_MsgBox_Click";

    /// <summary>
    /// Holds "Member_Change_Click", just as Event_ShowInfo_MsgBox holds "ShowInfo_MsgBox_Click". A
    /// lookup by the field-name text would not match either one.
    /// </summary>
    public static string Event_Change_Member = "Member_Change_Click";
    public static string m_strEvent_Show_Useful_Compose = "Event_Show_Useful_Compose";

    public static int Friend_Rank_Num = 6;


    public static string Event_Next_Step = "Next_Step";
    public static string Event_To_Step = "To_Step";

    public static string Event_Update_UsingTeam = "Event_Update_UsingTeam";
	
    /// <summary>
    /// Four entries, the same count as Pet_In_UsedTeam_Number, with steps of 213, 214 and 213
    /// between neighbours. Index 4 or higher throws ArgumentOutOfRangeException. It is one shared
    /// list instance, so an Add through it is seen by every reader.
    /// </summary>
    public static List<int> Pet_Position = new List<int>() { 260, 47, -167, -380 };

    public static float RepositionSpeed = 10;

    public static int Y_Position = -330;

    public static string Event_Download_Done = "Event_Download_Done";
    public static string Event_Tempo_Change = "Event_Tempo_Change";
    public static string Event_Game_Start_Reset = "Event_Game_Start_Reset";

    public static int Stage_Friend_Number = 4;
    public static string Event_Open_Message_Choice_Res = "Event_Open_Message_Choice_Res";
    public static string Event_Open_Message_Choice_Res_No = "Event_Open_Message_Choice_Res_No";
    public static string m_strEvent_BackPack_Update_Number = "Event_BackPack_Update_Number";

    public static string m_strEvent_EvoSlot_Click = "Event_EvoSlot_Click";
    public static string m_strEvent_EvoSlot_Click_ClearOblation = "Event_EvoSlot_Click_ClearOblation";
    public static string m_strEvent_EvoSlot_Click_ClearEquiping = "Event_EvoSlot_Click_ClearEquiping";
    public static string m_strEvent_Evo_Complete_Res = "Event_Evo_Complete_Res";

    /// <summary>
    /// Two placeholders, so 3 and 7 give "強化 : 3 ～ 7".
    /// </summary>
    public static string m_strStrengthInterval = "強化 : {0} ～ {1}";
    public static string m_strEvent_Strength_Faild = "Event_Strength_Faild";

    public static string Event_Server_Updated_EqBackpack = "Event_Server_Updated_EqBackpack";
    public static string Event_Server_Updated_ItemBackpack = "Event_Server_Updated_ItemBackpack";

    public static int m_iNeedMillStoneNumber = 1;

    public static string Event_ClearDescUI_Cache = "Event_ClearDescUI_Cache";

    public static string m_strEvent_Update_Eq_Backpack_Size = "Event_Update_Eq_Backpack_Size";
    public static string m_strEvent_Slot_LockSelf = "Event_Slot_LockSelf";

    public static string m_strEvent_Update_Item_Backpack_Size = "Event_Update_Item_Backpack_Size";

    public static string BroadCastClientData = "BroadCastClientData";

    public static string BroadCastGMClientData = "BroadCastGMClientData";

    public static string SaveBroadCastClientData = "SaveBroadCastClientData";

    public static string m_strSendFriendValueTimeStamp = "SendFriendValueTimeStamp";

    public static string Event_Get_Friend_Stage_Data = "Event_Get_Friend_Stage_Data";

    /// <summary>
    /// Per-argument key format: string.Format(m_strFriendUsedTimeStamp, 42) yields
    /// "FriendUsedTimeStamp42", so each argument gets its own key.
    /// </summary>
    public static string m_strFriendUsedTimeStamp = "FriendUsedTimeStamp{0}";

    public static string m_strEvent_RecountPushEnergy = "Event_RecountPushEnergy";

    public static string m_strEvent_Update_FBRecommendUI = "Event_Update_FBRecommendUI";

    //GMMsg
    public static string Event_Show_GMMsg = "Event_Show_GMMsg";
    public static string Spacial_Bulletin = "Spacial_Bulletin";

    public static string m_strSwitch_On_Spite = "Common_Friend_ButtonHandsel";
    public static string m_strSwitch_Off_Spite = "Common_Friend_ButtonNo";

    public static string m_strAudioSetting = "Battle_SettingAudio";
    public static string m_strMusicSetting = "Battle_SettingMusic";
    public static string m_strHintSetting = "Battle_Hint";
    public static string m_strBkMusicSetting = "Background_Music";

    /// <summary>
    /// Each entry is two integers joined by a colon, and splitting "10:20000" on ':' gives "10" and
    /// "20000". The right-hand value per unit rises from 2000 in the first entry to 3000 in the
    /// last (300000 / 100).
    /// </summary>
    public static List<string> listGemToMoney = new List<string>()
        {
            "10:20000",
            "50:120000",
            "100:300000",
        };

    public static string Event_Recieve_Done = "Event_Recieve_Done";

    /// <summary>
    /// One placeholder, so 50 gives "己購買 50 寶石".
    /// </summary>
    public static string Buy_Gem_Success_String = "己購買 {0} 寶石";

    /// <summary>
    /// Pet收集冊最大收集size
    /// </summary>
    public static int MaxCollectSize = 32;



    /// <summary>
    /// 客戶端操作紀錄
    /// </summary>
    public static string Pet_Collection_Client_Save_Tag = "PetCollection";


    public static string m_strEvent_SetToolTip = "Event_SetToolTip";
    public static string m_strEvent_CloseToolTip = "Event_CloseToolTip";
    public static string m_strEvent_Show_Pet_Card = "Event_Show_Pet_Card";

    public static string Event_Rotate_Start = "Event_Rotate_Start";
    public static string Event_Rotate_End = "Event_Rotate_End";


    public static string Event_Set_Level = "Event_Set_Level";
    public static string Event_Set_PlayerName = "Event_Set_PlayerName";
    public static string Event_Set_RecoverTime = "Event_Set_RecoverTime";
    public static string Event_Set_GameMoney = "Event_Set_GameMoney";
    public static string Event_Set_Coin_Money = "Event_Set_Coin_Money";
    public static string Event_Set_Exp = "Event_Set_Exp";
    public static string Event_Set_Energy = "Event_Set_Energy";

    public static string m_strEvent_PlayMusic_AnyWhere = "Event_PlayMusic_AnyWhere";

    /// <summary>
    /// The d2 format pads integers to two digits, so 5 and 7 give "05:07". A non-integer argument
    /// such as a float makes string.Format throw FormatException.
    /// </summary>
    public static string UI_Recover_Countdown = "{0:d2}:{1:d2}";
    /// <summary>
    /// The f2 format fixes two decimals, so 42.5 gives "EXP42.50%"; the % here is a literal
    /// character and does not scale the value.
    /// </summary>
    public static string UI_Exp_Percentage = "EXP{0:f2}%";
    /// <summary>
    /// The plain d format does no padding, so 30 and 120 give "30/120"; as with
    /// UI_Recover_Countdown, the arguments must be integers.
    /// </summary>
    public static string UI_Energy_Status = "{0:d}/{1:d}";


    public static string Event_UpdateItemDesc = "Event_UpdateItemDesc";
    public static string Event_Open_Tip = "Event_Open_Tip";
    public static string Event_Close_Tip = "Event_Close_Tip";

    public static string Event_Open_SystemMsg_Choice_Res = "Event_Open_SystemMsg_Choice_Res";

    public static string m_strEvent_Open_SystemMsg_Choice = "Event_Open_SystemMsg_Choice";
    public static string m_strEvent_Open_SystemMsg = "Event_Open_SystemMsg";

    public static string m_strEvent_Open_Editor_SystemMsg_Choice="Event_Open_Editor_SystemMsg_Choice";
    public static string m_strEvent_Open_Editor_SystemMsg_Choice_Res = "Event_Open_Editor_SystemMsg_Choice_Res";

    public static string Event_Clear_UI_Group = "Event_Clear_UI_Group";

    //  Sub Lv
    public static List<int> Equip_ResetSub_Gem = new List<int>(){
        0, 0, 20, 30, 50, 70, 90, 110, 130, 150,
    };

    /// <summary>
    /// Eleven entries, where entry i equals 100 × i for indices 0 through 10. Index 5 gives 500,
    /// and index 11 throws ArgumentOutOfRangeException.
    /// </summary>
    public static List<int> Pet_Reset_Skill = new List<int>(){
        0,     100,    200,    300,    400,    500,     600,    700,     800,     900,     1000,
    };

    //login
    public static string Login_Net_GetPlayerAttr = "Net_GetPlayerAttr";

    public static string Login_GetAllGiftFromServer = "GetAllGiftFromServer";

    public static string Login_Net_QueryIntallPush = "Net_QueryIntallPush";

    public static string Login_GetGMFromServer = "GetGMFromServer";
    public static string Login_GetAllGMFromServer = "GetAllGMFromServer";

    public static string Login_Net_GetAllPetInfo = "Net_GetAllPetInfo";

    public static string Login_Friend_GetMaxOutPoseFromServer = "Friend_GetMaxOutPoseFromServer";

    public static string Login_GetFriendListFromServer = "GetFriendListFromServer";
    public static string Login_GetOtherPlayerFromServer = "GetOtherPlayerFromServer";
    public static string Login_GetAddFriendReqFromServer = "GetAddFriendReqFromServer";

    /// <summary>
    /// 取得GameTower的礼物信息
    /// </summary>
    public static string Login_Player_GetGameTowerGiftFromServer = "Player_GetGameTowerGiftFromServer";
    public static string Login_Friend_GetParentStage = "Friend_GetParentStage";

    public static string Login_GetFriendListFromServer_New = "GetFriendListFromServer_New";
    /// <summary>
    /// Most Login_ fields drop that prefix from their values, such as "GetAllGiftFromServer", but
    /// this one keeps it, so its value is "Login_GetFriendDetailInfo".
    /// </summary>
    public static string Login_GetFriendDetailInfo = "Login_GetFriendDetailInfo";

    public static string UpdateBackpack = "UpdateBackpack";
    public static string UpdateItemBackpack = "UpdateItemBackpack";
    public static string UpdateEquipBackpack = "UpdateEquipBackpack";

    public static string Net_SynFriendValue = "Net_SynFriendValue";

    public static string Net_SyncServerEnergy = "Net_SyncServerEnergy";

    public static string Net_SynGemNumber = "Net_SynGemNumber";

    public static string Net_SendEndBattle = "Net_SendEndBattle";

    public static string Net_SyncPKPoint = "Net_SyncPKPoint";

    public static string CloseLoadingUI = "CloseLoadingUI";

    public static string checkRetryData = "checkRetryData";

    /// <summary>
    /// These values drop the NetPK_ prefix, such as "GetChallengeData", while NetPK_Start and
    /// NetPK_End below hold "Net_PK_Start" and "Net_PK_End".
    /// </summary>
    public static string NetPK_GetChallengeData = "GetChallengeData";
    public static string NetPK_GetSelfPKData = "GetSelfPKData";
    public static string NetPK_GetGlobalBillBoard = "GetGlobalBillBoard";
    public static string NetPK_GetRevengeData = "GetRevengeData";
	
	public static string Net_GetAchievement = "Net_GetAchievement";
    public static string Net_GetAccountTeamInfo = "Net_GetAccountTeamInfo";

    public static string NetPK_Start = "Net_PK_Start";
    public static string NetPK_End = "Net_PK_End";

    public static string BoardCast_GetMsgID = "BoardCast_GetMsgID";
    public static string BoardCast_GetGMMsgID = "BoardCast_GetGMMsgID";
    public static string BoardCast_GetMsgListByIDList = "BoardCast_GetMsgListByIDList";
    public static string BoardCast_GetGMMsgListByIDList = "BoardCast_GetGMMsgListByIDList";


    /// <summary>
    /// PK想排除的對戰者白名單
    /// </summary>
    public static List<int> PKSelfWhiteList = new List<int>() { };


    /// <summary>
    /// Private, so only code inside Const can construct it; its one job is creating m_ConstMap.
    /// </summary>
    private Const()
    {
        // Assigns the static map from an instance constructor, so every new instance replaces the
        // shared dictionary with an empty one and drops what was stored before.
        m_ConstMap = new Dictionary<string, CConstField>();
    }

    

    /// <summary>
    /// Returns the CConstField stored under name, or null when the name is absent, instead of
    /// letting the indexer throw KeyNotFoundException. Because this is an instance method and the
    /// constructor sets the map, the map is never null here. A null name makes ContainsKey throw
    /// ArgumentNullException.
    /// </summary>
    public CConstField GetConst(string name)
    {
        if (m_ConstMap.ContainsKey(name))
        {
            return m_ConstMap[name];
        }

        // Null means "not found", so callers must check the result before using it.
        return null;
    }

   
}
