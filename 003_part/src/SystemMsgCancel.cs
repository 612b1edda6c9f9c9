/*
 * Forwards a click to the parent: OnPressCancel first, then CloseUI.
 */
using UnityEngine;

//-- 退出訊息點擊按鈕NO
public class SystemMsgCancel : MonoBehaviour
{
    void OnClick()
    {
		//-- 向上傳遞
		transform.parent.gameObject.SendMessage("OnPressCancel");
		transform.parent.gameObject.SendMessage("CloseUI");
    }
}
