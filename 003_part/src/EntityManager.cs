/*
 * Keeps one scene-wide manager that loads the game's static data tables, turns their rows into
 * stat values, buff records and PK AI skill strings, and tracks the battle's avatar and NPC
 * GameObjects. Awake fills the cached numeric tables, opens the named StaticTables and groups PK
 * AI rows before any lookup runs. The Instance property finds or creates the component, so Unity
 * runs Awake during AddComponent. Static wrappers forward to private instance methods that loop
 * over the two entity dictionaries, keyed by each object's EntityCommAttr id. mComposeAbilityStr
 * is shared text: GetComposeString and processComposeStr build it, and _getBuffInfo clears it or
 * copies it into a BuffInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Entity的管理員
/// </summary>
public class EntityManager : MonoBehaviour
{
    /// <summary>
    /// Cache behind Instance; OnDestroy sets it back to null so the next access searches or creates
    /// the manager again.
    /// </summary>
    private static EntityManager _instance;
    /// <summary>
    /// 用來管理avatar的gameobject容器，由EntityManager負責初始化
    /// </summary>
    public Dictionary<int, GameObject> avatarEntityContainer;

    /// <summary>
    /// 用來管理avatar的npcgameobject容器
    /// </summary>
    public Dictionary<int, GameObject> npcEntityContainer;

    /// <summary>
    /// Nested cache of table name, then row key, then column name, to an int value.
    /// processTableValue fills it in Awake and _getTableKeyValue reads it.
    /// </summary>
    private Dictionary<string, Dictionary<int, Dictionary<string, int>>> TableValueMap = new Dictionary<string, Dictionary<int, Dictionary<string, int>>>();

    /// <summary>
    /// 玩家寵物所有的種類屬性的數量
    /// </summary>
    private Dictionary<EntityRace, int> mPetRaceCountMap = new Dictionary<EntityRace, int>();

    private List<ParticleSystem> FeverParticleList = new List<ParticleSystem>();

    /// <summary>
    /// Private, so instances come from a scene object or from AddComponent in Instance, not from
    /// new.
    /// </summary>
    private EntityManager()
    {
    }

    public Dictionary<EntityRace, int> PetRaceCountMap
    {
        get { return mPetRaceCountMap; }
        set { mPetRaceCountMap = value; }
    }

    /// <summary>
    /// Init the Petrace Count Map
    /// </summary>
    public void initPetRaceMap()
    {
        // Sets every listed race to 0. RegisterEntity increments with ++ through the indexer,
        // which throws KeyNotFoundException for a race that is not a key here, so each race an
        // avatar can have must be listed.
        mPetRaceCountMap = new Dictionary<EntityRace, int>() {  
                {EntityRace.Ghost , 0},
                {EntityRace.Goblin , 0},
                {EntityRace.God , 0},
                {EntityRace.Monster , 0},
            };
    }


    /// <summary>
    /// 玩家寵物所有的職業屬性的數量
    /// </summary>
    private Dictionary<EntityCareer, int> mPetCareerCountMap = new Dictionary<EntityCareer, int>();

    public Dictionary<EntityCareer, int> PetCareerCountMap
    {
        get { return mPetCareerCountMap; }
        set { mPetCareerCountMap = value; }
    }

    /// <summary>
    /// Space-separated bonus text such as an attack label followed by its value. processComposeStr
    /// appends to it, and GetComposeString and _getBuffInfo reset it.
    /// </summary>
    string mComposeAbilityStr = "";
    public string ComposeAbilityStr
    {
        get
        {
            return mComposeAbilityStr;
        }
        set
        {
            mComposeAbilityStr = value;
        }
    }
    /// <summary>
    /// Init the Pet Career Count Map
    /// </summary>
    public void initCareerCountMap()
    {
        // Same rule as the race map: each career an avatar registers with must be a key here, or
        // the ++ in RegisterEntity throws.
        mPetCareerCountMap = new Dictionary<EntityCareer, int>() {  
                {EntityCareer.Arrow , 0},
                {EntityCareer.Magic , 0},
                {EntityCareer.Minister , 0},
                {EntityCareer.Special , 0},
                {EntityCareer.Warrior , 0},
            };
    }

    /// <summary>
    /// Clears the containers and drops the table references. Because _instance becomes null, a
    /// later Instance call builds a fresh manager that reloads everything in its own Awake.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        avatarEntityContainer.Clear();
        avatarEntityContainer = null;
        npcEntityContainer.Clear();
        npcEntityContainer = null;
        TableValueMap.Clear();
        TableValueMap = null;

        FeverParticleList.Clear();
        FeverParticleList = null;
        
        PetTable = null;//寵物表
        ItemTable = null;//物品表
        EquipTable = null;//裝備表
        ExpCostTable = null;//升級
        BuffTable = null;//Buff表
        ComposeTable = null;
        ComposeValueTable = null;
        PetStartTable = null;
        PetRankTable = null;
        PetEvoMutipleTable = null;
        BuffInfoMap.Clear();
        BuffInfoMap = null;
        SkillTable = null;
    }


    /// <summary>
    /// Order matters here: the containers exist before any registration, processPkAI runs only
    /// after PkAITable is assigned, and the two count maps are reset last.
    /// </summary>
    void Awake()
    {
        avatarEntityContainer = new Dictionary<int, GameObject>();
        npcEntityContainer = new Dictionary<int, GameObject>();

        // These six names must match the names tested in getTableKeyValue and the switch cases of
        // the three multiplier helpers, or their values come back unscaled.
        processTableValue("Pet_HP");
        processTableValue("Pet_Resist_Crit");
        processTableValue("Pet_Crit");
        processTableValue("Pet_Damage");
        processTableValue("Pet_Defense");
        processTableValue("Pet_Heal");

        // Cached like the stat tables, but getTableKeyValue returns these level-up values as read,
        // with no star or rank scaling.
        processTableValue("Lvup_Exp");
        processTableValue("Lvup_Gold");

        BuffTable = new StaticTable("Buff");
        SkillTable = new StaticTable("Skill");
        PetTable = new StaticTable("Pet");
        ItemTable = new StaticTable("Item");
        EquipTable = new StaticTable("Equip");
        ExpCostTable = new StaticTable("Player_Exp");
        ComposeTable = new StaticTable("Compose");
        ComposeValueTable = new StaticTable("ComposeValue");
        PetStartTable = new StaticTable("Pet_Star");
        PetRankTable = new StaticTable("Pet_Lv");
        PetEvoMutipleTable = new StaticTable("Pet_Lvcolor");
        // processPkAI reads this table immediately, so it has to be assigned on this line before
        // that call.
        PkAITable = new StaticTable("Ballte_AI"); //初始化pk_AI名單表格
        processPkAI();

        //Petrace
        initPetRaceMap();
        initCareerCountMap();
    }

    public StaticTable PetTable;

    public StaticTable ItemTable;

    public StaticTable EquipTable;

    public StaticTable ExpCostTable;

    public StaticTable ComposeTable;

    public StaticTable ComposeValueTable;

    public StaticTable PetStartTable;

    public StaticTable PetRankTable;

    public StaticTable PetEvoMutipleTable;

    /// <summary>
    /// NonSerialized stops Unity's serializer from handling this public field.
    /// </summary>
    [System.NonSerialized]
    public StaticTable PkAITable;

    /// <summary>
    /// Maps a Ballte_Pet_Type value to the PkAITable row keys of that type, in table order.
    /// getPkAIValue picks one of them at random.
    /// </summary>
    Dictionary<int, List<int>> mPkAIMap = new Dictionary<int, List<int>>();
    System.Random AIrandomValue = new System.Random();
    /// <summary>
    /// Maps each pet skill column to the keyword used in NPC AI strings. processPetSkillToNPC
    /// indexes it directly, so only these five column names may be passed to it.
    /// </summary>
    Dictionary<string, string> PkAIKeyWordMap = new Dictionary<string, string>() { 
        {"Pet_Atk_Skill","Atk"},
        {"Pet_Def_Skill","Def"},
        {"Pet_Super_Atk","SAtk"},
        {"Pet_Super_Def","SDef"},
        {"Pet_God_Skill","God"},
    };

    /// <summary>
    /// Groups every AI row under its pet type. A type with no rows gets no key, which getPkAIValue
    /// treats as having no PK AI.
    /// </summary>
    void processPkAI()
    {
        foreach (int key in PkAITable.GetRowKeys())
        {
            int PetType = PkAITable.ReadField_AsInt("Ballte_Pet_Type", key);

            if (!mPkAIMap.ContainsKey(PetType))
            {
                mPkAIMap[PetType] = new List<int>();
            }
            mPkAIMap[PetType].Add(key);
        }
    }

    /// <summary>
    /// Builds an NPC skill string for a pet. It looks up the pet's type, picks a random AI row of
    /// that type, and reads the requested NPC column from it. It then runs the five skill columns
    /// in a fixed order, each appending its scaled skills. It returns an empty string when the type
    /// has no AI rows.
    /// </summary>
    public string getPkAIValue(int PetID, string NPCColumnName, Dictionary<int, string> EquipSkill)
    {
        int PetType = PetTable.ReadField_AsInt("Pet_Type", PetID);

        if (!mPkAIMap.ContainsKey(PetType)) //如果沒有這個屬性表示沒有設定pkAI值
        {
            return string.Empty;
        }
        //1.從                 N0~最大筆 數字中取出一個數字當作該筆編號
        int RandomIndex = UnityEngine.Random.Range(0, mPkAIMap[PetType].Count);
        // Random.Range with int arguments excludes the maximum, so the index always falls within 0
        // to Count-1.
        int AIID = mPkAIMap[PetType][RandomIndex];
        //2.取該屬性編號設定當住NPC設定值
        string NPCAIStr = PkAITable.ReadField_AsString(NPCColumnName, AIID);

        // Built across the five calls through ref. Each call appends its part with ';' only when
        // something is already there, so the result never starts with a separator.
        string ResultStr = string.Empty;
        //3.對應每一個寵物屬性，每一個性格要百分比IE 40%
        processPetSkillToNPC(PetID, "Pet_Atk_Skill", NPCAIStr, ref ResultStr, EquipSkill);
        processPetSkillToNPC(PetID, "Pet_Def_Skill", NPCAIStr, ref ResultStr, EquipSkill);
        processPetSkillToNPC(PetID, "Pet_Super_Atk", NPCAIStr, ref ResultStr, EquipSkill);
        processPetSkillToNPC(PetID, "Pet_Super_Def", NPCAIStr, ref ResultStr, EquipSkill);
        processPetSkillToNPC(PetID, "Pet_God_Skill", NPCAIStr, ref ResultStr, EquipSkill);

        return ResultStr; //最後輸出得值要是PetTable 該行的輸出型態

    }

    /// <summary>
    /// NpcAIStr holds entries of the form percent|keyword, separated by ';'. For the one column it
    /// is given, an equipped skill string takes the place of the pet table value. Each entry whose
    /// keyword matches the column scales every skill chance by that percent and appends the result.
    /// </summary>
    void processPetSkillToNPC(int PetID, string PetColumnName, string NpcAIStr, ref string ResultStr, Dictionary<int, string> EquipSkill)
    {
        // An empty NPC string contributes nothing to ResultStr.
        if (NpcAIStr == string.Empty) return;

        string EquipSkillStr = string.Empty;
        // Equip slot keys per column: 1 attack, 3 defense, 2 super attack, 4 super defense, 5 god.
        // A missing slot leaves the pet table value in use.
        switch (PetColumnName)
        {
            case "Pet_Atk_Skill":
                if (EquipSkill.ContainsKey(1))
                {
                    EquipSkillStr = EquipSkill[1];
                }
                break;
            case "Pet_Def_Skill":
                if (EquipSkill.ContainsKey(3))
                {
                    EquipSkillStr = EquipSkill[3];
                }
                break;
            case "Pet_Super_Atk":
                if (EquipSkill.ContainsKey(2))
                {
                    EquipSkillStr = EquipSkill[2];
                }
                break;
            case "Pet_Super_Def":
                if (EquipSkill.ContainsKey(4))
                {
                    EquipSkillStr = EquipSkill[4];
                }
                break;
            case "Pet_God_Skill":
                if (EquipSkill.ContainsKey(5))
                {
                    EquipSkillStr = EquipSkill[5];
                }
                break;
        }
        string SkillListString = string.Empty;
        if (EquipSkillStr != string.Empty)
        {
            SkillListString = EquipSkillStr;
        }
        else
        {
            SkillListString = PetTable.ReadField_AsString(PetColumnName, PetID);
        }

        // With neither an equipped nor a table skill list there is nothing to scale.
        if (SkillListString == string.Empty) return;
        string[] NpcSkillList = NpcAIStr.Split(';');
        foreach (string KeyValueStr in NpcSkillList)
        {
            int NpcSceneChatType = 0;
            string NpcKeywordStr = string.Empty;

            // Each entry must have an integer before '|' and a keyword after it. Otherwise
            // int.Parse or the [1] index throws, and the whole getPkAIValue call fails.
            NpcSceneChatType = int.Parse(KeyValueStr.Split('|')[0]);
            NpcKeywordStr = KeyValueStr.Split('|')[1];

            // Entries for other columns are skipped. If several entries share this column's
            // keyword, each one appends its own scaled copy of the list.
            if (NpcKeywordStr != PkAIKeyWordMap[PetColumnName])
            {
                continue;
            }


            //對應每一個寵物屬性對應的技能資訊
            string[] SkillList = SkillListString.Split(';');
            string[] SkillListResult = new string[SkillList.Length];
            int i = 0;
            foreach (string s in SkillList)
            {
                int SkillProb = 0;
                int SkillID = 0;
                // God skill lists hold bare skill IDs, so each is treated as a 100 percent chance.
                // Other lists hold chance|id pairs.
                if (PetColumnName == "Pet_God_Skill")
                {
                    SkillProb = 100;
                    SkillID = int.Parse(s);
                }
                else
                {
                    SkillProb = int.Parse(s.Split('|')[0]);
                    SkillID = int.Parse(s.Split('|')[1]);
                }

                // Integer math truncates. With NPC percent 40 and skills "50|101;30|102", this
                // gives 20|101 and 12|102, and 25 at 30 percent gives 750/100 = 7.
                int NewSkillProb = SkillProb * NpcSceneChatType / 100;
                SkillListResult[i] = string.Format("{0}|{1}", NewSkillProb, SkillID);
                i++;
            }
            string SkillResult = string.Join(";", SkillListResult);

            if (ResultStr != string.Empty)
            {
                ResultStr = ResultStr + ";" + SkillResult;
            }
            else
            {
                ResultStr = SkillResult;
            }

        }


    }


    void Update()
    {

    }

    public void RegisterEvent()
    {

    }

    /// <summary>
    /// 避免濫用singleton設定的權限
    /// </summary>
    public static EntityManager Instance
    {
        // Lookup order is the cached field, then any EntityManager in the scene, then a GameObject
        // named "__EntityManager__", created and marked DontDestroyOnLoad only when absent. The
        // component is then added to that object.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(EntityManager)) as EntityManager;

                if (_instance != null)
                {
                    return _instance;
                }

                GameObject obj = GameObject.Find("__EntityManager__");

                if (obj == null)
                {
                    obj = new GameObject("__EntityManager__");
                    DontDestroyOnLoad(obj);
                }

                _instance = obj.AddComponent<EntityManager>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Rebuilds the BuffInfo from the tables on every call, replacing any earlier entry for that
    /// ID.
    /// </summary>
    public static BuffInfo getBuffInfo(int BuffID)
    {
        return Instance._getBuffInfo(BuffID);
    }

    StaticTable BuffTable;

    /// <summary>
    /// Holds the most recent BuffInfo built for each BuffID by _getBuffInfo.
    /// </summary>
    Dictionary<int, BuffInfo> BuffInfoMap = new Dictionary<int, BuffInfo>();

    StaticTable SkillTable;

    /// <summary>
    /// Rebuilds the compose bonus text for the current composite ID. A nonzero Pet_Type4 in its
    /// ComposeTable row selects the team average level, otherwise the level without friends. That
    /// level is the ComposeValueTable row used for each of the six stat columns of the row's buff.
    /// </summary>
    public void GetComposeString()
    {
        mComposeAbilityStr = string.Empty;
        int CompositeID = ProcessingInfo.instance.getCompositeID();

        int BuffID = ComposeTable.ReadField_AsInt("BUFF_Id", CompositeID);
        int LV = 0;
        if (ComposeTable.ReadField_AsInt("Pet_Type4", CompositeID) != 0)
        {
            LV = TreasureNPCMgr.instance.BattleTeamAverLevel;//取寶物等級
        }
        else
        {
            LV = TreasureNPCMgr.instance.BattleTeamAverLevelnoFriend;//取合成等級
        }

        processBuffString(BuffTable.ReadField_AsString("Buff_Damage_UP", BuffID), Singleton<BaseAttrData>.instance().Attack, LV);
        processBuffString(BuffTable.ReadField_AsString("Buff_Def_UP", BuffID), Singleton<BaseAttrData>.instance().Defense, LV);
        processBuffString(BuffTable.ReadField_AsString("Buff_Crit_UP", BuffID), Singleton<BaseAttrData>.instance().Crit, LV);
        processBuffString(BuffTable.ReadField_AsString("Buff_Resist_Crit_UP", BuffID), Singleton<BaseAttrData>.instance().Resist_Crit, LV);
        processBuffString(BuffTable.ReadField_AsString("Buff_Hp_UP", BuffID), Singleton<BaseAttrData>.instance().HP, LV);
        processBuffString(BuffTable.ReadField_AsString("Buff_Heal_UP", BuffID), Singleton<BaseAttrData>.instance().Heal, LV);

    }

    /// <summary>
    /// Only a value that is neither empty, a percent nor a plain integer is treated as a
    /// ComposeValueTable column name. It is resolved at row LV and appended as labelled text.
    /// Numbers and percents add nothing to the text here.
    /// </summary>
    void processBuffString(string BuffValue, string AttrKey, int LV)
    {

        if (BuffValue == string.Empty)
        {
            return;
        }
        if (Singleton<StringUtility>.instance().Find(BuffValue, "%") == -1)
        {
            int Number = 0;
            bool IsNumber = int.TryParse(BuffValue, out Number);
            if (!IsNumber)
            {
                //find table and get value
                BuffValue = ComposeValueTable.ReadField_AsString(BuffValue, LV);
                processComposeStr(BuffValue, AttrKey);
            }
        }


    }

    /// <summary> 這個法法會去Table取得Buff資料
    /// 
    /// </summary>
    /// <param name="BuffID"></param>
    /// <returns></returns>
    BuffInfo _getBuffInfo(int BuffID)
    {
        // A BuffID of 0 yields a record with no attribute maps set and a fixed no-bonus text, also
        // copied into mComposeAbilityStr. Any other ID reads its stat, protection, over-time and
        // state columns from BuffTable.
        BuffInfo bi = new BuffInfo();
        if (BuffID != 0)
        {
            //Get Table BuffID


            //處理加成參數


            Dictionary<string, int> AttrMap = new Dictionary<string, int>();
            Dictionary<string, int> AttrPerMap = new Dictionary<string, int>();
            // IDs above 60000000 clear the shared compose text before the stat pass, and the same
            // test below copies that text into ComposeStr.
            if(BuffID > 60000000)
            {
                bi.ComposeStr = mComposeAbilityStr = string.Empty;
            }

            // Each column's value goes into AttrMap as a flat amount or into AttrPerMap as a
            // percent, keyed by the matching BaseAttrData attribute name.
            processBuffValue(BuffTable.ReadField_AsString("Buff_Damage_UP", BuffID), Singleton<BaseAttrData>.instance().Attack, AttrMap, AttrPerMap);
            processBuffValue(BuffTable.ReadField_AsString("Buff_Def_UP", BuffID), Singleton<BaseAttrData>.instance().Defense, AttrMap, AttrPerMap);
            processBuffValue(BuffTable.ReadField_AsString("Buff_Crit_UP", BuffID), Singleton<BaseAttrData>.instance().Crit, AttrMap, AttrPerMap);
            processBuffValue(BuffTable.ReadField_AsString("Buff_Resist_Crit_UP", BuffID), Singleton<BaseAttrData>.instance().Resist_Crit, AttrMap, AttrPerMap);
            processBuffValue(BuffTable.ReadField_AsString("Buff_Hp_UP", BuffID), Singleton<BaseAttrData>.instance().HP, AttrMap, AttrPerMap);
            processBuffValue(BuffTable.ReadField_AsString("Buff_Heal_UP", BuffID), Singleton<BaseAttrData>.instance().Heal, AttrMap, AttrPerMap);

            //世界表格處理，抵擋
            string BuffDamageProtect = BuffTable.ReadField_AsString("Buff_Damage_Protection", BuffID);
            // Format is team;arg with an optional third field. Team 1 sets KillBrokenCount and
            // team 3 sets DamageAbsorb. Team 2 sets ProtectPower, for example "2;500" gives 500
            // while "2;500;1" gives 0. Other team numbers set nothing.
            if (BuffDamageProtect != string.Empty && BuffDamageProtect!="0")
            {
                string[] Arg = Singleton<StringUtility>.instance().Split(BuffDamageProtect, ";");
                int ProtectTeam = int.Parse(Arg[0]);
                int ProtectArg = int.Parse(Arg[1]);

                if (ProtectTeam == 1)
                {
                    AttrMap[Singleton<BaseAttrData>.instance().KillBrokenCount] = ProtectArg; //敵方傷害破除次數
                }
                else if (ProtectTeam == 2)
                {
                    if (Arg.Length < 3)
                    {
                        AttrMap[Singleton<BaseAttrData>.instance().ProtectPower] = ProtectArg; //我方絕對抵消 
                    }
                    else
                    {
                        AttrMap[Singleton<BaseAttrData>.instance().ProtectPower] = 0;
                    }
                }
                else if (ProtectTeam == 3)
                {
                    AttrMap[Singleton<BaseAttrData>.instance().DamageAbsorb] = ProtectArg; //敵方吸收
                }
            }



            bi.Attr = AttrMap;
            bi.AttrPer = AttrPerMap;

            //以下為定時反應

            Dictionary<string, int> ChangeOverTimeMap = new Dictionary<string, int>();
            Dictionary<string, int> ChangeOverTimePerMap = new Dictionary<string, int>();

            // Over-time effects reuse processBuffValue, sending Buff_Poison to the HP key and
            // Buff_Poison2 to the Heal key, each as flat or percent.
            processBuffValue(BuffTable.ReadField_AsString("Buff_Poison", BuffID), Singleton<BaseAttrData>.instance().HP, ChangeOverTimeMap, ChangeOverTimePerMap);
            processBuffValue(BuffTable.ReadField_AsString("Buff_Poison2", BuffID), Singleton<BaseAttrData>.instance().Heal, ChangeOverTimeMap, ChangeOverTimePerMap);


            bi.ChangeOverTime = ChangeOverTimeMap;
            bi.ChangeOverTimePer = ChangeOverTimePerMap;


            // Times and flags are copied as raw table integers with no unit conversion.
            bi.ConinueTime = BuffTable.ReadField_AsInt("Buff_Time", BuffID);
            bi.IntervalTime = BuffTable.ReadField_AsInt("Buff_Hit_Time", BuffID);

            bi.Invincible = BuffTable.ReadField_AsInt("Buff_Invincible", BuffID); //無敵
            bi.Dizzily = BuffTable.ReadField_AsInt("Buff_Stop", BuffID); //會暈眩，行動緩慢
            bi.Protection = BuffTable.ReadField_AsInt("Buff_Protection", BuffID);
            // Only these two Const IDs mark a buff as raising the stacking chance.
            if (BuffID == Const.AddMassBuffID || BuffID == Const.AddMassBuffID2)
            {
                bi.IsAddMass = true; //使用增加疊加機率的道具，
            }

            if(BuffID>60000000)
            {
                bi.ComposeStr = mComposeAbilityStr;
            }
            bi.IsTemple = false;
        }
        else
        {
            mComposeAbilityStr = bi.ComposeStr = "無屬性加成";
        }


        // Stores the record, overwriting any earlier one for this ID, and returns the stored
        // instance.
        BuffInfoMap[BuffID] = bi;
        return BuffInfoMap[BuffID];
    }

    /// <summary>
    /// Chooses a label prefix by the attribute key and appends label plus value to
    /// mComposeAbilityStr, separated from earlier text by a single space.
    /// </summary>
    void processComposeStr(string BuffValue, string AttrKey)
    {

        string BaseStr = "{0}{1}";
        string StatusStr = string.Empty;

        if (AttrKey == Singleton<BaseAttrData>.instance().Attack)
        {
            StatusStr = string.Format(BaseStr, "攻擊力+", BuffValue);
        }
        else if (AttrKey == Singleton<BaseAttrData>.instance().Crit)
        {
            StatusStr = string.Format(BaseStr, "暴擊+", BuffValue);
        }
        else if (AttrKey == Singleton<BaseAttrData>.instance().Defense)
        {
            StatusStr = string.Format(BaseStr, "防禦力+", BuffValue);
        }
        else if (AttrKey == Singleton<BaseAttrData>.instance().HP)
        {
            StatusStr = string.Format(BaseStr, "血量+", BuffValue);
        }
        else if (AttrKey == Singleton<BaseAttrData>.instance().Resist_Crit)
        {
            StatusStr = string.Format(BaseStr, "抗暴擊+", BuffValue);
        }
        else if (AttrKey == Singleton<BaseAttrData>.instance().Heal)
        {
            StatusStr = string.Format(BaseStr, "回復力+", BuffValue);
        }
        if (mComposeAbilityStr == string.Empty)
        {
            mComposeAbilityStr += StatusStr;
        }
        else
        {
            mComposeAbilityStr = mComposeAbilityStr + " " + StatusStr;
        }
    }

    /// <summary> 處理Buff的字串傳達訊息
    /// 
    /// </summary>
    /// <param name="BuffValue"></param>
    /// <param name="AttrKey"></param>
    /// <param name="AttrMap"> 固定數值的加咸</param>
    /// <param name="AttrPerMap"> 表達%數的加成 </param>
    void processBuffValue(string BuffValue, string AttrKey, Dictionary<string, int> AttrMap, Dictionary<string, int> AttrPerMap)
    {
        // Empty values set nothing.
        if (BuffValue == string.Empty)
        {
            return;
        }
        int CompositeID = ProcessingInfo.instance.getCompositeID();

        // A non-numeric name is resolved through ComposeValueTable only when a real composite ID
        // is active, meaning neither -1 nor 0. The level is chosen the same way as in
        // GetComposeString. If the value stays a name, the int.Parse below throws.
        if (CompositeID != -1 && CompositeID != 0 && Singleton<StringUtility>.instance().Find(BuffValue, "%") == -1)
        {
            int Number = 0;
            bool IsNumber = int.TryParse(BuffValue, out Number);
            if (!IsNumber)
            {
                //find table and get value
                if (ComposeTable.ReadField_AsInt("Pet_Type4", CompositeID) != 0)
                {
                    BuffValue = ComposeValueTable.ReadField_AsString(BuffValue, TreasureNPCMgr.instance.BattleTeamAverLevel);
                }
                else
                {
                    BuffValue = ComposeValueTable.ReadField_AsString(BuffValue, TreasureNPCMgr.instance.BattleTeamAverLevelnoFriend);
                }
            }
        }

        // The text before the first '%' becomes a percent entry, so "15%" stores 15 in AttrPerMap.
        // Otherwise "200" stores 200 in AttrMap.
        if (Singleton<StringUtility>.instance().Find(BuffValue, "%") != -1)
        {
            int Number = int.Parse(Singleton<StringUtility>.instance().Split(BuffValue, "%")[0]);
            AttrPerMap[AttrKey] = Number;
        }
        else
        {
            AttrMap[AttrKey] = int.Parse(BuffValue);
        }
    }

    /// <summary> 處理等級額外計算公式
    /// 
    /// </summary>
    void processTableValue(string TableName)
    {
        //步驟1.處理idarray
        StaticTable PetHP = new StaticTable(TableName);

        // Loads every row and column of the named table as ints into TableValueMap. Loading the
        // same table again replaces each row's column map.
        if (!TableValueMap.ContainsKey(TableName))
        {
            TableValueMap[TableName] = new Dictionary<int, Dictionary<string, int>>();
        }

        int[] RowKey = PetHP.GetRowKeys();
        string[] ColumnArray = PetHP.GetColumnNames();
        foreach (int Key in RowKey)
        {
            TableValueMap[TableName][Key] = new Dictionary<string, int>();
            foreach (string TableColumn in ColumnArray)
            {
                TableValueMap[TableName][Key][TableColumn] = PetHP.ReadField_AsInt(TableColumn, Key);
            }
        }
    }


    /// <summary>
    /// Pads the ID to at least four digits after the fixed base address, so 7 gives pet_0007.png
    /// and 12345 gives pet_12345.png.
    /// </summary>
    public static string GetPetTextureLink(int PetID)
    {
        //設定寵物確認指令格式
        string LinkHeader = "http://dl.pet-assets.example/rd1/app/te/pettexture/";

        //設定
        return LinkHeader + string.Format("pet_{0:d4}.png", PetID);
    }

    /// <summary>
    /// 取得靜態數值表
    /// </summary>
    /// <param name="TableName"></param>
    /// <param name="TableKey"></param>
    /// <param name="TableColumnKey"></param>
    /// <returns></returns>
    public static int getTableKeyValue(string TableName, int TableKey, string TableColumnKey, int PetID)
    {
        //取得寵物的表格資料 Pet_star=星數 Pet_ValueLV=星級 Stage_Lv=評價等級
        float Pet_star_Value_coefficient = 1f; //星數係數
        // Each coefficient stays 1 unless the pet's value is in its allowed range: stars 1 to 10,
        // rank 1 to 6, evaluation level 1 to 6.
        float Pet_ValueLV_value_coefficient = 1f; //星級係數
        float Stage_Lv_value_coefficient = 1f; //評價等級係數
        int Pet_star = Instance.PetTable.ReadField_AsInt("Pet_star", PetID);
        int Pet_ValueLV = Instance.PetTable.ReadField_AsInt("Pet_ValueLV", PetID);
        int Stage_Lv = Instance.PetTable.ReadField_AsInt("Stage_Lv", PetID);
        //依照Pet_star 星數取得Pet_star係數比例
        if (Pet_star >= 1 && Pet_star <= 10)
        {
            // The helper returns a table value in thousandths, so a stored 1100 becomes 1.1.
            Pet_star_Value_coefficient = Instance.GetStartMutiple(TableName, Pet_star);
        }
        //依照Pet_ValueLV 星級取得Pet_ValueLV係數比例
        if (Pet_ValueLV >= 1 && Pet_ValueLV <= 6)
        {
            Pet_ValueLV_value_coefficient = Instance.GetRankMutiple(TableName, Pet_ValueLV);
        }

        //依照Stage_Lv 評價等級取得Stage_Lv係數比例
        if (Stage_Lv >= 1 && Stage_Lv <= 6)
        {
            Stage_Lv_value_coefficient = Instance.GetEvoMutiple(TableName, Stage_Lv);
        }
        // A missing table, row or column returns -1. For the six stat tables, that -1 still goes
        // through the scaling formula below.
        int TempValue = Instance._getTableKeyValue(TableName, TableKey, TableColumnKey);
        //(Pet_star星數 + Pet_ValueLV星級) * (Stage_Lv評價等級)
        if ((TableName == "Pet_HP") || (TableName == "Pet_Damage") || (TableName == "Pet_Heal") || (TableName == "Pet_Defense") || (TableName == "Pet_Crit") || (TableName == "Pet_Resist_Crit"))
        {
            // The result is base × (star + rank) × evaluation + 2.4 × stars. For example, base
            // 1000, star 1.1, rank 1.0, evaluation 1.2 and 3 stars give 2520 + 7.2 = 2527.2. The
            // 2.4 term uses the raw star count even when it is out of range.
            double CalculateValue = (TempValue * (Pet_star_Value_coefficient + Pet_ValueLV_value_coefficient)) * Stage_Lv_value_coefficient + 2.4 * Pet_star;
            // Convert.ToInt32(double) rounds to the nearest integer, with halves going to the even
            // neighbour: 2527.2 gives 2527 and 2.5 gives 2.
            return System.Convert.ToInt32(CalculateValue);
        }
        else
        {
            return TempValue;
        }
    }

    /// <summary>
    /// Checks the table, row and column in turn, logs a warning at the first missing level, and
    /// returns -1 there.
    /// </summary>
    int _getTableKeyValue(string TableName, int TableKey, string TableColumnKey)
    {
        if (!TableValueMap.ContainsKey(TableName))
        {
            Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.WARNING, string.Format("no this TableName = {0} can read Data", TableName));
            return -1;
        }
        if (!TableValueMap[TableName].ContainsKey(TableKey))
        {
            Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.WARNING, string.Format("no this TableKey = {0} can read Data", TableKey));
            return -1;
        }

        if (!TableValueMap[TableName][TableKey].ContainsKey(TableColumnKey))
        {
            Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.WARNING, string.Format("no this TableColumnKey = {0} can read Data", TableColumnKey));
            return -1;
        }


        return TableValueMap[TableName][TableKey][TableColumnKey];

    }


    /// <summary>
    /// 處理星數加成
    /// </summary>
    /// <param name="TableName">取哪一個表格</param>
    /// <param name="StartLevel">寵物的星數</param>
    /// <returns></returns>
    float GetStartMutiple(string TableName, int StartLevel)
    {
        // The star multiplier uses the Pet_Star table. All three multiplier helpers map the six
        // stat tables to the same Star_Persent_* column names and differ only in which table they
        // read.
        string TableColumnKey = string.Empty;
        switch (TableName)
        {
            case "Pet_HP":
                TableColumnKey = "Star_Persent_HP";
                break;
            case "Pet_Damage":
                TableColumnKey = "Star_Persent_ATK";
                break;
            case "Pet_Heal":
                TableColumnKey = "Star_Persent_HEAL";
                break;
            case "Pet_Defense":
                TableColumnKey = "Star_Persent_DEF";
                break;
            case "Pet_Crit":
                TableColumnKey = "Star_Persent_CRI";
                break;
            case "Pet_Resist_Crit":
                TableColumnKey = "Star_Persent_UNCRI";
                break;
            default:
                TableColumnKey = string.Empty;
                break;
        }

        if (TableColumnKey == string.Empty)
        {
            return 1.0f;
        }
        
        // Dividing by 1000f keeps the fraction, so 1250 gives 1.25. Any other table name got 1.0
        // above.
        return PetStartTable.ReadField_AsInt(TableColumnKey, StartLevel) / 1000f;
    }

    /// <summary>
    /// 處理星級加成
    /// </summary>
    /// <param name="TableName">取哪一個表格</param>
    /// <param name="PetRank">寵物的星級</param>
    /// <returns></returns>
    float GetRankMutiple(string TableName, int PetRank)
    {
        // Same column mapping as the star helper, read from the Pet_Lv table by rank.
        string TableColumnKey = string.Empty;
        switch (TableName)
        {
            case "Pet_HP":
                TableColumnKey = "Star_Persent_HP";
                break;
            case "Pet_Damage":
                TableColumnKey = "Star_Persent_ATK";
                break;
            case "Pet_Heal":
                TableColumnKey = "Star_Persent_HEAL";
                break;
            case "Pet_Defense":
                TableColumnKey = "Star_Persent_DEF";
                break;
            case "Pet_Crit":
                TableColumnKey = "Star_Persent_CRI";
                break;
            case "Pet_Resist_Crit":
                TableColumnKey = "Star_Persent_UNCRI";
                break;
            default:
                TableColumnKey = string.Empty;
                break;
        }

        if (TableColumnKey == string.Empty)
        {
            return 1.0f;
        }
        
        // Thousandths again, so 900 gives a 0.9 multiplier.
        return PetRankTable.ReadField_AsInt(TableColumnKey, PetRank) / 1000f;
    }

    /// <summary>
    /// 處理評價等級加成
    /// </summary>
    /// <param name="TableName">取哪一個表格</param>
    /// <param name="PetRank">寵物的評價等級</param>
    /// <returns></returns>
    float GetEvoMutiple(string TableName, int PetRank)
    {   
        // Same column mapping, read from the Pet_Lvcolor table by evaluation level.
        string TableColumnKey = string.Empty;
        switch (TableName)
        {
            case "Pet_HP":
                TableColumnKey = "Star_Persent_HP";
                break;
            case "Pet_Damage":
                TableColumnKey = "Star_Persent_ATK";
                break;
            case "Pet_Heal":
                TableColumnKey = "Star_Persent_HEAL";
                break;
            case "Pet_Defense":
                TableColumnKey = "Star_Persent_DEF";
                break;
            case "Pet_Crit":
                TableColumnKey = "Star_Persent_CRI";
                break;
            case "Pet_Resist_Crit":
                TableColumnKey = "Star_Persent_UNCRI";
                break;
            default:
                TableColumnKey = string.Empty;
                break;
        }

        if (TableColumnKey == string.Empty)
        {
            return 1.0f;
        }
        
        // Thousandths, so 1200 gives 1.2.
        return PetEvoMutipleTable.ReadField_AsInt(TableColumnKey, PetRank) / 1000f;
    }



    #region unityMethod
    /// <summary>
    /// Stores the object under its EntityCommAttr id, where a repeated id replaces the earlier
    /// object. For avatars, each call also increments the race and career counts, even when the id
    /// was already registered. Objects without the component are only logged.
    /// </summary>
    void RegisterEntity(GameObject entity, bool isAvatar)
    {
        EntityCommAttr comm = entity.GetComponent<EntityCommAttr>();
        if (isAvatar)
        {
            if (comm != null)
            {
                avatarEntityContainer[comm.id] = entity;
                mPetRaceCountMap[comm.Race]++;
                mPetCareerCountMap[comm.Career]++;
            }
            else
            {
                Singleton<DebugLogger>.instance().WriteLog("Avatar", LogPriority.WARNING, string.Format("GameObject {0} does not have EntityAvatar component!", entity.ToString()));
            }
        }
        else
        {
            if (comm != null)
            {
                npcEntityContainer[comm.id] = entity;
            }
            else
            {
                Singleton<DebugLogger>.instance().WriteLog("NPC", LogPriority.WARNING, string.Format("GameObject {0} does not have EntityAvatar component!", entity.ToString()));
            }
        }

    }

    /// <summary>
    /// for EntityAvatar
    /// submit a EntityAvatar component. Use its id field as key. Use the EntityAvatar object as value.
    /// </summary>
    /// <param name="avatar">A gameobject that has a EntityAvatar component in it</param>
    public static void RegisterAvatarEntity(GameObject avatar)
    {
        // After registering, asks the camera to follow the first avatar.
        Instance.RegisterEntity(avatar, true);
        CameraControl.followFirstAvatar();


    }

    /// <summary>
    /// for EntityNPC
    /// submit a EntityNPC component. Use its id field as key. Use the EntityAvatar object as value.
    /// </summary>
    /// <param name="npc">A gameobject that has a EntityNPC component in it</param>
    public static void RegisterNPCEntity(GameObject npc)
    {
        Instance.RegisterEntity(npc, false);
    }
    /// <summary>
    /// Get all objects that registered in EntityManager.
    /// Return their gameobject object (a gameobject may contain components like the Entitynpc)
    /// </summary>
    /// <returns>An array of gameobjects</returns>
    public static GameObject[] GetAllAvatarObjects()
    {
        return Instance._GetAllAvatarObjects();
    }

    GameObject[] _GetAllAvatarObjects()
    {
        // Copies the avatar objects into an array in dictionary enumeration order. The array has
        // one slot per registered id.
        GameObject[] entityArray = new GameObject[avatarEntityContainer.Count];
        int count = 0;
        foreach (KeyValuePair<int, GameObject> kvp in avatarEntityContainer)
        {
            entityArray[count] = kvp.Value;
            count++;
        }
        return entityArray;
    }

    /// <summary>
    /// Clears only the avatar dictionary. NPC entries and the race and career counts stay as they
    /// are.
    /// </summary>
    public static void onDestroy()
    {
        Instance._onDestroy();
    }
    void _onDestroy()
    {
        avatarEntityContainer.Clear();
    }

    /// <summary>
    /// 加批所有寵物BUFF
    /// </summary>
    /// <param name="BuffID"></param>
    public static void AddAllPetBuff(int BuffID)
    {
        Instance.__AddAllPetBuff(BuffID);
    }

    void __AddAllPetBuff(int BuffID)
    {
        // Every avatar must carry SkillBuff and EntityCommAttr. Each buff receives that avatar's
        // ATK but the player-wide Heal value.
        foreach (KeyValuePair<int, GameObject> kvp in avatarEntityContainer)
        {
            kvp.Value.GetComponent<SkillBuff>().AddBuff(BuffID, kvp.Value.GetComponent<EntityCommAttr>().id, kvp.Value.GetComponent<EntityCommAttr>().ATK, PlayerAvatarObj.instance.Heal, 0);
        }
    }

    public static void DelAllPetBuff(int BuffID)
    {
        Instance.__DelAllPetBuff(BuffID);
    }

    void __DelAllPetBuff(int BuffID)
    {
        foreach (KeyValuePair<int, GameObject> kvp in avatarEntityContainer)
        {
            kvp.Value.GetComponent<SkillBuff>().RemoveBufID(BuffID);
        }
    }

    public static void SendPlayerTempoCommand(TempoCommand Command)
    {
        Instance._SendPlayerTempoCommand(Command);
    }

    static Dictionary<string, int> CommendLevelMap1;
    static Dictionary<string, int> CommendLevelMap2;
    static Dictionary<string, int> CommendLevelMap3;
    static Dictionary<string, int> CommendLevelMap4;

    /// <summary>
    /// A nonzero SceneUseCmdCount limits the commands allowed in the scene, and each command uses
    /// one. Going from 1 to 0 shows 0 on the label and applies the DeadBuffID buff to every avatar,
    /// while a count of 0 skips this block.
    /// </summary>
    void _SendPlayerTempoCommand(TempoCommand Command)
    {
        //處理過關戰計算
        if (PlayerAvatarObj.instance.SceneUseCmdCount != 0)
        {
            PlayerAvatarObj.instance.SceneUseCmdCount--;
            if (PlayerAvatarObj.instance.SceneUseCmdCount >= 0)
            {
                BattleUIObj.mInstance.SceneCountLabel.text = PlayerAvatarObj.instance.SceneUseCmdCount.ToString();
            }
            if (PlayerAvatarObj.instance.SceneUseCmdCount == 0)
            {
                AddAllPetBuff(int.Parse(Config.instance().Get("DeadBuffID")));
            }
        }

        switch (Command)
        {
            case TempoCommand.ForWardAndAttack:
                break;
            case TempoCommand.GoBack:
                break;
            case TempoCommand.Defeat:
                // Defeat adds the stacking buff to each avatar that still exists before the skill
                // selection below.
                foreach (KeyValuePair<int, GameObject> POAvatar in avatarEntityContainer)
                {
                    if (POAvatar.Value != null)
                    {
                        POAvatar.Value.GetComponent<SkillBuff>().AddBuff(Const.AddMassBuffID, POAvatar.Value.GetComponent<EntityCommAttr>().id, 0,0,0);
                    }
                }
                break;
            case TempoCommand.Jump:
                break;
            case TempoCommand.MakePower:
                break;

        }

        // Makes sure at most one avatar per command gets camera focus: the first in enumeration
        // order whose chosen skill has Skill_Camera set to 1.
        bool IsFirst = true;
        foreach (KeyValuePair<int, GameObject> kvp in avatarEntityContainer)
        {
            //判斷現在的行動力是否足夠
            if (Command == TempoCommand.MakePower || Command == TempoCommand.Defeat)
            {

                int ReadyToUseSkillID = 0;

                if (Command == TempoCommand.MakePower)
                {
                    ReadyToUseSkillID = castSkill(kvp.Value, false);
                }
                else
                {
                    ReadyToUseSkillID = castSkill(kvp.Value, true);
                    
                }



                //設定技能變數
                kvp.Value.GetComponent<Avatar_AI>().CastSkillID = ReadyToUseSkillID;

                // castSkill may return -1 when no skill is picked. That ID is still stored and
                // looked up here.
                if (SkillTable.ReadField_AsInt("Skill_Camera", ReadyToUseSkillID) == 1 && IsFirst)
                {
                    IsFirst = false;
                    kvp.Value.GetComponent<Avatar_AI>().IsCameraFocus = true;
                }


            }

            // Every command except MakePower goes to each avatar directly. MakePower is delivered
            // afterwards in formation order by processAttackCmd.
            if (Command != TempoCommand.MakePower)
                kvp.Value.GetComponent<Avatar_AI>().SendPlayerState(Command);
        }
        // Skills are chosen for all avatars first, so CastSkillID is set before any avatar
        // receives MakePower.
        if (Command == TempoCommand.MakePower)
        {
            processAttackCmd();
        }
    }

    void processAttackCmd()
    {
        // Sends MakePower to each pet in lLinePet order, then hides the attack prompt.
        for (int i = 0; i < PlayerAvatarObj.instance.lLinePet.Count; i++)
        {
            PlayerAvatarObj.instance.lLinePet[i].GetComponent<Avatar_AI>().SendPlayerState(TempoCommand.MakePower);
        }

        BattleUIObj.mInstance.Sprite_T_Attack.SetActive(false);

    }

    /// <summary>
    /// The skill list depends on tempo state and defense flag: BasicAttack uses DefSkill or
    /// AtkSkill, and Fever uses SuperDef or SuperAtk. Any other state leaves the list empty and
    /// returns -1.
    /// </summary>
    int castSkill(GameObject AvatarObj, bool IsDefense)
    {
        // The int overload excludes the maximum, so the roll is 1 to 99.
        int SkillCastRandom = UnityEngine.Random.Range(1, 100);
        List<SkillData> SkillMap = new List<SkillData>();
        EntityCommAttr CommAttr = AvatarObj.GetComponent<EntityCommAttr>();
        if (AvatarObj.GetComponent<EntityAvatar>().TempoState == PlayerTempoState.BasicAttack)
        {
            if (IsDefense)
            {
                SkillMap = CommAttr.SkillDataMap["DefSkill"];
            }
            else
            {
                SkillMap = CommAttr.SkillDataMap["AtkSkill"];
            }
        }
        else if (AvatarObj.GetComponent<EntityAvatar>().TempoState == PlayerTempoState.Fever)
        {
            if (IsDefense)
            {
                SkillMap = CommAttr.SkillDataMap["SuperDef"];
            }
            else
            {
                SkillMap = CommAttr.SkillDataMap["SuperAtk"];
            }

        }

        // The first skill in list order whose RandomValue is above the roll wins. With values 30
        // and 70, a roll of 45 picks the second skill and a roll of 80 picks none, returning -1.
        foreach (SkillData value in SkillMap)
        {
            if (SkillCastRandom < value.RandomValue)
            {
                return value.SkillID;
            }
        }

        return -1;
    }

    /// <summary>
    /// 找到隊伍中的第一個寵物
    /// </summary>
    /// <returns></returns>
    public static GameObject toGetFirstPlayer()
    {
        return Instance.getFirstPlayer();
    }

    /// <summary>
    /// Rebuilds the formation when it is empty. If it is still empty after that, the [0] index
    /// throws.
    /// </summary>
    GameObject getFirstPlayer()
    {
        //確認陣型裡面有沒有啥時寵物
        if (PlayerAvatarObj.instance.lLinePet.Count == 0)
        {
            PlayerAvatarObj.instance.ReSetLinePet();
        }

        return PlayerAvatarObj.instance.lLinePet[0];
    }

    /// <summary>
    /// 通知寵物必殺技的週期
    /// </summary>
    public static void NotifySuperMan()
    {

        // Logs an analysis event at the first pet's position only when the formation has pets.
        // NPCs are notified either way, subject to the IsNew check.
        if (PlayerAvatarObj.instance.lLinePet.Count > 0)
        {
            Vector3 Position = PlayerAvatarObj.instance.lLinePet[0].transform.position;
            Singleton<BugReport>.instance().GM_ReportAnalyzeLog(
                string.Format("Fight:{0}:Status:Super", ProcessingInfo.instance.SceneName), Position);
        }

        Instance._NotifySuperMan();
    }

    void _NotifySuperMan()
    {
        // NPCs receive the super-skill notice only while the player is flagged IsNew, and
        // destroyed NPC entries are skipped.
        if (PlayerAvatarObj.instance.IsNew)
        {
            foreach (KeyValuePair<int, GameObject> kvp in npcEntityContainer)
            {
                if (kvp.Value != null)
                {
                    kvp.Value.GetComponent<NPC_AI>().PlayerNotifySuperCmd();
                }
            }
        }
    }

    /// <summary>
    /// 找到隊伍中的中間寵物
    /// </summary>
    /// <returns></returns>
    GameObject getMiddlePlayer()
    {
        //確認陣型裡面有沒有啥時寵物
        if (PlayerAvatarObj.instance.lLinePet.Count == 0)
        {
            PlayerAvatarObj.instance.ReSetLinePet();
        }



        //步驟0.取得陣型位於中間的寵物
        int MiddlePet = Mathf.FloorToInt((float)PlayerAvatarObj.instance.lLinePet.Count / 2f);
        // The index is floor(Count/2), so 5 pets give index 2, the centre, and 4 pets also give
        // index 2, the third.
        return PlayerAvatarObj.instance.lLinePet[MiddlePet];
    }

    public static void PlayBubbleTalk(string BubbleTalk, float DelSecond)
    {
        Instance._PlayBubbleTalk(BubbleTalk, DelSecond);
    }

    void _PlayBubbleTalk(string BubbleTalk, float DelSecond)
    {
        AnimationMgr.PlayBubbleTalk(getFirstPlayer(), BubbleTalk, DelSecond);
    }

    /// <summary>
    /// NPC死亡，通知所有玩家
    /// </summary>
    /// <param name="DeadNPC"></param>
    public static void SendNPCDeadEvent(GameObject DeadNPC)
    {
        Instance._SendNPCDeadEvent(DeadNPC);
    }

    void _SendNPCDeadEvent(GameObject DeadNPC)
    {
        // Avatar loops like this one call into every entry without a null check. The NPC loops
        // below skip destroyed entries.
        foreach (KeyValuePair<int, GameObject> kvp in avatarEntityContainer)
        {
            kvp.Value.GetComponent<Avatar_AI>().NPCDeadNotice(DeadNPC);
        }
    }

    /// <summary>
    /// 玩家死亡，通知所有NPC
    /// </summary>
    public static void SendPlayerEvent(GameObject DeadPlayer)
    {
        Instance._SendPlayerDeadEvent(DeadPlayer);
    }

    void _SendPlayerDeadEvent(GameObject DeadPlayer)
    {
        foreach (KeyValuePair<int, GameObject> kvp in npcEntityContainer)
        {
            if (kvp.Value != null)
            {
                kvp.Value.GetComponent<NPC_AI>().PetDeadNotice(DeadPlayer);
            }
        }
    }

    /// <summary>
    /// AI物件移除，通知所有NPC
    /// </summary>
    public static void SendAIObjectDead(GameObject AIObject)
    {
        Instance._SendAIObjectDead(AIObject);
    }

    void _SendAIObjectDead(GameObject AIObject)
    {
        foreach (KeyValuePair<int, GameObject> kvp in npcEntityContainer)
        {
            if (kvp.Value != null)
            {
                kvp.Value.GetComponent<NPC_AI>().AIObjectRemove(AIObject);
            }
        }
    }

    /// <summary>
    /// 玩家/NPC行動力補滿，通知所有除了補滿行動力(玩家/NPC)以外的角色，行動力已經可用
    /// </summary>
    public static void SendPlayerTempoEvent()
    {
        Instance._SendPlayerTempoEvent();
    }

    void _SendPlayerTempoEvent()
    {

    }

    public static void SendEveryTempoEvent()
    {
        Instance._SendEveryTempoEvent();
    }

    void _SendEveryTempoEvent()
    {
    }

    public static void focusPlayer(float FocusTime)
    {
        Instance._focusPlayer(FocusTime);
    }

    void _focusPlayer(float FocusTime)
    {
        // The camera focuses on the middle formation pet, which may rebuild the formation first.
        CameraControl.setFocusGameObj(getMiddlePlayer(), FocusTime, false);
    }


    /// <summary>
    /// 播放動作，
    /// </summary>
    /// <param name="ActionName"></param>
    /// <param name="PlayTime"></param>
    public static void playAction(string ActionName, float PlayTime = 0.1f)
    {
        Instance._playAction(ActionName, PlayTime);
    }


    void _playAction(string ActionName, float PlayTime = 0.1f)
    {
        // Every registered avatar must have an Avatar_AI component.
        foreach (KeyValuePair<int, GameObject> POAvatar in avatarEntityContainer)
        {
            POAvatar.Value.GetComponent<Avatar_AI>().playAction(ActionName, PlayTime);
        }
    }

    public static void setAllEntityIsAction(bool IsAction, bool Player = true, bool NPC = true, bool keepMove = false, bool Isdisplayemotion = false)
    {
        Instance._setAllEntityIsAction(IsAction, Player, NPC, keepMove, Isdisplayemotion);
    }

    /// <summary>
    /// Pausing stops each avatar's ActionMatcher unless keepMove is set, and marks each remaining
    /// NPC dizzy. Resuming starts every avatar and clears the NPC flag, whatever keepMove is.
    /// </summary>
    void _setAllEntityIsAction(bool IsAction, bool Player, bool NPC, bool keepMove, bool Isdisplayemotion)
    {
        // keepMove leaves the players' animators running while the rest pauses.
        if (IsAction == false)
        {
            if (Player)
            {
                foreach (KeyValuePair<int, GameObject> POAvatar in avatarEntityContainer)
                {
                    if (!keepMove) POAvatar.Value.GetComponent<ActionMatcher>().stopAction();
                }
            }
            if (NPC)
            {
                foreach (KeyValuePair<int, GameObject> POAvatar in npcEntityContainer)
                {
                    if (POAvatar.Value == null)
                        continue;
                    POAvatar.Value.GetComponent<EntityCommAttr>().IsDizzily = true;                    
                }
            }
        }
        else
        {
            if (Player)
            {
                foreach (KeyValuePair<int, GameObject> POAvatar in avatarEntityContainer)
                {
                    POAvatar.Value.GetComponent<ActionMatcher>().startAction();
                }
            }
            if (NPC)
            {
                foreach (KeyValuePair<int, GameObject> POAvatar in npcEntityContainer)
                {
                    if (POAvatar.Value == null)
                        continue;
                    POAvatar.Value.GetComponent<EntityCommAttr>().IsDizzily = false;
                }
            }
        }
    }

    /// <summary>
    /// 讓所有的avatar前進
    /// </summary>
    public static void setAllAvatarGo(bool isForWord, bool isAction, bool cancelAnimation)
    {
        Instance._setAllAvatarGo(isForWord, isAction, cancelAnimation);
    }

    void _setAllAvatarGo(bool isForWord, bool isAction, bool cancelAnimation)
    {
        // Skips destroyed entries and objects without Avatar_AI, and passes the three flags
        // unchanged to each remaining avatar.
        foreach (KeyValuePair<int, GameObject> POAvatar in avatarEntityContainer)
        {
            if (POAvatar.Value == null)
                continue;

            Avatar_AI AvatarAI = POAvatar.Value.GetComponent<Avatar_AI>();
            if (AvatarAI != null)
            {
                AvatarAI.PlayerGo(isForWord, isAction, cancelAnimation);
            }
        }
    }


    public static void SetCancelAnimation()
    {
        Instance._SetCancelAnimation();
    }

    void _SetCancelAnimation()
    {
        // Unlike _setAllAvatarGo, this expects every entry to exist and have Avatar_AI.
        foreach (KeyValuePair<int, GameObject> POAvatar in avatarEntityContainer)
        {
            POAvatar.Value.GetComponent<Avatar_AI>().CancelAnimation();
        }
    }
    #endregion
}
