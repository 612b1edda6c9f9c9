/*
 * Clicking selects team Index in PetTeamManager, then refreshes the team info on the UI_TeamAttack
 * page.
 */
using UnityEngine;
public class Button_UsingTeam : MonoBehaviour
{
  public int Index;

    void OnClick()
    {
        PetTeamManager.instance.SetUsedTeamID(Index, false);
        GameObject.Find("UI_TeamAttack").GetComponent<StageConfigPage>().UpdateTeamInfo();
    }
}
