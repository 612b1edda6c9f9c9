/*
 * Drives a rotate panel. On each enable it resets its child item slots, fills the cost description
 * and queues a bulletin chosen from the object's name. Update redraws the description whenever the
 * player's friend value changes. Pressing start slides the button down, and it slides back when
 * Event_Rotate_End arrives or after a 3-second timeout, whichever comes first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GemRotateInit : MonoBehaviour {
    public UILabel RotateDescLabel;
    public GameObject StartBtn;
    /// <summary>
    /// Starts true, so the SetStartBtnOn(true) in the first OnEnable does nothing and the button
    /// keeps its scene position.
    /// </summary>
    private bool m_BtnVisible = true;

    /// <summary>
    /// Holds the friend value the label shows. Starting at 0 makes the first Update redraw the
    /// label once the real value is non-zero.
    /// </summary>
    private int m_iOldFriendValue = 0;
    void OnDestroy()
    {
        RotateDescLabel = null;
    }

	void Start () {
        RegisterEvent();
	}

    public void RegisterEvent()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Rotate_End, RotateEnd);
    }

    void OnEnable()
    {
        ItemSlot[] theItemSlot = this.gameObject.GetComponentsInChildren<ItemSlot>();
        foreach (ItemSlot it in theItemSlot)
        {
            // Each child slot is registered with an empty name and then disabled, which clears the
            // last rotate's results on reopen.
            it.RegisterItemSlotMgr(string.Empty);
            Singleton<ItemSlotMgr>.instance().Disable(it.name);
        }

        SetFriendValue();
        SetStartBtnOn(true);
        Queue<eBulletinType> qtempmsg = new Queue<eBulletinType>();
        // The first matching name wins, so a name containing both Eq and Pet queues only
        // EquipRotate. With no match, the empty queue is still sent.
        if (this.name.IndexOf("Eq")!=-1)
        {
            qtempmsg.Enqueue(eBulletinType.EquipRotate);
        }
        else if (this.name.IndexOf("Friend")!=-1)
        {
            qtempmsg.Enqueue(eBulletinType.FriendRotate);
        }
        else if (this.name.IndexOf("Pet")!=-1)
        {
            qtempmsg.Enqueue(eBulletinType.PetRotate);	
        }
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Show_GMMsg, qtempmsg);
    }
    void Update()
    {
        if (m_iOldFriendValue != Singleton<PlayerInfo>.instance().FriendValue)
        {
            m_iOldFriendValue = Singleton<PlayerInfo>.instance().FriendValue;
            SetFriendValue();
        }
    }
    private void	SetFriendValue()
    {
        if (RotateDescLabel != null)
        {
            // Friend is checked before EqRotate and PetRotate. Config values are inserted as raw
            // strings.
            if (RotateDescLabel.name.IndexOf("Friend") != -1)
            {
                RotateDescLabel.text = string.Format("友情值 : [FFFF00]{0}[-]/{1}\n啟動一次友情魔爐\n需消耗[FF0000]{2}[-]友情值", m_iOldFriendValue, Config.instance().Get("MaxFriendValue"), Config.instance().Get("FriendRotateValue"));
            }
            else if (RotateDescLabel.name.IndexOf("EqRotate") != -1)
            {
                RotateDescLabel.text = string.Format("啟動一次裝備魔爐\n需消耗[FF0000]{0}[-]靈石", Config.instance().Get("EqGem"));
            }
            else if (RotateDescLabel.name.IndexOf("PetRotate") != -1)
            {
                RotateDescLabel.text = string.Format("啟動一次夥伴魔爐\n需消耗[FF0000]{0}[-]靈石",Config.instance().Get("PetRotateGem"));
            }
            else
            {
                RotateDescLabel.text = string.Empty;
            }
        }
    }
    public void StartRotate()
    {
        SetStartBtnOn(false);
        // Stopping first restarts the 3-second timer instead of running a second one.
        StopCoroutine("TimeOutBtnRecover");
        StartCoroutine("TimeOutBtnRecover");
    }

    void RotateEnd(string streventName_, params object[] args_)
    {
        // Nothing here cancels the registration. Unity's null check on a destroyed component makes
        // the handler return before touching the button.
        if (this == null)   return;
        SetStartBtnOn(true);
        StopCoroutine("TimeOutBtnRecover");
    }

    IEnumerator TimeOutBtnRecover()
    {
        yield return new WaitForSeconds(3);
        SetStartBtnOn(true);
    }
    void SetStartBtnOn(bool IsVisible_)
    {
        // A repeat of the current state returns early, so the tween does not replay.
        if (m_BtnVisible == IsVisible_)   return;
        m_BtnVisible = IsVisible_;
        TweenPosition myTween = StartBtn.GetComponent<TweenPosition>();
        if (IsVisible_)
        {
            // Only y changes: showing slides from -500 to 0 and hiding from 0 to -500. The tween's
            // own x and z are kept.
            myTween.from = new Vector3(myTween.from.x, -500, myTween.from.z);
            myTween.to = new Vector3(myTween.to.x, 0, myTween.to.z);
        }
        else
        {
            myTween.from = new Vector3(myTween.from.x, 0, myTween.from.z);
            myTween.to = new Vector3(myTween.to.x, -500, myTween.to.z);
        }
        myTween.Reset();
        myTween.Play(true);
    }
}
