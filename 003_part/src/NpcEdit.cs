/*
 * Runs in the editor and keeps a preview model in step with this object, named after it plus
 * "Edit". Each Update finds that model and copies this object's position and rotation onto it.
 * When NPCid has changed since the last frame, it replaces the model with the prefab listed in the
 * Pet table for the new id. If no model exists, one is created. An NPCid of 0 turns all of this
 * off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NPCEdit : MonoBehaviour {

    public int NPCid = 0;
    private int OldNPCid = 0;
    
    private StaticTable PetTable = new StaticTable("Pet");

	// Use this for initialization
	void Start () {
        OldNPCid = NPCid;
	}
	
	// Update is called once per frame
	void Update () {
	    if( NPCid == 0 )
                return;

        GameObject NPCEditor = GameObject.Find(gameObject.name + "Edit");
        if (NPCEditor != null)
        {
            // Re-locate the NPCEdit object
            NPCEditor.transform.position = gameObject.transform.position;
            NPCEditor.transform.rotation = gameObject.transform.rotation;

            // If the NPCid has change, then re-create the NPCEdit;
            if( OldNPCid != NPCid )
            {   
                // DestroyImmediate is used because deferred Destroy does not run in edit mode.
                DestroyImmediate(NPCEditor);

                string strPrefab  = PetTable.ReadField_AsString("Pet_Model", NPCid ) ;
                
		        // Loads the resource path read from the Pet_Model column and places the copy at
		        // this object's position and rotation.
		        GameObject NPC = Instantiate( Resources.Load(strPrefab),gameObject.transform.position, gameObject.transform.rotation) as GameObject;
		        NPC.name = gameObject.name + "Edit";
		        

            }
        }
        else
        {
            string strPrefab  = PetTable.ReadField_AsString("Pet_Model", NPCid ) ;
            
            GameObject NPC = Instantiate( Resources.Load(strPrefab),gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            NPC.name = gameObject.name + "Edit";

        }

        // Renew the record
        OldNPCid = NPCid;
	}
}
