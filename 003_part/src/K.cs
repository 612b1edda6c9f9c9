/*
 * Polls single keys each frame to change game state directly: Q adds a pet with template 501 and
 * fixed attributes, E and R set energy to 0 or 5, and A, S, D and F set NewPlayerState to 0, -2,
 * 13 or 32.
 */
using UnityEngine;

public class K : MonoBehaviour
{
	private int PetIndex_InTeam;
	/// <summary>
	/// Index for the next Q-added pet; each press uses it then increments it, giving 999, 1000 and
	/// so on.
	/// </summary>
	private int PetIndex = 999;
	void Awake()
	{

	}
	
	void Update()
	{
	    if (Input.GetKeyDown(KeyCode.Q))
	    {
	        PetTeamManager.instance.addPetData(PetIndex++, 501, 1, 0, PetAttr.Dust, PetAttr.Fire, PetAttr.Gold,
	                                           PetAttr.Water, 0, 0);
	    }
        if (Input.GetKeyDown(KeyCode.W))
        {
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            Singleton<PlayerInfo>.instance().PlayerEnerge = 0;
            // Only the E path raises Event_Set_Energy; R changes energy without notifying
            // listeners.
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Set_Energy, new object[] { 0 });
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            Singleton<PlayerInfo>.instance().PlayerEnerge = 5;
        }
        
        if (Input.GetKeyDown(KeyCode.A))
        {
            Singleton<PlayerInfo>.instance().Set_NewPlayerState(0);
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            // State -2 is the value ItemList checks to stop attaching tutorial TipStep markers.
            Singleton<PlayerInfo>.instance().Set_NewPlayerState(-2);
        }

        if (Input.GetKeyDown(KeyCode.D))
        {
            Singleton<PlayerInfo>.instance().Set_NewPlayerState(13);
        }
        
        if (Input.GetKeyDown(KeyCode.F))
        {
            Singleton<PlayerInfo>.instance().Set_NewPlayerState(32);
        }
	}
}
