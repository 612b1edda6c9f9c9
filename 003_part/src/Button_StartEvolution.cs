/*
 * Validates an evolution request for the pet whose UID ProcessingInfo holds, then sends it to the
 * server. Four checks run in order: a nonzero Evolution_ID for the pet's ID, a level at least the
 * table's Max_Lv, enough money per EvolutionPage, then enough items. The first check that fails
 * shows its own system message. Only when all four pass is the request sent, this button hidden
 * and the loading UI opened.
 */
using UnityEngine;

public class Button_StartEvolution : MonoBehaviour
{
    void OnClick()
    {
        if (EntityManager.Instance.PetTable.ReadField_AsInt("Evolution_ID", PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID].ID) != 0)
        {
            PetData OtherPetData = PetTeamManager.instance.PetDict[ProcessingInfo.instance.PetUID]; //要進化的對象,或是又要進化的對象

            if (OtherPetData.LV >= EntityManager.Instance.PetTable.ReadField_AsInt("Max_Lv", OtherPetData.ID))
            {
                if (EvolutionPage.instance.MoneyEnought)
                {
                    if (EvolutionPage.instance.ItemEnought)
                    {
                        Singleton<PataponNetwork>.instance().Net_StartEvoluting(ProcessingInfo.instance.PetUID);
                        // Hiding the button keeps this object from sending a second request.
                        this.gameObject.SetActive(false); ;
                        Singleton<LoadingMgr>.instance().OpenLoadingUI(string.Empty, null);
                    }
                    else
                    {
                        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,
                                                                     new object[]{StringMap.instance().Get("Pet_Item_Not_Enough")});
                    }
                }
                else
                {
                    Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,
                                                                 new object[]{StringMap.instance().Get("Msg_Money_Not_Enough")});
                }
            }
            else
            {
                Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,
                                                             new object[]{StringMap.instance().Get("Pet_LV_Not_Max")});
            }
        }
        else
        {
            // This branch is reached when the table's Evolution_ID for this pet ID is 0.
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg,
                                                         new object[]{StringMap.instance().Get("Pet_Order_Max")});
        }
    }
}
