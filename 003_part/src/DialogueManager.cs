/*
 * Plays a scripted dialogue from the Stage_Talk table, with a player portrait on the left and an
 * NPC portrait on the right. getDialogueFor follows the Stage_Talk_Next links to fill ContentList
 * and ContentIDList, and each call to showWord then shows one entry. The first entry on each side
 * starts an iTween slide, and the slide's MoveImg callback shows the text once the portrait
 * reaches its active rect. InputEventCallBack moves on at each touch while no slide is running.
 * Past the last entry it hides the panels and calls DialogOverCallBack, which either starts play
 * or steps through the teaching images. Awake must run first, because it caches the table and the
 * portrait rects.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class DialogueManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the most recently awakened instance.
	/// </summary>
	public static DialogueManager Instance;
	
    TextReader reader;
    public bool touchEvent = false;
    public GameObject BG;
    public GameObject Player;
    public GameObject NPC;
    public GameObject Player_Img;
    public GameObject NPC_Img;
    public GameObject Player_Label;
    public GameObject NPC_Label;
    public GameObject Player_talk;
    public GameObject NPC_talk;
	/// <summary>
	/// Tells MoveImg which portrait to move: true means the player and false means the NPC.
	/// </summary>
	bool Is_Player_Enter = true;
	/// <summary>
	/// The number of teaching images left. NewHandTeach shows the sprites named "2" and then "1",
	/// and after that it restores man_BG.
	/// </summary>
	int teachCount = 2;
	
	/// <summary>
	/// Marks that this side's portrait has already slid in during the current dialogue, so later
	/// lines on that side show their text at once.
	/// </summary>
	bool PlayerPanel_Flag = false;
	bool NPCPanel_Flag = false;
	/// <summary>
	/// True while a slide is running, and InputEventCallBack ignores touches until MoveImg shows
	/// the text.
	/// </summary>
	bool showImg_Flag = false;
	Rect Player_initialPosition, Player_activePosition;
	Rect NPC_initialPosition, NPC_activePosition;
	/// <summary>
	/// Each entry is a "content|location|picture" string and lines up with ContentIDList. An ID
	/// below zero has an empty entry.
	/// </summary>
	List<string> ContentList = new List<string>();
	List<int> ContentIDList = new List<int>();
	
	/// <summary>
	/// The side, L or R, of the last line shown. showWord compares the next line against it to
	/// decide whether to swap the front panel.
	/// </summary>
	string LorR = string.Empty;

	/// <summary>
	/// Chooses what DialogOverCallBack does once a dialogue ends.
	/// </summary>
	bool IsNewHand = false;

    private bool isSuperDialogue = false;

    private StaticTable DialogueTable;
	
    void OnDestroy()
    {
        BG = null;
        Player = null;
        NPC = null;
        Player_Img = null;
        NPC_Img = null;
        Player_Label = null;
        NPC_Label = null;
        Player_talk = null;
        NPC_talk = null;
    }

    void Awake()
    {
        Instance = this;

		// The active rects are the portraits' placed positions. The initial rects lie 585 units
		// outside them, to the left for the player and to the right for the NPC, and are where the
		// slides start.
		Player_activePosition = new Rect(Player_Img.transform.localPosition.x, Player_Img.transform.localPosition.y, 496f, 561f);
		Player_initialPosition = new Rect(Player_Img.transform.localPosition.x - 585f, Player_Img.transform.localPosition.y, 496f, 561f);
		
		NPC_activePosition = new Rect(NPC_Img.transform.localPosition.x, NPC_Img.transform.localPosition.y, 496f, 561f);
		NPC_initialPosition = new Rect(NPC_Img.transform.localPosition.x + 585f, NPC_Img.transform.localPosition.y, 496f, 561f);

		// All panels stay hidden until a dialogue begins.
		BG.SetActive(false);
		Player.SetActive(false);
		NPC.SetActive(false);

        DialogueTable = new StaticTable("Stage_Talk");
    }

    void Start()
    {
    }
    public void InputEventCallBack()
    {
        if (touchEvent && !showImg_Flag)
        {
            // showWord has already moved readerIndex forward, so this shows the next entry.
            if (readerIndex < ContentList.Count)
            {
                showWord(readerIndex);
            }
            else
            {
                touchEvent = false;
                BG.SetActive(false);
                Player.SetActive(false);
                NPC.SetActive(false);
				PlayerPanel_Flag = false;
	            NPCPanel_Flag = false;
	            
	            UILabel NPCTxtUI = NPC_Label.GetComponent<UILabel>();
                NPCTxtUI.text = string.Empty;
                UILabel PlayerTxtUI = Player_Label.GetComponent<UILabel>();
                PlayerTxtUI.text = string.Empty;

                // The same cleanup runs for a non-positive talk ID, but a super talk goes through
                // DisableTalk instead.
                DialogOverCallBack();
            }
        }
    }

	private void DialogOverCallBack ()
	{
		// A normal dialogue hands control to StartUIControl. New-hand mode keeps the background
		// up, and each call to NewHandTeach shows one teaching image.
		if(IsNewHand == false)
		{
			StartUIControl.instance.StartGoUI();
		}
		else
		{
			BG.SetActive(true);
			NewHandTeach();
		}
	}
	
	public void NewHandTeach()
	{
		// With teachCount starting at 2, the calls show sprite "2", then "1", and the third call
		// hides BG, restores man_BG and starts play.
		if(teachCount == 0)
		{
			BG.SetActive(false);
			BG.GetComponent<UISprite>().spriteName = "man_BG";
			StartUIControl.instance.StartGoUI();
			return;
		}
		BG.GetComponent<UISprite>().spriteName = teachCount.ToString();
		teachCount --;
	}
    void Update()
    {

    }
	
	int readerIndex;
    /// <summary>
    /// 人物交谈
    /// </summary>
    /// <param name="talk_ID">Talk_ID.</param>
    public void getDialogueFor(int talk_ID, bool isSuperTalk = false)
    {
        // A talk ID of zero or less ends any dialogue at once, with the same cleanup as reaching
        // the end.
        if (talk_ID <= 0)
        {
            touchEvent = false;
            BG.SetActive(false);
            Player.SetActive(false);
            NPC.SetActive(false);
            PlayerPanel_Flag = false;
            NPCPanel_Flag = false;

            UILabel NPCTxtUI = NPC_Label.GetComponent<UILabel>();
            NPCTxtUI.text = string.Empty;
            UILabel PlayerTxtUI = Player_Label.GetComponent<UILabel>();
            PlayerTxtUI.text = string.Empty;

            DialogOverCallBack();
            return;
        }

        touchEvent = true;
        isSuperDialogue = isSuperTalk;
        // A super talk shows no text. Touches are turned off, and DisableTalk closes everything
        // after 2 seconds.
        if (isSuperTalk)
        {
            touchEvent = false;

            StartCoroutine("DisableTalk", 2.0f);

            return;
        }
		
        ContentList.Clear();
		ContentIDList.Clear();
		readerIndex = 0;
    	Player_Img.transform.localPosition -= new Vector3(- 585f, 0, 0);
		NPC_Img.transform.localPosition -= new Vector3(585f, 0, 0);
		
		int count = 0;
		int currentIndex = talk_ID;
		// Collects at most 10 entries. For example, starting at 5 with Next 6, and then Next 0
		// from 6, gives IDs 5 and 6. A negative Next is stored once with an empty entry and ends
		// the walk.
		do
		{
			string str = string.Empty;
			if(currentIndex > 0)
			{
				str += DialogueTable.ReadField_AsString("Stage_Talk_Content", currentIndex) + "|" +
						DialogueTable.ReadField_AsString("Stage_Talk_Location", currentIndex) + "|" +
						DialogueTable.ReadField_AsString("Stage_Talk_Pic", currentIndex);
			}
			
			ContentList.Add(str);
			ContentIDList.Add(currentIndex);
			
			if(currentIndex < 0)
			{
				currentIndex = 0;
			}
			else
			{
				currentIndex = DialogueTable.ReadField_AsInt("Stage_Talk_Next", currentIndex);	
			}
			
			count ++;
		}while(currentIndex != 0 && count < 10);
		
		showWord(readerIndex);
    }

    private void showWord(int index)
    {
        if (index >= ContentList.Count)
		{
			return ;
		}
		int TempIndex = ContentIDList[index];
		// A negative ID sets the player's tutorial touch command instead of showing text and only
		// moves readerIndex forward. For example, -3 sets Turtorial_Attack, and an ID with no
		// matching case just moves forward.
		if(TempIndex < 0)
		{
			switch(TempIndex)
			{
				case -2:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Foward;
				break;
				case -3:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Attack;
				break;
				case -4:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Back;
				break;
				case -5:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Jump;
				break;
				case -6:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Defend;
				break;
				case -7:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Super01;
				break;
				case -8:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Super02;
				break;
				case -9:
					PlayerAvatarObj.instance.TouchPhaseFlag = TempoCommand.Turtorial_Defend1;
				break;
			}
			readerIndex ++ ;
			return;
		}
		
		string[] arr = ContentList[index].Split('|');
		
		// Only the first entry turns on the background and sets LorR, so the side-swap block is
		// skipped for the first line.
		if(index == 0)
		{
            if (!isSuperDialogue)
            {
                BG.SetActive(true);
            }
            
			LorR = arr[1];
		}
		
		string imgStr = arr[2];
		// A picture named "Player" depends on PlayerSex: 0 gives Create_Main_UImenu04, and any
		// other value gives Create_Main_UImenu03.
		if(imgStr == "Player")
		{
            if (Singleton<PlayerInfo>.instance().PlayerSex == 0)
            {//男
                imgStr = "Create_Main_UImenu04";
            }
            else
            {//女
                imgStr = "Create_Main_UImenu03";
            }
		}
		// Any location other than "L" counts as the NPC side.
		if(arr[1] == "L")
		{
			Player_Img.GetComponent<UISprite>().spriteName = imgStr;
			// When the speaker changes side, the new speaker's panel moves to z -1 and is shown,
			// while the other moves to z 2 and is hidden.
			if(LorR != "L")
			{
				NPC.transform.localPosition = new Vector3(NPC.transform.localPosition.x, NPC.transform.localPosition.y, 2f);
				NPC.SetActive(false);	
				Player.transform.localPosition = new Vector3(Player.transform.localPosition.x, Player.transform.localPosition.y, - 1f);
				Player.SetActive(true);
			}
			// For the first line on this side, the slide starts and the method returns without
			// text or moving forward. MoveImg later calls showWord again with the same index.
			if(!PlayerPanel_Flag)
			{
				PlayerPanel_Flag = true;
				showImg_Flag = true;
				Player.SetActive(true);		
				Is_Player_Enter = true;
				iTween.ValueTo(gameObject, iTween.Hash("from", Player_initialPosition, "to", Player_activePosition, "onupdate", "MoveImg", "easetype", "easeinoutback"));
				return;
			}
			else
			{
				showImg_Flag = false;
				UILabel PlayerTxtUI = Player_Label.GetComponent<UILabel>();
                // The text goes through TxtColorMgr.TxTColorMap before it is shown.
                PlayerTxtUI.text = TxtColorMgr.TxTColorMap(arr[0]);
                LorR = arr[1];
			}
		}
		else
		{
			NPC_Img.GetComponent<UISprite>().spriteName = imgStr;
			if(LorR != "R")
			{
				Player.transform.localPosition = new Vector3(Player.transform.localPosition.x, Player.transform.localPosition.y, 2f);
				Player.SetActive(false);
				NPC.transform.localPosition = new Vector3(NPC.transform.localPosition.x, NPC.transform.localPosition.y, - 1f);
				NPC.SetActive(true);
			}
			if(!NPCPanel_Flag)
			{
				NPCPanel_Flag = true;
				showImg_Flag = true;
				NPC.SetActive(true);		
				Is_Player_Enter = false;
				iTween.ValueTo(gameObject, iTween.Hash("from", NPC_initialPosition, "to", NPC_activePosition, "onupdate", "MoveImg", "easetype", "easeinoutback"));
				return;
			}
			else
			{
				showImg_Flag = false;
				UILabel NPCTxtUI = NPC_Label.GetComponent<UILabel>();
                NPCTxtUI.text = TxtColorMgr.TxTColorMap(arr[0]);
                LorR = arr[1];
			}
		}
		// This runs only after text is shown, so each text entry moves readerIndex forward exactly
		// once.
		readerIndex++;
    }
	
	/// <summary>
	/// The iTween onupdate callback. showWord runs only on the update whose rect equals the active
	/// rect exactly.
	/// </summary>
	void MoveImg(Rect newCoordinates)
	{
		//显示对话
		if(Is_Player_Enter)
		{
			Player_Img.transform.localPosition = new Vector3(newCoordinates.x, newCoordinates.y, Player_Img.transform.localPosition.z);
			if(newCoordinates == Player_activePosition)
			{
				showWord(readerIndex);
			}
		}
		else
		{
			NPC_Img.transform.localPosition = new Vector3(newCoordinates.x, newCoordinates.y, NPC_Img.transform.localPosition.z);
			if(newCoordinates == NPC_activePosition)
			{
				showWord(readerIndex);
			}
		}
	}

    /// <summary>
    /// Cancels the entity animation, waits, and then clears the panels the same way as a normal
    /// end. It then resumes through SuperManModule's DialogueCallBack instead of
    /// DialogOverCallBack.
    /// </summary>
    System.Collections.IEnumerator DisableTalk(float times)
    {
        EntityManager.SetCancelAnimation();
        yield return new WaitForSeconds(times);

        touchEvent = false;
        BG.SetActive(false);
        Player.SetActive(false);
        NPC.SetActive(false);
        PlayerPanel_Flag = false;
        NPCPanel_Flag = false;

        UILabel NPCTxtUI = NPC_Label.GetComponent<UILabel>();
        NPCTxtUI.text = string.Empty;
        UILabel PlayerTxtUI = Player_Label.GetComponent<UILabel>();
        PlayerTxtUI.text = string.Empty;

        StartCoroutine(SuperManModule.instance.DialogueCallBack());
    }
}
