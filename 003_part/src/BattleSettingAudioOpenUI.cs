/*
 * A toggle for the battle sound setting, stored in ClientSaveFile under Battle_SettingAudio as 1
 * or 0 and applied through TempoControl.SoundVolume. UIStart applies the saved value, and OnClick
 * flips it.
 */
using UnityEngine;

public class BattleSettingAudioOpenUI : MonoBehaviour {
    public UISlicedSprite MusicIcon;

    private string SettingMusicStr = "Battle_SettingAudio";
    public static BattleSettingAudioOpenUI instance;

    void OnDestroy() {
        MusicIcon = null;
    }

    void Awake() {
        instance = this;
    }

    public void UIStart() {
        // With no saved value the setting defaults to 1 before it is read.
        if (!ClientSaveFile.instance().HasKey(SettingMusicStr)) {
            ClientSaveFile.instance().SetInt(SettingMusicStr, 1);
        }
        int Volume = ClientSaveFile.instance().GetInt(SettingMusicStr);
        TempoControl.m_instance.SoundVolume(ClientSaveFile.instance().GetInt(SettingMusicStr));
        changeIcon(Volume);
    }

    void OnClick() {
        
        int Volume = ClientSaveFile.instance().GetInt(SettingMusicStr);
        // A stored 1 becomes 0, and any other stored value becomes 1.
        if (Volume == 1) {
            Volume = 0;
        }
        else {
            Volume = 1;
        }
        changeIcon(Volume);

        ClientSaveFile.instance().SetInt(SettingMusicStr, Volume);
        TempoControl.m_instance.SoundVolume(Volume);
    }

    /// <summary>
    /// Values other than 0 and 1 leave the icon unchanged.
    /// </summary>
    private void changeIcon(int Volume) {
        switch (Volume) {
            case 0:
                MusicIcon.spriteName = "Common_Friend_ButtonNo";
                break;
            case 1:
                MusicIcon.spriteName = "Common_Friend_ButtonHandsel";
                break;
            default:
                break;
        }
    }
}
