/*
 * Drives the exchange screen. It lists exchange entries by type (0 from the normal list, 1 from
 * the time-limited list), and for the selected entry it shows the price, needed items, end time
 * and remaining uses, then arms the start button. Awake builds one child unit per exchange, opens
 * a tab and subscribes to three events. UpdateSource stores the selected ID in tempID, so
 * ExchangeFinish can refresh that same entry whenever any of those events arrives.
 */
using UnityEngine;

public class ItemChangeTargetList : UnityEngine.MonoBehaviour
{
    public UISlicedSprite BackGround;
    public UISprite Selected;
    public UILabel Money;
    public UILabel Remain_Times;
    public UILabel Count_Down;
    public GameObject OK_Button;
    public GameObject TargetUnit;
    public UIScrollBar ScrollBar;
    public ItemChangeSourceList SourceList;
    public Button_ExchangeStart Button;
    private int Type = 0;
    private int tempID;
    private int EventItemBackpackID = 0;
    private int EventExchangeFinishID = 0;
    private int EventExchangeInfoID = 0;
    /// <summary>
    /// Cancels the three event registrations made in Awake, so their callbacks stop reaching this
    /// object.
    /// </summary>
    void OnDestroy()
    {
        Singleton<EventSystemMgr>.instance().CancelEvent(EventItemBackpackID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventExchangeFinishID);
        Singleton<EventSystemMgr>.instance().CancelEvent(EventExchangeInfoID);
        BackGround = null;
        Selected = null;
        Money = null;
        Remain_Times = null;
        Count_Down = null;
        OK_Button = null;
        TargetUnit = null;
        SourceList = null;
        ScrollBar = null;
        Button = null;
    }

