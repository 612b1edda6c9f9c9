/*
 * Forwards a click to the parent: OnPressOK first, then CloseUI.
 */
using UnityEngine;

//-- 退出訊息點擊按鈕OK
public class SystemMsgOK : MonoBehaviour
{
	void OnClick()
	{
		//-- 向上傳遞
		transform.parent.gameObject.SendMessage("OnPressOK");
		transform.parent.gameObject.SendMessage("CloseUI");
	}
	
}
