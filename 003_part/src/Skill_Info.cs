/*
 * On enable, passes this Type and itself to the PetInfo_Page on Skill_Panel, so the text can be
 * delivered through GetSkillText. The two strings go into the child labels that Awake looks up by
 * name.
 */
using UnityEngine;

public class Skill_Info : MonoBehaviour {
	public GameObject Skill_Panel;
	
	private UILabel Label_ASkillText_UI;
	private UILabel Label_DSkillText_UI;
	public int Type = 0;
	
	void OnDestroy()
	{
		Skill_Panel = null;
		Label_ASkillText_UI = null;
		Label_DSkillText_UI = null;
	}
	
   void Awake() 
   {
		Label_ASkillText_UI = gameObject.transform.FindChild("Label_ASkillText").gameObject.GetComponent<UILabel>();
		Label_DSkillText_UI = gameObject.transform.FindChild("Label_DSkillText").gameObject.GetComponent<UILabel>();
   }
   void OnEnable()
   {
        Skill_Panel.GetComponent<PetInfo_Page>().GetSkillText(Type, this);
   }
   
   public void GetSkillText(string ASkill, string DSkill)
   {
        
		Label_ASkillText_UI.text = ASkill;
		Label_DSkillText_UI.text = DSkill;
   }
}
