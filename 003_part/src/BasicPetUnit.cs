/*
 * Drives one selectable pet card in a pet-picking list, reading its name and job from PetTable by
 * PetID. Cards coordinate through the "Pet_Click" event. A click raises the event with the card's
 * PetID. Each card's handler then either selects itself, recording the ID in
 * NewPlayerInfo.FirstPetID, or clears its selection and sends OnPress(false). While a card is
 * selected, Update re-sends OnPress(true), which keeps the PetObj ActionMatcher in its "IsSpecial"
 * state; deselected cards drop that state.
 */
using UnityEngine;

public class BasicPetUnit : MonoBehaviour {
    /// <summary>
    /// Row key into PetTable, so it must be set before Awake reads it.
    /// </summary>
    public int PetID;

    private bool Selected = false;
    private UILabel Name_UI;
    private UISlicedSprite Icon;
    private UISlicedSprite Quality_UI;
    private UISprite Job_UI;
    private GameObject MsgBox;

    void OnDestroy() {
        Name_UI = null;
        Icon = null;
        Quality_UI = null;
        Job_UI = null;
        MsgBox = null;
    }

    void Awake() {
        Name_UI = transform.FindChild("Label_Name").GetComponent<UILabel>();
        Name_UI.text = EntityManager.Instance.PetTable.ReadField_AsString("Name", PetID);

        // MsgBox is looked up among the parent's children, so the card must sit beside a
        // "UI_MessagePartnerMain" object.
        MsgBox = transform.parent.FindChild("UI_MessagePartnerMain").gameObject;

        int iJob = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Job", PetID);
        string strJob = string.Empty;
        // Pet_Job values 1 to 4 map to job sprites; any other value leaves the sprite name empty.
        switch(iJob)
        {
            case 1:
                strJob = "Common_Partner_Property13";
                break;
            case 2:
                strJob = "Common_Partner_Property10";
                break;
            case 3:
                strJob = "Common_Partner_Property11";
                break;
            case 4:
                strJob = "Common_Partner_Property12";
                break;
        }
        Job_UI = transform.FindChild("Sprite_Job").GetComponent<UISprite>();
        Job_UI.spriteName = strJob;

        // Registering before raising the event lets this card's handler see the broadcast. ID 501
        // is sent as the starting click, so a card whose PetID equals 501 starts selected and the
        // others deselect.
        Singleton<EventSystemMgr>.instance().RegisterEvent("Pet_Click", SelectedPetChanged);
        Singleton<EventSystemMgr>.instance().OnEvent("Pet_Click", 501);
    }

    private void SelectedPetChanged(string EventName, object[] args) {
        int iClickID = (int)args[0];
        if (iClickID != PetID)
        {
            Selected = false;
            // SendMessage reaches every component on this object, including this card's own
            // OnPress, which turns the special animation state off.
            gameObject.SendMessage("OnPress", false);
        }
        else
        {
            NewPlayerInfo.instance.FirstPetID = PetID;
            Selected = true;
        }
    }

    private void OnClick() {
        Singleton<EventSystemMgr>.instance().OnEvent("Pet_Click", PetID);
    }

    private void OnPress(bool IsOver) {
        if (IsOver)
        {
            ActionMatcher Anim = transform.FindChild("PetObj").GetComponent<ActionMatcher>();
            Anim.SetActionMatcherState("IsSpecial", true);
        }
        else
        {
            ActionMatcher Anim = transform.FindChild("PetObj").GetComponent<ActionMatcher>();
            Anim.SetActionMatcherState("IsSpecial", false);
        }
    }

    /// <summary>
    /// ID 0 skips the table read and keeps quality 1, which hides the quality sprite. Qualities 2
    /// to 6 set the matching sprite and prefix the name with an NGUI [RRGGBB] color tag; other
    /// values change nothing.
    /// </summary>
    private void setQuality_UI(int ID) {
        int iQuality = 1;
        if (ID != 0) {
            iQuality = EntityManager.Instance.PetTable.ReadField_AsInt("Quality_Icon", ID);
        }

        // The quality sprite is found on first use and then cached.
        if (Quality_UI == null) {
            Quality_UI = transform.FindChild("Sprite Quality").GetComponent<UISlicedSprite>();
        }

        switch (iQuality) {
            case 1:
                Quality_UI.enabled = false;
                break;
            case 2:
                Quality_UI.spriteName = "Icon_Tensei_B02";
                Name_UI.text = "[ADFF2F]" + Name_UI.text;
                break;
            case 3:
                Quality_UI.spriteName = "Icon_Tensei_B03";
                Name_UI.text = "[87CEFA]" + Name_UI.text;
                break;
            case 4:
                Quality_UI.spriteName = "Icon_Tensei_B04";
                Name_UI.text = "[FFFF00]" + Name_UI.text;
                break;
            case 5:
                Quality_UI.spriteName = "Icon_Tensei_B05";
                Name_UI.text = "[9370DB]" + Name_UI.text;
                break;
            case 6:
                Quality_UI.spriteName = "Icon_Tensei_B06";
                Name_UI.text = "[EE82EE]" + Name_UI.text;
                break;
        }
    }

    private void SetAlpha(float Alpha) {
        Name_UI.alpha = Alpha;
        Icon.alpha = Alpha;
        Job_UI.alpha = Alpha;
    }

    void Update() {
        if(Selected)
        {
            // Re-sent every frame while selected, so the special pose is reapplied for as long as
            // the selection lasts.
            gameObject.SendMessage("OnPress", true);
        }
    }
}
