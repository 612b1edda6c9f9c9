/*
 * Schedules timed changes for one tutorial UI element. It can hide itself, show itself late, swap
 * label text in steps, or raise an NGUI filled sprite's fill in steps. The word and fill lists are
 * consumed from the front. Each entry waits its own delay and then starts the next, so delays add
 * up: times [1,2] with words [a,b] show a at 1 s and b at 3 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TurtorialUIControl : MonoBehaviour {
    public float DisableTime;
    public float EnableTime;
    public List<string> ShowWordList = new List<string>();
    public List<float> ShowWordTimeList = new List<float>();
    public List<float> FieldSpriteScaleList = new List<float>();
    public List<float> FieldSpriteTimerList = new List<float>();
	// Use this for initialization
	void Start () {
        if(DisableTime != 0){
            // The delay is divided by timeScale: DisableTime 2 at timeScale 0.5 passes 4.
            Invoke("disableSelf",DisableTime / Time.timeScale);
        }
        if(EnableTime != 0){
            // Returns early because coroutines cannot start on an inactive object, so word and
            // fill steps wait for enableSelf.
            gameObject.SetActive(false);
            Invoke("enableSelf",EnableTime / Time.timeScale);
            return;
        }
        if(ShowWordTimeList.Count != 0){
            setWord();
        }
        if(FieldSpriteScaleList.Count != 0){
            setUIFieldSprite();
        }
	}

    void enableSelf(){
        gameObject.SetActive(true);
        if(ShowWordTimeList.Count != 0){
            setWord();
        }
        if(FieldSpriteScaleList.Count != 0){
            setUIFieldSprite();
        }
    }

    void setUIFieldSprite() {
        // Pops the delay and the amount as a pair, so both fill lists must hold the same count.
        float tempTime = FieldSpriteTimerList[0];
        FieldSpriteTimerList.RemoveAt(0);
        float tempValue = FieldSpriteScaleList[0];
        FieldSpriteScaleList.RemoveAt(0);
        StartCoroutine(_setUIFieldSprite(tempTime, tempValue));
    }
    IEnumerator _setUIFieldSprite(float ShowTime, float AddValue ) {
        UIFilledSprite UIFilledSpriteObj = gameObject.GetComponent<UIFilledSprite>();
        // Without a UIFilledSprite nothing changes, but the popped pair is already gone and the
        // chain stops.
        if (UIFilledSpriteObj == null)
        {
            yield break;
        }
        yield return new WaitForSeconds(ShowTime);
        // Adds to the current fill rather than setting it, so steps build up.
        UIFilledSpriteObj.fillAmount += AddValue;
        if (FieldSpriteScaleList.Count != 0) {
            setUIFieldSprite();
        }
    }
    void setWord(){
        float tempTime = ShowWordTimeList[0];
        ShowWordTimeList.RemoveAt(0);
        // ShowWordList must be at least as long as ShowWordTimeList, since both are popped
        // together.
        string tempValue = ShowWordList[0];
        ShowWordList.RemoveAt(0);        
        StartCoroutine(StartShowWord(tempTime, tempValue));
    }
    IEnumerator StartShowWord(float ShowTime,string Word){
        UILabel LabelObj = gameObject.GetComponent<UILabel>();
        if (LabelObj == null)
        {
            yield break;
        }
        // WaitForSeconds uses scaled time, unlike the divided Invoke delays above.
        yield return new WaitForSeconds(ShowTime);
        LabelObj.text = Word;
        if (ShowWordTimeList.Count != 0)
        {
            setWord();
        }
    }
    void disableSelf(){
        gameObject.SetActive(false);
    }
	// Update is called once per frame
	void Update () {
	
	}
}
