/*
 * Builds and keeps a scrollable grid of pet unit objects, one per owned pet index, whose look
 * depends on UnitType. Awake hands the list to PetTeamManager. OnEnable then checks every pet
 * again and dims or labels its unit through SetTeamInfo. A unit is dimmed when its pet is in a
 * team or equipped (Sell), at max level (Default), or not ready to evolve (Evolution).
 * PetUnitDict, keyed by pet index, is shared by SetTeamInfo, UpdatePetLevel and RemoveUnit, so a
 * unit must be added before any of them is called for its index.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PetList : MonoBehaviour
{
    private Dictionary<int, GameObject> PetUnitDict;                        // 寵物單元的字典，{ID，寵物單元的物件} 用以放寵物單元的物件
    public GameObject PetUnit_Prefab;                                    // 寵物單元的prefab物件
    public GameObject Target;                                            // 有些列表不是全部使用，必須要指定使用pet的列表
    public PetUnitType UnitType;                                        // 此物件的使用方式 Team:編隊使用，Sell:交換使用，Evolution:進化使用
    private UIScrollBar ScrollBar;

    void OnDestroy()
    {
        PetUnit_Prefab = null;
        Target = null;
        // The keys are copied first so that the loop does not enumerate the same dictionary it
        // writes to.
        List<int> keys = new List<int>(PetUnitDict.Keys);
        foreach (var item in keys) {
            PetUnitDict[item] = null;
        }
        ScrollBar = null;
    }

    void Awake()
    {
        // The dictionary must exist before the list is handed to PetTeamManager, so that any
        // addPetToList call reached from there has somewhere to store units.
        PetUnitDict = new Dictionary<int, GameObject>();

        PetTeamManager.instance.SetAllPetData( this );
        // The scroll bar is reached through the parent's UIDraggablePanel, so this list must sit
        // directly under such a panel with a vertical scroll bar assigned.
        ScrollBar = transform.parent.GetComponent<UIDraggablePanel>().verticalScrollBar.GetComponent<UIScrollBar>();
    }


    void OnEnable()
    {
        // Team lists hand their labelling to PetTeamManager; the other modes work it out here.
        if (UnitType == PetUnitType.Team)
        {
            PetTeamManager.instance.SetAllPetData_TeamInfo(this);
        }
        else if (UnitType == PetUnitType.Sell)
        {
            int Pidx = 0;

            List<int> InTeamList = new List<int>();
            // Gathers every non-zero pet index from all teams, each only once, even when a pet is
            // in several teams.
            for (int i = 0; i < Const.Team_Number; i++)
            {
                for (int j = 0; j < Const.Pet_In_Team_Number; j++)
                {
                    Pidx = PetTeamManager.instance.TeamList[i].PetIndexList[j];
                    if (Pidx != 0 && !InTeamList.Contains(Pidx))
                    {
                        InTeamList.Add(Pidx);
                    }
                }
            }

            foreach (var item in PetTeamManager.instance.PetDict.Keys)
            {
                // There are three outcomes. A team member gets type 0 and InTeam true. A pet with
                // anything in slot 0 or 1 gets type -1 and InTeam is still set to true, so
                // equipped pets are flagged like team members. Any other pet gets type 1 and
                // InTeam false.
                if (InTeamList.Contains(item))
                {
                    SetTeamInfo(item, 0);
                    PetTeamManager.instance.PetDict[item].InTeam = true;
                }
                else if (PetTeamManager.instance.PetDict[item].petEquip[0] != 0 || PetTeamManager.instance.PetDict[item].petEquip[1] != 0)
                {
                    SetTeamInfo(item, -1);
                    PetTeamManager.instance.PetDict[item].InTeam = true;
                }
                else
                {
                    SetTeamInfo(item, 1);
                    PetTeamManager.instance.PetDict[item].InTeam = false;
                }
            }
        }
        else if (UnitType == PetUnitType.Default)
        {
            foreach (var item in PetTeamManager.instance.PetDict.Values)
            {
                // Default mode dims pets at or above their table Max_Lv and restores full opacity
                // for the rest, without touching the state label.
                if (item.LV >= EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", item.ID))
                {
                    SetTeamInfo(item.iPetIdx, 0, false);
                }
                else
                {
                    SetTeamInfo(item.iPetIdx, 1, false);
                }
            }
        }
        else if (UnitType == PetUnitType.Evolution)
        {
            foreach (var item in PetTeamManager.instance.PetDict.Values)
            {
                // Evolution needs max level, enough game money and every listed material; failing
                // any check dims the unit, and only passing all of them restores full opacity.
                if (item.LV < EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", item.ID))
                {
                    SetTeamInfo(item.iPetIdx, 0, false);
                }
                else
                {
                    // The cost is the Lvup_Gold value looked up at level Max_Lv - 1 for this pet,
                    // times 3. For example, a looked-up 200 needs at least 600 money, because the
                    // unit is dimmed only when the cost exceeds PlayerGameMoney.
                    int MoneyNeed = EntityManager.getTableKeyValue(
                        "Lvup_Gold",
                        EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", item.ID) - 1,
                        EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", item.ID),
                        item.ID)*3;
                    if (MoneyNeed > Singleton<PlayerInfo>.instance().PlayerGameMoney)
                    {
                        SetTeamInfo(item.iPetIdx, 0, false);
                        continue;
                    }


                    string MaterialNeed = EntityManager.Instance.PetTable.ReadField_AsString("Evolution_Need", item.ID);
                    // An empty Evolution_Need means there is nothing to evolve with, so the unit
                    // is dimmed.
                    if (MaterialNeed == string.Empty)
                    {
                        SetTeamInfo(item.iPetIdx, 0, false);
                    }
                    else
                    {
                        bool Ok = true;
                        // Entries are separated by ';' and each is 'materialId|count'. For
                        // example, "5|2;7|1" passes only if ItemNumberCount holds at least 2 of
                        // item 5 and at least 1 of item 7. The first shortfall dims the unit and
                        // stops the scan.
                        foreach (var temp in MaterialNeed.Split(';'))
                        {
                            int iMatID;
                            string[] needInfo = temp.Split('|');
                            iMatID = Convert.ToInt32(needInfo[0]);
                            if (!(PetTeamManager.instance.ItemNumberCount.ContainsKey(iMatID) && PetTeamManager.instance.ItemNumberCount[iMatID] >= Convert.ToInt32(needInfo[1])))
                            {
                                SetTeamInfo(item.iPetIdx, 0, false);
                                Ok = false;
                                break;
                            }
                        }
                        if (Ok)
                        {
                            SetTeamInfo(item.iPetIdx, 1, false);
                        }
                    }
                }
            }
        }
        // After the states change, the grid is laid out again and scrolled back to its start.
        Reposition();
    }

    public PetUnit addPetToList(PetData Data)
    {
        // An index that is already shown returns null instead of a second unit, so callers must
        // handle null.
        if (PetUnitDict.ContainsKey(Data.iPetIdx))
        {
            return null;
        }

        GameObject NewUnit = Instantiate(PetUnit_Prefab) as GameObject;
        NewUnit.SetActive(true);
        // The unit is parented before the childCount checks below, so the count already includes
        // it: the first pet added gives 1.
        NewUnit.transform.parent = this.transform;
        PetUnitDict.Add(Data.iPetIdx, NewUnit);

        NewUnit.transform.localScale = new Vector3(1F, 1F, 1F);
        NewUnit.transform.localPosition = new Vector3(0, 0, -10);

        PetUnit UnitControl = NewUnit.GetComponent<PetUnit>();
        UnitControl.InitUI(Data.ID, Data.LV, Data.iPetIdx, UnitType);

        if (UnitType == PetUnitType.Team)
        {
            NewUnit.AddComponent<PetUnit_MemberSelect>();

            // The name uses the child count, e.g. "3_Pet" for the third child. In Team mode the
            // second, third and fourth units get TipStep components with fixed step values.
            NewUnit.name = this.transform.childCount.ToString()+"_Pet";
            if (this.transform.childCount == 2)         // 這個地方有關教學任務
            {
                NewUnit.AddComponent<TipStep>();
                NewUnit.GetComponent<TipStep>().Step = 4;
                NewUnit.GetComponent<TipStep>().Step2 = 21;
            }
            else if(this.transform.childCount == 3)
            {
                NewUnit.AddComponent<TipStep>();
                NewUnit.GetComponent<TipStep>().Step = 5;
            }
            else if (this.transform.childCount == 4)
            {
                NewUnit.AddComponent<TipStep>();
                NewUnit.GetComponent<TipStep>().Step = 22;
            }
        }
        else
        {
            // Non-team units get PetUnit_Info with the same UnitType and are dimmed at creation by
            // the same rules OnEnable uses. The Evolution branch here only dims and never restores
            // opacity.
            NewUnit.AddComponent<PetUnit_Info>();
            NewUnit.GetComponent<PetUnit_Info>().UnitType = UnitType;

            if (UnitType == PetUnitType.Default)
            {
                if (Data.LV >= EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", Data.ID))
                {
                    SetTeamInfo(Data.iPetIdx, 0, false);
                }
                // In Default mode only the first child gets a TipStep.
                NewUnit.name = this.transform.childCount.ToString() + "_Pet";
                if (this.transform.childCount == 1)         // 這個地方有關教學任務
                {
                    NewUnit.AddComponent<TipStep>();
                    NewUnit.GetComponent<TipStep>().Step = 22;
                    NewUnit.GetComponent<TipStep>().Step2 = 36;
                }
            }
            else if(UnitType == PetUnitType.Evolution)
            {
                if (Data.LV < EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", Data.ID))
                {
                    SetTeamInfo(Data.iPetIdx, 0, false);
                }
                else
                {
                    int MoneyNeed = EntityManager.getTableKeyValue(
                        "Lvup_Gold",
                        EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", Data.ID) - 1,
                        EntityManager.Instance.PetTable.ReadField_AsString("Lvup_Exp", Data.ID),
                       Data.ID)*3;
                    if (MoneyNeed > Singleton<PlayerInfo>.instance().PlayerGameMoney)
                    {
                        SetTeamInfo(Data.iPetIdx, 0, false);
                    }
                    else
                    {
                        string MaterialNeed = EntityManager.Instance.PetTable.ReadField_AsString("Evolution_Need", Data.ID);
                        if (MaterialNeed == string.Empty)
                        {
                            SetTeamInfo(Data.iPetIdx, 0, false);
                        }
                        else
                        {
                            foreach (var temp in MaterialNeed.Split(';'))
                            {
                                int iMatID;
                                string[] needInfo = temp.Split('|');
                                iMatID = Convert.ToInt32(needInfo[0]);
                                if (!(PetTeamManager.instance.ItemNumberCount.ContainsKey(iMatID) && PetTeamManager.instance.ItemNumberCount[iMatID] >= Convert.ToInt32(needInfo[1])))
                                {
                                    SetTeamInfo(Data.iPetIdx, 0, false);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        Destroy(NewUnit.GetComponent<UIPanel>());

        Reposition();
        return UnitControl;
    }

    /// <summary>
    /// Type 0 shows the Pet_InTeam label and uses half alpha, -1 shows Pet_Equiped with half alpha,
    /// and any other value hides the label and uses full alpha. With TeamInfo false the Label_State
    /// child is never looked up, so only alpha changes. UID must already be a key in PetUnitDict,
    /// or the lookup throws KeyNotFoundException.
    /// </summary>
    public void SetTeamInfo(int UID, int Type, bool TeamInfo = true)
    {
        GameObject Unit = PetUnitDict[UID];
        GameObject LabelInfo = null;
        if (TeamInfo)
        {
            LabelInfo = Unit.transform.FindChild("Label_State").gameObject;
        }
        float Alpha = 1.0f;
        if (Type == 0)
        {
            if (TeamInfo)
            {
                LabelInfo.SetActive(true);
                LabelInfo.GetComponent<UILabel>().text = StringMap.instance().Get("Pet_InTeam");
                LabelInfo.GetComponent<Transform>().localPosition = new Vector3(-125, -15, -95);
                LabelInfo.GetComponent<Transform>().eulerAngles = new Vector3(0, 0, 0);
                LabelInfo.GetComponent<UILabel>().effectColor = new Color(0, 0, 0, 1);
            }
            Alpha = 0.5f;
        }
        else if (Type == -1)
        {
            if (TeamInfo)
            {
                LabelInfo.SetActive(true);
                LabelInfo.GetComponent<UILabel>().text = StringMap.instance().Get("Pet_Equiped");
                LabelInfo.GetComponent<Transform>().localPosition = new Vector3(-125, -15, -95);
                LabelInfo.GetComponent<Transform>().eulerAngles = new Vector3(0, 0, 0);
                LabelInfo.GetComponent<UILabel>().effectColor = new Color(0, 0, 0, 1);
            }
            Alpha = 0.5f;
        }
        else
        {
            if(TeamInfo)
                LabelInfo.SetActive(false);
        }

        // Alpha is applied to every sprite in the unit, nested children included.
        foreach (var item in Unit.GetComponentsInChildren<UISprite>())
        {
            item.alpha = Alpha;
        }
        foreach (var item in Unit.GetComponentsInChildren<UILabel>())
        {
            // Label_State is left out so the state text stays fully opaque over a dimmed unit.
            if (item.name != "Label_State")
            {
                item.alpha = Alpha;
            }
        }
    }

    public void UpdatePetLevel(int UID, PetData Data)
    {
        // Only the level display is refreshed; dimming and label stay as they are until OnEnable
        // or SetTeamInfo runs again.
        PetUnitDict[UID].GetComponent<PetUnit>().setLV_UI(Data.ID, Data.LV);
    }

    public void RemoveUnit(int UID)
    {
        if (PetUnitDict.ContainsKey(UID) && PetUnitDict[UID]!=null)
        {
            // Destroy takes effect only at the end of the frame, so the unit is detached first;
            // otherwise the Reposition below would still lay it out as a child.
            PetUnitDict[UID].transform.parent = null;
            Destroy(PetUnitDict[UID]);
            PetUnitDict.Remove(UID);
            Reposition();
        }
    }

    public void Reposition()
    {
        GetComponent<UIGrid>().Reposition();
        if (ScrollBar != null)
        {
            // Setting scrollValue to 0 puts the scroll bar back at its start after every layout
            // change.
            ScrollBar.scrollValue = 0.0f;
        }
    }
}
