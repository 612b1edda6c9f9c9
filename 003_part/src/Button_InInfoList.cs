/*
 * Switches screens on click by activating StartObject, then hiding SelfObject and CloseObject;
 * when Enable is false the click is ignored.
 */
using UnityEngine;

public class Button_InInfoList : MonoBehaviour {
    public GameObject SelfObject;  //目前介面
    public GameObject CloseObject;   //關閉介面
    public GameObject StartObject;    //開啓介面
    public bool Enable = true;

    void OnDestroy() {
        SelfObject = null;
        CloseObject = null;
        StartObject = null;
    }
    void OnClick()
    {   
        if (!Enable)
            return;

        StartObject.SetActive(true);
        SelfObject.SetActive(false);
        CloseObject.SetActive(false);
    }
}
