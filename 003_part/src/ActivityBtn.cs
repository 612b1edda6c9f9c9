/*
 * Turns this button into the switch to the activity-stage list. While it is enabled it shows
 * disActiveLabel. A click opens the loading UI, asks BattleStageMgr for activity stages, swaps the
 * labels, releases the normal-stage button and posts an ActiveStage bulletin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActivityBtn : MonoBehaviour {

    public GameObject reBlackNormal;
    public GameObject reBlackActivity;

    public GameObject ActiveLabel;
    public GameObject disActiveLabel;
    public GameObject disActiveLabel2;

    GameObject MainBtn;
    public GameObject NormalBtn;
    // Use this for initialization
    void Start()
    {
        // Found once here, so OnClick depends on Start having run and on this object existing in
        // the scene.
        MainBtn = GameObject.Find("ImageButton_Main_Rightmenu01");
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
            disActiveLabel.SetActive(true);

    }
    void OnDisable()
    {
            disActiveLabel.SetActive(false);
    }

    void OnClick()
    {
        //關卡選圖片 隱藏
        Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
        BattleStageMgr.m_instance.GetActivityStage();
        reBlackNormal.SetActive(false);
        reBlackActivity.SetActive(false);
        ActiveLabel.SetActive(true);
        // Sends NormalBtn an un-press so it stops looking selected while the activity list is
        // shown.
        NormalBtn.GetComponent<UIImageButton>().SendMessage("OnPress", false);
        //消失
        if (disActiveLabel != null)
            disActiveLabel.SetActive(false);
        if (disActiveLabel2 != null)
            disActiveLabel2.SetActive(false);

        // The LevelBtn on the main right-menu button is told which list it returns to.
        MainBtn.GetComponent<LevelBtn>().BackType = 2;
        Queue<eBulletinType> queue = new Queue<eBulletinType>();
        queue.Enqueue(eBulletinType.ActiveStage);

        // The queue is wrapped in an object array because OnEvent takes its arguments that way.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Show_GMMsg, new object[] { queue });
    }
 
}
