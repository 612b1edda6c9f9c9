/*
 * Drives one sub-stage entry in the stage list: setters fill its labels, image, energy, money and
 * wave count, greying text when enableTxt is false, and SetNumberID loads friends' avatars into
 * the Friend child textures. Avatar downloads run one after another, each completion filling its
 * slot and requesting the next friend with an icon URL. A click stores the stage in
 * ProcessingInfo, then checks money, energy and backpack space in turn, opening a purchase choice
 * for the first shortfall, and only if all pass changes page. Declined energy purchases are
 * answered in ReceiveChoice through the event system.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SonStageBtn : MonoBehaviour {

	public GameObject stateLab;
	public GameObject nameLab;
	public GameObject nameLab1;
	
	public GameObject money;
	public GameObject MainImg;

	public string sceneName;
	public GameObject EnergyLab;
	public GameObject EnemyNumbLab;
	public GameObject disActiveLabel;
	public GameObject Stage_Award;
	
	private List<UITexture> FriendList;
	private List<FriendData> FriendDataList;
	public bool enableTxt = true;
	/// <summary>
	/// Stage ID used to fetch friends, stored in ProcessingInfo.SceneID and used as the row for
	/// table lookups on click.
	/// </summary>
	int numblerID;
	/// <summary>
	/// Stage kind from SetType: 1 takes the activity table, skips avatars and may open a link;
	/// other values use the normal stage table.
	/// </summary>
	int type;
	/// <summary>
	/// Registration ID returned in Awake, needed to cancel the handler in OnDestroy.
	/// </summary>
	int EventChoiceResID = 0;
	
	void OnDestroy()
	{
		// Releases the choice-reply registration made in Awake, by its ID, before references are
		// dropped.
		Singleton<EventSystemMgr>.instance().CancelEvent(EventChoiceResID);
		stateLab = null;
		nameLab = null;
		nameLab1 = null;
		MainImg = null;
		sceneName = null;
		EnergyLab = null;
		EnemyNumbLab = null;
		disActiveLabel = null;
		FriendDataList = null;
		
		money = null;
		if(FriendList != null)
		{
			for(int i = 0; i < FriendList.Count; i++)
			{
				FriendList[i] = null;
			}
			
		}
		FriendList = null;
	}
	void Awake()
	{
		EventChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res,ReceiveChoice);
	}
	/// <summary>
	/// Handles replies to choice dialogs: args hold the action key, the yes/no result and the
	/// dialog's own argument array, in that order, and the casts throw if the shape differs.
	/// Declining the energy purchase offered in OnClick opens a second choice keyed
	/// Go_To_Friends_Recommander; accepting that one raises the RecommandFriendEnable UI click
	/// event.
	/// </summary>
	void ReceiveChoice(string eventName,params object[] args)
	{
		string actionKey = (string)args[0];
		bool result = (bool)args[1];
		object[] sysMsgArgs = (object[])args[2];
		
		if(actionKey =="BuyEnerge" && result == false)
		{
			
			string msg = string.Format(StringMap.instance().Get("Msg_Go_To_Friends_Recommander"));
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,msg,"Go_To_Friends_Recommander");
			
		}
		else if (actionKey =="Go_To_Friends_Recommander" && result == true)
		{
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UI_Click_Event,"RecommandFriendEnable");
		}
	}
	
	/// <summary>
	/// SetType must run first, because type 1 returns before any avatar loading. Each child named
	/// Friend0 up to one below Const.Stage_Friend_Number is cleared and hidden, and only slot 0's
	/// FrindBtn toggles the spread layout.
	/// </summary>
	public void SetNumberID(int id)
	{
		numblerID = id;
		FriendList = new List<UITexture>(Const.Stage_Friend_Number);
		for(int i = 0;i < Const.Stage_Friend_Number;++i){
			FriendList.Add(this.transform.FindChild("Friend" + i).GetComponent<UITexture>());
			FriendList[i].mainTexture = null;
			FriendList[i].alpha = 0.0f;
			if(i == 0)
			{
				this.transform.FindChild("Friend" + i).GetComponent<FrindBtn>().SetCallBack(FriendBtnCallBack);
			}
		}
		// Stage_Award
		if(!enableTxt)
		{
			Stage_Award.GetComponent<UISprite>().color = new Color(0.5f,0.5f,0.5f,1.0f);
		}
		else
		{
			Stage_Award.GetComponent<UISprite>().color = Color.white;
		}
		
		if(type == 1)
			return;
		
		// Starts only the first download, for the first friend with a non-empty icon URL, and
		// returns; DownloadPlayerIconCompleted chains the rest. The list index is passed as state
		// so the callback knows its slot.
		FriendDataList = Singleton<FriendDataMgr>.instance().GetMaxOutPoseList(numblerID);
		for(int i = 0; i < FriendDataList.Count; ++i){
			List<string> urlList = new List<string>();
			if(FriendDataList[i].IconURL == string.Empty){
				continue;
			}
			urlList.Add(FriendDataList[i].IconURL);
			DownloadMgr.instance().DownloadRes(urlList,DownloadPlayerIconCompleted,i);
			return;
		}
		
		// Reached only when no friend entry has a non-empty icon URL: the slots are rebuilt and
		// cleared again.
		FriendList = new List<UITexture>(Const.Stage_Friend_Number);
		for(int i = 0;i < Const.Stage_Friend_Number;++i){
			FriendList.Add(this.transform.FindChild("Friend" + i).GetComponent<UITexture>());
			FriendList[i].mainTexture = null;
			FriendList[i].alpha = 0.0f;
		}
		
		FriendDataList = Singleton<FriendDataMgr>.instance().GetMaxOutPoseList(numblerID);
		int findirstTime = 0;
		for(int i = 0; i < FriendDataList.Count; ++i){
			List<string> urlList = new List<string>();
			if(FriendDataList[i].IconURL == string.Empty){
				
				break;
			}
			urlList.Add(FriendDataList[findirstTime].IconURL);
			DownloadMgr.instance().DownloadRes(urlList,DownloadPlayerIconCompleted,findirstTime);
			
			findirstTime += 1;
		}
		
		
		
	}
	
	public void SetType(int numb)
	{
		type = numb;
	}
	
	
	public int GetStageType()
	{
		return type;
	}
	
	
	/// <summary>
	/// userState is the friend list index given at download time. A success fills that slot and
	/// makes it visible; a failure leaves it hidden. Either way the next friend after it with a
	/// non-empty URL is requested, so downloads run one at a time until the list ends. Example:
	/// URLs at indices 0 and 2 with index 1 empty load 0, then 2, then stop.
	/// </summary>
	public void DownloadPlayerIconCompleted(Dictionary<string,object> successPath,List<string> failedPath,object userState)
	{
		
		int index = Convert.ToInt32(userState);
		// Returns early once OnDestroy has cleared the list, so late completions touch no texture.
		if(FriendList == null || FriendList[index] == null){
			return;
		}
		
		if(successPath.ContainsKey(FriendDataList[index].IconURL))
		{
			FriendList[index].alpha = 1.0f;
			FriendList[index].mainTexture = successPath[FriendDataList[index].IconURL] as Texture2D;
		}
		
		for(int i = index + 1; i < FriendDataList.Count; ++i){
			List<string> urlList = new List<string>();
			if(FriendDataList[i].IconURL == string.Empty){
				continue;
			}
			urlList.Add(FriendDataList[i].IconURL);
			DownloadMgr.instance().DownloadRes(urlList,DownloadPlayerIconCompleted,i);
			break;
		}
		
	}
	
	/// <summary>
	/// Called by slot 0's FrindBtn with its toggled state. Open spreads icons 95 units apart from x
	/// -320 (slot 2 at -130); closed stacks them 5 apart (slot 2 at -310). Every slot takes slot
	/// 0's y and keeps its own z.
	/// </summary>
	public void FriendBtnCallBack(bool isOpen)
	{
		int _interval = 75;
		if(isOpen){
			for(int i = 0; i < FriendList.Count; ++i)
			{
				FriendList[i].gameObject.transform.localPosition = new Vector3(-320 + i * 95,FriendList[0].gameObject.transform.localPosition.y,FriendList[i].gameObject.transform.localPosition.z);
			}
		}else{
			for(int i = 0; i < FriendList.Count; ++i)
			{
				FriendList[i].gameObject.transform.localPosition = new Vector3(-320 + i * 5,FriendList[0].gameObject.transform.localPosition.y,FriendList[i].gameObject.transform.localPosition.z);
			}
		}
	}
	
	/// <summary>
	/// Type 0 shows the new badge sprite, 1 the cleared badge; any other type forces the badge
	/// hidden regardless of IsOepn.
	/// </summary>
	public void SetStateStr(bool IsOepn,int Type) {
		UISprite spriteText = stateLab.GetComponent<UISprite>();
		
		if(Type == 0) {
			spriteText.spriteName = "Common_Main_ButtonNew";
		}
		else if(Type == 1){
			spriteText.spriteName = "Common_Main_ButtonClear";
		}
		else { 
			stateLab.gameObject.SetActive(false);
			IsOepn = false;
		}
		
		
		stateLab.SetActive(IsOepn);
	}
	
	/// <summary>
	/// When disabled, markup is stripped by the local _TxTColorMap and the label greyed; otherwise
	/// markup goes through TxtColorMgr.TxTColorMap on a white label.
	/// </summary>
	public void SetNameStr(string values) {
		UILabel textLabel = nameLab.GetComponent<UILabel>();
		if(!enableTxt)
		{
			textLabel.text = _TxTColorMap(values);
			textLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}
		else
		{
			textLabel.color = Color.white;
			textLabel.text = TxtColorMgr.TxTColorMap(values);	
		}
	}
	
	public void SetMainImg(string ImgName){
		UISprite imgSprite = MainImg.GetComponent<UISprite>();
		
		imgSprite.spriteName = ImgName; 
	}
	
	public void SetNameStr1(string values) {
		UILabel textLabel = nameLab1.GetComponent<UILabel>();
		if(!enableTxt)
		{
			textLabel.text = _TxTColorMap(values);
			textLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}
		else
		{
			textLabel.color = Color.white;
			textLabel.text = TxtColorMgr.TxTColorMap(values);
		}
	}
	
	
	/// <summary>
	/// An empty name becomes NewPlayer, and the result is stored both here, for OnClick, and on the
	/// Stage_Award treasure box.
	/// </summary>
	public void SetScene(string name){
		// NewPlayer
		if(name == string.Empty)
		{
			name = "NewPlayer";
		}
		Stage_Award.GetComponent<Stage_TreasureBox>().sceneName = sceneName = name;
	}
	
	public void SetEnergy(int values){
		UILabel textLabel = EnergyLab.GetComponent<UILabel>();
		if(!enableTxt)
		{
			textLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}else
		{
			textLabel.color = new Color(0.097F,1F,0.575F,1F);
		}
		textLabel.text = values.ToString();
	}

	/// <summary>
	/// Zero money hides both the amount label and the Sprite_Money child; any other value shows
	/// them again.
	/// </summary>
	public void SetMoney(int values){
		if(values == 0){
			money.SetActive(false);
			this.transform.FindChild("Sprite_Money").gameObject.SetActive(false);
			return;
		}
		money.SetActive(true);
		this.transform.FindChild("Sprite_Money").gameObject.SetActive(true);
		UILabel textLabel = money.GetComponent<UILabel>();
		if(!enableTxt)
		{
			textLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}
		textLabel.text = values.ToString();
	}

	public void SetEnemyNumb(int values)
	{
		UILabel textLabel = EnemyNumbLab.GetComponent<UILabel>();
		if(!enableTxt)
		{
			textLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}else
		{
			textLabel.color = new Color(0.097F,1F,0.575F,1F);
		}
		// Example: 3 waves shows 波數:3.
		textLabel.text = "波數:" + values.ToString();
	}
	
	/// <summary>
	/// Disabled entries ignore clicks. ProcessingInfo is filled before any check, so a failed check
	/// still leaves this stage recorded there.
	/// </summary>
	void OnClick(){
		
		if(!enableTxt){
			return;
		}
		BattleStageMgr.m_instance.PlayerSound();
		
		
		// Save Data For BattleGUI Use.
		ProcessingInfo.instance.Title = nameLab.GetComponent<UILabel>().text;
		ProcessingInfo.instance.SceneName = sceneName;
		ProcessingInfo.instance.SceneID = numblerID;
		ProcessingInfo.instance.Type = type;

		ProcessingInfo.instance.SetPassedState();
		string msg  = string.Empty;
		string msgBox = string.Empty;
		
		if(type == 1)
		{
			// An activity stage with a Stage_Network URL opens that link in place of a battle and
			// stops here.
			string url = BattleStageMgr.m_instance.ActivityTableSon.ReadField_AsString("Stage_Network",numblerID);
			if(url != string.Empty){
				
				Application.OpenURL(url);
				return;
			}
			ProcessingInfo.instance.EnergyCost = BattleStageMgr.m_instance.ActivityTableSon.ReadField_AsInt("Activity_Stage_Energy",ProcessingInfo.instance.SceneID);
			if(BattleStageMgr.m_instance.ActivityTableSon.ReadField_AsInt("Stage_Need_Money",ProcessingInfo.instance.SceneID) > Singleton<PlayerInfo>.instance().PlayerGameMoney)
			{
				
				Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,StringMap.instance().Get("Msg_Money_Not_Enough"));
				return;
			}
			
			
		}else{
			ProcessingInfo.instance.EnergyCost = BattleStageMgr.m_instance.StageTableSon.ReadField_AsInt("Normal_Stage_Energy",ProcessingInfo.instance.SceneID);
		}
			
		// Checks run in order, and the first shortfall opens one purchase choice and stops:
		// energy, pet count against purchased plus starting pet backpack size, item backpack, then
		// equipment backpack. The action keys let ReceiveChoice tell the replies apart.
		if(ProcessingInfo.instance.EnergyCost > Singleton<PlayerInfo>.instance().PlayerEnerge) {
			int Cost = int.Parse(Config.instance().Get("GemEnergy"));
			msgBox =  string.Format(StringMap.instance().Get("Shop_ChkBuy_Energy2"),Cost.ToString());
			
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,msgBox,"BuyEnerge");
			return;
		}
		
		else if(PetTeamManager.instance.PetDict.Count > Singleton<PlayerInfo>.instance().PetBackpackSize + int.Parse(Config.instance().Get("StartPetBackpackSize"))) {
			int Cost = int.Parse(Config.instance().Get("GemPetBackpack"));
			msgBox =  string.Format(StringMap.instance().Get("Shop_ChkBuy_PetBackPack2"),Cost.ToString());
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,msgBox,"BuyPetBackpack");
			return;
			
		}
			
		else if(Singleton<BackpackMgr>.instance().IsItemBackpackFull(0)){
			// Unless NewPlayerState is -2, a full item backpack moves the new-player flow to state
			// 33 instead of offering a purchase.
			if(Singleton<PlayerInfo>.instance().NewPlayerState != -2)
			{
				Singleton<PlayerInfo>.instance().NewPlayerState = 33;
				Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_NewPlayer);
				return;
			}
			int Cost = int.Parse(Config.instance().Get("GemItemBackpack"));
			msgBox =  string.Format(StringMap.instance().Get("Shop_ChkBuy_ItemBackPack2"),Cost.ToString());
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,msgBox,"BuyItemBackpack");
			return;
			
		}
		else if(Singleton<BackpackMgr>.instance().IsEqBackpackFull(0)){
				int Cost = int.Parse(Config.instance().Get("GemEqBackpack"));
				msgBox =  string.Format(StringMap.instance().Get("Shop_ChkBuy_EquipBackPack2"),Cost.ToString());
				Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice,msgBox,"BuyEqBackpack");
				return;
				}
		
		GameObject.Find("UI_SelectStage").GetComponent<StageSelectPage>().ChangePage();
		
		disActiveLabel.SetActive(false);
		// Stores the energy left after paying, e.g. 20 energy and a cost of 5 stores 15; the
		// player's energy itself is not changed here.
		Singleton<PlayerInfo>.instance().OldEnergy = Singleton<PlayerInfo>.instance().PlayerEnerge - ProcessingInfo.instance.EnergyCost;
		
		

	}
	
	/// <summary>
	/// Strips markup: the text is split at each '&lt;', any piece containing '&gt;' loses its first
	/// three characters, and the pieces are joined. Example: '&lt;ab&gt;Boss' splits to '' and
	/// 'ab&gt;Boss', giving 'Boss'. A piece with '&gt;' must be at least three characters long or
	/// Substring throws.
	/// </summary>
	string _TxTColorMap(string txt)
	{
		
		string[] splitList = txt.Split('<');
        
        for(int i = 0; i < splitList.Length;i++ )
        {
            if(splitList[i].IndexOf(">") != -1)
            {
                string mask = splitList[i].Substring(0,2);
                string targetStr = splitList[i].Substring(3);
                splitList[i] = targetStr;
            }
        }
        
        string returnstr = string.Empty;
        for(int i = 0;i < splitList.Length;i++ )
        {
            returnstr += splitList[i];
        }

        return returnstr;
	}
}
