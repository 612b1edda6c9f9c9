/*
 * Drives a chain of automated panel clicks. SetPanelOpenPath loads "from,to" pairs into
 * ActionMap_, and each DoNextAction(name) removes the pair for that name. It then asks the
 * MainPanelControl on __EventSystem__ to click the target after m_fOpenInterval seconds, and that
 * panel's OnEnableAck calls DoNextAction again. The constructor makes sure that object and
 * component exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainPanel : Singleton<MainPanel> {
    public float m_fOpenInterval = 0.5f;
    private Dictionary<string, string> ActionMap_ = new Dictionary<string, string>();

    private MainPanel()
    {
        GameObject EventSystem = GameObject.Find("__EventSystem__");
        if (EventSystem == null) {
            EventSystem = new GameObject("__EventSystem__");
        }
        if (EventSystem.GetComponent<MainPanelControl>() == null) {
            EventSystem.AddComponent<MainPanelControl>();
        }
    }

    public void SetPanelOpenPath(string Path, float fOpenInterval_ = 0.5f)
    {
        // "Main_Control,Shop;Shop,Tab" maps Main_Control to Shop and Shop to Tab. Each ';' segment
        // needs a comma and a target.
        string[] PathList = StringUtility.instance().Split(Path, ";");
        for (int i = 0; i < PathList.Length; i++ )
        {
            string[] Action = StringUtility.instance().Split(PathList[i], ",");
            ActionMap_[Action[0]] = Action[1];
        }
        m_fOpenInterval = fOpenInterval_;
    }


    public void DoNextAction(string PanelName)
    {
        // With no path loaded, reaching Main_Control returns to the stage UI. An unknown name ends
        // the chain and restores the default interval.
        if (ActionMap_.Count == 0 && PanelName == "Main_Control") {
            BattleStageMgr.m_instance.BackToStageUI();
            return;
        }
        if(!ActionMap_.ContainsKey(PanelName))
        {
            m_fOpenInterval = 0.5f;
            return;
        }



        string NextPanel = ActionMap_[PanelName];
        ActionMap_.Remove(PanelName);

        GameObject EventSystem = GameObject.Find("__EventSystem__");
        if (EventSystem != null)
        {
            EventSystem.SendMessage("NextPanel", NextPanel);
        }

    }

}
