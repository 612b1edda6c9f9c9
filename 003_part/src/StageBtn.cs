/*
 * Drives one stage entry in the stage list: setters fill the state badge, names, bonus, remaining
 * time, image and gift, greying most text when enableTxt is false. Normal stages (type 0)
 * subscribe in SetType to friend stage data and reload friends' avatars into the Friend child
 * textures when it arrives and when SetNumberID runs. A click opens the loading UI and asks
 * BattleStageMgr for the stage's sub-stages, choosing the normal or activity page. State, set by
 * SetStateStr, later decides in SetGift whether the reward icon is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageBtn : MonoBehaviour {

	public GameObject stateLab;
	public GameObject nameLab;
	public GameObject nameLab1;
	public GameObject bonusLab;
	public GameObject remainingLab;
	public GameObject MainImg;
	public GameObject reBlackNormal;
	public GameObject reBlackActivity;
	public GameObject ActiveLabel;
	public GameObject disActiveLabel;
	public Stage_Award_Icon GiftIcon;
	public GameObject GiftNum;
	
	private List<UITexture> FriendList;
	private List<FriendData> FriendDataList;
	private int State;
	public bool enableTxt = true;
	int numblerID;
	int type;
	/// <summary>
	/// Registration ID for the friend stage data handler; SetType cancels it before registering
	/// again, and OnDestroy cancels it.
	/// </summary>
	int EventFriendStageID = 0;
	
	void OnDestroy()
	{
		Singleton<EventSystemMgr>.instance().CancelEvent(EventFriendStageID);
		
		stateLab = null;
		nameLab = null;
		nameLab1 = null;
		bonusLab = null;
		remainingLab = null;
		MainImg = null;
		reBlackNormal = null;
		reBlackActivity = null;
		ActiveLabel = null;
		disActiveLabel = null;
		FriendDataList = null;
		
		if(FriendList != null)
		{
			for(int i = 0; i < FriendList.Count; i++)
			{
				FriendList[i] = null;
			}
			
		}
		FriendList = null;

		
		
	}
	
	/// <summary>
	/// Coroutine that fetches one friend's icon by URL, waits for the request to finish, shows the
	/// texture in that slot and disposes the request.
	/// </summary>
	IEnumerator LoadFriendPic(int Index) {
		

		string url = FriendDataList[Index].IconURL;
		WWW www = new WWW(url);
		yield return www;
		FriendList[Index].mainTexture = www.texture;
		FriendList[Index].alpha = 1.0f;
		www.Dispose();
	
	}
	
	/// <summary>
	/// Avatars load only for type 0, so SetType must run before this call.
	/// </summary>
	public void SetNumberID(int id)
	{
		numblerID = id;
		if(type == 0)
			SetFriendData();
		
	}
	
	/// <summary>
	/// The slot list is built once from children Friend0 onward; a missing child or UITexture
	/// returns at once, leaving the list partial and starting no downloads. Later calls reuse the
	/// list.
	/// </summary>
	void SetFriendData()
	{
		if(FriendList == null)
		{
			
			FriendList = new List<UITexture>(Const.Stage_Friend_Number);
			for(int i = 0;i < Const.Stage_Friend_Number;++i){
				Transform friendTransform = this.transform.FindChild("Friend" + i.ToString());
				if(friendTransform == null)
					return;
				
				UITexture _texture = friendTransform.GetComponent<UITexture>();
				if(_texture == null)
					return;
				
				
				FriendList.Add(_texture);
				FriendList[i].mainTexture = null;
				FriendList[i].alpha = 0.0f;
				if(i == 0)
				{
					FriendList[i].GetComponent<FrindBtn>().SetCallBack(FriendBtnCallBack);
				}
				
			}
		}
		
		
		// Starts a download for each friend with a non-empty icon URL, up to
		// Const.Stage_Friend_Number of them; the state passed is the running count of started
		// downloads, e.g. URLs at indices 0 and 2 get states 0 and 1.
		FriendDataList = Singleton<FriendDataMgr>.instance().GetParentStageList(numblerID);
		int findirstTime = 0;
		
		for(int i = 0; i < FriendDataList.Count; ++i){
			List<string> urlList = new List<string>();
			if(FriendDataList[i].IconURL == string.Empty){
				continue;
			}
			urlList.Add(FriendDataList[i].IconURL);
			DownloadMgr.instance().DownloadRes(urlList,DownloadPlayerIconCompleted,findirstTime);
			findirstTime +=1;
			
			if(findirstTime == Const.Stage_Friend_Number)
				break;
		}
	}
	
	/// <summary>
	/// Event handler for friend stage data; the arguments are ignored and the current numblerID is
	/// reloaded.
	/// </summary>
	void GetFriendData(string eventName,params object[] args)
	{
		SetFriendData();
	}
	
	public void SetType(int numb)
	{
		type = numb;
		// Normal stages reload avatars whenever friend stage data arrives. A pooled entry is set up
		// again for each list, so its previous registration is cancelled first.
		Singleton<EventSystemMgr>.instance().CancelEvent(EventFriendStageID);
		if(type == 0)
			EventFriendStageID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Get_Friend_Stage_Data,GetFriendData);
			
	}
	
	
	/// <summary>
	/// userState selects both the slot and the friend entry, and values above 3 are ignored. A
	/// success fills and shows the slot; then the next friend after that index with a non-empty URL
	/// is requested, with its index as state.
	/// </summary>
	public void DownloadPlayerIconCompleted(Dictionary<string,object> successPath,List<string> failedPath,object userState)
	{
		
		int index = Convert.ToInt32(userState);
		if(index > 3)
		{
			
			return;
		}
		if(FriendList == null || FriendList[index] == null)
		{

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
	/// Called by slot 0's FrindBtn: open spreads icons 95 units apart from x -320, e.g. slot 3 at
	/// -35; closed stacks them 5 apart, slot 3 at -305. All take slot 0's y.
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
	/// Type 0 shows the new badge, 1 the cleared badge, and other values hide it whatever IsOepn
	/// says; the type is kept in State for SetGift.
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
		
		State = Type;
	}
	
	
	public void SetMainImg(string ImgName){
		UISprite imgSprite = MainImg.GetComponent<UISprite>();
		
		imgSprite.spriteName = ImgName; 
	}
	
	public void SetNameStr(string values) {
		UILabel textLabel = nameLab.GetComponent<UILabel>();
		
		textLabel.text = TxtColorMgr.TxTColorMap(values);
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
	/// Shows a multiplier line for a known bonus key, e.g. Money with 1.5 gives 金錢掉落量 X 1.5; an
	/// unknown key leaves the text as it was but still shows and recolours the label.
	/// </summary>
	public void SetBonusStr(string bonus,float values) {
		bonusLab.SetActive(true);
		UILabel textLabel = bonusLab.GetComponent<UILabel>();
		switch(bonus) {
		case "Treasure":
			textLabel.text = "怪物掉寶機率 X " + values.ToString();
			break;
		case "AIObject":
			textLabel.text = "戰鬥道具掉落機率 X " + values.ToString();
			break;
		case "Equipment":
			textLabel.text = "裝備掉落機率 X " + values.ToString();
			break;
		case "Item":
			textLabel.text = "素材掉落機率 X " + values.ToString();
			break;
		case "Pet":
			textLabel.text = "掉蛋機率 X " + values.ToString();
			break;
		case "Money":
			textLabel.text = "金錢掉落量 X " + values.ToString();
			break;
		default:
			break;
		}
		if(!enableTxt){
			textLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}else
		{
			textLabel.color = new Color(0.097F,1F,0.575F,1F);
		}
	}
	
	/// <summary>
	/// "0" blanks the label, text containing 倒數 is shown as given, and anything else is prefixed,
	/// e.g. "5" becomes 剩下 5.
	/// </summary>
	public void SetRemainingStr(string values) {
		UILabel textLabel = remainingLab.GetComponent<UILabel>();
		if(values == "0") {
			textLabel.text = "";
		}
		else if (values.IndexOf("倒數") !=-1) {
			textLabel.text = values;
		}
		else {
			textLabel.text = "剩下 " + values;
		}
		if(!enableTxt){	
			textLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
		}else
		{
			textLabel.color = new Color(0.863F,0.392F,0.118F,1F);
		}
	}
	
	public int GetStageType()
	{
		return type;
	}
	
	/// <summary>
	/// Disabled entries ignore clicks. The scroll position is saved for this type before the
	/// sub-stages are requested; type 0 loads normal sub-stages on page 1, any other type activity
	/// sub-stages on page 3.
	/// </summary>
	void OnClick(){
		
		if(!enableTxt)
		{
			return;
		}
		Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty);
		Singleton<LoadingMgr>.instance().OpenLoadingUINow();
		BattleStageMgr.m_instance.PlayerSound();
		BattleStageMgr.m_instance.RemeberScrollBarPos(type);
		if(type == 0) {	
			BattleStageMgr.m_instance.GetNormal_UnderlyingStage(numblerID);
			reBlackNormal.SetActive(true);
			reBlackActivity.SetActive(false);
			BattleStageMgr.m_instance.SetBattleUIPage(1);
		}
		else {
			BattleStageMgr.m_instance.GetActivity_UnderlyingStage(numblerID);
			reBlackNormal.SetActive(false);
			reBlackActivity.SetActive(true);
			BattleStageMgr.m_instance.SetBattleUIPage(3);
		}

		ActiveLabel.SetActive(true);
		disActiveLabel.SetActive(false);
	}
	
	/// <summary>
	/// Same tag stripping as in SonStageBtn: split at '&lt;', drop the first three characters of
	/// each piece containing '&gt;', then join; '&lt;ab&gt;Boss' gives 'Boss'.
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
	
	/// <summary>
	/// GiftString holds an item ID and a number separated by '|'. For example, '1001|5' sets ItemID
	/// 1001 and shows 5, while a number of 1 leaves the label unchanged. When State is 1, the icon
	/// is cleared to 0 with no number. A string without exactly one '|' empties the label and sets
	/// ItemID -1, and a non-numeric ID makes Convert throw.
	/// </summary>
	public void SetGift(string GiftString)
	{
		string[] GiftInfo = GiftString.Split('|');
		UILabel GiftNumLabel = GiftNum.GetComponent<UILabel>();
		if(GiftInfo.Length == 2)
		{
			if(GiftInfo[1] != "1")
				GiftNumLabel.text = GiftInfo[1];
			
			if(State != 1)
			{
				GiftIcon.ItemID = Convert.ToInt32(GiftInfo[0]);
			}else
			{
				GiftIcon.ItemID = 0;
				GiftNumLabel.text = string.Empty;
			}
					if(!enableTxt)
			{
				GiftNumLabel.color = new Color(0.5f,0.5f,0.5f,1.0f);
				GiftIcon.Enable = false;
			}
		}else
		{
			GiftNumLabel.text = string.Empty;
			GiftIcon.ItemID = -1;
		}

	}
}
