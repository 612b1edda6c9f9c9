/*
 * Plays the capsule-machine animation for a batch of draws, then reveals the drawn items in their
 * slots one at a time. UsingAnimation starts a run, RotateResult stores the server's item list,
 * and the loop and end steps count spins until UsingAnimationEnd starts the StartShowPetCard
 * coroutine. ShowRealItem reveals one slot every 0.35 seconds through NextRealItem, but pauses on
 * the pet that ShowNewPet is loading. Update waits for that pet's model and opens the big-egg
 * effect, and the close-pet-card event resumes the reveal. After the last slot, newly collected
 * pets are offered one at a time for a Facebook post.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotateAnimation : MonoBehaviour {
	// 轉蛋特效
	public GameObject NewBigEgg;
	//轉蛋動畫
	public GameObject[] ItemSlotComponent;

	public string IdleAniName = string.Empty;
	public string PrepareAniName = string.Empty;
	public string LoopAniName = string.Empty;

	// 轉蛋次數
	int m_iRotateTime;
	// 轉動的次數計數器
	int m_iRotateCounter;
	/// <summary>
	/// Index into ServerRotateRes and ItemSlotComponent of the next item to reveal; reset to 0 when
	/// the spin ends.
	/// </summary>
	int m_iRealItemCounter;

	Animation m_Ani;

	/// <summary>
	/// Pet currently loading under m_strNewPetKeyWord; ShowRealItem compares each revealed ItemID
	/// with it to decide where to pause.
	/// </summary>
	CItemData m_FocusPetData;
	Queue<CItemData> m_qNwePet;
	/// <summary>
	/// Set by ShowRealItem so that Update waits for the pet model and then opens the big-egg
	/// effect.
	/// </summary>
	bool m_bPlayPetCardAudio;

	string m_strNewPetKeyWord = "ShowRotateNewPet";
	/// <summary>
	/// While true, ShowRealItem does nothing; it is raised at the start of a run and on the paused
	/// pet, and cleared at the end of the spin and by NextPetCard.
	/// </summary>
	bool m_bWaitingPlayerClick = true;
	int m_iNewPetNumber;
	private int EventClosePetCardID = 0;
	private int EventChoiceResID = 0;
	private int EventEditorChoiceResID = 0;
	private int EventNetWorkID = 0;
	private int EventShowPetCardID = 0;
	/// <summary>
	/// Post data for pets whose book entry was empty before the draw; AskPlayerShowOffNewPet drains
	/// it one prompt at a time.
	/// </summary>
	Queue<ShowNewPet.FB_poData> m_qFBPoData = new Queue<ShowNewPet.FB_poData>();

	void Start () {
		m_qNwePet = new Queue<CItemData>();
		RegisterEvent();
	}

	/// <summary>
	/// Each handler's ID is kept so that OnDestroy can cancel exactly these registrations.
	/// </summary>
	public void RegisterEvent()
	{
		EventClosePetCardID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Close_Pet_Card, new EventSystemMgr.OnEventCallback(NextPetCard));
		EventChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, new EventSystemMgr.OnEventCallback(ChkDoneShowOffNewPet));
		EventEditorChoiceResID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Open_Editor_SystemMsg_Choice_Res, new EventSystemMgr.OnEventCallback(ChkDoneShowOffNewPet_Ver2));
		EventNetWorkID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, new EventSystemMgr.OnEventCallback(RotateResult));
		EventShowPetCardID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Show_Pet_Card, new EventSystemMgr.OnEventCallback(PlayNewPetAudio));
	}

	void OnEnable()
	{
		m_Ani = this.gameObject.GetComponent<Animation>();
		// Parks every slot off-screen and clears it, so results from a previous run are not shown.
		ClearRotateResult();
		IdleAnimation();
		m_bPlayPetCardAudio = false;
	}

	void OnDestroy()
	{
		Singleton<EventSystemMgr>.instance().CancelEvent(EventClosePetCardID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventChoiceResID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventEditorChoiceResID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventNetWorkID);
		Singleton<EventSystemMgr>.instance().CancelEvent(EventShowPetCardID);
		ItemSlotComponent = null;
		m_Ani = null;
		NewBigEgg = null;
	}

	// Update is called once per frame
	void Update () {
		// Runs only after ShowRealItem has reached the pet being loaded; the loading UI stays up
		// each frame until the model is ready.
		if(m_bPlayPetCardAudio && this.gameObject.activeInHierarchy)
		{
			if(!ShowNewPet.Instance.IsModelReady(m_strNewPetKeyWord))
			{
				Singleton<LoadingMgr>.instance().OpenLoadingUI();
				return;
			}

			Singleton<LoadingMgr>.instance().CloseLoadingUI();
			m_bPlayPetCardAudio = false;

			NewBigEgg.SetActive(true);
			NewBigEgg.SendMessage("OpenUI", new List<object>{GetEggNameByItemID(m_iDowningPetID), m_iDowningPetID});

			// Advances past the pet, but the next ShowRealItem returns at once because
			// m_bWaitingPlayerClick is still true; NextPetCard resumes the reveal.
			NextRealItem();
		}
	}


	public void PlayNewPetAudio(string streventName_, params object[] args_)
	{
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}

		// A pet is queued for the show-off prompt only if its Book_ID falls inside
		// OldPetCollection and that entry is false.
		ShowNewPet.FB_poData newpetdata = ShowNewPet.Instance.PlayNewPetAudio(m_strNewPetKeyWord);
		int PetBookID = EntityManager.Instance.PetTable.ReadField_AsInt("Book_ID", newpetdata.PetItemID);
		// @@ 先檢查有無舊的寵物圖鑑是空的。
		if( (PetBookID >= 0) &&
			(PetBookID < Singleton<PlayerInfo>.instance().OldPetCollection.Count) &&
			(! Singleton<PlayerInfo>.instance().OldPetCollection[PetBookID]) ){
			m_qFBPoData.Enqueue(newpetdata);
		}

		// Starts loading the next queued pet, so pets load one at a time as each card is shown.
		DownLoadNewPetInfo();
	}


	public void NextPetCard(string streventName_, params object[] args_)
	{
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}

		m_bWaitingPlayerClick = false;
		// NextRealItem has already moved the counter past the paused pet, so counter minus one is
		// that pet's slot, which is revealed now before continuing.
		GameObject goslot = ItemSlotComponent[m_iRealItemCounter - 1];
		goslot.SendMessage("ShowRealItem");
		ShowRealItem();
	}



	void IdleAnimation()
	{
		if(m_Ani == null || IdleAniName == string.Empty)
		{
			return;
		}
		m_Ani.CrossFade(IdleAniName);
	}

	/// <summary>
	/// 正式運作中,使用轉蛋
	/// </summary>
	/// <param name="Args_">成功次數,使用的裝備物品,轉蛋結果</param>
	void UsingAnimation(object[] Args_)
	{
		if(m_Ani == null || PrepareAniName == string.Empty)
		{
			return;
		}

		int iinCount = (int)Args_[0];

		m_qNwePet.Clear();
		m_qNwePet = (Queue<CItemData>)Args_[1];
		m_iNewPetNumber = m_qNwePet.Count;
		m_iRotateCounter = 0;
		// Capped at 12; for example, a count of 15 gives 12 spins and 12 reveals.
		m_iRotateTime = Mathf.Min(iinCount, 12);

		//先把格子數據清掉
		ClearRotateResult();

		// 持續轉動$數值為轉蛋次數
		m_Ani.Play(PrepareAniName);

		m_bWaitingPlayerClick = true;
		m_qFBPoData.Clear();
		// Loading of the first pet is deferred by 0.1 seconds.
		Invoke("DownLoadNewPetInfo" , 0.1f);
	}

	void DownLoadNewPetInfo()
	{
		// Clears the previous pet under the shared key first; with an empty queue the focus
		// becomes null and no pet pauses the reveal.
		ShowNewPet.Instance.DeleteKey(m_strNewPetKeyWord);

		m_FocusPetData = null;
		if(m_qNwePet.Count > 0)
		{
			m_FocusPetData = m_qNwePet.Dequeue();
			ShowNewPet.Instance.SetNewPetData(m_strNewPetKeyWord, m_FocusPetData.GetItemUID());
		}
	}

	void AskPlayerShowOffNewPet()
	{
		// Only the first queued pet is named; the response handlers dequeue it, post or skip, and
		// call back here, so prompts repeat until the queue is empty.
		if(m_qFBPoData.Count > 0)
		{
			string language = StringMap.instance().Get("FB_ShowOff_New_Pet_Ver2");
			string str = string.Format(language, m_qFBPoData.ToArray()[0].PetName, Singleton<PlayerInfo>.instance().AccountID);
			string strtitle = StringMap.instance().Get("FB_ShowOff_Tip");
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_Editor_SystemMsg_Choice, str,strtitle, "Rotate_ShowOff_NewPet");
		}
		else
		{
			Singleton<PlayerInfo>.instance().OldPetCollection.Clear();
		}
	}

	void ChkDoneShowOffNewPet(string strEventName_, params object[] Args_)
	{
		if(!this.gameObject.activeInHierarchy)
		{
			return;
		}

		string strRes = (string)Args_[0];
		bool bIsOK = (bool)Args_[1];

		// Responses tagged for other dialogs are ignored.
		if(strRes != "Rotate_ShowOff_NewPet")
		{
			return;
		}

		ShowNewPet.FB_poData newpetdata = m_qFBPoData.Dequeue();
		PostNewPet(bIsOK, newpetdata.poTxt, newpetdata.HyperLink);
	}

	void ChkDoneShowOffNewPet_Ver2(string strEventName_, params object[] Args_)
	{
		if (!this.gameObject.activeInHierarchy) {
			return;
		}

		string strRes = (string)Args_ [0];
		bool bIsOK = (bool)Args_ [1];

		if (strRes != "Rotate_ShowOff_NewPet") {
			return;
		}

		ShowNewPet.FB_poData newpetdata = m_qFBPoData.Dequeue ();
		// Args_[2] holds the player's edited text, and the Official_Website string is appended to
		// it.
		string tmp = Args_ [2].ToString ();
		tmp += StringMap.instance().Get("Official_Website");
		PostNewPet(bIsOK, tmp, newpetdata.HyperLink);
	}

	void PostNewPet(bool IsPost, string PlayerMsg, string HyperLink)
	{
		if(IsPost)
		{
			FaceBookMgr.instance().FBPostMessageAndLink(PlayerMsg, HyperLink);
			Singleton<FriendDataMgr>.instance().FB_POEnergyToServer();
		}
		AskPlayerShowOffNewPet();
	}

	List<CItemData> ServerRotateRes;
	void RotateResult(string streventName_, params object[] args_)
	{
		string strEvnetName = (string)args_[0];
		// Only the UseHappyRotateRes reply is used; args_[2] is the item list that ShowRealItem
		// indexes by slot.
		if(strEvnetName != "UseHappyRotateRes" || !this.gameObject.activeInHierarchy)
		{
			return;
		}

		ServerRotateRes = (List<CItemData>)args_[2];
	}

	void RunShot1()
	{
		if(m_Ani == null)
		{
			EndAnimation();
			return;
		}
		m_Ani.Play("pot_phase3_Shoot-1");
	}

	void RunLoopAni()
	{
		if(m_Ani == null || LoopAniName == string.Empty)
		{
			EndAnimation();
			return;
		}
		m_Ani.Play(LoopAniName);
		m_iRotateCounter++;
	}

	void UsingAnimationEnd()
	{
		// With m_iRotateTime 3, the first three calls each start a loop (counter 1, 2, 3) and the
		// fourth ends the spin.
		if(m_iRotateCounter >= m_iRotateTime)
		{
			// 轉動結束後，執行抬起動作
			m_Ani.Play("pot_phase3_Shoot-3");
			// 結束播放
			EndAnimation();
			Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Rotate_End);
			m_iRealItemCounter = 0;
			m_bWaitingPlayerClick = false;
			// Stopping by name first keeps a single reveal coroutine running.
			StopCoroutine("StartShowPetCard");
			StartCoroutine("StartShowPetCard");
		}
		else
		{
			RunLoopAni();
		}

		if(MusicMgr.instance.MusicIsOn())
		{
			MusicMgr.instance.DownLoadMusic ("PW_UI_Eggout.mp3", PlayMusic);
		}
	}

	void EndAnimation()
	{
		IdleAnimation();
	}


	void ShowRealItem()
	{
		// @@ 因為沒有 for 了,所以也不再使用 return 離開 但是保留效能略為不佳的 activeInHierarchy
		// @@ 事實上這個會 Invoke 兩個時間點 !!  其中之一是 StartShowPetCard 中的 WaitForSeconds (0.35f); 。

		if(!this.gameObject.activeInHierarchy || m_iRealItemCounter < 0 || m_bWaitingPlayerClick)
		{
			return;
		}
		// Once every spun slot has been revealed, the show-off prompts start.
		if(m_iRealItemCounter >= m_iRotateTime)
		{
			AskPlayerShowOffNewPet();
			return;
		}

		// 找出道具的種類		
		CItemData everypetdata = ServerRotateRes[m_iRealItemCounter];

		m_iDowningPetID = (int)everypetdata.Get("ItemID");
		if(Singleton<ItemMgr>.instance().GetItemTypeByItemID((m_iDowningPetID)) == eItemType.Pet)
		{
			bool IsLastPet = false;
			// Only the pet being loaded pauses the reveal; other pets and non-pet items are
			// revealed right away.
			if(m_FocusPetData != null && m_iDowningPetID == (int)m_FocusPetData.Get("ItemID"))
			{
				IsLastPet = true;
			}
			
			if(IsLastPet)
			{
				m_bWaitingPlayerClick = true;
				m_bPlayPetCardAudio = true;
			}
			else
			{
				m_bWaitingPlayerClick = false;
				m_bPlayPetCardAudio = false;
			}
		}
		else
		{
			m_bWaitingPlayerClick = false;
			m_bPlayPetCardAudio = false;
		}

		if(!m_bWaitingPlayerClick)
		{
			GameObject goslot = ItemSlotComponent[m_iRealItemCounter];
			goslot.SendMessage("ShowRealItem");
			NextRealItem();
		}
	}

	int m_iDowningPetID;
	IEnumerator StartShowPetCard()
	{
		yield return new WaitForSeconds (0.35f);
		ShowRealItem();
	}

	void ParabolaAnimation()
	{
		string strAnimaName = string.Empty;
		if(m_iRotateCounter <= 0 )
		{
			return;
		}

		// RunLoopAni has already incremented the counter, so the newest spin's slot is counter
		// minus one.
		GameObject goSlotItem = ItemSlotComponent[m_iRotateCounter - 1];
		if(goSlotItem == null)
		{
			return;
		}

		Animation PopAni = goSlotItem.GetComponent<Animation>() as Animation;
		if(PopAni == null)
		{
			Singleton<DebugLogger>.instance().WriteLog("Animation", LogPriority.CRITICAL, "PopAni is null ");
			return ;
		}
		strAnimaName = string.Format("GeneratePath{0}", m_iRotateCounter - 1);
		PopAni.Play(strAnimaName);

		// Slots sit in three columns: index 4 gives 4 % 3 = 1, so x is 0.
		float fXposition = getSlotXPosition(m_iRotateCounter - 1);
		float fYposition = goSlotItem.gameObject.transform.localPosition.y;
		float fZposition = goSlotItem.gameObject.transform.localPosition.z;
		goSlotItem.gameObject.transform.localPosition = new Vector3(fXposition, fYposition, fZposition);
		NGUITools.SetActive(goSlotItem.gameObject, true);
		ParticleSystem ExSystem = goSlotItem.gameObject.GetComponentInChildren<ParticleSystem>();
		ExSystem.Play();
	}

	void PlayMusic(object MusicObj_, object UserData_)
	{
		// The AudioSource is added on first use and reused afterwards; each clip plays once.
		AudioSource auSource = this.gameObject.GetComponent<AudioSource>();
		if(auSource == null)
		{
			auSource = this.gameObject.AddComponent<AudioSource>();
		}

		AudioClip clip = MusicObj_ as AudioClip;
		auSource.clip = clip;
		auSource.loop = false;
		auSource.playOnAwake = false;
		auSource.Play();
	}

	void ClearRotateResult()
	{
		// Every slot must be non-null: each is moved to x 2000, told to clear, and has its
		// GeneratePath clip stopped.
		foreach(GameObject goslot in ItemSlotComponent)
		{
			goslot.gameObject.transform.localPosition = new Vector3(2000, goslot.gameObject.transform.localPosition.y , goslot.gameObject.transform.localPosition.z);
			goslot.SendMessage("ClearResult");
		}
		for(int i = 0; i < ItemSlotComponent.GetLength(0); i++)
		{
			GameObject goslot = ItemSlotComponent[i];
			goslot.GetComponent<Animation>().Stop(string.Format("GeneratePath{0}", i));
		}
	}

	float getSlotXPosition(int iIndex_)
	{
		// The same off-screen x that ClearRotateResult uses; it is kept only when the remainder is
		// not 0, 1 or 2.
		float fXPosition = 2000;
		switch (iIndex_ % 3)
		{
		case 0: 
			fXPosition = -90;
			break;
		case 1: 
			fXPosition = 0;
			break;
		case 2: 
			fXPosition = 90;
			break;
		}
		return fXPosition;
	}

	string GetEggNameByItemID(int ItemID)
	{
		int iLevel = -1;
		// An ItemID of 0 or less keeps level -1 and falls to the default icon, as does any Egg_Lv
		// other than 1 to 3.
		if(ItemID > 0)
		{
			iLevel = System.Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ItemID, "Egg_Lv"));
		}

		string returnEggName = string.Empty;
		switch (iLevel)
		{
		case 1:
			returnEggName = "Icon_Dropped_T19";
			break;
		case 2:
			returnEggName = "Icon_Dropped_T20";
			break;
		case 3:
			returnEggName = "Icon_Dropped_T21";
			break;
		default:
			returnEggName = "Icon_Dropped_T19";
			break;
		}

		return returnEggName;
	}

	//換下一張道具卡
	void NextRealItem()
	{
		// Advancing and restarting the coroutine makes each reveal schedule the next one.
		m_iRealItemCounter++;
		StopCoroutine("StartShowPetCard");
		StartCoroutine("StartShowPetCard");
	}
}
