/*
 * Checks the pet selection on the UI_PartnerSell page before selling. An empty selection or one
 * over ten raises a system message; otherwise the MsgBox object is shown.
 */
using UnityEngine;

public class Button_SellStart : MonoBehaviour
{
  public GameObject MsgBox;
  private SellPage Sell_Page;

  void OnDestroy() {
    Sell_Page = null;
    MsgBox = null;
  }
    
  void Awake() {
    Sell_Page = GameObject.Find("UI_PartnerSell").GetComponent<SellPage>();
  }

  void OnClick() {
    // 未選寵物
    if (Sell_Page.SellPetIDlist.Count == 0) {
      Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,
                                                   new object[]{StringMap.instance().Get("Pet_No_Select")});
    } else if (Sell_Page.SellPetIDlist.Count > 10) {
      // A selection of more than ten, such as eleven, is refused, while exactly ten still opens
      // MsgBox.
      Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,
                                                   new object[]{StringMap.instance().Get("Pet_Sell_TooMany")});
    } else {
      MsgBox.SetActive(true);
    }
  }			
}
