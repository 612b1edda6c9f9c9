/*
 * Fills and shows a panel offering to continue the battle. Start loads five data tables and hides
 * the panel, so open must run after Start. open rebuilds the labels and the icon grid from totals
 * held in TreasureNPCMgr and ProcessingInfo. cancelUI, close and Update hide the panel again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleContinueUI : MonoBehaviour {
    public GameObject MainUI;

    public UILabel Title;
    public UILabel CoinLabel;
    public UILabel ExpLabel;
    public UIGrid UIGridObj;
    public UILabel CostCoinLabel;

    public static BattleContinueUI instance;

    private StaticTable SceneTable;
    private StaticTable ActiviySceneTable;
    private StaticTable ItemTable;
    private StaticTable PetTable;
    private StaticTable EquipTable;

    void OnDestroy() {
        MainUI = null;
        Title = null;
        CoinLabel = null;
        ExpLabel = null;
        UIGridObj = null;
        TmpItemList = null;
        CostCoinLabel = null;
    }

    /// <summary>
    /// Grid cells created by processAddGrid, kept so that the next open can destroy them before it
    /// adds new ones.
    /// </summary>
    List<GameObject> TmpItemList = new List<GameObject>();
    void Awake() {
        instance = this;
    }
    // Use this for initialization
    void Start() {
        SceneTable = new StaticTable("Normal_Stage_Son");
        ActiviySceneTable = new StaticTable("Activity_Stage_Son");
        ItemTable = new StaticTable("Item");
        PetTable = new StaticTable("Pet");
        EquipTable = new StaticTable("Equip");
        MainUI.SetActive(false);
    }

    public void changeTitle(string TitleStr) {
        Title.text = TitleStr;
    }

    /// <summary>
    /// In the NewPlayer scene the player may not leave, so a message is shown and the panel stays
    /// open. In any other scene the panel is hidden and the battle's dead UI is shown in its place.
    /// </summary>
    public void cancelUI() {
        if (ProcessingInfo.instance.SceneName == "NewPlayer") {
            Debug.Log("can not leaveBattle!!!");
            Singleton<MessageUIMgr>.instance().OpenMessage(string.Empty, "新手階段不能離開關卡", string.Empty);
            return;
        }

        close();
        BattleUIObj.mInstance.BattleDeadUI.SetActive(true);
    }

    public void close() {
        MainUI.SetActive(false);
        DialogueManager.Instance.BG.SetActive(false);
    }
    public void open() {
        DialogueManager.Instance.BG.SetActive(true);
        // Destroys the previous open's cells at once, so the grid never repositions stale icons.
        foreach (GameObject Tmp in TmpItemList) {
            DestroyImmediate(Tmp);
        }
        TmpItemList.Clear();
        MainUI.SetActive(true);
        int CoinNum = 0;
        // Type 0 reads the experience field of a normal stage, and any other type reads the
        // activity-stage table. Both are keyed by the current scene ID, and the value is shown in
        // ExpLabel.
        if(ProcessingInfo.instance.Type == 0) {
            CoinNum = SceneTable.ReadField_AsInt("Normal_Stage_Exp", ProcessingInfo.instance.SceneID);
        }
        else {
            CoinNum = ActiviySceneTable.ReadField_AsInt("Activity_Stage_Exp", ProcessingInfo.instance.SceneID);
        }
        ExpLabel.text = CoinNum.ToString();
        CoinLabel.text = TreasureNPCMgr.instance.SceneTotalMoney.ToString();
        foreach (int Tmp in TreasureNPCMgr.instance.ScenePetIDList) {
            processAddGrid(PetTable.ReadField_AsString("Icon", Tmp));
        }
        foreach (int Tmp in TreasureNPCMgr.instance.SceneEquipIDList) {
            processAddGrid(EquipTable.ReadField_AsString("Icon", Tmp));
        }
        foreach (int Tmp in TreasureNPCMgr.instance.SceneItemIDList) {
            processAddGrid(ItemTable.ReadField_AsString("Icon", Tmp));
        }
        // Extra items arrive as one '|'-separated string. Each entry adds one cell, so "a|b" adds
        // two cells and an empty string adds none.
        if (TreasureNPCMgr.instance.SceneAddtionalItem != string.Empty) {
            foreach (string Tmp in TreasureNPCMgr.instance.SceneAddtionalItem.Split('|')) {
                processAddGrid(string.Empty);
            }
        }

        if (ProcessingInfo.instance.SceneName == "NewPlayer") {
            CostCoinLabel.text = "可選擇是否繼續挑戰(新手不會扣除靈石)";
            return;
        }
        CostCoinLabel.text = "可選擇是否花費[FFFF00]30顆靈石[FFFFFF]繼續挑戰";
        
    }

    private void processAddGrid( string SpriteName) {
        GameObject ItemObj = Instantiate(Resources.Load("BattleGetItemUI")) as GameObject;
        Vector3 orign = ItemObj.transform.localScale;
        // Setting parent keeps the world transform, so the prefab's original local scale is
        // written back. Each cell's z is then set to -1, and the grid repositions after every
        // added cell.
        ItemObj.transform.parent = UIGridObj.transform;
        ItemObj.transform.localScale = new Vector3(orign.x, orign.y, orign.z);
        ItemObj.transform.localPosition = new Vector3(ItemObj.transform.localPosition.x, ItemObj.transform.localPosition.y, -1.0f);
        ItemObj.GetComponent<UISprite>().spriteName = "Icon_Dropped_T17";
        TmpItemList.Add(ItemObj);
        UIGridObj.Reposition();
    }
	// Update is called once per frame
	void Update () {
	    if(BattleInfoMgr.instance().IsWin == 1) {
            close();
        }
	}
}
