/*
 * Sends a friend request for the selected friend pet's player; PetUID -1 maps to list index 0, -2
 * to index 1.
 */
using UnityEngine;

public class Button_AddFriend : MonoBehaviour {
    void OnClick()
    {
        Singleton<FriendDataMgr>.instance().AddFriend(PetTeamManager.instance.FriendPetDataList[-ProcessingInfo.instance.PetUID - 1].PlayerID);
    }   
}
