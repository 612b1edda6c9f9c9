/*
 * When enabled, waits 0.01 seconds, then acts on three lists in order. It activates each object in
 * EnableObjectList, plays the default animation on each object in AnimationObjectList, and sends
 * OnClick to each object in ClickObjectList. Null lists and null entries are skipped.
 */
using UnityEngine;

public class ObjectEable : MonoBehaviour {

    public GameObject[] AnimationObjectList;
    public GameObject[] ClickObjectList;
    public GameObject[] EnableObjectList;

    void OnEnable()
    {
        // Invoke runs OnAction after the delay rather than inside OnEnable itself.
        Invoke("OnAction", 0.01f);
    }

    void OnAction()
    {
        if (EnableObjectList != null)
        {
            foreach (GameObject gObject in EnableObjectList)
            {   
                if(gObject == null)
                    continue;

                // Activating these first means the animations and click handlers below act on
                // objects that are already active.
                NGUITools.SetActive(gObject, true); 
            }
     
        }

        if (AnimationObjectList != null)
        {
            foreach (GameObject gObject in AnimationObjectList)
            {
                if (gObject == null)
                    continue;

                Animation Ani = gObject.gameObject.GetComponent<Animation>();
                if (Ani != null)
                {
                    Ani.Play();
                }

            }
        }

        if (ClickObjectList != null)
        {
            foreach (GameObject gObject in ClickObjectList)
            {
                if (gObject == null)
                    continue;

                gObject.SendMessage("OnClick");
            }

        }

    }
}
