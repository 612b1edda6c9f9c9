/*
 * Holds the records for owned pets, friends' pets and team layouts. The owned-pet setters each
 * broadcast Event_UpdatePetUnit with the pet's own index so that its list unit can refresh. setID
 * also records the species in the pet book and then fires Event_UpdateEvolutionInfo.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
public class FriendPetData
{
    public bool State;
    public int PlayerID;
    public string URL = string.Empty;
    public string Name = string.Empty;
    public int ID;
    public int LV;
    public List<PetAttr> petElementInfo;
    public List<UInt64> petEquip;

    public FriendPetData()
    {
        // The constructor argument is only a capacity, so petElementInfo starts empty until
        // elements are added or the list is replaced.
        petElementInfo = new List<PetAttr>(Const.Pet_Element_Number);
        // Both slots exist from the start, so indexes 0 and 1 are always valid; zero means the
        // slot is empty, which is what PetList checks.
        petEquip = new List<UInt64> { 0, 0 };
    }
}

public class PetData
{
    public int iPetIdx;
    public int ID;
    public int LV;
    public int Exp;
    public List<PetAttr> petElementInfo;
    public List<UInt64> petEquip;

    public bool InTeam;
    public PetData()
    {
        petElementInfo = new List<PetAttr>(Const.Pet_Element_Number);
        petEquip = new List<UInt64> { 0, 0 };

        InTeam = false;
    }

    //Set
    public void setEquip(int Index,UInt64 ID)
    {
        petEquip[Index] = ID;           // 下標為0代表武器，下標為1代表徽章
        UpdateUI();
    }
    public void setElement(List<PetAttr> NewPetElementInfo)
    {
        petElementInfo = NewPetElementInfo;
        UpdateUI();
    }
    public void setID(int NewID)
    {
        // Changing species resets progress: Exp goes back to 0 and LV to 1 before the refresh
        // event fires.
        ID = NewID;
        Singleton<PetBookMgr>.instance().SetPetCollectionInfo(NewID, true);
        Exp = 0; LV = 1;
        UpdateUI();
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UpdateEvolutionInfo);
    }
    public void setLV(int NewLV)
    {
        LV = NewLV;
        UpdateUI();
    }
    public void setIDAndLV(int NewID, int NewLV)
    {
        ID = NewID; LV = NewLV;
        UpdateUI();
    }

    private void UpdateUI()
    {
        // The event carries iPetIdx, so SetPetIdx must run first; until then every event is sent
        // with index 0.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_UpdatePetUnit, iPetIdx);
    }

    //Func
    public void addExp(int NewExp)
    {
        Exp += NewExp;
        // Only one wrap is applied and LV is not changed here: Exp 90 plus 30 gives 120, which is
        // stored as 20.
        if (Exp >= 100)
        {
            Exp -= 100;
        }
    }

    public void setExp(int NewExp)
    {
        Exp = NewExp;
    }

    public void SetPetIdx(int iIdx_)
    {
        iPetIdx = iIdx_;
    }
}

class Team
{
    public List<int> PetIndexList;
    public int LeaderIndex;                                                 // 隊長在PetIndexList的下標，下標範圍0~Const.Pet_In_Team_Number-1
    public int ComposeID;

    public Team()
    {
        PetIndexList = new List<int>(Const.Pet_In_Team_Number);          // 存Pet的Idx
        for (int i = 0; i < Const.Pet_In_Team_Number; i++)
        {
            // Zero marks an empty slot; PetList skips zero indexes when it collects team members.
            PetIndexList.Add(0);
        }
        LeaderIndex = 0;
        ComposeID = -1;
    }
}
