/*
 * Clicking asks the shared PetTeamManager to update the current team.
 */
using UnityEngine;

public class Button_SaveTeam : MonoBehaviour
{
    void OnClick()
    {
        PetTeamManager.instance.UpdateTeam();
    }			
}
