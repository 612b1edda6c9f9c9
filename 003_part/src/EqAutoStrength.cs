/*
 * AutoStrengthMgr scores strengthening results from the network event into a Stage, and the
 * EqAutoStrength component polls that state every frame. A poor result sets Stage 3 and stamps
 * PreTime. After more than 500 ms Update moves to Stage 1, and the next frame sends
 * "AutoCheckDone" to ActionButton and waits at Stage 2 for the next result. A good result sets
 * Stage 0, which ends the loop. strMsg is a one-shot mailbox: SetMsg fills it, and Update copies
 * it to the label and empties it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class AutoStrengthMgr : Singleton<AutoStrengthMgr>
{
    public enum TStage { DEFAULT = 0 }
    public int AutoType = 0;
    public int Stage = 0;
    public bool IsAuto = true;
    public System.DateTime PreTime = System.DateTime.Now;
    public string strMsg = string.Empty;
    public string strDefault = @"點我可以做<B1>自動/手動強化<W1>模式切換, 當總合大於<B1>1<W1>會停止!!";
    public List<Dictionary<string, object>> listStrengthResult = new List<Dictionary<string, object>>();

    private AutoStrengthMgr()
    {
        RegisterEvent();
    }

    public void RegisterEvent()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Receive_NetWork, ReceiveStrengthRes);
    }

    public void SetMsg(string strInput)
    {
        string strTemp = string.Empty;
        if (IsAuto)
        {
            strTemp = "<R1>[自動強化模式]\n<W1>" + strInput;
        }
        else
        {
            strTemp = "<B1>[手動強化模式]\n<W1>" + strInput;
        }

        // The mode header is chosen from IsAuto at the moment of the call, and the whole text goes
        // through TxtColorMgr for its colour tags.
        strMsg = TxtColorMgr.TxTColorMap(strTemp);
    }

    private void ReceiveStrengthRes(string strEventName_, object[] Args_)
    {
        // Only the two strengthening responses are handled; every other network event name passes
        // through untouched.
        string strNetWorkEventName = (string)Args_[0];

        if (strNetWorkEventName == "GameMoneyDoubleAttributeRes" || strNetWorkEventName == "GemDoubleAttributeRes")
        {
            Dictionary<string, object> dicInfo = Args_[1] as Dictionary<string, object>;
            // Info0 is required and Info1 is optional. ListInfo[2] is never assigned here, so it
            // stays 0 in every comparison.
            List<int> ListInfo = new List<int> {0,0,0};
            listStrengthResult.Clear();
            Dictionary<string, object> dicTemp = (Dictionary<string, object>)dicInfo["Info0"];
            ListInfo[0] = Convert.ToInt32(dicTemp["StrengthResult"]);
            listStrengthResult.Add(dicTemp);

            if (dicInfo.ContainsKey("Info1") == true)
            {
                dicTemp = (Dictionary<string, object>)dicInfo["Info1"];
                listStrengthResult.Add(dicTemp);
                ListInfo[1] = Convert.ToInt32(dicTemp["StrengthResult"]);
            }

            // The first matching branch wins. For example, results 2 and 0 pass the first test; 3
            // and -1 give a sum of 2 for the second; 5 and -6 reach the third; -1 and 0 reach the
            // fourth; and 1 and -1 fall to the last branch, which retries.
            if (ListInfo[0] > 0 && ListInfo[1] >= 0 && ListInfo[2] >= 0)
            {
                SetMsg("結果不錯哦\n二個數值都正值!!");
                Stage = 0;
            }
            else if ((ListInfo[0] + ListInfo[1] + ListInfo[2]) >= 1)
            {
                SetMsg("結果不錯哦\n二個數值相加大於1!!");
                Stage = 0;
            }
            else if (ListInfo[0] >= 5 || ListInfo[1] >= 5 || ListInfo[2] >= 5)
            {
                SetMsg("結果不錯哦\n極限數值出現!!");
                Stage = 0;
            }
            else if (ListInfo[0] <= 0 && ListInfo[1] <= 0 && ListInfo[2] <= 0)
            {
                SetMsg("強化失敗了\n再來一次嚕!!");
                Stage = 3;
            }
            else
            {
                SetMsg("結果馬馬虎虎\n再來一次嚕!!");
                Stage = 3;
            }

            // This timestamp starts the 500 ms wait that Update checks before retrying from Stage
            // 3.
            PreTime = System.DateTime.Now;
        }
    }
}

public class EqAutoStrength : MonoBehaviour 
{
    public GameObject MsgBox;
    public GameObject ActionButton;

	// Use this for initialization
	void Start () 
    {
	}

    void OnClick()
    {
        // Toggling the mode also resets Stage to 0, which drops any retry that is waiting.
        Singleton<AutoStrengthMgr>.instance().IsAuto = !Singleton<AutoStrengthMgr>.instance().IsAuto;
        Singleton<AutoStrengthMgr>.instance().SetMsg(Singleton<AutoStrengthMgr>.instance().strDefault);
        Singleton<AutoStrengthMgr>.instance().Stage = 0;
    }

	// Update is called once per frame
	void Update () 
    {
        if (Singleton<AutoStrengthMgr>.instance().strMsg != string.Empty)
        {
            MsgBox.GetComponent<UILabel>().text = string.Format(Singleton<AutoStrengthMgr>.instance().strMsg);
            Singleton<AutoStrengthMgr>.instance().strMsg = string.Empty;
        }

        // In manual mode only the message is refreshed, and the stage machine is skipped.
        if (Singleton<AutoStrengthMgr>.instance().IsAuto == false)
        {
            return;
        }

	    if (Singleton<AutoStrengthMgr>.instance().Stage == 1)
        {
            ActionButton.SendMessage("AutoCheckDone");
            Singleton<AutoStrengthMgr>.instance().Stage = 2;
        }
        else if (Singleton<AutoStrengthMgr>.instance().Stage == 3)
        {
            // True once more than 500 ms have passed since PreTime. PreTime is then stamped again
            // so the next wait starts fresh.
            if ((System.DateTime.Now.AddMilliseconds(-500)) > Singleton<AutoStrengthMgr>.instance().PreTime)
            {
                Singleton<AutoStrengthMgr>.instance().Stage = 1;
                Singleton<AutoStrengthMgr>.instance().PreTime = System.DateTime.Now;
            }
        }

	}
}
