/*
 * Passes clicks to the SellPage component that Awake fetches from the UI_PartnerSell object.
 */
using UnityEngine;

public class Button_SellPet : MonoBehaviour
{

  private SellPage Sell_Page;

  void OnDestroy() {
    Sell_Page = null;
  }
    
  void Awake() {
    Sell_Page = GameObject.Find("UI_PartnerSell").GetComponent<SellPage>();
  }

  void OnClick() {
    Sell_Page.Click_SellButton();
  }
}
