/*
 * Drives the equipment-evolution info panel. Awake looks up the panel's labels, icon and slot by
 * scene name and stores them in a keyed map that every other method uses. OnEnable hides them all
 * and shows only the choose-equipment prompt. SetEquipDynamicInfo then fills the panel for one
 * item: icon, name, level, current attributes and cost, plus a placeholder on the attribute that
 * evolving will unlock. PlayerNewAttrAni plays sprite animations for that unlocked attribute, and
 * a coroutine hides them again after 0.7 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EqEvoInfoUI : MonoBehaviour
{
    /// <summary>
    /// Values 0 to 4 also serve as indices into AnimationList. NONE (10) is never used as an index,
    /// because PlayNewAttrAnimation checks for it first.
    /// </summary>
    public enum AttrIndex
    {
        MainOne = 0,
        MainTwo = 1,
        AddiOne = 2,
        AddiTwo = 3,
        AddiThree = 4,
        NONE = 0x0A
    }

    public enum UIOperation
    {
        eLabel = 1,
        eIcon = 2
    }

    /// <summary>
    /// Sprite-animation objects indexed by AttrIndex. Entry 0 plays for every new attribute and
    /// entry 1 also plays for AddiThree, so at least five entries are expected.
    /// </summary>
    public GameObject[] AnimationList;

    /// <summary>
    /// Maps short keys to scene objects. GameObject.Find only returns active objects, so any entry
    /// can be null if its object was inactive or missing when Awake ran.
    /// </summary>
    private Dictionary<string, GameObject> GameObjMap;

    private void Awake()
    {
        GameObjMap = new Dictionary<string, GameObject>();
        GameObjMap.Add("EquipName", GameObject.Find("Label_EquipName"));
        GameObjMap.Add("EquipLevel", GameObject.Find("Label_EquipLevel"));
        GameObjMap.Add("MainEvoEquip", GameObject.Find("MainEvoEquip"));
        GameObjMap.Add("StrengthInfo1", GameObject.Find("Label_StrInfo_1"));
        GameObjMap.Add("StrengthInfo2", GameObject.Find("Label_StrInfo_2"));
        GameObjMap.Add("AdditionInfo1", GameObject.Find("Label_Addition_1"));
        GameObjMap.Add("AdditionInfo2", GameObject.Find("Label_Addition_2"));
        GameObjMap.Add("AdditionInfo3", GameObject.Find("Label_Addition_3"));
        GameObjMap.Add("GameMoneyIcon", GameObject.Find("GameMoneyIcon"));
        GameObjMap.Add("MoneyCost", GameObject.Find("Label_EvoMoneyCost"));
        GameObjMap.Add("ChooseEvoEquip", GameObject.Find("Label_Choose_EvoEquip"));
        EvoSlot component = GameObjMap["MainEvoEquip"].GetComponent<EvoSlot>();
        if (component != null)
        {
            // Gives the main slot its own index, -2, setting it apart from the required-item
            // slots, which use -3.
            component.SetSlotIndex(-2);
        }
    }

    private void OnDestroy()
    {
        GameObjMap.Clear();
        GameObjMap = null;
        AnimationList = null;
    }

    private void Update()
    {
    }

    private void OnEnable()
    {
        ClearInfo();
    }

    public void ClearInfo()
    {
        // A null entry is only logged, not removed, so later lookups of that key still find null.
        // SetGameObjectInfo and SetLabelTweenAlpha guard against this.
        foreach (KeyValuePair<string, GameObject> current in GameObjMap)
        {
            if (current.Value == null)
            {
                Singleton<DebugLogger>.instance().WriteLog("[EquipEvolution]", LogPriority.WARNING, string.Format("Cannot Find GameObject :  : {0}", current.Key));
            }
            else
            {
                current.Value.SetActive(false);
            }
        }
        // Reveals the prompt again after the loop has hidden it along with everything else.
        GameObjMap["ChooseEvoEquip"].SetActive(true);
    }

    public void SetEquipDynamicInfo(ulong ItemUID)
    {
        GameObjMap["ChooseEvoEquip"].SetActive(false);
        CItemData itemDataByItemUID = Singleton<ItemDataMgr>.instance().GetItemDataByItemUID(ItemUID);
        // With unknown item data the method stops here, leaving the panel blank with the prompt
        // hidden.
        if (itemDataByItemUID == null)
        {
            return;
        }
        EvoSlot component = GameObjMap["MainEvoEquip"].GetComponent<EvoSlot>();
        if (component == null)
        {
            return;
        }
        GameObjMap["MainEvoEquip"].SetActive(true);
        int itemIDByItemUID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(ItemUID);
        // SendMessage passes the object array as a single argument, so the receiver gets the whole
        // array.
        component.SendMessage("SetItemIcon", new object[] { itemIDByItemUID });
        component.SendMessage("SetItemIconUID", new object[] { ItemUID });
        SetGameObjectInfo("EquipName", Singleton<ItemMgr>.instance().GetColorItemName(itemIDByItemUID), UIOperation.eLabel);
        SetGameObjectInfo("EquipLevel", string.Format("[FFFF00]LV : {0}[-]", itemDataByItemUID.Get("StrengthLV")), UIOperation.eLabel);
        // Order matters: SetDynamicInfo fills all five attribute labels and sets their fade target
        // to 1, then SetNextAttribute overwrites one label with a placeholder and a 0.2 target.
        // Reversing the calls would erase the placeholder.
        SetDynamicInfo(itemDataByItemUID);
        SetNextAttribute(GetNextAttribute(itemIDByItemUID));
        if (GameObjMap.ContainsKey("GameMoneyIcon"))
        {
            GameObjMap["GameMoneyIcon"].SetActive(true);
        }
        SetGameObjectInfo("MoneyCost", Singleton<ItemMgr>.instance().Get(itemIDByItemUID, "Equip_Evolution_Gold").ToString(), UIOperation.eLabel);
    }

    public void SetGameObjectInfo(string ObjKey, string Info, UIOperation ObjOperation)
    {
        // Missing keys and null objects are skipped silently. Otherwise the object is activated
        // even when it lacks the component needed to show Info.
        if (!GameObjMap.ContainsKey(ObjKey) || GameObjMap[ObjKey] == null)
        {
            return;
        }
        GameObjMap[ObjKey].SetActive(true);
        if (ObjOperation == UIOperation.eLabel)
        {
            UILabel component = GameObjMap[ObjKey].GetComponent<UILabel>();
            if (component == null)
            {
                return;
            }
            component.text = Info;
        }
        else if (ObjOperation == UIOperation.eIcon)
        {
            UISprite component2 = GameObjMap[ObjKey].GetComponent<UISprite>();
            if (component2 == null)
            {
                return;
            }
            component2.spriteName = Info;
        }
    }

    /// <summary>
    /// Maps the item's Quality_Icon value to the slot that evolution unlocks. For example, 3 gives
    /// MainTwo (the second strength line) and 4 gives AddiThree. Any other value gives NONE.
    /// </summary>
    private AttrIndex GetNextAttribute(int ItemID)
    {
        int num = Convert.ToInt32(Singleton<ItemMgr>.instance().Get(ItemID, "Quality_Icon"));
        switch (num)
        {
            case 1:
                return AttrIndex.AddiOne;

            case 2:
                return AttrIndex.AddiTwo;

            case 3:
                return AttrIndex.MainTwo;

            case 4:
                return AttrIndex.AddiThree;

            default:
                return AttrIndex.NONE;
        }
    }

    private void SetNextAttribute(AttrIndex Index)
    {
        // One shared template. The additional-attribute cases insert a character before the fixed
        // text, and the strength case inserts nothing.
        string a = "[FFFF00]{0}？？？？？？？[-]";
        string text = string.Empty;
        string info = string.Empty;
        switch (Index)
        {
            case AttrIndex.AddiOne:
                text = "AdditionInfo1";
                info = string.Format(a, "。");
                break;

            case AttrIndex.AddiTwo:
                text = "AdditionInfo2";
                info = string.Format(a, "。");
                break;

            case AttrIndex.MainTwo:
                text = "StrengthInfo2";
                info = string.Format(a, string.Empty);
                break;

            case AttrIndex.AddiThree:
                text = "AdditionInfo3";
                info = string.Format(a, "。");
                break;

            default:
                text = string.Empty;
                break;
        }
        // NONE leaves text empty, so no label is touched and nothing is faded.
        if (text == string.Empty)
        {
            return;
        }
        SetGameObjectInfo(text, info, UIOperation.eLabel);
        SetLabelTweenAlpha(text, true);
    }

    /// <summary>
    /// Only sets the tween's target alpha: true dims toward 0.2, false restores 1. It does not
    /// start or restart the tween.
    /// </summary>
    private void SetLabelTweenAlpha(string ObjKey, bool Swith)
    {
        if (!GameObjMap.ContainsKey(ObjKey) || GameObjMap[ObjKey] == null)
        {
            return;
        }
        TweenAlpha component = GameObjMap[ObjKey].GetComponent<TweenAlpha>();
        if (component == null)
        {
            return;
        }
        if (Swith)
        {
            component.to = 0.2f;
        }
        else
        {
            component.to = 1f;
        }
    }

    /// <summary>
    /// Takes the equipment as it was before evolution, so its quality gives the slot that just
    /// became unlocked.
    /// </summary>
    public void PlayerNewAttrAni(ulong OldEquipUID)
    {
        int itemIDByItemUID = Singleton<ItemDataMgr>.instance().GetItemIDByItemUID(OldEquipUID);
        PlayNewAttrAnimation(GetNextAttribute(itemIDByItemUID));
    }

    /// <summary>
    /// Example: AddiThree (4) plays entries 0, 1 and 4, while MainTwo (1) plays entries 0 and 1.
    /// NONE plays only entry 0.
    /// </summary>
    private void PlayNewAttrAnimation(AttrIndex NewAttrIndex)
    {
        ResetAnimation(AnimationList[0]);
        AnimationList[0].SetActive(true);
        if (NewAttrIndex == AttrIndex.AddiThree)
        {
            ResetAnimation(AnimationList[1]);
            AnimationList[1].SetActive(true);
        }
        if (NewAttrIndex != AttrIndex.NONE)
        {
            ResetAnimation(AnimationList[(int)NewAttrIndex]);
            AnimationList[(int)NewAttrIndex].SetActive(true);
        }
        // Stopping by name before starting restarts the 0.7-second timer, so a quick second call
        // does not hide the new animations early.
        StopCoroutine("EndAnimation");
        StartCoroutine("EndAnimation");
    }

    private IEnumerator EndAnimation()
    {
        yield return new WaitForSeconds(0.7f);
        // Hides every entry, not only the ones that were played. Null entries are skipped.
        GameObject[] array = AnimationList;
        for (int i = 0; i < array.Length; i++)
        {
            GameObject gameObject = array[i];
            if (gameObject == null)
            {
                continue;
            }
            gameObject.SetActive(false);
        }
        yield break;
    }

    private void ResetAnimation(GameObject SrcObj)
    {
        UISpriteAnimation component = SrcObj.GetComponent<UISpriteAnimation>();
        if (component != null)
        {
            component.Reset();
        }
    }

    private void SetDynamicInfo(CItemData ScrItemData)
    {
        // The description is tab-separated. The first part fills StrengthInfo1, and a second part,
        // when present, fills StrengthInfo2.
        string[] array = ScrItemData.GetDynamicItemDesc().Split(new char[] { '\t' });
        SetGameObjectInfo("StrengthInfo1", array[0], UIOperation.eLabel);
        if (array.Length >= 2)
        {
            SetGameObjectInfo("StrengthInfo2", array[1], UIOperation.eLabel);
        }
        // Indexes 0 to 2 directly, so the list needs at least three entries.
        List<int> addition = ScrItemData.GetAddition();
        SetGameObjectInfo("AdditionInfo1", ScrItemData.AnalysisSubSkill(addition[0]), UIOperation.eLabel);
        SetGameObjectInfo("AdditionInfo2", ScrItemData.AnalysisSubSkill(addition[1]), UIOperation.eLabel);
        SetGameObjectInfo("AdditionInfo3", ScrItemData.AnalysisSubSkill(addition[2]), UIOperation.eLabel);
        SetLabelTweenAlpha("StrengthInfo1", false);
        SetLabelTweenAlpha("StrengthInfo2", false);
        SetLabelTweenAlpha("AdditionInfo1", false);
        SetLabelTweenAlpha("AdditionInfo2", false);
        SetLabelTweenAlpha("AdditionInfo3", false);
    }
}
