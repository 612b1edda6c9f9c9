/*
 * Added to "__LoadingMgr__" by MessageUIMgr, this component displays the pending message each
 * frame. It builds the LoadingGameObject dialog under Camera2D when asked, and turns Yes and No
 * presses into events that carry ChoiceSystemKeyWord.
 */
using UnityEngine;

public class MessageUI : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        
        // The Start methods clear HasMsg through ClearMsgData, so each queued message is shown
        // once.
        if (Singleton<MessageUIMgr>.instance().TempMsgData.HasMsg)
        {
            if (Singleton<MessageUIMgr>.instance().TempMsgData.HasChoose)
            {
                Singleton<MessageUIMgr>.instance().OpenMessageChoiceStart();
            }
            else
            {
                Singleton<MessageUIMgr>.instance().OpenMessageStart();
            }
        }
    }

    void AddMessageUI()
    {
        // Returns when a dialog already exists, so at most one copy is built this way.
        if (GameObject.Find("LoadingGameObject") != null)
        {
            return;
        }

        var ParentUI = GameObject.Find("Camera2D");
        if (ParentUI == null)
        {
            return;
        }

        var UI = (GameObject)Instantiate(Resources.Load("Prefab/LoadingGameObject"));
        UI.name = "LoadingGameObject";
        
        UI.gameObject.transform.parent = ParentUI.gameObject.transform;

        UI.gameObject.transform.localPosition = new Vector3(0, 0, -250);

        UI.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }
    
    void CloseUI()
    {
        Singleton<MessageUIMgr>.instance().SetVisible(false); ;
        Singleton<MessageUIMgr>.instance().ChoiceSystemKeyWord = string.Empty;
    }

    void ChoiceNo()
    {
        // With an empty keyword, No returns and leaves the dialog open, while Yes still closes it.
        if (Singleton<MessageUIMgr>.instance().ChoiceSystemKeyWord == string.Empty)
        {
            return;
        }

        // Listeners receive the keyword. MessageUIMgr's CallReLogin is registered only for the Yes
        // event.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_Message_Choice_Res_No, Singleton<MessageUIMgr>.instance().ChoiceSystemKeyWord);
        CloseUI();
    }
    void ChoiceYes()
    {
        if (Singleton<MessageUIMgr>.instance().ChoiceSystemKeyWord == string.Empty)
        {
            CloseUI();
            return;
        }
        
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Open_Message_Choice_Res, Singleton<MessageUIMgr>.instance().ChoiceSystemKeyWord);
        CloseUI();

    }

}
