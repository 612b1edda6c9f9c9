/*
 * Sound, music, hint and background-music switches stored in ClientSaveFile as 1 for on or 0 for
 * off, with on as the default. dictGameSetting holds committed values and dictNewSetting holds
 * pending toggles: Press* handlers flip pending values and icons, SaveSetting commits and writes
 * them, and CancelSetting redraws icons from committed values. Buttons are found by a GameObject
 * name equal to the setting key. Background music switches live on each toggle and is set back by
 * ResetGameSetting.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSetting : MonoBehaviour {

	Dictionary<string, bool> dictGameSetting = null;		//遊戲內記憶值
	Dictionary<string, GameObject> dictIconMapping = null;	//開關圖示對應
	Dictionary<string, bool> dictNewSetting = null;			//暫存值

	void Awake()
	{
		dictGameSetting = new Dictionary<string, bool>();
		dictIconMapping = new Dictionary<string, GameObject>();
		dictNewSetting = new Dictionary<string, bool>();
	}

	void Start () {

		List<string> SettingList = new List<string>{Const.m_strAudioSetting, Const.m_strMusicSetting, 
			Const.m_strHintSetting, Const.m_strBkMusicSetting};

		bool IsOn;
		foreach (string key in SettingList)
		{
			//未寫入過會先給他寫1=開
			if (!ClientSaveFile.instance().HasKey(key))
			{
				ClientSaveFile.instance().SetInt(key, 1);
			}

			// Any stored value other than 1 reads as off.
			if (ClientSaveFile.instance().GetInt(key) == 1)
			{
				IsOn = true;
			}
			else
			{
				IsOn = false;
			}

			dictGameSetting.Add(key, IsOn);
		}

		foreach (string key in dictGameSetting.Keys)
		{
			// A key with no matching object is logged and left out of dictIconMapping, so it is
			// never drawn or toggled.
			GameObject ButtonObj = GameObject.Find(key);
			if (ButtonObj == null)
			{
				Singleton<DebugLogger>.instance().WriteLog ("Avatar", LogPriority.WARNING, 
				                                            string.Format ("{0} Connot Find Object.", key));
				continue;
			}

			dictIconMapping.Add(key, ButtonObj);
		}
		// Called here because Unity runs OnEnable before Start, while the dictionaries are still
		// empty.
		ResetGameSetting();
	}

	void OnEnable()
	{
		// Reopening drops uncommitted toggles and redraws from committed values.
		dictNewSetting.Clear();
		ResetGameSetting();
	}

	void OnDestroy()
	{
		dictGameSetting.Clear();
		dictIconMapping.Clear();
		dictNewSetting.Clear();
	}
	
	void ResetGameSetting()
	{
		GameObject Button_;
		bool IsOn_ = true;

		foreach (string key in dictGameSetting.Keys)
		{
			if (!dictIconMapping.ContainsKey(key))		continue;

			Button_ = dictIconMapping[key];
			IsOn_ = dictGameSetting[key];
			
			SetSwitchIcon(Button_, IsOn_);
		}

		if (dictGameSetting.ContainsKey(Const.m_strBkMusicSetting))
		{
			// Rebroadcasts the committed state so music switched by PressBKMusicSetting goes back
			// on cancel or reopen.
			Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_BKMusic_Switch, dictGameSetting[Const.m_strBkMusicSetting]);
		}
	}

	void SaveSetting()
	{
		int iTmp_;
		// Only keys toggled since the last OnEnable are written; they stay in dictNewSetting until
		// OnEnable clears it.
		foreach (string key in dictNewSetting.Keys)
		{
			if (dictNewSetting[key])
			{
				iTmp_ = 1;
			}
			else
			{
				iTmp_ = 0;
			}

			//遊戲內記憶值
			dictGameSetting[key] = dictNewSetting[key];
			//寫檔
			ClientSaveFile.instance().SetInt(key, iTmp_);
		}
	}

	//回上一頁
	void CancelSetting()
	{
		ResetGameSetting();
	}

	//較為鬆散的方便連結
	void PressMusicSetting()
	{
		UpdateSetting(Const.m_strMusicSetting);
	}
	void PressAudioSetting()
	{
		UpdateSetting(Const.m_strAudioSetting);
	}
	void PressTempleSetting()
	{
		UpdateSetting(Const.m_strHintSetting);
	}
	void PressBKMusicSetting()
	{
		UpdateSetting(Const.m_strBkMusicSetting);
		//會直接影響背景音樂的架構
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_BKMusic_Switch, dictNewSetting[Const.m_strBkMusicSetting]);
	}

	void UpdateSetting(string strConfigName_)
	{
		if (!dictGameSetting.ContainsKey(strConfigName_) ||
		    !dictIconMapping.ContainsKey(strConfigName_))
		{
			Singleton<DebugLogger>.instance().WriteLog ("Avatar", LogPriority.WARNING, 
			                                            string.Format ("dictGameSetting or dictIconMapping KeyError : {0}", strConfigName_));
			return;
		}
		
		if (!dictNewSetting.ContainsKey(strConfigName_))
		{
			// The first toggle of a key starts from its committed value; example: committed on
			// gives off on the first press and on again on the second.
			dictNewSetting.Add(strConfigName_, dictGameSetting[strConfigName_]);
		}
		
		dictNewSetting[strConfigName_] = !dictNewSetting[strConfigName_];
		SetSwitchIcon(dictIconMapping[strConfigName_], dictNewSetting[strConfigName_]);
	}

	void SetSwitchIcon(GameObject Button_, bool IsOn_)
	{
		// The button needs a UISlicedSprite child to show the switch state.
		UISlicedSprite SwicthBtn = Button_.GetComponentInChildren<UISlicedSprite>();

		if (IsOn_)
		{
			SwicthBtn.spriteName = Const.m_strSwitch_On_Spite;
		}
		else
		{
			SwicthBtn.spriteName = Const.m_strSwitch_Off_Spite;
		}
	}
}
