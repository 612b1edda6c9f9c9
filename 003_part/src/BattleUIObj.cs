/*
 * Holds the battle HUD's widget references, which other code reaches through the static mInstance.
 * Awake registers the 2D camera and hides the panels that start closed, Update hides the
 * notification once its display time passes, and OnDestroy clears the static reference and
 * destroys or releases the widgets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BattleUIObj : MonoBehaviour {

    public static BattleUIObj mInstance;
	public GameObject BattleDeadUI;
	
	public UILabel NotifyLabel;
	public GameObject WarningImgUI;
	public UILabel BloodLabel;
	public UILabel SceneLabel;
	public UILabel ClockTimeLabel;
	
	public GameObject FeverLeft;
	public GameObject FeverRight;
	
	public GameObject NotifyUI;
	public UILabel ComboSprite;
	public GameObject FlyTreasure;
	
	public GameObject FeverInitImg;
	public GameObject OnFeverImg;
	public GameObject OnFeverImg_BG;
	public GameObject OnFeverImg_Word ;
	public GameObject FeverInitAniObj;
	
	public GameObject FeverInitImg_Word;
	public GameObject FeverInitImg_BG ;
	
	/// <summary>
	/// Revealed one by one by BattleInfoMgr.FinalControl; index 1 holds the win or lose sprite.
	/// </summary>
	public List<UISprite> FinishSpriteList;
	public Camera Camera2DObj;
	
	public GameObject MainPanel;
	public UIFilledSprite BloodSprite;
	
	public List<UISprite> BuffUIList;
	
	public UIFilledSprite SuperManGasBar;
	public UISprite SuperManGasRect;
	
	public UILabel StopFeverLabel;
	public GameObject SuperBtn;
    public UISprite SuperBtnImg;
	public GameObject TurtorialBtn;
	public GameObject TurtorialDirect;
	/// <summary>
	/// Friend prompt filled and shown by BattleInfoMgr when a friend pet can be added.
	/// </summary>
	public GameObject AddFriendObj;
	public UITexture FriendTexture;
	public UILabel FriendNameLabel;
	public UISprite FriendPetUI;
	public UILabel FriendPetNameLabel;
	public UILabel FriendPetLevel;
	public UILabel FriendAddMsgLevel;	
	
	public GameObject SceneCondUI;
	public UILabel SceneCondLabel;
	
	public UIFilledSprite testSprite;
	public UIFilledSprite TimeFillSprite;
	/// <summary>
	/// Time at which the notification hides; 0 means no hide is pending.
	/// </summary>
	float NotifyClearTime = 0f;
	
	public GameObject PkNpcBloodUI;
	public UIFilledSprite PkNpcBloodBar;
	public UILabel plNpcBloodTxt;
	public UILabel pkPlayerName;
	public UIFilledSprite pkGasBar;	// 專屬一人PK模式氣量條
	
	
	public GameObject SceneCountImg;
	public UILabel SceneCountLabel;
	
	public UISprite BloodUIObj;
	
	public GameObject TurtorialUIBtnHandObj;

	public GameObject Sprite_T_Defence;
	public GameObject Sprite_T_Attack;
	public GameObject Sprite_T_Up;
	public GameObject Sprite_T_Move;
	
	void Awake()
	{
		CameraControl.setCamera2D(Camera2DObj);
		for(int i=0;i<BuffUIList.Count;i++)
		{
			BuffUIList[i].enabled = false;
		}
		PkNpcBloodUI.SetActive(false);
		
		
		SuperBtn.SetActive(false);	// 必須
		StopFeverLabel.enabled = false;
			
		BattleDeadUI.SetActive(false);
		TurtorialDirect.SetActive(false);
		AddFriendObj.SetActive(false);
		SceneCondUI.SetActive(false);
		
		SceneCountImg.SetActive(false);
		// Assigned only after the panels are hidden, so code reaching the HUD through mInstance
		// finds it in its starting state.
		mInstance = this;
	}	
	
	public void openStopFeverUI()
	{
		StartCoroutine(_openStopFeverUI());
	}
	// 顯示 STOP FEVER 的畫面
	IEnumerator _openStopFeverUI()
	{
		StopFeverLabel.enabled = true;
		yield return new WaitForSeconds(1f);
		StopFeverLabel.enabled = false;
	}
	
	//設定提示字
	public void setNotifyWord( string NotifyStr )
	{
		// A non-empty text stays up 6 seconds: set at Time.time 10, it hides on the first frame
		// after 16. An empty text hides the panel at once but leaves any pending hide time.
		if(NotifyStr == string.Empty)
			NotifyUI.SetActive(false);
		else
		{
			NotifyUI.SetActive(true);			
			NotifyClearTime = Time.time + 6f;
		}
		// The label is updated even when the panel is hidden.
		NotifyLabel.text = TxtColorMgr.TxTColorMap(NotifyStr);
	}
	
	// Use this for initialization
	void Start ()
	{
		// Logs the battle start with the current scene name.
		Singleton<BugReport>.instance().GM_ReportAnalyzeLog(string.Format("Fight:{0}:BattleStart",ProcessingInfo.instance.SceneName), new Vector3(0f,0f,0f));
	}
	
	void OnDestroy()
	{
		// Clearing the static reference stops other code from reaching widgets of a destroyed HUD.
		mInstance = null;
		OnFeverImg_BG = null;
		OnFeverImg_Word = null;
		
		BattleDeadUI = null;
		
		DestroyImmediate(NotifyLabel);
		NotifyLabel =null;
		DestroyImmediate(WarningImgUI);
		WarningImgUI = null;
		
		DestroyImmediate(BloodLabel);
		BloodLabel = null;
		
		SceneLabel.text = string.Empty;
		DestroyImmediate(SceneLabel);
		SceneLabel = null;
		
		DestroyImmediate(ClockTimeLabel);
		ClockTimeLabel = null;
		
		DestroyImmediate(NotifyUI);
		NotifyUI = null;
		
		DestroyImmediate(ComboSprite);
		ComboSprite = null;
		
		DestroyImmediate(FlyTreasure);
		FlyTreasure = null;
		
		DestroyImmediate(FeverInitImg);
		FeverInitImg = null;
			
		DestroyImmediate(OnFeverImg);
		OnFeverImg = null;
		
		FinishSpriteList.Clear();
		FinishSpriteList = null;
		Camera2DObj = null;
		
		DestroyImmediate(MainPanel);
		MainPanel = null;
		
		DestroyImmediate(BloodSprite);
		BloodSprite = null;
		
		BuffUIList.Clear();
		BuffUIList = null;
		
		DestroyImmediate(SuperManGasBar);
		SuperManGasBar = null;
		
		DestroyImmediate(SuperManGasRect);
		SuperManGasRect =null;
		
		DestroyImmediate(StopFeverLabel);
		StopFeverLabel = null;
		
		DestroyImmediate(SuperBtn);
		SuperBtn = null;
		
		BattleDeadUI  = null;
		
		TurtorialBtn = null;
		TurtorialDirect = null;
		
		FriendTexture = null;
		FriendNameLabel = null;
		FriendPetUI = null;
		FriendPetNameLabel = null;
		FriendPetLevel = null;
		
		AddFriendObj = null;
		TimeFillSprite = null;		
		
		SceneCountImg = null;
		SceneCountLabel = null;
		
		BloodUIObj = null;
		pkPlayerName = null;
	}

	void Update ()
	{
		// Runs the timed hide set by setNotifyWord and clears the time so it fires once.
		if(NotifyClearTime != 0f && Time.time > NotifyClearTime)
		{
			NotifyUI.SetActive(false);
			NotifyClearTime = 0f;		
		}
		
	}
}
