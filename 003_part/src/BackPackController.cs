/*
 * Runs a backpack screen shared by several modes. OnEnable resets it to a closed state, with the
 * action buttons and count label hidden and BackpackMgr's OpenBackPackMode set to NoOpen.
 * BackPackOpen takes a mode name, stores the matching BackPackMode in BackpackMgr, shows that
 * mode's buttons and writes the used/capacity count. Later count changes arrive through the event
 * registered in Start and reach UpdateNumberEvent. SetItemNumber ignores counts while the mode is
 * NoOpen, so updates before a mode is chosen leave the label hidden.
 */
using UnityEngine;

public class BackPackController : MonoBehaviour
{
    public GameObject ItemSellBtn;
    public GameObject EqSellBtn;
    public GameObject EqingBtn;
    public GameObject BackBtn;
    public UILabel TittleLabel;
    public GameObject NewItem;
    public GameObject NewEq;
    public UILabel ItemNumberLabel;

    // Use this for initialization
    void Start()
    {
        // Start runs after the first OnEnable, which has already hidden this button, so this
        // repeats it once.
        EqingBtn.SetActive(false);
        RegisterEvent();
    }

    public void RegisterEvent()
    {
        // Registered once in Start rather than in OnEnable, so it stays in place while the screen
        // is hidden. Nothing here unregisters it, which is why UpdateNumberEvent checks this ==
        // null.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_BackPack_Update_Number, new EventSystemMgr.OnEventCallback(UpdateNumberEvent));
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        // Setting NoOpen makes SetItemNumber ignore update events until BackPackOpen picks a mode.
        Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.NoOpen;
        TittleLabel.text = "背包系統";
        EqSellBtn.SetActive(false);
        ItemSellBtn.SetActive(false);
        EqingBtn.SetActive(false);
        BackBtn.SetActive(false);
        ItemNumberLabel.gameObject.SetActive(false);

        // The new-item markers follow NewTipMgr flags, kept separately for the material pack and
        // the equipment pack.
        NewItem.SetActive( Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.ProbBackPack)) ;
        NewEq.SetActive( Singleton<NewTipMgr>.instance().GetNewTipFlag(NewTipType.EqBackPack)) ;

        // 折光特效
        TweenPosition[] objs = gameObject.GetComponentsInChildren<TweenPosition>();
        foreach (TweenPosition o in objs)
        {
            // Reset and then Play restart each tween from its start every time the screen is
            // shown.
            o.Reset();
            o.Play(true);
        }
    }

    void OnDestroy()
    {
        ItemSellBtn = null;
        EqSellBtn = null;
        EqingBtn = null;
        BackBtn = null;
        TittleLabel = null;
        NewItem = null;
        NewEq = null;
        ItemNumberLabel = null ;
    }

    void BackPackOpen(string[] StrArgs)
    {
        // Only StrArgs[0] is read, and an empty array throws here.
        string Mode = (string)StrArgs[0];
        BackBtn.SetActive(true);

        // Capacity is the extra slots the player holds plus the configured starting size; e.g.
        // EqBackpackSize 5 with StartEqBackpackSize 40 gives 45. int.Parse throws if the config
        // value is not an integer.
        int EqBackPackNumber = Singleton<PlayerInfo>.instance().EqBackpackSize +
                               int.Parse(Config.instance().Get("StartEqBackpackSize"));


        int ItemBackPackNumber = Singleton<PlayerInfo>.instance().ItemBackpackSize +
                                 int.Parse(Config.instance().Get("StartItemBackpackSize"));

        switch (Mode)
        {
            case "Prop":
                Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.ItemBackPack;
                TittleLabel.text = "背包:素材";
                EqSellBtn.SetActive(false);
                ItemSellBtn.SetActive(false);
                EqingBtn.SetActive(false);
                // Material modes count GetItemBackpackData entries, and equipment modes count
                // GetEqBackpackData entries, each against its own capacity.
                SetItemNumber(Singleton<BackpackMgr>.instance().GetItemBackpackData().Count, ItemBackPackNumber);
                break;
            case "Equip":
                Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.EqBackPack;
                TittleLabel.text = "背包:裝備";
                EqSellBtn.SetActive(false);
                ItemSellBtn.SetActive(false);
                EqingBtn.SetActive(true);
                SetItemNumber(Singleton<BackpackMgr>.instance().GetEqBackpackData().Count, EqBackPackNumber);
                break;
            case "Strength":
                Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.EqStrength;
                TittleLabel.text = "裝備強化";
                EqSellBtn.SetActive(false);
                ItemSellBtn.SetActive(false);
                EqingBtn.SetActive(false);
                SetItemNumber(Singleton<BackpackMgr>.instance().GetEqBackpackData().Count, EqBackPackNumber);
                break;
            case "PropSell":
                Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.ItemSellBackPack;
                TittleLabel.text = "素材販售";
                EqSellBtn.SetActive(false);
                ItemSellBtn.SetActive(true);
                EqingBtn.SetActive(false);
                // The sell modes clear SellItemList so a selection from an earlier sell session is
                // not carried into this one.
                Singleton<BackpackMgr>.instance().SellItemList.Clear();
                SetItemNumber(Singleton<BackpackMgr>.instance().GetItemBackpackData().Count, ItemBackPackNumber);
                break;
            case "EquipSell":
                Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.EqSellBackPack;
                TittleLabel.text = "裝備轉化";
                EqSellBtn.SetActive(true);
                ItemSellBtn.SetActive(false);
                EqingBtn.SetActive(false);
                Singleton<BackpackMgr>.instance().SellItemList.Clear();
                SetItemNumber(Singleton<BackpackMgr>.instance().GetEqBackpackData().Count, EqBackPackNumber);
                break;
            // An unknown mode name resets the state to NoOpen and hides the back button, but does
            // not hide ItemNumberLabel.
            default:
                Singleton<BackpackMgr>.instance().OpenBackPackMode = BackPackMode.NoOpen;
                BackBtn.SetActive(false);
                break;
        }
    }


    /// <summary>
    /// Args_[0] is the item count and Args_[1] the capacity. Both are unboxed as int, so a sender
    /// passing other types causes an InvalidCastException.
    /// </summary>
    public void UpdateNumberEvent(string streventName_, object[] Args_)
    {
        // With Unity's overloaded equality this is true once the component is destroyed, so a late
        // callback returns before touching destroyed labels.
        if (this == null)
        {
            return;
        }
        SetItemNumber( (int)Args_[0], (int)Args_[1]);
    }

    private void SetItemNumber(int iItemNumber_, int iBackPackNumber_)
    {
        if (Singleton<BackpackMgr>.instance().OpenBackPackMode == BackPackMode.NoOpen)
        {
            return;
        }

        ItemNumberLabel.gameObject.SetActive(true);
        // The count is white below capacity and red at or above it; e.g. 44/45 is white and 45/45
        // is red.
        if (iItemNumber_ < iBackPackNumber_)
        {
            ItemNumberLabel.text = string.Format("[FFFFFF]{0}/{1}[-]", iItemNumber_, iBackPackNumber_);
        }
        else
        {
            ItemNumberLabel.text = string.Format("[FF0000]{0}/{1}[-]", iItemNumber_, iBackPackNumber_);
        }
    }
}