	void Awake () {
        
        foreach (int ID in Singleton<ExchangeMgr>.instance().GetNormalExchange())
        {
            //Create
            GameObject Unit = Object.Instantiate(TargetUnit) as GameObject;
            ItemListUnit ILU = Unit.GetComponent<ItemListUnit>();

            Unit.transform.parent = this.transform;
            Object.DestroyImmediate(Unit.GetComponent<UIPanel>());
            ILU.TargetType = 0;
            ILU.ExchangeID = ID;
           
        }

        foreach (int ID in Singleton<ExchangeMgr>.instance().GetTimeLimitExchange())
        {
            //Create
            GameObject Unit = Object.Instantiate(TargetUnit) as GameObject;
            ItemListUnit ILU = Unit.GetComponent<ItemListUnit>();

            Unit.transform.parent = this.transform;
            Object.DestroyImmediate(Unit.GetComponent<UIPanel>());
            ILU.TargetType = 1;
            ILU.ExchangeID = ID;
        }

        // Refreshes the held item counts before the first tab is shown.
        PetTeamManager.instance.UpdateItemCount();
        // Prefers the time-limited tab; if that tab has no entries, it falls back to the normal
        // tab.
        if ( UpdateList(1) == false )
        {
            UpdateList(0);
        }

        // All three events go to ExchangeFinish, which tells them apart by event name.
        EventItemBackpackID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Server_Updated_ItemBackpack, ExchangeFinish);
        EventExchangeFinishID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Exchange_Finish, ExchangeFinish);
        EventExchangeInfoID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Exchange_Info_Updated, ExchangeFinish);
	}
	
	/// <summary>
	/// Shows only the units of the given type and sends OnClick to the first of them. Returns
	/// whether any unit of that type exists.
	/// </summary>
	public bool UpdateList(int ChangeType)
    {
        bool ResultVal = false;
        Type = ChangeType;
        for (int i = 0; i < this.transform.GetChildCount(); i++)
        {
            ItemListUnit ILU = this.transform.GetChild(i).GetComponent<ItemListUnit>();
            ILU.gameObject.SetActive(ILU.TargetType == Type);
            if (ResultVal == false && ILU.TargetType == Type)
            {
                ILU.SendMessage("OnClick");
                ResultVal = true;
            }
        }
        
        // Only the time-limited tab shows the countdown label.
        if (Type == 0)
        {
            BackGround.spriteName = "Common_Main_Menubg05";
            Count_Down.enabled = false;
        }
        else
        {
            BackGround.spriteName = "Common_Main_Menubg06";
            Count_Down.enabled = true;
        }

        this.transform.GetComponent<UIGrid>().Reposition();

        ScrollBar.scrollValue = 0;

        // With no entries, the source list is cleared and the countdown and start button are
        // hidden, so no exchange can start.
        if (ResultVal == false)
        {
            SourceList.UpdateList();
            Count_Down.enabled = false;
        }

        Button.gameObject.SetActive(ResultVal);

        return ResultVal;
    }

    public void ExchangeFinish(string eventName, params object[] args)
    {
        // A backpack update only refreshes the counts; a finish also plays the animation toward
        // the selected marker. Every event then refreshes the last selected entry through tempID.
        if (eventName == Const.Event_Server_Updated_ItemBackpack)
        {
            PetTeamManager.instance.UpdateItemCount();
        }
        else if (eventName == Const.Event_Exchange_Finish)
        {

            // Adds the local positions of the marker, its parent, this list and its parent to get
            // the animation target.
            Vector3 To = Selected.transform.localPosition +  Selected.transform.parent.localPosition + this.transform.localPosition +
                         this.transform.parent.localPosition;
            SourceList.ExchangeAni(To);
            UISpriteAnimation SA = Selected.transform.parent.GetComponentInChildren<UISpriteAnimation>();
            SA.Reset();
            SA.GetComponent<UISlicedSprite>().enabled = true;
            SA.enabled = true;
        }

        UpdateSource(tempID);
    }


    /// <summary>
    /// Each check below overwrites Msg, so when several apply, the last one wins, in the order
    /// money, items, time-out, zero uses. An empty Msg lets the button send the exchange.
    /// </summary>
    public void UpdateSource(int ID, Transform T = null)
    {
        tempID = ID;
        string Msg = string.Empty;
        int Price = 0;

        Price = Singleton<ExchangeMgr>.instance().GetExchangeData(ID).NeedMoney;
        
        if (Singleton<PlayerInfo>.instance().PlayerGameMoney < Price)
        {
            Money.text = "[FF0000]" + Price.ToString();
            Msg = StringMap.instance().Get("Exchange_No_Money");
        }
        else
        {
            Money.text = Price.ToString();
        }

        

        bool Fullfill = SourceList.UpdateList(ID);
        
        if( Fullfill == false )
        {
            Msg = StringMap.instance().Get("Exchange_No_Item");
        }
        
        Count_Down.text = Singleton<ExchangeMgr>.instance().GetExchangeData(ID).GetEndTimePoint();
        if (Singleton<ExchangeMgr>.instance().GetExchangeData(ID).InTime() == false)
        {
            Msg = StringMap.instance().Get("Exchange_TimeOut");
        }
        
        // When the stored remaining-use data fails its timestamp check, a refresh is requested;
        // the count read below may still be the old one.
        if (Singleton<PlayerExchangeData>.instance().ChkTimeStamp() == false)
        {
            
            Singleton<PataponNetwork>.instance().Shop_GetAllRestExchangeTime();
            
        }


        int Times = Singleton<PlayerExchangeData>.instance().GetRestExchangeTime(ID);

        // A negative count means unlimited uses and is shown as ∞.
        if (Times < 0)
        {
            Remain_Times.text = "∞";
        }
        else
        {
            Remain_Times.text = Times.ToString();

            if (Times == 0)
            {
                Msg = StringMap.instance().Get("Exchange_Zero");
            }
        }
        Button.GetComponent<Button_ExchangeStart>().Msg = Msg;
        Button.GetComponent<Button_ExchangeStart>().ID = ID;

        // When a unit transform is given, the marker is moved under it at offset (20, 0, 0) and
        // toggled off and on.
        if (T != null)
        {
            Selected.transform.parent = T;
            Selected.transform.localPosition = new Vector3(20, 0, 0);
            Selected.gameObject.SetActive(false);
            Selected.gameObject.SetActive(true);
        }
    }
   
}
