/*
 * Holds the stats of one equipment item as a plain record. The constructor sets every collection
 * and string to a non-null default, so callers can add to them or read from them at once.
 */
using System.Collections.Generic;

public class EquipAttr
{
   public int ItemID;
   public List<EntityCareer> Profession;
   public int SkillAtk;
   public int SkillCure;
   public int BuffLife;
   public int ATK;
   public int DEF;
   public int MaxHP;
   public int Cure;
   public int Cri;
   public int UnCri;
   public List<TempoCommand> TempoFlag;
   public int CombNumber;
   /// <summary>
   /// Bonus table keyed by upper-case codes. Reading a key that is not seeded in the constructor
   /// throws through the indexer.
   /// </summary>
   public Dictionary<string, int> Itemaddition;
   /// <summary>
   /// Seeded with only four of the codes that Itemaddition holds.
   /// </summary>
   public Dictionary<string, int> Itemaddition_pre;
   public int ExclusivePetType;
   public int ExclusiveSkillType;
   public string ExclusiveSkillID;

   public EquipAttr()
   {
      Profession = new List<EntityCareer>();
      TempoFlag = new List<TempoCommand>();
      // Every key starts at 0 except FEVERCOMBO, which starts at 5. Code that adds into this table
      // therefore builds on that starting value.
      Itemaddition = new Dictionary<string, int>() {
                                                    {"HP",0},
                                                    {"HEAL",0},
                                                    {"ATK",0},
                                                    {"DEF",0},
                                                    {"CRI",0},
                                                    {"UNCRI",0},
                                                    {"CRIDM",0},
                                                    {"UNCRIDM",0},
                                                    {"UPCOMBO",0},
                                                    {"UPTIME",0},
                                                    {"UPDM",0},
                                                    {"DMREDUCE",0},
                                                    {"UPPOWER",0},
                                                    {"FEVERCOMBO",5},
                                                    {"DMBOSS",0},
                                                    };
        Itemaddition_pre = new Dictionary<string, int>() {
                                                    {"HP",0},
                                                    {"HEAL",0},
                                                    {"ATK",0},
                                                    {"DEF",0}
                                                    }; ;
      // Set to empty rather than null, so comparisons and length checks work before any exclusive
      // skill is assigned.
      ExclusiveSkillID = string.Empty;
   }
   

}
