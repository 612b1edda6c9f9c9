/*
 * Replaces the selected pet's element by sending the first backpack item whose profession fits the
 * pet. If there is none, it opens a choice message offering a paid reset that costs
 * Const.Pet_Reset_Skill for the pet's star.
 */
using System;
using UnityEngine;

public class Button_ReplaceElement : MonoBehaviour {


	void OnClick () {
        // Negative PetUIDs are not the player's own pets, so they are refused.
        if(ProcessingInfo.instance.PetUID < 0) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, StringMap.instance().Get("Pet_Replace_Not_Self"));
            return;
        }
        var PetData = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID];
        var iProf = EntityManager.Instance.PetTable.ReadField_AsInt("Pet_star", PetData.ID);
        int ItemProf;

        int PetStar = Convert.ToInt32(Singleton<ItemMgr>.instance().Get(PetData.ID, "Pet_star").ToString());
        Debug.Log(string.Format("PetID:{0}, Pet_Star:{1}", PetData.ID, PetStar));
        var iCost = Const.Pet_Reset_Skill[PetStar];

        foreach (CItemData ItemDatatemp in Singleton<BackpackMgr>.instance().GetItemBackpackData()) {
            ItemProf = Convert.ToInt32(Singleton<ItemDataMgr>.instance().GetItemDataByItemUID((ulong)ItemDatatemp.GetItemUID()).Get("ItemID"));
            // An item matches when its Item_Profession minus 10 equals the pet's Pet_star value,
            // e.g. 13 for a pet with 3.
            if (iProf == EntityManager.Instance.ItemTable.ReadField_AsInt("Item_Profession", ItemProf) - 10) {
                Singleton<PataponNetwork>.instance().Net_ReplaceElement(ProcessingInfo.instance.PetUID, ItemDatatemp.GetItemUID());
                return;
            }
        }

        // {1} in the appended text receives the cost; {0} receives iProf.
        string strMessageString = string.Format(StringMap.instance().Get("Pet_Replace_No_Item") + "\n是否願意花<R1>靈石x{1}<W1>重置", iProf, iCost);
        strMessageString = TxtColorMgr.TxTColorMap(strMessageString);
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, strMessageString, "GemResetPetElement", PetData.iPetIdx, PetData.ID);
	}
}
