/*
 * Plays the end-of-battle banner. StartFinishUI picks a background and a banner, fades the
 * background in, and shows the banner half a second later. UIvisible later shows or hides the
 * pair.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleFinishUIControl : MonoBehaviour {

    public static BattleFinishUIControl instance;

    public List<UISprite> WordImgList;

    public GameObject Win;
    public GameObject Lose;
    public GameObject Clear;

    public GameObject UpImgBG;
    public GameObject CenterImgBG;

    void OnDestroy() {
        WordImgList.Clear();
        WordImgList = null;
        Win = null;
        Lose = null;
        Clear = null;
        Obj = null;
        UpImgBG = null;
        CenterImgBG = null;
        Obj = null;
        ImgBG = null;
    }

    void Awake() {
        instance = this;
    }

    public void StartFinishUI() {
        StartCoroutine(_StartFinishUI());
    }

    private GameObject Obj;
    private GameObject ImgBG;
    private TweenAlpha ImgAlpha;
    /// <summary>
    /// Outside pkScene the top background and the Clear banner are used. In pkScene the centre
    /// background is used, with Win or Lose chosen by IsWin.
    /// </summary>
    IEnumerator _StartFinishUI() {
        if(ProcessingInfo.instance.SceneName != "pkScene") {
            ImgBG = UpImgBG;
            Obj = Clear;
        }
        else {
            ImgBG = CenterImgBG;
            if(BattleInfoMgr.instance().IsWin == 1) {
                Obj = Win;
            }
            else {
                Obj = Lose;
            }
        }
        ImgBG.SetActive(true);
        ImgAlpha = ImgBG.GetComponent<TweenAlpha>();
        // The tween is reset before Play, so a repeated run fades from the beginning.
        ImgAlpha.Reset();
        ImgAlpha.Play(true);
        yield return new WaitForSeconds(0.5f);
        Obj.SetActive(true);
    }

    /// <summary>
    /// ImgBG is only assigned by _StartFinishUI, so this needs a finish sequence to have started
    /// first. In pkScene it always toggles Win.
    /// </summary>
    public void UIvisible(bool IsVisible) {
        if (ProcessingInfo.instance.SceneName != "pkScene") {
            Obj = Clear;
        }
        else {
            Obj = Win;
        }
        Obj.SetActive(IsVisible);
        ImgBG.SetActive(IsVisible);
    }
}
