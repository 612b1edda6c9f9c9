using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class WindWall : MonoBehaviour {

    public Vector3 forceDirection;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // Force is added each physics step while inside, so push grows with time spent there.
            other.gameObject.rigidbody.AddForce(forceDirection);
        }
    }
}
