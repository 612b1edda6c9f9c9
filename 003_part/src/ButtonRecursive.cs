/*
 * Cycles a set of objects so that one at a time is visible. Start hides them all. Each OnClick
 * moves an index forward, wrapping at the end, and shows only the object at that index. Because
 * the index starts at -1, the first click shows element 0.
 */
using UnityEngine;

public class ButtonRecursive : MonoBehaviour {

    public GameObject[] ControlGameOjbects; 
    private int ObjectIndex = -1;
	
    public void Start()
    {
        if(ControlGameOjbects.Length == 0)
            return;

        foreach (GameObject gObject in ControlGameOjbects)
        {
             NGUITools.SetActive(gObject, false);
        }

    }

	public void OnClick () {
    
        ObjectIndex++;
        // Wraps back to the first object. With an empty array the index becomes 0 and the loop
        // below runs no times.
        if (ObjectIndex >= ControlGameOjbects.Length)
            ObjectIndex = 0;


        for (int i = 0; i < ControlGameOjbects.Length; i++)
        {
            if( i == ObjectIndex )
            {
                NGUITools.SetActive(ControlGameOjbects[i], true);
            }
            else
            {
                NGUITools.SetActive(ControlGameOjbects[i], false);
            }
             
        }

    }
}
