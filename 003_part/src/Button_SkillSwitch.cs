/*
 * Each click inverts the active state of both GeneralSkill and CrazeSkill, so two panels that
 * start opposite alternate.
 */
using UnityEngine;

public class Button_SkillSwitch : MonoBehaviour
{
    public GameObject GeneralSkill;
    public GameObject CrazeSkill;
    void OnDestroy() {
      GeneralSkill = null;
      CrazeSkill = null;
    }

    void OnClick(){
        GeneralSkill.SetActive(!GeneralSkill.activeSelf);
        CrazeSkill.SetActive(!CrazeSkill.activeSelf);
    }
}
