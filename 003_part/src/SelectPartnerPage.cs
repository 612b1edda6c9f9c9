/*
 * Simulates a click on ControlObj as soon as this page is created, by sending it OnClick.
 */
using UnityEngine;

public class SelectPartnerPage : MonoBehaviour
{
    public GameObject ControlObj;

    private void OnDestroy() {
        ControlObj = null;
    }

    void Awake() {
        ControlObj.SendMessage( "OnClick" );
    }
}
