/*
 * Drives the broadcast marquee. While idle, each frame it asks BoardCastMgr for a message and
 * slides the message in. After a pause it scrolls the message off, and after the total time it
 * clears the labels so the next message can start. The BroadCasting flag keeps one message on
 * screen at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class BroadCastUIMgr : MonoBehaviour {
	
	public GameObject Marquee;

    UILabel BroadCastLabel;
    TweenPosition MoveController;
	public GameObject Marquee2;
	UILabel GMLabel;
	TweenPosition GMController;
	
	public bool TestMode = false;
	public string TestMsg = string.Empty;
	
	public int AnimationMode;

	
	Vector3 StartPostion = new Vector3(400F, 0F, -500F);
	Vector3 MiddlePosition = new Vector3(-300F, 0F, -500F);
	
	public float DuringTime = 0.5f;
	public float PauseTime = 3F;
	public float GMSpeed = 105;
	

	
	/// <summary>
	/// Set when a message starts and cleared only by ShowBroadCastEnd.
	/// </summary>
	bool BroadCasting = false;
	
	// Use this for initialization
	
	
	void Awake() {
        BroadCastLabel = Marquee.GetComponent<UILabel>();
        MoveController = Marquee.GetComponent<TweenPosition>();
		
		GMLabel = Marquee2.GetComponent<UILabel>();
		GMController = Marquee2.GetComponent<TweenPosition>();
		
		BroadCastLabel.text = string.Empty;
		GMLabel.text = string.Empty;
	}

	void OnDestroy()
	{
		Marquee = null;	
		Marquee2 = null;
		
		BroadCastLabel = null;
		MoveController = null;
		GMLabel = null;
		GMController = null;
	}
	
    void OnEnable() {
    }

	// Update is called once per frame
	void Update () {
		if (BroadCasting)
			return ;
		
		// With TestMode set, nothing is fetched or shown.
		if (TestMode == false)
		{
			string MSG = Singleton<BoardCastMgr>.instance().BoardCast_GetMsg();
			if (MSG == string.Empty)
				return ;
			
			MSG = TxtColorMgr.TxTColorMap(MSG);
			BroadCasting = true;
			ShowBroadCastStep1(MSG);
		}
		
	}

	void NoStopAnimation(string Msg)
	{
		GMLabel.text = Msg;

		
		// Text width is the printed size multiplied by the font size. MovingLength is (2000 +
		// width) × 0.45, so a width of 600 gives 1170 units, and 1170 / 105 ≈ 11.1 s at the
		// default GMSpeed.
		Vector3 textSize = GMLabel.font.CalculatePrintedSize(GMLabel.text, false, UIFont.SymbolStyle.None) * GMLabel.font.size;
		float MovingLength = (2000F + textSize.x) * 0.45F;
		float MovingTime = MovingLength / GMSpeed;
		
		GMController.from = new Vector3(400F, 0F, -500F);
		GMController.to = new Vector3(400F - MovingLength, 0F, -500F);
		GMController.duration = MovingTime;
		GMController.delay = 0F;
		GMController.Reset();
		GMController.Play(true);
		
		// Stopping by name first cancels a pending end timer, so only the latest timer clears the
		// labels.
		StopCoroutine("ShowBroadCastEnd");
		StartCoroutine("ShowBroadCastEnd", MovingTime);
	}
	
	void ShowBroadCastStep1(string Msg)
	{
		BroadCastLabel.text = Msg;
		MoveController.from = StartPostion;
		MoveController.to = MiddlePosition;
		MoveController.duration = DuringTime;
		MoveController.delay = 0F;
		MoveController.Reset();
		MoveController.Play(true);
		
		StopCoroutine("ShowBroadCastStep2");
		// Phase two starts when the slide-in tween ends.
		StartCoroutine("ShowBroadCastStep2", DuringTime);
		
	}
	
	IEnumerator ShowBroadCastStep2(float DelaySeconds)
	{
		yield return new WaitForSeconds(DelaySeconds);
		
		Vector3 textSize = BroadCastLabel.font.CalculatePrintedSize(BroadCastLabel.text, false, UIFont.SymbolStyle.None) * BroadCastLabel.font.size;
		float MovingLength = (2000F + textSize.x) * 0.45F;
		float MovingTime = MovingLength / GMSpeed;
		
		MoveController.from = MiddlePosition;
		MoveController.to = new Vector3(400F - MovingLength, 0F, -500F);
		MoveController.duration = MovingTime;
		// The tween waits PauseTime at MiddlePosition before scrolling, so the end timer adds
		// PauseTime to the travel time.
		MoveController.delay = PauseTime;
		MoveController.Reset();
		MoveController.Play(true);
		
		StopCoroutine("ShowBroadCastEnd");
		StartCoroutine("ShowBroadCastEnd", MovingTime + PauseTime);
	}
	
	IEnumerator ShowBroadCastEnd(float DelaySeconds)
	{
		yield return new WaitForSeconds(DelaySeconds);
		
		// Clears both labels and lets Update fetch the next message.
		BroadCasting = false;
		BroadCastLabel.text = string.Empty;
		GMLabel.text = string.Empty;
	}
}
