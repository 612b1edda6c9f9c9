/*
 * Stores an item ID and UID for an icon; a click sends the UID upward as an "IconClick" message,
 * which may go unanswered.
 */
using UnityEngine;

public class IconClick : MonoBehaviour 
{
    int IconItemID;
    ulong IconItemUID;

	void Start () 
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}
    void OnEnable()
    {
        // Only the ID is cleared on enable; the UID keeps its last value until set again.
        IconItemID = 0;
    }
    public void OnClick()
    {
        gameObject.SendMessageUpwards( "IconClick", IconItemUID, SendMessageOptions.DontRequireReceiver );
    }
    public void SetIconItemID( int ItemID )
    {
        IconItemID = ItemID;
    }

    public void SetIconItemUID(ulong ItemUID)
    {
        IconItemUID = ItemUID;
    }
}
