/*
 * Fills a friend-selection grid from PetTeamManager's friend pet data, and each time the page is
 * enabled hides two sibling panels and decides whether to show a compose panel. Awake builds the
 * grid once. It reuses the FriendUnit template for index 0 and clones it for later entries,
 * recording each shown friend's pet ID in IDList. OnEnable reads the current team's pet types,
 * sorts them, and checks TeamSetData for a key made from them plus each friend's pet type. The
 * first match sets Compose_UI.ID and shows its parent; otherwise ID becomes -1 and the parent is
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendSelect_Page : MonoBehaviour {
    public GameObject UI_SelectStage;
    public GameObject FriendUnit;

    private GameObject DisbaleObj0 = null;
    private GameObject DisbaleObj1 = null;
    private ComposeUnit Compose_UI = null;
    /// <summary>
    /// Pet IDs of friends whose URL is non-null, in grid order; OnEnable walks this order, so the
    /// earliest matching friend wins.
    /// </summary>
    private List<int> IDList;
    private void OnDestroy()
    {
        UI_SelectStage = null;
        DisbaleObj0 = null;
        DisbaleObj1 = null;
        Compose_UI = null;
        FriendUnit = null;
    }
	private void Awake () 
	{        
        GetFriendData();        
        // OnEnable dereferences Compose_UI, so it must be found here among this object's children.
        Compose_UI = GetComponentInChildren<ComposeUnit>();
	}
    
    private void GetFriendData()
    {
        // Called before FriendPetDataList is read below.
        PetTeamManager.instance.GetFriendPetData();
        FriendPetData petData;
        IDList = new List<int>();
        Transform obj = this.transform.GetComponentInChildren<UIGrid>().transform;
        Friend_Unit friend;
        GameObject tempFriendUnit;
        for (int i = 0; i < PetTeamManager.instance.FriendPetDataList.Count; ++i)
        {
            petData = PetTeamManager.instance.FriendPetDataList[i];
            if (null != petData.URL)
            {
                // 是第一個的話,使用資源管理器裡面的，不是的化，克隆
                if (0 == i)
                {
                    tempFriendUnit = FriendUnit;
                }
                else
                {
                    tempFriendUnit = Instantiate(FriendUnit) as GameObject;
                    // Only the template entry keeps its TipStep component.
                    DestroyImmediate(tempFriendUnit.GetComponent<TipStep>());
                    tempFriendUnit.name = "Child_SelectFriend" + i.ToString();
                    tempFriendUnit.transform.parent = obj;
                    tempFriendUnit.transform.localScale = new Vector3(1, 1, 1);
                }
                friend = tempFriendUnit.GetComponent<Friend_Unit>();
                // Indices are 1-based: the friend at list position 2 gets index 3.
                friend.SetIndex(i + 1);
                friend.SetFriendPic(petData.URL);
                friend.SetFriendName(petData.Name);//好友昵称
                friend.SetPetInfo(petData.ID,petData.LV);//好友的宠物ID和LVID
                friend.setEquip(petData.petEquip);
                friend.IsFriend(petData.State);
                friend.setElement(petData.petElementInfo);
                IDList.Add(petData.ID);                                
            }
            // Reposition runs once per loop pass, including passes whose entry was skipped.
            obj.GetComponent<UIGrid>().Reposition();
        }
    }
    void OnDisable()
    { 
        gameObject.SetActive(false);
    }
    void OnEnable()
    {                
            if (null == DisbaleObj0)
            {
                DisbaleObj0 = transform.parent.FindChild("UI_SelectTask_Activity").gameObject;
            }
            if (null != DisbaleObj0)
            {
                DisbaleObj0.SetActive(false);
            }
            if (null == DisbaleObj1)
            {
                DisbaleObj1 = transform.parent.FindChild("UI_SelectTask_Cyo").gameObject;
            }
            if (null != DisbaleObj1)
            {
                DisbaleObj1.SetActive(false);
            }
        string tempstr = Config.instance().Get("TeamCompose");
        // An empty or "0" setting skips the compose check and leaves Compose_UI as it was.
        if (tempstr == string.Empty || tempstr == "0")
        {
            return;
        }
        List<int> petList = new List<int>(Const.Pet_In_Team_Number);
        // 点击战斗按钮时检查是否符合合体要求 不符合合体要求则关闭界面
        foreach (int petInTeamIndex in PetTeamManager.instance.TeamList[Singleton<PlayerInfo>.instance().TeamID].PetIndexList)
        {
            // A 0 in the team's pet index list is treated as an empty slot, which disables
            // composing.
            if(petInTeamIndex == 0)
            {
                Compose_UI.ID = -1;
                Compose_UI.transform.parent.gameObject.SetActive(false);
                return;
            }
            petList.Add(EntityManager.Instance.PetTable.ReadField_AsInt("Pet_Type", PetTeamManager.instance.PetDict[petInTeamIndex].ID));
        }
        petList.Sort();
        // Only the three lowest types form the key; for example, types 5, 2 and 7 give "2_5_7_",
        // and a friend's pet type is then appended.
        string str = petList[0].ToString() + "_" + petList[1].ToString() + "_" + petList[2].ToString() + "_";

        foreach (int i in IDList)
        {
            string petType = str + EntityManager.Instance.PetTable.ReadField_AsString("Pet_Type",i);
            if (PetTeamManager.instance.TeamSetData.ContainsKey(petType))
            {
                Compose_UI.ID = PetTeamManager.instance.TeamSetData[petType];
                Compose_UI.transform.parent.gameObject.SetActive(true);
                return;
            }
        }
        // No friend's pet type completed a known combination.
        Compose_UI.ID = -1;
        Compose_UI.transform.parent.gameObject.SetActive(false);
    }
}
