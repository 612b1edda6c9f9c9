/*
 * Shifts the leader index by AddValue through PetTeamManager on click.
 */
using UnityEngine;

public class Button_LeaderChange : MonoBehaviour {
    public int AddValue;


    void OnClick() {
        PetTeamManager.instance.Update_LeaderIndex(AddValue);
    }
}
