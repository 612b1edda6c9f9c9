/*
 * Runs a three-step equip sequence for ItemUID on the selected pet. It removes the item from any
 * pet that holds it, removes the selected pet's current item (ProcessingInfo.ItemUID), then puts
 * the new item on. Each step calls PetTeamManager.UpdateEquip and waits for Event_Update_Equip,
 * and the three handlers use the shared b_ flags to advance one step. The final step refreshes
 * Page. When another pet owns the item and Force is off, a click first opens the New/Org
 * comparison panel instead.
 */
using UnityEngine;

public class Button_EquipChange : MonoBehaviour {
    public PetUnit New;
    public PetUnit Org;
    public bool Force;

    private ulong itemUID;

    private bool Done = true;
    private bool b_TakeOff_Others_Equip = false;
    private bool b_TakeOff_Self_Equip = false;
    private bool b_TakeOn_Self_Equip = false;
    public PetInfo_Page Page;
    private int PetUID;

    public Button_EquipChange MainButton;

    public ulong ItemUID {
        get { return itemUID; }
        set {
            itemUID = value;
            // Changing the item also hides the comparison panel.
            OnDisable();
        }
    }

    void Awake()
    {
        
        // Each event reaches all three handlers; the flag checks decide which step it completes,
        // and the last step is registered first.
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_Equip, GetOnEquip_Done);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_Equip, TakeOff_Self_Equip_Done);
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Update_Equip, TakeOff_Others_Equip_Done);
    }

    void OnDestroy() {
        New = null;
        Org = null;
        MainButton = null;
    }
    void OnDisable() {
        if (New != null)
            New.transform.parent.gameObject.SetActive(false);
    }

    void OnClick()
    {
        if (PetTeamManager.instance.EquipMap.ContainsKey(ItemUID) && !Force)
        {
            New.transform.parent.gameObject.SetActive(true);
            New.uID = ProcessingInfo.instance.PetUID;
            Org.uID = PetTeamManager.instance.EquipMap[ItemUID];
        }
        else
            TakeOff_Others_Equip();
    }

    public void TakeOff_Others_Equip() {
        // Secondary buttons hand the sequence to MainButton, so its flags and Done hold the state.
        if (MainButton != null) {
            MainButton.TakeOff_Others_Equip();
            return;
        }
        b_TakeOff_Others_Equip = false;
        b_TakeOff_Self_Equip = false;
        b_TakeOn_Self_Equip = false;

        // Done starts true, so only an instance that has started a sequence reacts to equip
        // events.
        Done = false;
        PetUID = ProcessingInfo.instance.PetUID;
        if (PetTeamManager.instance.EquipMap.ContainsKey(ItemUID)) {
            PetTeamManager.instance.UpdateEquip(ItemUID, PetTeamManager.instance.EquipMap[ItemUID]);
        } else {
            b_TakeOff_Others_Equip = true;
            TakeOff_Self_Equip();
        }
    }

    void TakeOff_Others_Equip_Done(object MusicObj, object UserData) {
        if (Done || (!gameObject.activeSelf || !gameObject.activeInHierarchy))
            return;

        if (!b_TakeOff_Others_Equip) {
            b_TakeOff_Others_Equip = true;
            TakeOff_Self_Equip();
        }
    }

    void TakeOff_Self_Equip() {
        // Restores the pet saved at the start before reading its equipped item.
        ProcessingInfo.instance.PetUID = PetUID;
        if (ProcessingInfo.instance.ItemUID != 0) {
            PetTeamManager.instance.UpdateEquip(ProcessingInfo.instance.ItemUID, 0);
        } else {
            b_TakeOff_Self_Equip = true;
            GetOnEquip();
        }
    }

    void TakeOff_Self_Equip_Done(object MusicObj, object UserData) {
        if (Done || (!gameObject.activeSelf || !gameObject.activeInHierarchy))
            return;

        if (b_TakeOff_Others_Equip && !b_TakeOff_Self_Equip) {
            b_TakeOff_Self_Equip = true;
            GetOnEquip();
        }
    }

    void GetOnEquip() {
        PetTeamManager.instance.UpdateEquip(ItemUID, 0);
    }

    void GetOnEquip_Done(object MusicObj, object UserData) {
        if (Done || (!gameObject.activeSelf || !gameObject.activeInHierarchy))
            return;

        if (b_TakeOff_Others_Equip && b_TakeOff_Self_Equip) {
            Done = true;
            Page.UpdateEquip();
        }
    }
}
