/*
 * A singleton holding the shared show-useful flag and a check of whether the team's pets meet a
 * composite's needs. ChkIsUseful reads TeamSetNum[ID], a map from pet type to needed count, and
 * compares each entry with the owned count in PetTypeNum.
 */
using UnityEngine;
using System.Collections.Generic;


public class UsefulComposeMgr : Singleton<UsefulComposeMgr> {
    //預存可合成清單
    private List<int> listComposeID;
    //是否需要重新計算旗標;
    private bool m_bRecountFlag;
    public bool m_bShowUsefulFlag;

    private UsefulComposeMgr()
    {
        listComposeID = new List<int>();
        m_bRecountFlag = true;
        m_bShowUsefulFlag = false;
        RegisterEvent();
    }

    private void RegisterEvent()
    {

    }

    private void TurnOnRecountFlag(string eventName, params object[] args)
    {
        m_bRecountFlag = true;
    }

    public bool ChkIsUseful(int ID)
    {
        if (PetTeamManager.instance.TeamSetNum.ContainsKey(ID) == false || PetTeamManager.instance.TeamSetNum[ID] == null)
            return false;

        // Needing {3: 2} while owning one pet of type 3 gives false; an empty needs map gives
        // true.
        foreach (KeyValuePair<int, int> map in PetTeamManager.instance.TeamSetNum[ID])
        {
            //如果缺少寶可夢，或是數量不符條件，直接回應false
            if (PetTeamManager.instance.PetTypeNum.ContainsKey(map.Key) == false || PetTeamManager.instance.PetTypeNum[map.Key] < map.Value)
                return false;
        }

        //全部都符合條件
        return true;
    }
}
