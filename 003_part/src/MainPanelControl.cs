/*
 * Runs the delayed clicks for MainPanel. NextPanel stores one target name, and after MainPanel's
 * interval NextPanelNow sends OnClick to the GameObject with that name; a second request before
 * the delay ends overwrites the stored name.
 */
using UnityEngine;

public class MainPanelControl : MonoBehaviour 
{
    string NextPanel_ = string.Empty;
	void Awake () 
	{
        DontDestroyOnLoad(this);
	}

    void FinishOpen(string PanelName) 
    {
        MainPanel.instance().DoNextAction(PanelName);
    }

    void NextPanel(string NextPanel) 
    {
        NextPanel_ = NextPanel;
        Invoke("NextPanelNow", MainPanel.instance().m_fOpenInterval);
    }

    void NextPanelNow()
    {
        GameObject Panel = GameObject.Find(NextPanel_);
        if (Panel != null) {
            Panel.SendMessage("OnClick");
        }
    }


}
