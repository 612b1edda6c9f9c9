/*
 * Swaps two panels on click by showing OpenObj and hiding CloseObj. First, if OpenObj is named
 * UI_SelectFriend, its parent is shown. If this button is named Button_O, the ID held by the
 * ComposeInfo component is broadcast as the compose-select event.
 */
using UnityEngine;

public class Button_Return : MonoBehaviour {
  public GameObject OpenObj;
  public GameObject CloseObj;

  void OnDestroy() {
    OpenObj = null;
    CloseObj = null;
  }

  void OnEnable () {
  }
  
  public void OnClick() {
    if (enabled == false) {
      return;
    }

    if (OpenObj.name == "UI_SelectFriend") {
      OpenObj.transform.parent.gameObject.SetActive(true);
    }

    // 如果事情按下的是O鍵
    if (gameObject.name == "Button_O") {
      //處裡合成時選到哪個合成卡
      GameObject ComposeInfo = GameObject.Find("ComposeInfo");
      // This returns before the swap, so with no ComposeInfo object both panels stay as they are.
      if (ComposeInfo == null) {
        return;
      }

      ComposeInfo ScriptComposeInfo = ComposeInfo.GetComponentInChildren<ComposeInfo>();
      if (ScriptComposeInfo == null) {
        return;
      }

      int iSelectID = ScriptComposeInfo.ID;
      Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Compose_Select, new object[]{iSelectID});
    }
    OpenObj.SetActive(true);
    CloseObj.SetActive(false);
  }
}
