/*
 * Builds the mail list view from GiftMgr's gifts, reusing a pool of cells cloned from a template
 * under MailGrid. The list is rebuilt on each enable, and on each Const.Event_Recieve_Done while
 * the object is active. An empty list sends the parent back to its main page. It also answers yes
 * results for three ticket flags by starting a MainPanel open path that begins at "Main_Control".
 */
using UnityEngine;
using System.Collections.Generic;
public class MailMgr : MonoBehaviour {

    public GameObject TempleteMail;
    public GameObject MailGrid;
    private List<GameObject> listMail;
	static Dictionary<string, int> gr;

	public MailMgr()
	{
	}

	void Awake () 
	{
        listMail = new List<GameObject>();
	}
	
	void Start () 
	{
		RegisterEvent();
	}
	
	void OnEnable () 
	{
        InitMailList();
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnDestroy () 
	{
		TempleteMail = null;
		MailGrid = null;
		listMail.Clear();
	}

	public void RegisterEvent () 
	{
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Recieve_Done, new EventSystemMgr.OnEventCallback(RefreshMailList));
		Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Open_SystemMsg_Choice_Res, new EventSystemMgr.OnEventCallback(ReceiveChoice));
	}

	public void RefreshMailList(string strEventName_, params object[] args_)
	{
		// A destroyed component compares equal to null in Unity, and the event registration
		// outlives the object, so this keeps the callback from acting on it.
		if(this == null)
		{
			return;
		}
		if(gameObject.activeInHierarchy == true)
		{
			InitMailList();
		}
	}

	public void ReceiveChoice(string strEventName_, params object[] Args_)
	{
		if(this == null)
		{
			return;
		}
		// Args_ is read as (flag string, bool answer); a declined choice does nothing.
		string strReceiveFlag = (string)Args_[0];
		bool bReceive_ = (bool)Args_[1];
		
		if(bReceive_ == false){
			return;
		}	
		
		string strDoAction = string.Empty;
		
		switch(strReceiveFlag){
		case "Gift_Get_Friend_Ticket":
			strDoAction = StringMap.instance().Get("Path_To_FriendRotate");
			break;
		case "Gift_Get_Pet_Ticket":
			strDoAction = StringMap.instance().Get("Path_To_PetRotate");
			break;
		case "Gift_Get_Eq_Ticket":
			strDoAction = StringMap.instance().Get("Path_To_EqRotate");
			break;
		}
		
		// Flags other than the three listed leave strDoAction empty, so no path starts. 0.05
		// seconds becomes the delay before each automated panel click.
		if(strDoAction != string.Empty)
		{
		MainPanel.instance().SetPanelOpenPath(strDoAction, 0.05f);
		MainPanel.instance().DoNextAction("Main_Control");
		}
	}
	
    private void InitMailList()
    {
        // Every pooled cell is hidden first. With 5 cells and 3 gifts, cells 0 to 2 are shown
        // again and cells 3 and 4 stay hidden.
        foreach(GameObject objMail in listMail)
        {
            objMail.SetActive(false);
        }

        int GiftNumber = Singleton<GiftMgr>.instance().GetGiftList().Count;
        if ( GiftNumber<= 0)
        {
            // With no gifts, the parent is asked to leave the mail page and the grid is not
            // repositioned.
            transform.parent.SendMessage("BackToMainPage");
            return;
        }

        for (int i = 0; i < GiftNumber; i++ )
        {
            if (i >= listMail.Count)
            {
                listMail.Add(CreatNewCell(i));
            }
            listMail[i].gameObject.SetActive(true);
            listMail[i].gameObject.SendMessage("SetMailData",i);
        }

        MailGrid.GetComponent<UIGrid>().Reposition();

    }

    GameObject CreatNewCell(int iIndex_)
    {
        GameObject NewCellObject = GameObject.Instantiate(TempleteMail.gameObject) as GameObject;
        NewCellObject.gameObject.name = string.Format("Mail{0}", iIndex_);
        // Parenting under the grid lets UIGrid.Reposition lay the new cell out with the others.
        NewCellObject.gameObject.transform.parent = MailGrid.transform;
        NewCellObject.gameObject.transform.localScale = TempleteMail.gameObject.transform.localScale;
        NewCellObject.gameObject.transform.localRotation = TempleteMail.gameObject.transform.localRotation;
        NewCellObject.gameObject.transform.position = TempleteMail.gameObject.transform.position;
        return NewCellObject;

    }

}
