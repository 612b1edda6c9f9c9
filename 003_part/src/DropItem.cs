using UnityEngine;

public class DropItem : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Heals the player by 50; the pickup is destroyed only when the Player-tagged collider
            // enters.
            PlayerAvatarObj.instance.ChangeHP(50, other.gameObject, 0, -1);
		    Destroy(this.gameObject);
        }
    }
}
