/*
 * Forwards clicks to SellPage.Click_ReplaceButton on the "UI_PartnerSell" object found during
 * Awake.
 */
using UnityEngine;

public class Button_ReplacePet : MonoBehaviour
{
    SellPage Sell_Page;
    void OnDestroy() {
        Sell_Page = null;
    }
    void Awake () {
        Sell_Page = GameObject.Find("UI_PartnerSell").GetComponent<SellPage>();
    }
	
	void OnClick () {
        Sell_Page.Click_ReplaceButton();
	}
}
