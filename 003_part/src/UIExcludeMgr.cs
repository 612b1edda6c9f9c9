/*
 * Keeps UI objects mutually exclusive within numbered groups, driven by EventSystemMgr events that
 * are registered when the singleton is constructed. An open-UI group holds one object, and opening
 * a different one hides the previous one. An image-button group holds one button and recovers the
 * previous one when a different button arrives. A button group holds a list; an exclude event
 * focuses one button and unfocuses the rest. onDestroyScene_ empties all three maps.
 */
using UnityEngine;

using System.Collections.Generic;


/**
 * 用來處理，UI與UI間的排他性。
 */ 
public class UIExcludeMgr : Singleton<UIExcludeMgr>
{ 
	/**
	 * UI群組容器。
	 * key: UI群組編號(int)
	 * value: UIObject
	 */ 
	private Dictionary<int, GameObject> KeepUIMap = new Dictionary<int, GameObject>();
	
	/**
	 * ImageButtonDisable群組容器。
	 * key: ImageButtonDisable群組編號(int)
	 * value: UIObject
	 */ 
	private Dictionary<int, GameObject> KeepImageButtonDisableMap = new Dictionary<int, GameObject>();
	
	/**
	 * ButtonDisable群組容器。
	 * key: ButtonDisable群組編號(int)
	 * value: UIObject List
	 */ 
	private Dictionary<int, List<GameObject>> KeepButtonDisableMap = new Dictionary<int, List<GameObject>>();

	#region 基底相關
	/**
	 * 建構子。
	 */
	private UIExcludeMgr()
	{
		// The handlers are live from the singleton's creation, and nothing here unregisters them.
		RegisterEvent ();
	}
	#endregion

	#region EventSystem
	public void RegisterEvent()
	{
		Singleton<EventSystemMgr>.instance().RegisterEvent (Const.Event_Open_UI_Group, this.OpenUIExclude);
		Singleton<EventSystemMgr>.instance().RegisterEvent (Const.Event_Disable_Image_Button_Group, this.ImageButtonDisableExclude);
		Singleton<EventSystemMgr>.instance().RegisterEvent (Const.Event_Disable_Button_Group, this.ButtonDisableExclude);
		Singleton<EventSystemMgr>.instance().RegisterEvent (Const.Event_Disable_Button_Register, this.ButtonDisableRegister);
		Singleton<EventSystemMgr>.instance().RegisterEvent (Const.Event_Clear_UI_Group, this.ClearUIGroupData);
	}
	#endregion

	#region 釋放 
	
	public void onDestroyScene_()
	{
		KeepUIMap.Clear ();
		KeepImageButtonDisableMap.Clear ();
		KeepButtonDisableMap.Clear ();
	}
	#endregion
	#region Event Response	
	/**
	 * <summary>群組是ImageButtonDisable註冊。</summary>
	 */
	private void ImageButtonDisableExclude(string eventName, params object[] args )
	{
		// args[0] is the button and args[1] its group ID; the cast requires a boxed int.
		GameObject buttonObject = (GameObject)args[0];
		int groupID = (int) args[1];
		
		// 此群沒註冊過
		if (!KeepImageButtonDisableMap.ContainsKey (groupID))
		{
			KeepImageButtonDisableMap[groupID] = buttonObject;
			return;
		}
		
		// 判斷相同UI
		if (KeepImageButtonDisableMap[groupID] == buttonObject) return;
		
		// 恢復先前註冊的ImageButtonDisable
		if (KeepImageButtonDisableMap[groupID] != null)
		{
			// The previous button is recovered before it is replaced; a destroyed one compares
			// equal to null under Unity's equality and is skipped.
			KeepImageButtonDisableMap[groupID].GetComponent<ImageButtonDisable>().Recover();
		}
				
		// 新的UI註冊進去
		KeepImageButtonDisableMap[groupID] = buttonObject;
	}
	
	
	/**
	 * <summary>群組ButtonDisable註冊。</summary>
	 */
	private void ButtonDisableRegister(string eventName, params object[] args )
	{
		GameObject buttonObject = (GameObject)args[0];
		int groupID = (int) args[1];
		
		if (!KeepButtonDisableMap.ContainsKey (groupID))
		{
			KeepButtonDisableMap[groupID] = new List<GameObject>();
		}
		// Registering the same button twice adds it twice.
		KeepButtonDisableMap[groupID].Add(buttonObject);
	}
	
	/**
	 * <summary>群組ButtonDisable。</summary>
	 */
	private void ButtonDisableExclude(string eventName, params object[] args )
	{
		GameObject buttonObject = (GameObject)args[0];
		int groupID = (int) args[1];
		
		// The group must already be registered, because the direct lookup throws for an unknown
		// ID.
		foreach(GameObject exBtn_ in KeepButtonDisableMap[groupID])
		{
			if (exBtn_ == buttonObject)
			{
				exBtn_.GetComponent<ButtonDisable>().OnFocusButton();
			}
			else
			{
				exBtn_.GetComponent<ButtonDisable>().OnLoseFocusButton();
			}
		}
	}
	
	/**
	 * 清除註冊表。(重連用)
	 */
	private void ClearUIGroupData(string eventName, params object[] args )
	{
		int GroupIndex = (int) args[0];
		if (KeepUIMap.ContainsKey(GroupIndex))
		{
			// Only the open-UI map loses that group; the button maps keep their entries.
			KeepUIMap.Remove(GroupIndex);
		}
	}
	
	/**
	 * <summary>群組間彼此的UI互斥。</summary>
	 */
	private void OpenUIExclude(string eventName, params object[] args )
	{
		GameObject UIObject = (GameObject)args[0];
		int groupID = (int) args[1];
		// args[0] is the UI object, args[1] the group ID, and args[2] is true to open or false to
		// close.
		bool isOpen = (bool) args[2];
		
		if (isOpen) //開啟UI
		{
			//這個UI尚未註冊過，註冊它
			if ( ! KeepUIMap.ContainsKey(groupID) )
			{
				KeepUIMap[groupID] = UIObject;
				return;
			}
			// 判斷相同的UI
			if (KeepUIMap[groupID] == UIObject) return;
			
			//已註冊過，順便判斷它是否還在 KeepUIMap[groupID] == false
			if ( KeepUIMap[groupID] == null )
			{
				// A destroyed previous UI compares equal to null, so the new one takes its slot
				// without hiding anything.
				KeepUIMap[groupID] = UIObject;
				return;
			}
			// 將原來的UI不顯示，並取代原來的UI
			NGUITools.SetActive(KeepUIMap[groupID],false);
			
			KeepUIMap[groupID] = UIObject;
			
		}
		else //關閉UI行為
		{
			//現在這群裡面有UI在嗎？ KeepUIMap[groupID] == false
			if ( ! KeepUIMap.ContainsKey(groupID) )
			{
				return;
			}

			// Closing with null hides and drops whatever the group holds. Closing the group's
			// current UI only drops it, without hiding it. Closing any other UI changes nothing.
			if ( UIObject == null ) 
			{
				if ( KeepUIMap[groupID] != null )
					NGUITools.SetActive( KeepUIMap[groupID] ,false);
				KeepUIMap.Remove(groupID);
			}
			else if (KeepUIMap[groupID] == UIObject)
			{
				//一定要把这个移掉 要不然会报错
				KeepUIMap.Remove(groupID);	
			}
		}

	}

	#endregion
}
