/*
 * One of a pair of toggle buttons. A click sets ProcessingInfo.Compose_FriendType to this button's
 * FriendCompose flag and announces it with Event_ComposeType_Change. Buttons whose flag differs
 * dim to half alpha, and the clicked one returns to full alpha.
 */
using UnityEngine;

public class Button_ComposeTypeChange : MonoBehaviour {

    public bool FriendCompose;
    UILabel Lable_UI;
    UISlicedSprite BG_UI;

    // Use this for initialization
    void Awake () {
        Lable_UI = transform.FindChild("Label").GetComponent<UILabel>();
        BG_UI = transform.FindChild("Background").GetComponent<UISlicedSprite>();

        if(!FriendCompose)
        {
            // The non-friend button selects itself at start, before it registers, so only buttons
            // registered earlier see that event.
            OnClick();
        }

        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_ComposeType_Change, ChangeType);
    }

    void ChangeType(string eventName, params object[] args) {
        if(ProcessingInfo.instance.Compose_FriendType != FriendCompose)
            SetAlpha(0.5f);
    }

    void OnClick()
    {
        ProcessingInfo.instance.Compose_FriendType = FriendCompose;
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_ComposeType_Change);
        SetAlpha(1f);
    }

    void SetAlpha(float Alpha)
    {
        BG_UI.alpha = Lable_UI.alpha = Alpha;
    }
}
