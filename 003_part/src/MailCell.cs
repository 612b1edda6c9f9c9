/*
 * Shows one gift's title in the mail list and claims it on request. It addresses the gift by its
 * position in GiftMgr's list rather than by ID, so the stored index holds only until the list
 * changes; MailMgr reassigns every cell on each refresh.
 */
using UnityEngine;

public class MailCell : MonoBehaviour {

    private int iMailIndex;
    public UILabel MailTittle;


	void Awake () 
	{
        iMailIndex = 0;
        MailTittle.text = string.Empty;
	}

	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnDestroy () 
	{
		MailTittle = null;
	}

    public void SetMailData(int iIndex_)
    {
        GiftData GiftData_ = GiftMgr.instance().GetGiftList()[iIndex_];
        iMailIndex = iIndex_;
        MailTittle.text = GiftData_.GiftTitle;
    }


    public void TakeContent() 
    {
        GiftData GiftData_ = GiftMgr.instance().GetGiftList()[iMailIndex]; 

        // An energy gift is refused locally while energy is full; every other case goes to
        // ReceiveGift.
        if (GiftData_.GiftType == eClientGiftType.Energy && PlayerInfo.instance().EnergyFull) 
        {
            EventSystemMgr.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Msg_Energy_Full"));
            return;
        }
        int GiftID = GiftData_.GiftID;
        GiftMgr.instance().ReceiveGift(GiftID);
    }
}
