/*
 * Marks a grid child by Index and supplies the offset that centers it. When EquipCompare is false,
 * the offset is horizontal and the component listens for the compose-select event. If Index
 * matches the player's TeamID, the chosen compose ID goes into the child ComposeUnit and
 * PetTeamManager, and the compose list is saved to the client save file.
 */
using UnityEngine;

public class CenterChildIndex : MonoBehaviour
{
    public int Index;
    public bool EquipCompare;

    Vector3 Position;
    Vector3 Scale;

    // Use this for initialization
    void Awake()
    {
        Position = transform.parent.localPosition;
        Scale = transform.parent.localScale;
        if (!EquipCompare)
        {
            Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Compose_Select, SetSelectCompose);
        }
    }

    // Get the pos this game object has to be in to be center
    public Vector3 getCenterPos()
    {
        if (EquipCompare)
        {
            return new Vector3(0, -transform.localPosition.y, transform.localPosition.z);
        }
        else
        {
            // Negating local x gives the offset that brings this child to x 0; for example, a
            // child at x 200 yields -200.
            return new Vector3(-transform.localPosition.x, 0, transform.localPosition.z);
        }
    }

    void OnEnable() {
      if (!EquipCompare) {
        return;
      }
      
      if (Index < Const.Team_Number) {
        ComposeUnit Script = gameObject.GetComponentInChildren<ComposeUnit>();
      }
    }
	
  private void SetSelectCompose(string strEventName_, object[] Args_) {
    if (Singleton<PlayerInfo>.instance().TeamID != Index) {
      return;
    }
    int ID = (int)Args_[0];

    // An ID of 0 is ignored and leaves the stored compose unchanged.
    if (ID == 0) return;
    // select_compose 選到某個ID，就會把此ID 存到centerchildindex 內等待被存取
    GetComponentInChildren<ComposeUnit>().ID = ID;
    PetTeamManager.instance.SetCompose(Index, ID);
    ClientSaveFile.instance().SetString(Const.TeamComposeList, Json.Serialize(PetTeamManager.instance.listCompose));
  }
}
