/*
 * Each instance is one play-mode button, manual or Auto, showing the energy the current stage
 * needs. Buttons coordinate through Event_Play_Mode_Select, whose argument is an energy amount.
 * The button whose Energy matches writes its mode and cost to ProcessingInfo and stays opaque,
 * while the others dim. The manual button raises the event on enable, so manual is the default
 * choice.
 */
using UnityEngine;

public class Button_PlayMode : MonoBehaviour
{
    private int Energy;
    public bool Auto = false;
    public GameObject Energy_UI;
    //-------------------------------------------------------------------------
    void OnDestroy() {
        Energy_UI = null;
    }
    //-------------------------------------------------------------------------
    void Awake()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Play_Mode_Select, SelectPlayModeClick);
    }
    //-------------------------------------------------------------------------
    void OnEnable()
    {
        string EnergyString;
        // The energy field is chosen by Auto and by ProcessingInfo.Type; type 0 reads the
        // "Normal_" names, other types the activity table's "Activity_" names, and manual mode
        // uses the non "_Auto" names.
        if(ProcessingInfo.instance.Type == 0) {
            if(!Auto) {
                EnergyString = "Normal_Stage_Energy";
            } else {
                EnergyString = "Normal_Stage_Auto_Energy";
            }
                
        } else {
            if(!Auto) {
                EnergyString = "Activity_Stage_Energy";
            } else {
                EnergyString = "Activity_Stage_Auto_Energy";
            }
                    
        }
 
        // The table follows the same Type split, and the row read is the current SceneID.
        StaticTable EnergyTable = ProcessingInfo.instance.Type == 0 ? BattleStageMgr.m_instance.StageTableSon : BattleStageMgr.m_instance.ActivityTableSon;
        Energy = EnergyTable.ReadField_AsInt(EnergyString, ProcessingInfo.instance.SceneID);
        Energy_UI.GetComponent<UILabel>().text = "需求能量:" + Energy.ToString();

        if(!Auto) {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Play_Mode_Select, Energy);
        }        
    }
    //-------------------------------------------------------------------------
    void OnClick()
    {
        // A click re-broadcasts this button's energy so the whole group re-evaluates.
        Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Play_Mode_Select, Energy);
    }
    //-------------------------------------------------------------------------
    void SelectPlayModeClick(string eventName, params object[] args)
    {
        float ParentAlpha = 1f;

        // Buttons are matched by energy value, not by mode.
        if (Energy == (int)args[0]) {
            ProcessingInfo.instance.IsAutoMode = Auto;
            ProcessingInfo.instance.EnergyCost = Energy;
        } else {
            ParentAlpha = 0.5f;
        }

        // Sprites are set to white at the chosen alpha, while labels keep their color and change
        // only alpha, e.g. 0.5 for an unmatched button.
        foreach(UISprite a in transform.parent.GetComponentsInChildren<UISprite>()) {
            a.color = new Color(1, 1, 1, ParentAlpha);
        }
        
        foreach(UILabel c in transform.parent.GetComponentsInChildren<UILabel>()) {
            var tempalpha = c.color;
            c.color = new Color(tempalpha.r, tempalpha.g, tempalpha.b, ParentAlpha);
        }
    }
}
