/*
 * Runs the battle start sequence. StartGoUI either starts the countdown at once or, when a scene
 * condition string exists, shows it first and waits for clickSceneCondUI. The countdown shows 3,
 * 2, 1 and GO images one second apart and may fade in a team compose banner. It then sets
 * IsStartGO, lets all entities act, hides the banner a second later, starts TempoControl playback
 * and applies the tutorial flag. Start must run first, because it gets the banner's TweenAlpha and
 * opens the Compose table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class StartUIControl : MonoBehaviour
{
    public static StartUIControl instance;
    
    // 开始界面UI
    public UISprite Img3;
    public UISprite Img2;
    public UISprite Img1;
    public UISprite ImgGO;
    public UISprite ImgBG;

    // 伙伴联合技UI
    public UILabel ComposeName;
    public UILabel ComposeEffectName;
    public GameObject ComposeUI;
    private StaticTable ComposeTable;
    private TweenAlpha ComposeAlpha;
    /// <summary>
    /// Becomes true once GO has been shown; Robot ignores clicks until then.
    /// </summary>
    public bool IsStartGO;


    void OnDestroy()
    {
        Img3 = null;
        Img2 = null;
        Img1 = null;
        ImgGO = null;
        ImgBG = null;

    }
	// Use this for initialization
	void Start ()
    {
        ComposeAlpha = ComposeUI.GetComponent<TweenAlpha>();
        ComposeTable = new StaticTable("Compose");
        ComposeUI.SetActive(false);
    }


    void Awake()
    {
        instance = this;
    }

	// Update is called once per frame
	void Update () 
    {
	}

    /// <summary>
    /// 开始界面UI動態顯示
    /// </summary>
    public void StartGoUI()
    {
        string sceneCond = PlayerAvatarObj.instance.getSceneCondStr();

        // An empty condition means no condition panel is needed.
        if (sceneCond == string.Empty)
        {
            StartCoroutine(_StartUI());
        }
        else
        {
            BattleUIObj.mInstance.SceneCondUI.SetActive(true);
            BattleUIObj.mInstance.SceneCondLabel.text = sceneCond;
        }
    }

    public void clickSceneCondUI()
    {
        BattleUIObj.mInstance.SceneCondUI.SetActive(false);
        StartCoroutine(_StartUI());
    }

    private IEnumerator _StartUI()
    {
        ImgBG.gameObject.SetActive(true);
        Img3.gameObject.SetActive(true);

        int ComposeID = ProcessingInfo.instance.getCompositeID();
        string ConfigValue = Config.instance().Get("TeamCompose");
        
        // A TeamCompose config that is empty or "0" turns the banner off by forcing the id to -1;
        // ids -1 and 0 both mean no banner.
        if (ConfigValue == string.Empty || ConfigValue == "0")
        {
            ComposeID = -1;
        }
        
        if (ComposeID != -1 && ComposeID != 0)
        {

            ComposeAlpha.from = 0f;
            ComposeAlpha.to = 1f;

            ComposeAlpha.Reset();
            ComposeAlpha.Play(true);

            ComposeName.text = ComposeTable.ReadField_AsString("Name", ComposeID);
            EntityManager.Instance.GetComposeString();
            ComposeEffectName.text = EntityManager.Instance.ComposeAbilityStr;
            ComposeUI.SetActive(true);
        }
        // Each image holds for one second, so GO ends about four seconds after the start and
        // playback begins a second later.
        yield return new WaitForSeconds(1f);
        Img3.gameObject.SetActive(false);
        Img2.gameObject.SetActive(true);

        yield return new WaitForSeconds(1f);
        Img2.gameObject.SetActive(false);
        Img1.gameObject.SetActive(true);
        TempoControl.m_instance.PlayAudio("PW_PetVoice_Ready");

        yield return new WaitForSeconds(1f);
        Img1.gameObject.SetActive(false);
        ImgGO.gameObject.SetActive(true);
        TempoControl.m_instance.PlayAudio("PW_PetVoice_Go");

        yield return new WaitForSeconds(1f);
        ImgGO.gameObject.SetActive(false);
        ImgBG.gameObject.SetActive(false);
        
        // Fades the banner back out by reversing the same tween.
        if (ComposeID != -1 && ComposeID != 0)
        {

            ComposeAlpha.from = 1f;
            ComposeAlpha.to = 0f;

            ComposeAlpha.Reset();
            ComposeAlpha.Play(true);
        }
        // Set before entities start acting; from here on, Robot clicks are accepted.
        IsStartGO = true;
        EntityManager.setAllEntityIsAction(true, keepMove: false, Isdisplayemotion: true);
        yield return new WaitForSeconds(1f);
        ComposeUI.SetActive(false);

         TempoControl.m_instance.StartPlay();

        PlayerAvatarObj.instance.setTurtorialFlag(PlayerAvatarObj.instance.TouchPhaseFlag, true);
        // Yields one more frame, after which the coroutine ends.
        yield return false;
    }
}
