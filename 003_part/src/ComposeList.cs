/*
 * Builds one ComposeUnit under this grid for each row key of ComposeTable. Whenever the compose
 * type or the useful-compose filter changes, it sets the parent's vertical scroll bar back to 0.
 */
using UnityEngine;

public class ComposeList : MonoBehaviour
{
  public GameObject ComposeUnit_Prefab;
  private UIScrollBar ScrollBar;

  void OnDestroy() {
    ScrollBar = null;
  }

  void Awake() {
    foreach (int i in EntityManager.Instance.ComposeTable.GetRowKeys()) {
      GameObject Compose = Instantiate(ComposeUnit_Prefab) as GameObject;
      Compose.transform.parent = transform;
      Compose.transform.localScale = new Vector3(1, 1, 1);
      // Every clone starts at the same local position, and the Reposition call below spreads them
      // across the grid.
      Compose.transform.localPosition = new Vector3(0, 0, -35);
      Compose.GetComponentInChildren<ComposeUnit>().ID = i;
	   // easy way 保留一個效能值
      Destroy(Compose.GetComponent<UIPanel>());
    }

    GetComponent<UIGrid>().Reposition();
    Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_ComposeType_Change,
                                                       UpdateList);
    Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Show_Useful_Compose,
                                                       UpdateList);
  }

  private void UpdateList(string eventName, params object[] args) {
    // The event manager can still call this after the list has been destroyed.
    if (this == null) {
      return;
    }
    // The scroll bar is looked up from the parent's UIDraggablePanel on the first event and then
    // kept.
    if (ScrollBar == null) {
	  ScrollBar = transform.parent.GetComponent<UIDraggablePanel>().verticalScrollBar;
	}
    ScrollBar.scrollValue = 0;
  }
}
