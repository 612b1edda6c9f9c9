/*
 * Builds the battle scene. On first entry it creates a persistent object holding the team,
 * processing, treasure, battle-info and resource managers, then instantiates the battle UI and
 * background. Start turns the using team into a list of placed pets, appends the PK opponent's
 * pets when the scene is pkScene, and requests all prefabs in one call to PetModelMgr.
 * PrefabLoadCompleted then spawns player pets as avatars and opponent pets as NPCs, labels the
 * stage and applies equipment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleMainControl : MonoBehaviour
{
    StaticTable PetTable;
    StaticTable SceneTable;
    StaticTable ActivitySceneTable;
    GameObject UISystem;
    bool mIsPK = false;//是否為PK
    public bool IsPK
    {
        get { return mIsPK; }
    }
    void Awake()
    {
        // The name lookup keeps the DontDestroyOnLoad manager object from being created twice when
        // the battle scene is loaded again.
        if (GameObject.Find("PetTeamMgr") == null)
        {
            GameObject Go = new GameObject(); ;
            Go.name = "PetTeamMgr";
            Go.AddComponent<PetTeamManager>();
            Go.AddComponent<ProcessingInfo>();
            Go.AddComponent<TreasureNPCMgr>();
            Go.AddComponent<BattleInfoMgr>();
            Go.AddComponent<ResourceUpdate>();
            DontDestroyOnLoad(Go);
        }

        // Kept so OnDestroy can destroy this UI instance.
        UISystem = Instantiate(Resources.Load("BattleUI")) as GameObject;

        GameObject BGClass = Instantiate(Resources.Load("SupermanBG")) as GameObject;
        BGClass.name = "SupermanScenes";
    }
    // Use this for initialization
    void Start()
    {
        muse.Muse.hideMenubar();
        PetTable = new StaticTable("Pet");
        SceneTable = new StaticTable("Normal_Stage_Son");
        ActivitySceneTable = new StaticTable("Activity_Stage_Son");
        int idx = 0;
        
        
        // With no pet list, no positions are built, processPKScene is not run and no prefabs are
        // requested.
        if (PetTeamManager.instance.UsingTeamData.Pet_List == null)
            return;

        GameObject PetPosition = null;
        List<Vector3> PosList = new List<Vector3>();
        PetPosition = GameObject.Find("PetPosition");
        if (PetPosition == null)
            PetPosition = Instantiate(Resources.Load("PetPosition")) as GameObject;
        
        // Positions come from children Pet1 to Pet4, each moved left by its index: Pet3 (i = 2)
        // ends 2 units left of its marker.
        for (int i = 0; i < 4; i++)
        {
            Transform Pos = PetPosition.transform.FindChild("Pet" + (i + 1).ToString());
            Vector3 NewPos = new Vector3(Pos.position.x - 1 * i, Pos.position.y, Pos.position.z);//前後暫時不用-->

            PosList.Add(NewPos);
        }
 
        // ModelCount advances for every team slot, including empty ones (ID 0) and ones without a
        // prefab, while idx advances only for placed pets. For a team [0, 12, 34], pet 12 gets idx
        // 0 and orderNumb 1, pet 34 gets idx 1 and orderNumb 2; idx picks one of the four
        // positions.
        int ModelCount = 0;
        PlayerAvatarObj.instance.ClearPerData();
        List<PetModelData> PetModelList = new List<PetModelData>();
        List<string> PetPathName = new List<string>();
        foreach (UsedPet pet in PetTeamManager.instance.UsingTeamData.Pet_List)
        {
            if (pet.ID == 0)
            {
                ++ModelCount;
                continue;
            }

            string PrefabName = PetTable.ReadField_AsString("Pet_Model", pet.ID);
            if (PrefabName == string.Empty)
            {
                Singleton<DebugLogger>.instance().WriteLog("Battle", LogPriority.CRITICAL, string.Format("no this PrefabName = {0} , ID = {1}", PrefabName, pet.ID));
                ++ModelCount;
                continue;//狀況2
            }
            //HasModel Find
            PetModelData NewData = new PetModelData();
            NewData.PetID = pet.ID;
            NewData.IsPK = false;
            NewData.Pos = PosList[idx];
            NewData.Idx = idx;
            NewData.PetLV = pet.LV;
            NewData.orderNumb = ModelCount;
            NewData.PrefabName = PrefabName;
            NewData.PetEquips = pet.Equip_List;
            NewData.isLeader = pet.IsLeader;
            
            PetModelList.Add(NewData);
            PetPathName.Add(PrefabName);
            ++idx;
            ++ModelCount;

        }

        // The marker object is only needed for the coordinates read above.
        Destroy(PetPosition);

        // Opponent pets are appended to the same lists, so one prefab request covers both sides.
        processPKScene(ref PetModelList, ref PetPathName);

        EntityManager.Instance.ComposeAbilityStr = string.Empty;
        // PetModelList is passed as the user state and comes back to PrefabLoadCompleted.
        Singleton<PetModelMgr>.instance().getPetPrefab(PetPathName, PetModelList, PrefabLoadCompleted);
    }

    //處理Pk場景下
    void processPKScene(ref List<PetModelData> PetModelDataList, ref List<string> PetPathNameList)
    {
        Singleton<DebugLogger>.instance().WriteLog("BattleMain", LogPriority.DEBUG, "processPKScene start");
        // Reset first so a non-PK scene reports IsPK false.
        mIsPK = false;

        if (ProcessingInfo.instance.SceneName != "pkScene")
            return;

        mIsPK = true;
        BattleUIObj.mInstance.PkNpcBloodUI.SetActive(true);
        BattleUIObj.mInstance.pkPlayerName.text = ProcessingInfo.instance.PKName;

        GameObject PkPetPosition = null;
        PkPetPosition = GameObject.Find("PKPosition");

        // Without a PKPosition object the battle runs with the player's pets only, though IsPK and
        // the PK blood UI are already set.
        if (PkPetPosition == null)
        {
            Singleton<DebugLogger>.instance().WriteLog("BattleMain", LogPriority.CRITICAL, "no PkPetPosition!!!");
            return;
        }

        List<Vector3> PosList = new List<Vector3>();
        for (int i = 0; i < 4; i++)
        {
            Transform Pos = PkPetPosition.transform.FindChild("Pet" + (i + 1).ToString());
            Vector3 NewPos = new Vector3(Pos.position.x - 1 * i, Pos.position.y, Pos.position.z);//前後暫時不用-->

            PosList.Add(NewPos);
        }

        int idx = 0;
        // Unlike Start, skipped slots leave no gap and orderNumb is not set; opponents fill PK
        // positions from idx 0.
        foreach (UsedPet pet in PetTeamManager.instance.PkTeamData.Pet_List)
        {
            if (pet.ID == 0)
            {
                Singleton<DebugLogger>.instance().WriteLog("BattleMain", LogPriority.CRITICAL, "No PetID!!");
                continue;
            }
            string PrefabName = PetTable.ReadField_AsString("Pet_Model", pet.ID);
            if (PrefabName == string.Empty)
            {
                Singleton<DebugLogger>.instance().WriteLog("BattleMain", LogPriority.CRITICAL, string.Format("no this PrefabName = {0} , ID = {1}", PrefabName, pet.ID));
                continue;//狀況2
            }
            Singleton<DebugLogger>.instance().WriteLog("BattleMain", LogPriority.DEBUG, "processPKScene PetID = " + pet.ID);
            PetModelData NewData = new PetModelData();
            NewData.PetID = pet.ID;
            NewData.IsPK = true;
            NewData.Pos = PosList[idx];
            NewData.Idx = idx;
            NewData.PetLV = pet.LV;
            NewData.PrefabName = PrefabName;
            NewData.PetEquips = pet.Equip_List;
            PetModelDataList.Add(NewData);
            PetPathNameList.Add(PrefabName);
            ++idx;
        }
        Singleton<DebugLogger>.instance().WriteLog("BattleMain", LogPriority.DEBUG, "processPKScene end~~~");
        Destroy(PkPetPosition);
    }
    void PrefabLoadCompleted(Dictionary<string, UnityEngine.Object> PetDataMap, object userState)
    {
        // Entries whose prefab is absent from the loaded map are skipped, so a failed load leaves
        // that pet out.
        List<PetModelData> PetModelDataList = userState as List<PetModelData>;
        int NpcId = 9999998;//9999998為死黨，9999999為BOSS
        foreach (PetModelData data in PetModelDataList)
        {
            if (PetDataMap.ContainsKey(data.PrefabName) == false)
            {
                continue;
            }
            if (data.IsPK == false)
            {
                // Player pets are tagged Player on layer 8, placed at ground height y = 0, and
                // added to the player's line by SetLinePet.
                GameObject PetObj = (GameObject)Instantiate(PetDataMap[data.PrefabName] as GameObject);
                PetObj.tag = "Player";
                PetObj.layer = 8;
                PetObj.AddComponent<EntityAvatar>();
                PetObj.name = "Pet" + data.Idx;
                PetObj.transform.position = new Vector3(data.Pos.x, 0f, data.Pos.z);
                PetObj.GetComponent<EntityAvatar>().PetID = data.PetID;
                PetObj.GetComponent<EntityAvatar>().PetLV = data.PetLV;
                PetObj.GetComponent<EntityAvatar>().PetOrder = data.orderNumb;
                PetObj.GetComponent<EntityAvatar>().PetEquips = data.PetEquips;
                PetObj.GetComponent<EntityAvatar>().Leader = data.isLeader;

                PlayerAvatarObj.instance.SetLinePet(PetObj);
                PetObj.GetComponent<EntityAvatar>().IsPK = IsPK;
            }
            else
            {
                // Opponent pets become EntityNPC objects turned 270 degrees about y, all sharing
                // NpcId, with level and equipment copied from the PK team.
                GameObject PetObj = (GameObject)Instantiate(PetDataMap[data.PrefabName] as GameObject);
                PetObj.AddComponent<EntityNPC>();
                PetObj.name = "PkPet" + data.Idx;
                PetObj.transform.position = new Vector3(data.Pos.x, 0f, data.Pos.z);
                Quaternion AngleV;
                AngleV = new Quaternion();
                AngleV.eulerAngles = new Vector3(0f, 270f, 0f);
                PetObj.transform.localRotation = AngleV;

                EntityNPC Pk = PetObj.GetComponent<EntityNPC>();
                Pk.NPCid = NpcId;

                Pk.PkPetId = data.PetID;
                Pk.IsPK = true;
                Pk.PkLevel = data.PetLV;
                Pk.SetPetEquips(data.PetEquips);
            }
        }
        //背景文字修改
        if (ProcessingInfo.instance.Type == 0)
        {
            BattleUIObj.mInstance.SceneLabel.text = SceneTable.ReadField_AsString("Normal_Stage_Name", ProcessingInfo.instance.SceneID);
        }
        else
        {
            BattleUIObj.mInstance.SceneLabel.text = ActivitySceneTable.ReadField_AsString("Activity_Stage_Name", ProcessingInfo.instance.SceneID);//活動關卡表        	
        }

        // Equipment and markers are applied only after every pet has been spawned.
        PlayerAvatarObj.instance.SetPlayerEquip();
        PlayerAvatarObj.instance.SetExclamation();
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        // Removes the BattleUI instance created in Awake along with this component.
        DestroyImmediate(UISystem);
        UISystem = null;
    }
    /// <summary>
    /// Carries each pet's data from Start and processPKScene to PrefabLoadCompleted.
    /// </summary>
    class PetModelData
    {
        public Vector3 Pos;
        public bool IsPK;
        public int PetID;
        public int Idx;
        public string PrefabName;
        public int PetLV;
        public int orderNumb;
        public List<ulong> PetEquips = new List<ulong>();
        public bool isLeader;
    }
}
