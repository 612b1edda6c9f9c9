/*
 * On click, plays a sound only when music is enabled. A set audioClip plays through NGUI;
 * otherwise a non-empty MusicName is sent as a play-music event.
 */
using UnityEngine;

public class PlayMusic : MonoBehaviour
{

    public AudioClip audioClip;
    public string MusicName=string.Empty;

    void OnDestroy()
    {
        audioClip = null;
    }

    void OnClick()
    {
        if (MusicMgr.instance.MusicIsOn())
        {
            Play();
        }
    }

    void Play()
    {
        if (audioClip != null)
        {
            NGUITools.PlaySound(audioClip, 1, 1);
        }
        else if (MusicName != string.Empty)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_PlayMusic_AnyWhere, new object[] { MusicName });
        }

    }
}
