/*
 * Fever button: a click stamps the fever start time, turns the fever flag on, shows the progress
 * bar and spends one star, then closes all super-skill UI once no stars remain.
 */
using UnityEngine;

public class OnClickFever : MonoBehaviour {

    // Use this for initialization
    void Start()
    {

    }
    void OnClick()
    {
        SuperSkillUIModule.instance.setFeverTime = Time.time;
        TempoControl.m_instance.OnFeverFlag(true);
        SuperSkillUIModule.instance.FeverProgressBar.enabled = true;
        SuperManModule.instance.SubStarNum();
        if (SuperManModule.instance.SuperGasInfo["Star"] == 0)
        {
            SuperSkillUIModule.instance.closeAllUI();
        }
    }
}
