/*
 * Drives the battle HUD for the super skill: the gas bar fill, the super button sprite, one
 * portrait slot per line pet, and the combo bonus labels above them. Start sorts the TweenPosition
 * and TweenScale components on each pet and combo object into per-role lists by component order.
 * playerGetGasEvent turns the gas counters into a bar fraction and, on the first charge, fills the
 * portraits and builds the entity-ID-to-slot map. SetComboTxt and closeAllUI both index slots
 * through that map, so they rely on at least one charged gas event having run after Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuperSkillUIModule : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake, so it points at whichever instance woke last.
	/// </summary>
	public static SuperSkillUIModule instance;
	public GameObject SuperManBtn;
	public GameObject FeverBtn;
	public List<GameObject> SuperPetImgObjList;
	public List<GameObject> SuperPetObjList;
	public List<UISprite> SuperPetImgList;
	public UIFilledSprite FeverProgressBar;
	public List<GameObject> SuperPetComboList;
	private int TotalFeverTime = 45;	
	private float FeverTime;
	public bool IsFinal;
	public bool IsStartTime;
	/// <summary>
	/// Guards the one-time portrait setup in playerGetGasEvent; nothing in this class resets it.
	/// </summary>
	private bool IsInitial;
	/// <summary>
	/// Last value passed to processSuperPetUIVisible, so repeated gas events replay the open tweens
	/// only while the portraits are hidden.
	/// </summary>
	private bool UIVisible;
	/// <summary>
	/// Makes the portrait widgets get enabled only on the first show; later shows just replay
	/// tweens.
	/// </summary>
	private bool FirstPetUIVisible;
	/// <summary>
	/// These five lists are filled in Start from each pet object's tweens, so list index equals
	/// portrait slot index.
	/// </summary>
	private List<TweenPosition> SuperPetOpenAniList1 = new List<TweenPosition>();
	private List<TweenScale> SuperPetOpenAniList2 = new List<TweenScale>();
	private List<TweenPosition> SuperPetJumpAniList = new List<TweenPosition>();
	private List<TweenPosition> SuperPetDownAniList = new List<TweenPosition>();
	private List<TweenScale> SuperPetBackAniList = new List<TweenScale>();
	public  List<GameObject> SuperPetParticleList = new List<GameObject>();
	public List<UISprite> SuperPetAttrList = new List<UISprite>();
	public List<UILabel> StarLabelList = new List<UILabel>();
	public List<UISprite> QuailyImgList = new List<UISprite>();
	private List<UILabel> mSuperPetComboLabelList = new List<UILabel>();
	public  List<UILabel> SuperPetComboLabelList
	{
		get {return mSuperPetComboLabelList;}
		set {mSuperPetComboLabelList = value;}
	}
	private List<TweenScale> ComboOpenAniList = new List<TweenScale>();
	private List<TweenScale> ComboBackAniList = new List<TweenScale>();
	// Dictionary<EntityID, LineIdx>
	private Dictionary<int,int> PetEntityIDtoLineIdxMap = new Dictionary<int, int>();
	/// <summary>
	/// Holds the very list passed to SetComboTxt, not a copy, so closeAllUI can send those pets
	/// back down.
	/// </summary>
	private List<int> PetSameKeyList = new List<int> ();

	public float setFeverTime
	{
		set {FeverTime = value;}
	}
    void OnDestroy()
    {
        SuperPetImgObjList.Clear();
        SuperPetImgObjList = null;
        SuperPetObjList.Clear();
        SuperPetObjList = null;
        SuperPetOpenAniList1.Clear();
        SuperPetOpenAniList1 = null;
        SuperPetJumpAniList.Clear();
        SuperPetJumpAniList = null;
        SuperPetDownAniList.Clear();
        SuperPetDownAniList = null;
        SuperPetBackAniList.Clear();
        SuperPetBackAniList = null;
        SuperPetAttrList.Clear();
        SuperPetAttrList = null;
        SuperPetImgList.Clear();
        SuperPetImgList = null;
        FeverProgressBar = null;
        SuperPetComboList.Clear();
        SuperPetComboList = null;
        StarLabelList.Clear();
        StarLabelList = null;
        QuailyImgList.Clear();
        QuailyImgList = null;
        FeverProgressBar = null;
        SuperManBtn = null;
        FeverBtn = null;
    }

	/// <summary>
	/// Runs before any Start in the scene load, so Start below and other scripts can use instance.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	//先關掉一些UI
	public void closeAllUI()
	{
		SuperManBtn.SetActive(false);
		FeverBtn.SetActive(false);		
		// Portraits stay up while at least one star is charged; only the combo labels and buttons
		// always go away.
		processComboUIVisible(false);
		if(SuperManModule.instance.SuperGasInfo["Star"]<1)
		{
			processSuperPetUIVisible(false);
		}
		for(int i=0;i<PetSameKeyList.Count;i++)
		{
			// Slots come from the map built in playerGetGasEvent, so only pets that jumped in
			// SetComboTxt get the down tween and lose their particle.
			int idx = PetEntityIDtoLineIdxMap[PetSameKeyList[i]];
			SuperPetDownAniList[idx].Reset();
			SuperPetDownAniList[idx].Play(true);
			SuperPetParticleList[idx].SetActive(false);
		}
	}

	// 觸發超能解體或是夥伴上陣溶解
	private void processSuperPetUIVisible(bool IsVisible)
	{
		// Loops stop at the number of line pets, so with 3 pets and 5 slots only slots 0 to 2
		// animate.
		int UISize = PlayerAvatarObj.instance.lLinePet.Count;

		// true
		if(IsVisible)
		{
			if(!FirstPetUIVisible)
			{
				for(int i=0;i<SuperPetImgList.Count;i++)
				{
					if(i>=UISize)
						break;
					SuperPetImgObjList[i].SetActive(true);
					SuperPetImgList[i].enabled = true;
					SuperPetAttrList[i].enabled = true;
					StarLabelList[i].enabled = true;
					// An empty sprite name means playerGetGasEvent found no quality for that pet,
					// so its quality icon stays off.
					if(QuailyImgList[i].spriteName!=string.Empty)
					{
						QuailyImgList[i].enabled = true;
					}
				}
				FirstPetUIVisible = true;
			}
			for(int i=0;i<SuperPetOpenAniList1.Count;i++)
			{
				if(i>=UISize)
					break;
				// Reset before Play restarts each tween from its start even if it was mid-play.
				SuperPetOpenAniList1[i].Reset();
				SuperPetOpenAniList1[i].Play(true);
			}
			for(int i=0;i<SuperPetOpenAniList2.Count;i++)
			{
				if(i>=UISize)
					break;
				SuperPetOpenAniList2[i].Reset();
				SuperPetOpenAniList2[i].Play(true);
			}
		}
		// false
		if(!IsVisible)
		{
			// Hiding only plays the back scale tweens; the slot objects remain active.
			for(int i=0;i<SuperPetBackAniList.Count;i++)
			{
				if(i>=UISize)
					break;
				SuperPetBackAniList[i].Reset();
				SuperPetBackAniList[i].Play(true);
			}
		}
		UIVisible = IsVisible;
	}

	private void processComboUIVisible(bool IsVisible)
	{
		// Same pet-count cap as the portraits; combo slots past the line size are left alone.
		int UISize = PlayerAvatarObj.instance.lLinePet.Count;
		if(IsVisible)
		{
			for(int i=0;i<ComboOpenAniList.Count;i++)
			{
				if(i>=UISize)
					break;
				ComboOpenAniList[i].Reset();
				ComboOpenAniList[i].Play(true);
			}	
		}
		if(!IsVisible)
		{
			for(int i=0;i<ComboBackAniList.Count;i++)
			{
				if(i>=UISize)
					break;
				ComboBackAniList[i].Reset();
				ComboBackAniList[i].Play(true);
			}
		}
	}
	void Start () 
	{
		BattleUIObj.mInstance.TurtorialUIBtnHandObj.SetActive (false);
		instance.FeverProgressBar.enabled = false;
		for(int i=0;i<SuperPetObjList.Count;i++)
		{
			// Component order decides roles: first is open, second jump, third down, and any more
			// are ignored. Each pet object needs all three, or later pets land at shifted indices.
			TweenPosition[] TWList = SuperPetObjList[i].GetComponents<TweenPosition>();
			for(int j=0;j<TWList.Length;j++)
			{
				if(j==0)
				{
					SuperPetOpenAniList1.Add(TWList[j]);
				}
				else if(j==1)
				{
					SuperPetJumpAniList.Add(TWList[j]);
				}					
				else if(j==2)
				{
					SuperPetDownAniList.Add(TWList[j]);
				}					
			}

			// First TweenScale is the open scale, second the back scale.
			TweenScale[] TSList = SuperPetObjList[i].GetComponents<TweenScale>();
			for(int j=0;j<TSList.Length;j++)
			{
				if(j==0)
				{
					SuperPetOpenAniList2.Add(TSList[j]);
				}
				else if(j==1)
				{
					SuperPetBackAniList.Add(TSList[j]);
				}
			}
		}
		for(int i=0;i<SuperPetParticleList.Count;i++)
		{
			SuperPetParticleList[i].SetActive(false);
		}
		for(int i=0;i<SuperPetComboList.Count;i++)
		{
			// Combo objects use the same order: first scale opens, second hides; the label comes
			// from the same object.
			TweenScale[] TSList = SuperPetComboList[i].GetComponents<TweenScale>();
			for(int j=0;j<TSList.Length;j++)
			{
				if(j==0)
				{
					ComboOpenAniList.Add(TSList[j]);
				}
				else if(j==1)
				{
					ComboBackAniList.Add(TSList[j]);
				}
			}

			mSuperPetComboLabelList.Add( SuperPetComboList[i].GetComponent<UILabel>() );
		}	
		// Every portrait starts hidden until the first charged gas event shows it.
		for(int i=0;i<SuperPetImgObjList.Count;i++)
		{
			SuperPetImgObjList[i].SetActive(false);
			SuperPetAttrList[i].enabled = false;
			StarLabelList[i].enabled = false;
			QuailyImgList[i].enabled = false;
		}
	}

	void Update () 
	{
	}
	public void setSuperUIVisible(bool IsVisible)
	{
	}
	public void setSuperSkillVisible(bool IsVisible)
	{
		// Only true starts the super skill and switches entity actions; false does nothing.
		if(IsVisible)
		{
			SuperManModule.instance.StartSuperMan();
			EntityManager.setAllEntityIsAction(true,true,false);
		}
	}
	public void playerGetGasEvent()
	{
		// Gas as a fraction of all stars. With a per-star max of 100, 3 stars, Star 1 and Gas 20:
		// NowGas 120, AllGas 300, GasPercent 0.4.
		int NowGas = SuperManModule.instance.SuperGasInfo["Star"]*SuperManModule.instance.GetSuperGasMax() + SuperManModule.instance.SuperGasInfo["Gas"];
		int AllGas = SuperManModule.instance.GetSuperGasMax()*SuperManModule.instance.GetSuperGasStarMax();
		float GasPercent = (float)NowGas/(float)AllGas;

		//第一次超人用教學
		if(SuperManModule.instance.SuperGasInfo["Star"] >= 1
		   && PlayerAvatarObj.instance.TouchPhaseFlag == TempoCommand.Turtorial_Super01)
		{
					BattleUIObj.mInstance.NotifyLabel.text = StringMap.instance().Get("NewPlayer_SuperBtn");
					BattleUIObj.mInstance.TurtorialUIBtnHandObj.SetActive(true);
					BattleUIObj.mInstance.Sprite_T_Attack.SetActive(false);
					TouchMoveNewUI.instance.initUI();
					TouchMoveNewUI.instance.IsShowTurtorial = false;
		}

		if(SuperManModule.instance.SuperGasInfo["Star"] >= 1)
		{
			// 1星
			if(SuperManModule.instance.SuperGasInfo["Star"] == 1)
			{
				BattleUIObj.mInstance.SuperBtnImg.spriteName = "Fighting_Main_HpEnergeBar_SkillButton1";

				//強制在曲線圖上加回暖機的血量，所以血低了maybe 不會啟動
				if(GasPercent < 0.4f)
					GasPercent = 0.4f;
			}
			// 2星
			else if(SuperManModule.instance.SuperGasInfo["Star"] == 2)
			{
				BattleUIObj.mInstance.SuperBtnImg.spriteName = "Fighting_Main_HpEnergeBar_SkillButton2";

				//強制在曲線圖上加回暖機的血量，所以血低了maybe 不會啟動
				if(GasPercent < 0.68f)
					GasPercent = 0.68f;
			}
			// 3星
			else
			{
				BattleUIObj.mInstance.SuperBtnImg.spriteName = "Fighting_Main_HpEnergeBar_SkillButton3";
				GasPercent = 1.0f;
			}

			// The start sound plays only when the super button is inactive and the avatar is not
			// already in super mode.
			if (!BattleUIObj.mInstance.SuperBtn.activeSelf && !PlayerAvatarObj.instance.IsInSuperMan) 
			{
				TempoControl.m_instance.PlayAudio("PW_Skill_Godskillstart");
			}


			//圖片一定要在super man第一次出現的時候改變
			if(!IsInitial)
			{
				List<GameObject> temp= new List<GameObject>();
				for(int i=PlayerAvatarObj.instance.lLinePet.Count-1;i>=0;i--)
				{
					temp.Add(PlayerAvatarObj.instance.lLinePet[i]);
				}
				for(int i=0;i<temp.Count;i++)
				{
					string PetIcon = EntityManager.Instance.PetTable.ReadField_AsString("Icon",temp[i].GetComponent<EntityAvatar>().PetID);
					int PetFakeID  = temp[i].GetComponent<EntityCommAttr>().id;
					PetEntityIDtoLineIdxMap[PetFakeID] = i;
					SuperPetImgList[i].spriteName = PetIcon;
					SuperPetImgList[i].GetComponent<OnClickSuperPet>().EntityID = PetFakeID;
					
					int PetID = temp[i].GetComponent<EntityAvatar>().PetID;
					StarLabelList[i].text = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star",PetID).ToString();
					string QualitySpriteName = string.Empty;
					// Without a quality sprite, the icon is disabled and its name cleared, which
					// processSuperPetUIVisible checks later.
					bool SpritCheck = Singleton<ItemMgr>.instance().GetQualitySpriteNameByItemID(PetID,out QualitySpriteName);
					if(!SpritCheck)
					{
						QuailyImgList[i].enabled = false;
						QuailyImgList[i].spriteName = string.Empty;
					}
					else
					{
						QuailyImgList[i].spriteName = QualitySpriteName;
					}
				}
				foreach(var kvp in SuperManModule.instance.petElementInfo)
				{
					// Takes the first element entry for each pet; every key in petElementInfo must
					// already be in the map.
					string PetElementSpriteName = PetTeamManager.instance.GetElementSpritName(SuperManModule.instance.petElementInfo[kvp.Key][0]);
					int idx = PetEntityIDtoLineIdxMap[kvp.Key];
					SuperPetAttrList[idx].spriteName = PetElementSpriteName;
				}
				IsInitial = true;
			}

			if(!UIVisible)
			{
				processSuperPetUIVisible(true);
			}
		}
		//還未有超能
		else
		{
			// With no star, the bar shows the raw fraction and the super button and fever flag are
			// turned off.
			BattleUIObj.mInstance.SuperBtn.SetActive(false);
			TempoControl.m_instance.OnFeverFlag(false);
		}
		BattleUIObj.mInstance.SuperManGasBar.fillAmount = GasPercent;
	}
		
	public void AvatarRegisterFinish(GameObject Entity)
	{

	}

	// 超能合體阿qq
	public void SetComboTxt(List<int> SameKeyList)
	{
		// Writes the first bonus value for each mapped pet, so a value of 15 shows "+15%".
		foreach(var kvp in SuperManModule.instance.petCombBonus)
		{
			// 夥伴昏倒的話直接R掉該圖片
			if(!PetEntityIDtoLineIdxMap.ContainsKey(kvp.Key))
			{
				continue;
			}
			int PetLineIdx = PetEntityIDtoLineIdxMap[kvp.Key];
			SuperPetComboLabelList[PetLineIdx].text = string.Format("+{0}%",kvp.Value[0].ToString());

			// 播放靠近動畫與粒子效果
			if(SameKeyList.Contains(kvp.Key))
			{
				// Only pets in SameKeyList jump and show particles; other pets just get their
				// label updated.
				SuperPetJumpAniList[PetLineIdx].Reset();
				SuperPetJumpAniList[PetLineIdx].Play(true);
				SuperPetParticleList[PetLineIdx].SetActive(true);
			}
		}
		// Kept so closeAllUI can play the down tween for exactly these pets.
		PetSameKeyList = SameKeyList;
		processComboUIVisible(true);
	}

}
