/*
 * Shows or hides a list of touch-hint objects for new players only. Start hides them all.
 * startTouchUI and stopTouchUI switch all of them at once, but only when
 * PlayerAvatarObj.instance.IsNew is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchNewUIControl : MonoBehaviour {
    public List<GameObject> TouchObjSpriteList;
    /// <summary>
    /// Set in Awake; the last one to wake replaces earlier ones.
    /// </summary>
    public static TouchNewUIControl instance;
    void Awake(){
        TouchNewUIControl.instance = this;
    }
    void OnDestroy() {
        TouchObjSpriteList.Clear();
        TouchObjSpriteList = null;
    }
    // Use this for initialization
    void Start()
    {
        initUI();
    }

    public void initUI()
    {
        for (int a = 0; a < TouchObjSpriteList.Count; a++)
        {
            TouchObjSpriteList[a].SetActive(false);
        }
    }
    public void startTouchUI() {
        // Players who are not new never see the hints.
        if (!PlayerAvatarObj.instance.IsNew) {
            return;
        }
        for(int a = 0; a < TouchObjSpriteList.Count; a++){
            TouchObjSpriteList[a].SetActive(true);
        }
    }
    /// <summary>
    /// Steps through the list one object at a time, two seconds each, hiding the previous object.
    /// With three objects: 0 at 0 s, 1 at 2 s, 2 at 4 s, all hidden at 6 s.
    /// </summary>
    IEnumerator _startTocchUI() {
        for (int a = 0; a < TouchObjSpriteList.Count; a++) {
            TouchObjSpriteList[a].SetActive(true);
            if (a != 0) {
                TouchObjSpriteList[a - 1].SetActive(false);
            }
            yield return new WaitForSeconds(2);
        }
        TouchObjSpriteList[TouchObjSpriteList.Count - 1].SetActive(false);
    }
    public void stopTouchUI() {
        if (!PlayerAvatarObj.instance.IsNew) {
            return;
        }
        for (int a = 0; a < TouchObjSpriteList.Count; a++)
        {
            TouchObjSpriteList[a].SetActive(false);
        }
    }
	// Update is called once per frame
	void Update () {
	
	}

}
