/*
 * Plays a pet-egg reveal. OpenUI sets the egg sprite and size, and for pets of four stars or more
 * first shows a special image for one second. A chain of coroutines started by name then squashes
 * the egg flat, grows a white screen in width and then height, and raises the pet card event. Next
 * it hides the egg and fades the white screen before deactivating this object. Each step waits for
 * the previous tween's delay plus duration before starting the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewBigEggControl : MonoBehaviour {
    public GameObject SpecialImgObj;
    public GameObject SuperSpecialImgObj;
    public GameObject VeryBigEggBK;
    public GameObject VeryBigEgg;
    public GameObject ShiningScreen;
    private UISlicedSprite WhiteScreenSprite;
    private float X, Y, Z;

	void Awake () {
        // Cached once in Awake, before OnEnable can run.
        WhiteScreenSprite = ShiningScreen.GetComponent<UISlicedSprite>();
	}
	void Start () {
	
	}
	void Update () {
        if (!this.gameObject.activeInHierarchy || VeryBigEgg == null || ShiningScreen == null) return;
	}
    void OnEnable()
    {
        // Each enable resets to the waiting state: background on, egg and white screen off until
        // OpenUI runs.
        VeryBigEggBK.SetActive(true);
        ShiningScreen.SetActive(false);
        VeryBigEgg.SetActive(false);
    }
    void setActive()
    {
        VeryBigEgg.SetActive(true);
        ShiningScreen.SetActive(true);
        // The white screen starts with zero width and a height of 5, and the later steps tween its
        // scale.
        ShiningScreen.transform.localScale = new Vector3(0, 5, ShiningScreen.transform.localScale.z);
    }
    public void OpenUI(List<object> Data)
    {
        // Data[0] must be the egg sprite name and Data[1] the pet Book_ID as a boxed int, or the
        // casts throw.
        string EggSprName = (string)Data[0];
        int iBookID= (int)Data[1];
        //開蛋####################################
        UISlicedSprite SpritesBigEgg = VeryBigEgg.GetComponent<UISlicedSprite>();
        SpritesBigEgg.spriteName = EggSprName;
        //打開大寵物蛋
        TweenPosition myEggTween = VeryBigEgg.GetComponent<TweenPosition>();
        // DelayTime is the egg's slide-in time: a delay of 0.5 and a duration of 1 give 1.5.
        float DelayTime = myEggTween.delay + myEggTween.duration;

        TweenScale myEggScaleTween = VeryBigEgg.GetComponent<TweenScale>();
        // Either way the egg ends at a scale of 300 by 300. With a TweenScale present, from and to
        // are both set so replaying it keeps that size.
        if (myEggScaleTween != null)
        {
            myEggScaleTween.from = new Vector3(300, 300, 1);
            myEggScaleTween.to = new Vector3(300, 300, 1);
        }
        else
        {
            VeryBigEgg.transform.localScale = new Vector3(300, 300, 1);
        }
        int iPetStar = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", iBookID);
        // Four stars show SpecialImgObj and five or more show SuperSpecialImgObj. Lower stars show
        // the egg at once.
        if (iPetStar == 4)
        {
            SpecialImgObj.SetActive(true);
            StartCoroutine(showSpecialImg(DelayTime));
        }
        else if (iPetStar > 4) 
        {
            SuperSpecialImgObj.SetActive(true);
            StartCoroutine(showSpecialImg(DelayTime));
        }
        else
        {
            setActive();
            StartCoroutine("ShowShiningScreen", DelayTime);
        }
    }

    IEnumerator showSpecialImg(float DelayTime)
    {
        // After one second both images are hidden, whichever one was shown.
        yield return new WaitForSeconds(1f);
        SuperSpecialImgObj.SetActive(false);
        SpecialImgObj.SetActive(false);
        setActive();
        StartCoroutine("ShowShiningScreen", DelayTime);
    }
    void OnDestroy()
    {
        VeryBigEgg = null;
        ShiningScreen = null;
    }
    //打開一關閉的協成####################################
    IEnumerator ShowShiningScreen(float DelayTime)
    {
        // Waits the slide-in time plus 0.3 seconds. With DelayTime 1.5 the flash starts at 1.8
        // seconds, or at 2.8 after a special image, since its one-second wait runs first.
        yield return new WaitForSeconds(DelayTime + 0.3f);
        SetEggFinalHeight();
    }
    void CloseUI()
    {
        VeryBigEggBK.SetActive(false);
        VeryBigEgg.SetActive(false);  
        SetWhiteScreenFinalAlpha(0);
    }
    //打開一關閉的####################################

    //大蛋閃白光####################################
    //放大步驟1-1 將白幕放大至螢幕,使大蛋呈現白色A為手畫稿出的TweenScale)
    void SetEggFinalHeight()
    {
        TweenScale AA = VeryBigEgg.GetComponent<TweenScale>();
        if (AA == null)
        {
            AA = VeryBigEgg.AddComponent<TweenScale>();
        }
        // The egg collapses vertically from 300 to 0 in about 0.217 seconds. Each component is
        // added if missing, so the chain works without prefab tweens.
        AA.from = new Vector3(300, 300, 1); AA.to = new Vector3(300, 0, 1);
        AA.duration = 0.21666667f;
        AA.Reset();
        AA.Play(true);
        StartCoroutine("SetWhiteScreenFinalWidth", AA.delay + AA.duration);
    }
    //放大步驟1-2 將白幕放大至螢幕,使大蛋呈現白色B為手畫稿出的TweenScale)
    IEnumerator SetWhiteScreenFinalWidth(float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        TweenScale TS = ShiningScreen.GetComponent<TweenScale>();
        if (TS == null)
        {
            TS = ShiningScreen.AddComponent<TweenScale>();
        }
        // Width grows from 0 to 1250 in about 0.167 seconds while the height stays 0.
        TS.from = new Vector3(0, 0, 1); TS.to = new Vector3(1250, 0, 1); TS.duration = 0.16666667f;
        TS.Reset();
        TS.Play(true);
        StartCoroutine("SetWhiteScreenFinalHeight", TS.delay + TS.duration);
    }
    //放大步驟1-3 將白幕放大至螢幕,使大蛋呈現白色C為手畫稿出的TweenScale)
    IEnumerator SetWhiteScreenFinalHeight(float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        TweenScale TS = ShiningScreen.GetComponent<TweenScale>();
        if (TS == null)
        {
            TS = ShiningScreen.AddComponent<TweenScale>();
        }
        // Height grows from 0 to 1000 in 0.05 seconds. The three scale steps take about 0.433
        // seconds in all.
        TS.from = new Vector3(1250, 0, 1); TS.to = new Vector3(1250, 1000, 1);
        TS.duration = 0.05f;
        TS.Reset();
        TS.Play(true);
        StartCoroutine("SetWhiteScreenFinalAlpha", TS.delay + TS.duration);
    }
    //步驟1-4 白幕淡出
    IEnumerator SetWhiteScreenFinalAlpha(float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        
        // The pet card event is raised and the egg hidden before the fade starts. The screen then
        // fades from alpha 1 to 0 over about 0.333 seconds.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Show_Pet_Card);
        CloseUI();

        TweenAlpha TA = ShiningScreen.GetComponent<TweenAlpha>();
        if (TA == null)
        {
            TA = ShiningScreen.AddComponent<TweenAlpha>();
        }
        TA.from = 1; TA.to = 0; TA.duration = 0.33333334f;
        TA.Reset();
        TA.Play(true);
        StartCoroutine("AnimationEnd", TA.delay + TA.duration);
    }
    IEnumerator AnimationEnd(float DelayTime)
    {
        yield return new WaitForSeconds(DelayTime);
        // Deactivating ends the sequence, and the next enable resets the parts through OnEnable.
        this.gameObject.SetActive(false);
    }
    //大蛋閃白光####################################
}
