/*
 * Tracks super gas, stars and per-pet element combos for the super skill. SetPetElement registers
 * each pet's element list under its entity id in four parallel dictionaries. SetHoverElement
 * advances each pet's element sequence and records combo bonuses, and setPetComboNum adds a bonus
 * per pet when a super pet is chosen. AddSuperGas fills gas into at most three stars. After the
 * super dialogue, DialogueCallBack casts each pet's super skill with its summed bonus; InitData
 * then resets combo state and spends a star before the normal scene and music return.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SuperManModule : MonoBehaviour
{
    public static SuperManModule instance;
    StaticTable PetTable;

    /// <summary>
    /// Entity id to its element list; the first element is the pet's own attribute, and SelectMap
    /// reads up to index 3.
    /// </summary>
    public Dictionary<int, List<PetAttr>> petElementInfo;  
    /// <summary>
    /// Entity id to the index of the last matched element in its list, or -1 when none has matched.
    /// </summary>
    public Dictionary<int, int> petMapElement;     
    /// <summary>
    /// Entity id to the number of full four-element sequences matched.
    /// </summary>
    public Dictionary<int, int> petComb;            
    /// <summary>
    /// Entity id to the bonus values summed when the super skill is cast.
    /// </summary>
    public Dictionary<int, List<int>> petCombBonus;         
    public GameObject Cameraobj;           
    private GameObject Scenesobj;
    private GameObject SupermanScenesObj; 
    /// <summary>
    /// A full gas bar is 30, and at most 3 stars are held.
    /// </summary>
    private int SuperGasMax = 30; 
    private int SuperGasStarMax = 3;
    private bool isF2Key = false; 

    /// <summary>
    /// Live counters read by the UI and click handlers; only the keys Star and Gas are used.
    /// </summary>
    public Dictionary<string, int> SuperGasInfo = new Dictionary<string, int>() { { "Star", 0 }, { "Gas", 0 } };
    /// <summary>
    /// The dictionaries are built in the constructor, so they exist before Awake or any
    /// registration.
    /// </summary>
    public SuperManModule()
    {
        petElementInfo = new Dictionary<int, List<PetAttr>>();
        petMapElement = new Dictionary<int, int>();
        petComb = new Dictionary<int, int>();
        petCombBonus = new Dictionary<int, List<int>>();
    }

    public int GetSuperGasMax()
    {
        return SuperGasMax;
    }

    public int GetSuperGasStarMax()
    {
        return SuperGasStarMax;
    }

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        PetTable = new StaticTable("Pet");
        Cameraobj = GameObject.Find("BattleMainCamera");
        Scenesobj = GameObject.Find("Scenes");
        SupermanScenesObj = GameObject.Find("SupermanScenes");
    }

    void Update()
    {
        
    }
    void OnDestroy()
    {
        PetTable = null;
        Cameraobj = null;
        Scenesobj = null;
        SupermanScenesObj = null;
        petElementInfo.Clear();    
        petMapElement.Clear();        
        petComb.Clear();             
        petCombBonus.Clear();         
    }
    /// <summary>
    /// 用于计算宠物组合个数以及计算宠物组合个数所带来的额外加成比例
    /// </summary>
    /// <param name="EntityID"></param>
    public void setPetComboNum(int EntityID)
    {
        int AddFixedValue = 150;
        int NoAddFixedValue = 50;
        // An unregistered entity gets no bonuses, and the combo text is not updated.
        if (!petElementInfo.ContainsKey(EntityID))
            return;

        List<int> capableIds = new List<int>();  
        PetAttr fir = petElementInfo[EntityID][0];

        // Every pet, the chosen one included, gets 150 when its first element equals the chosen
        // pet's first element and 50 otherwise. Only matching pets are listed for the combo text;
        // with a chosen Fire pet, another Fire pet gets 150 and a Water pet 50.
        foreach (var sub in petElementInfo)
        {
            bool flag = true;
            if (fir != sub.Value[0])
            {
                flag = false;
            }
            if (flag)  
            {
                petCombBonus[sub.Key].Add(AddFixedValue);
                capableIds.Add(sub.Key);
            }

            else        
            {
                petCombBonus[sub.Key].Add(NoAddFixedValue);
            }
        }
        SuperSkillUIModule.instance.SetComboTxt(capableIds);
    }

    /// <summary>
    /// 將賽場景數值取代整理規則 
    /// </summary>
    public void InitData()
    {
        // Resets combo progress, counts and bonuses for every registered pet while keeping their
        // element lists.
        foreach (var sub in petElementInfo)
        {
            petMapElement[sub.Key] = -1;              // 初始化元素五行整理規則
            petComb[sub.Key] = 0;                     // 初始化宠物组合个数
            petCombBonus[sub.Key].Clear();          // 清除宠物加成比例
        }

        // Spends one star; with none stored, SubStarNum does nothing, but the UI refresh below
        // still runs.
        instance.SubStarNum();
        SuperSkillUIModule.instance.playerGetGasEvent();
    }

    public void SubStarNum()
    {
        // Stars never go below zero.
        if (SuperGasInfo["Star"] == 0)
            return;
        SuperGasInfo["Star"] -= 1;
        SuperSkillUIModule.instance.playerGetGasEvent();
    }

    public void SetPetElement(GameObject Entity)
    {
        int id = Entity.GetComponent<EntityCommAttr>().id;

        List<PetAttr> p_l = PetTeamManager.instance.UsingTeamData.Pet_List[Entity.GetComponent<EntityAvatar>().PetOrder].Element_List;

        // The pet's own attribute is the first element of its team element list.
        Entity.GetComponent<EntityCommAttr>().SelfAttr = p_l[0];
        // Each entity id can be registered only once, since Add throws on a duplicate key.
        petElementInfo.Add(id, p_l);
        petMapElement.Add(id, -1);
        petComb.Add(id, 0);
        List<int> p_c = new List<int>();
        petCombBonus.Add(id, p_c);
        SuperSkillUIModule.instance.AvatarRegisterFinish(Entity);
    }

    public Dictionary<int, int> SetHoverElement(PetAttr element, int Type = 0)
    {
        TempoControl.m_instance.PlayAudio("PW_TipVoice_Godskilltouch");
        return SelectMap(element, Type);
    }

    /// <summary>
    /// For each pet, compares the hovered element with the next element expected in its list and
    /// returns id to matched index, or -1 on a miss. A match advances the pointer; matching index 3
    /// counts one combo, adds 25 (or 50 when Type is 1) and starts over. A miss resets to -1
    /// without retrying the element as a first step, so for Fire, Wood, Water, Gold, hovering Fire
    /// twice returns 0 then -1. Each list needs at least four elements.
    /// </summary>
    private Dictionary<int, int> SelectMap(PetAttr element, int Type = 0)
    {

        Dictionary<int, int> name = new Dictionary<int, int>();
        foreach (var sub in petElementInfo)
        {
            int pos = petMapElement[sub.Key];
            if (sub.Value[pos + 1] == element)  
            {
                name.Add(sub.Key, pos + 1);
                if (pos + 1 == 3)                  
                {
                    petComb[sub.Key]++;             
                    petMapElement[sub.Key] = -1;          
                    int bonus = 25;  //25%
                    if (Type == 1)
                    {
                        bonus = 50;  //50%  
                    }
                    petCombBonus[sub.Key].Add(bonus);          
                }
                else
                {
                    petMapElement[sub.Key]++;  
                }
            }
            else
            {
                name.Add(sub.Key, -1);
                petMapElement[sub.Key] = -1;
            }                                          
        }

        return name;
    }

    /// <summary>
    /// Hides the normal scene, starts dialogue 1 and plays a 5-second speed ray at the world x of
    /// the screen's bottom-left corner.
    /// </summary>
    public void StartSuperMan()
    {
        Scenesobj.SetActive(false);
        DialogueManager.Instance.getDialogueFor(1, true);
        ParticleEffectMgr.ShowParticle("P_stg_SpeedRay_01_01",
            new Vector3(Cameraobj.camera.ScreenToWorldPoint(new Vector3(0, 0, 0)).x, 4, -5),
            Quaternion.identity, new Vector3(0, 0, 0), 5f); 
    }


    /// <summary>
    /// 超人技能的寫法寫在這裡
    /// </summary>
    /// <returns></returns>
    public IEnumerator DialogueCallBack()
    {
        // The super scene is placed at the camera's left-edge x and faded in.
        SupermanScenesObj.SetActive(true);
        SupermanScenesObj.GetComponent<SuperManScece>().ShowScene(true);
        SupermanScenesObj.transform.localPosition = new Vector3(Cameraobj.camera.ScreenToWorldPoint(new Vector3(0, 0, 0)).x, 0, 0);

        var dPets = PlayerAvatarObj.instance.dPetState; 

        foreach (var sub in dPets)
        {
            var Pet = sub.Key;
            Avatar_AI P_AI = Pet.GetComponent<Avatar_AI>();

            // Pets without a super skill id are skipped.
            int superSkill = Pet.GetComponent<EntityAvatar>().SuperSkillID;
            if (superSkill == 0)
            {
                continue;
            }

            int bonusValue = 0;

            // Bonuses are summed unless isF2Key is set; for example, 150 plus 25 gives a superComb
            // of 175.
            if (!isF2Key)          
            {
                foreach (int bonus in petCombBonus[Pet.GetComponent<EntityCommAttr>().id])
                {
                    bonusValue += bonus;
                }
            }

            P_AI.CastSkillID = superSkill;
            P_AI.superComb = bonusValue;
            P_AI.StopBackToForward(); 
            P_AI.CastSuperSkill();
        }

        // InitData clears the bonuses only after every pet has read them, so this order matters.
        isF2Key = false;                     
        EntityManager.NotifySuperMan();      
        InitData();                          
        yield return new WaitForSeconds(2);
        SupermanScenesObj.GetComponent<SuperManScece>().ShowScene(false);  
        SupermanScenesObj.SetActive(false);  

        Scenesobj.SetActive(true);           
        // Mirrors OnClickSuperPet: entities resume and the invincibility count drops only outside
        // pkScene, where it was raised.
        if (ProcessingInfo.instance.SceneName != "pkScene")
        {
            EntityManager.setAllEntityIsAction(true, false, true);
            PlayerAvatarObj.instance.Invincible--; 
        }
        
        TempoControl.m_instance.StopAudio("PW_Music_Godskill");
        TempoControl.m_instance.PlayStageMusic();

        PlayerAvatarObj.instance.FreezePet(false);
        TempoControl.m_instance.ClearRobotFlag(); 
        // Clearing this lets OnClickSuperPet start another super skill.
        PlayerAvatarObj.instance.IsInSuperMan = false; 
        yield return new WaitForSeconds(1);
        SuperSkillUIModule.instance.closeAllUI(); 
    }

    public void ShockCamer(float times, int range = 1)
    {
        // Range 1 shakes 0.3 on every axis; any other value shakes 1 unit vertically only.
        if (range == 1)
        {
            iTween.ShakePosition(Cameraobj,
                new Vector3(0.3f, 0.3f, 0.3f), times);
        }
        else
        {
             iTween.ShakePosition(Cameraobj,
                new Vector3(0, 1, 0), times);
        }
    }

    public void AddSuperGas()
    {
        // At 3 stars, further gas is dropped.
        if (SuperGasInfo["Star"] == SuperGasStarMax)
            return;

        // Gas counts from 0 to 29; the call that would make 30 instead adds a star and empties the
        // bar, so each star takes 30 calls.
        if (SuperGasInfo["Gas"] + 1 == SuperGasMax)
        {
            SuperGasInfo["Star"] ++;
            SuperGasInfo["Gas"] = 0;
            // Fever turns on when the first star appears.
            if (SuperGasInfo["Star"] == 1)
            {
                TempoControl.m_instance.OnFeverFlag(true);
            }
            instance.ShockCamer(1, 1);  
        }
        else
        {
            SuperGasInfo["Gas"]++;
        }

        SuperSkillUIModule.instance.playerGetGasEvent();
    }

    public int GetSuperEnergy()
    {
        // Total gas across stars; for example, 2 stars and 10 gas give 70.
        int Score = SuperGasInfo["Star"] * SuperGasMax + SuperGasInfo["Gas"];
        return Score;
    }

    public void SetActiveScenesBG(bool isOPen)
    {
        Scenesobj.SetActive(isOPen);
    }
}
