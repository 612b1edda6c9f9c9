/*
 * Forwards clicks to the SellPage component that Awake fetches from the UI_PartnerSell object.
 */
using UnityEngine;

public class Button_SalePet : MonoBehaviour {
  private SellPage CSellPage;
    
  void OnDestroy() {
    CSellPage = null;
  }

  // Use this for initialization
  void Awake () {
    CSellPage = CSellPage = GameObject.Find("UI_PartnerSell").GetComponent<SellPage>();
  }
  
  void OnClick () {
    CSellPage.Click_SellButton();
  }
}
