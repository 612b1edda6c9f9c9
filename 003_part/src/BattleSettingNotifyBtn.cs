/*
 * Keeps an on/off hint setting saved between sessions and shows it by swapping a child sprite.
 * Start reads the saved int, where a missing key means on. Each click flips the flag, updates the
 * sprite and writes 1 or 0 back.
 */
using UnityEngine;

public class BattleSettingNotifyBtn : MonoBehaviour
{
    private UISprite TouchIcon;
    private bool IsOpen = true;
    private void OnDestroy()
    {
        TouchIcon = null;
    }

    void Start()
    {
        // TouchIcon is set only here, so changeIcon would fail if OnClick ran before Start.
        TouchIcon = transform.FindChild("Background").GetComponent<UISprite>();
        IsOpen = true;
        if (ClientSaveFile.instance().HasKey(Const.m_strHintSetting))
        {
            // Any saved value other than 1, such as 0 or 2, counts as off.
            if (ClientSaveFile.instance().GetInt(Const.m_strHintSetting) == 1)
            {
                IsOpen = true;
            }
            else
            {
                IsOpen = false;
            }
        }
        changeIcon(IsOpen);
    }

    void Update()
    {
    }

    void OnClick()
    {
        IsOpen = !IsOpen;
        changeIcon(IsOpen);
        SaveFile(IsOpen);
    }

    private void SaveFile(bool IsOpen)
    {
        int nValue = 0;
        if (IsOpen)
        {
            nValue = 1;
        }
        else
        {
            nValue = 0;
        }
        // This writes the same key that Start reads, so the state is restored the next time the
        // object starts.
        ClientSaveFile.instance().SetInt(Const.m_strHintSetting, nValue);
    }


    void changeIcon(bool IsOpen)
    {
        if (IsOpen)
        {
            TouchIcon.spriteName = "Common_Friend_ButtonHandsel";
        }
        else
        {
            TouchIcon.spriteName = "Common_Friend_ButtonNo";
        }
    }
}
