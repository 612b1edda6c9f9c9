/// <summary>
/// The attack and defence skill texts of one pet page; Setted tells whether they were filled.
/// </summary>
public class SkillText
{
	public string ASkill;
	public string DSkill;
	public bool Setted;
}
