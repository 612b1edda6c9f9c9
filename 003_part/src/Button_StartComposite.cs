/*
 * Starts composition on the shared CompositePage when clicked. If the player's NewPlayerState is
 * not -2, it is first set to -2 and the TeachProcess(Clone) object is destroyed.
 */
using UnityEngine;

public class Button_StartComposite : MonoBehaviour
{
  public GameObject MainPage;
  private CompositePage MainPage_Com;

  void OnDestroy() {
    MainPage = null;
    MainPage_Com = null;
  }

  void Awake() {
    MainPage_Com = MainPage.GetComponent<CompositePage>();
  }
    
  void OnClick() {
    if (Singleton<PlayerInfo>.instance().NewPlayerState != -2) {
      Singleton<PlayerInfo>.instance().Set_NewPlayerState(-2);
      Destroy(GameObject.Find("TeachProcess(Clone)"));
    }

    CompositePage.instance.StartComposite();
  }
}
