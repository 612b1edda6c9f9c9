/*
 * Test button that alternates CloseLoadingUI and OpenLoadingUI on each click. Visible tracks its
 * own clicks, not the overlay's real state.
 */
using UnityEngine;

public class LoadingUITest : MonoBehaviour {

    bool Visible = false;

    void OnClick()
    {
        if (Visible == true)
        {
            Singleton<LoadingMgr>.instance().CloseLoadingUI();
            Visible = false;
        }
        else
        {
            Singleton<LoadingMgr>.instance().OpenLoadingUI();
            Visible = true;
        }
    }
}
