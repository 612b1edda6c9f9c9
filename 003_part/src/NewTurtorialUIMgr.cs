/*
 * Tutorial overlay timer. Start records the start time and, when FinishSecond is non-zero, waits
 * that many seconds and then asks PlayerAvatarObj to create the tutorial UI with true. checkTime
 * reports seconds since Start, and showCancelBtn toggles the cancel button.
 */
using System;
using UnityEngine;
using System.Collections;
using Object = UnityEngine.Object;

public class NewTurtorialUIMgr : MonoBehaviour
{
    public int FinishSecond;
    public GameObject cancelBtn;

    private float StartTime;
	// Use this for initialization
    void OnDestroy()
    {
        cancelBtn = null;
    }
	void Start ()
    {
	    if(FinishSecond != 0)
            StartCoroutine(finishPlay());

	    StartTime = Time.time;
	}

    private IEnumerator finishPlay()
    {
        yield return new WaitForSeconds(FinishSecond);
        PlayerAvatarObj.instance.createTurtorialUI(true);
    }

    public float checkTime()
    {
        return Time.time - StartTime;
    }

    public void showCancelBtn(bool IsVisible)
    {
        cancelBtn.SetActive(IsVisible);
    }
	// Update is called once per frame
	void Update () {
	
	}
}
