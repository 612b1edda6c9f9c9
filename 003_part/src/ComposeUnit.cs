/*
 * Displays one compose entry as a selectable button with pet-type icons, a name and ability text.
 * Setting ID reads icons and pet types from ComposeTable, dims icons whose type the player lacks
 * and counts required pets per type. It also marks the entry as friend-based when the fourth slot
 * has an icon. Clicking broadcasts the ID so only matching units show a frame. Type or
 * useful-compose changes show or hide the parent and reposition the grid. The event handles are
 * cancelled on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ComposeUnit : MonoBehaviour {
  /// <summary>
  /// The ID setter sets this to true when slot four has an icon, and SetUnitShow shows the unit
  /// only when it equals ProcessingInfo.Compose_FriendType.
  /// </summary>
  public bool FriendCompose = false;
  /// <summary>
  /// Maps each pet type to the number of slots needing it and is rebuilt on each ID set; for
  /// example, types 2, 2 and 5 give {2:2, 5:1}.
  /// </summary>
  public Dictionary<int, int> RequireNum;
  public bool CloseWhenTypeChange = true;
  private UIGrid Grid;
  private List<UISprite> IconList;
  private UISprite Friend;
  private UISlicedSprite Frame_UI;
  /// <summary>
  /// A value of -1 means no ID has been assigned yet, which Awake checks before choosing the
  /// empty-button sprite.
  /// </summary>
  private int id = -1;
  /// <summary>
  /// These handles are returned by RegisterEvent and are what OnDestroy passes to CancelEvent.
  /// </summary>
  private int EventTypeChangeID = 0;
  private int EventUsefulComposeID = 0;
  private int EventComposeChangeID = 0;

  void Awake() {
    Transform Friend_Transform = transform.parent.FindChild("Friend");
    Transform Frame_Transform = transform.parent.FindChild("Frame");
    if (Friend_Transform != null) {
      Friend = Friend_Transform.GetComponent<UISprite>();
    }
    if (Frame_Transform != null) {
      Frame_UI = Frame_Transform.GetComponent<UISlicedSprite>();
      Frame_UI.enabled = false;
    }

    // Before any ID is set, buttons from atlas_ui01011 get the empty sprite.
    if (GetComponent<UISlicedSprite>().atlas.name == "atlas_ui01011" && id == -1) {
      GetComponent<UIImageButton>().normalSprite = GetComponent<UISlicedSprite>().spriteName = "Common_Partner_Button16";
    }

    RegisterEvent();
  }

  void OnDestroy() {
    Singleton<EventSystemMgr>.instance().CancelEvent(EventTypeChangeID);
    Singleton<EventSystemMgr>.instance().CancelEvent(EventUsefulComposeID);
    Singleton<EventSystemMgr>.instance().CancelEvent(EventComposeChangeID);
    if (IconList != null) {
      for (int i = 0; i < IconList.Count; i++) {
        IconList[i] = null;
      }
    }
    Friend = null;
    Frame_UI = null;
  }


  private void RegisterEvent() {
    EventTypeChangeID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_ComposeType_Change, ChangeType);
    EventUsefulComposeID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.m_strEvent_Show_Useful_Compose, SetUsefulCompose);
    EventComposeChangeID = Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Compose_Change, Compose_Change);
  }

  private void Compose_Change(string eventName, params object[] args) {
    if (Frame_UI == null) {
      return;
    }
    
    // Args[0] is the clicked unit's id; units whose id matches show their frame and all others
    // hide theirs.
    if (System.Convert.ToInt32(args[0]) == id) {
      Frame_UI.enabled = true;
    }else{
      Frame_UI.enabled = false;
    }
  }

  private void ChangeType(string eventName, params object[] args){
    if (this == null) {
      return;
    }
    SetUnitShow();
  }

  private void SetUnitShow() {
    // Units that opt out of hiding, and a unit whose id is 0, keep their current state.
    if (CloseWhenTypeChange == false || id == 0)
      return;

    // A matching friend type shows the unit, filtered by UsefulComposeMgr when its show-useful
    // flag is on; a mismatched type hides it.
    if (FriendCompose == ProcessingInfo.instance.Compose_FriendType) {
      if (Singleton<UsefulComposeMgr>.instance().m_bShowUsefulFlag) {
        gameObject.transform.parent.gameObject.SetActive(Singleton<UsefulComposeMgr>.instance().ChkIsUseful(id));
      } else {
        gameObject.transform.parent.gameObject.SetActive(true);
      }
    } else {
      gameObject.transform.parent.gameObject.SetActive(false);
    }
    if (this.transform.parent.parent == null) {
      return;
    }
    // The grid is taken from the grandparent on first use and repositioned after each show or
    // hide.
    if (Grid == null)
      Grid = transform.parent.parent.GetComponent<UIGrid>();

    if (Grid != null)
      Grid.Reposition();
  }

  private void SetUsefulCompose(string eventName, params object[] args){
    if (this == null) {
      return;
    }
    SetUnitShow();
  }

  public int ID {
    set {
      id = value;

      // Only atlas_ui01011 buttons switch sprites: positive IDs get the filled sprite and all
      // other IDs get the empty one.
      if (GetComponent<UISlicedSprite>().atlas.name == "atlas_ui01011") {
        string SpriteName;
		if (value > 0) {
		  UIImageButton Button = GetComponent<UIImageButton>();
          SpriteName = "Level_Main_Button13";
          GetComponent<UISlicedSprite>().spriteName = SpriteName;
          Button.normalSprite = SpriteName;
		} else {
		  UIImageButton Button = GetComponent<UIImageButton>();
          SpriteName = "Common_Partner_Button16";
          GetComponent<UISlicedSprite>().spriteName = SpriteName;
          Button.normalSprite = SpriteName;
		}
      }

      int PetType;
      string TempStr;

      // Icon sprites are gathered once, from the parent's children Icon0 upward, stopping at the
      // first missing name.
      if (IconList == null) {
        IconList = new List<UISprite>();

        //增加版面關聯圖片
        for (int i = 0; i < Const.Pet_In_UsedTeam_Number; i++) {
          Transform Temp = transform.parent.FindChild("Icon" + i.ToString());
          if (Temp == null) {
            break;
          }
          IconList.Add(Temp.GetComponent<UISprite>());
        }
      }

      RequireNum = new Dictionary<int, int>();
      //如果有需要顯示是否友情卡 就關閉
      if (Friend != null) {
        Friend.enabled = false;
      }

      for (int i = 0; i < Const.Pet_In_UsedTeam_Number; i++) {

        // Slot i reads column Icon(i+1), and an ID of 0 or less treats every slot as empty.
        if (id > 0) {
          TempStr = EntityManager.Instance.ComposeTable.ReadField_AsString("Icon" + (i + 1).ToString(), id);
        } else {
          TempStr = string.Empty;
        }

        if (TempStr != string.Empty) {
          PetType = EntityManager.Instance.ComposeTable.ReadField_AsInt("Pet_Type" + (i + 1).ToString(), id);

          //是否達到合體需求的圖示
          if (i < IconList.Count) {
            IconList[i].spriteName = TempStr;
            // An icon gets full alpha when PetTypeNum holds a nonzero count for its type, and half
            // alpha otherwise.
            if (PetTeamManager.instance.PetTypeNum.ContainsKey(PetType) == true && PetTeamManager.instance.PetTypeNum[PetType] != 0) {
              IconList[i].alpha = 1;
            } else {
              IconList[i].alpha = 0.5f;
            }
          }

          if (RequireNum.ContainsKey(PetType)) {
            ++RequireNum[PetType];
          } else {
            RequireNum.Add(PetType, 1);
          }

          //當需要顯示是否為友情的卡時 , 只有顯示屬性為 -1 的 ,且需要做為配置是否友情卡的依據 , 故需要轉換成目前是否為友情卡的狀態 TRUE
          if (i == 3) {
            // Slot index 3, the fourth slot, marks the entry as friend-based and shows the Friend
            // sprite if one exists.
            FriendCompose = true;

            if (Friend != null) {
              //如果是友情的卡 , 就開啟顯示
              Friend.enabled = true;
            }
          }
        } else {
          if (i < IconList.Count) {
            IconList[i].alpha = 0;
          }
        }
      }

      // The parent's Name and Common labels take the table's Name and Ability_Explain, or empty
      // text when the ID is not positive.
      if (id > 0) {
        transform.parent.FindChild("Name").GetComponent<UILabel>().text = EntityManager.Instance.ComposeTable.ReadField_AsString("Name", id);
        transform.parent.FindChild("Common").GetComponent<UILabel>().text = EntityManager.Instance.ComposeTable.ReadField_AsString("Ability_Explain", id);
      } else {
        transform.parent.FindChild("Name").GetComponent<UILabel>().text = string.Empty;
        transform.parent.FindChild("Common").GetComponent<UILabel>().text = string.Empty;
      }
    }
  }

  void OnClick() {
    Singleton<EventSystemMgr>.instance().OnEvent(Const.Event_Compose_Change, new object[]{id});
  }

  /// <summary>
  /// Recomputes icon alpha from the current PetTypeNum each time the unit is enabled, with a pet
  /// type of 0 making the icon invisible.
  /// </summary>
  void OnEnable() {
    if (IconList == null || id == 0) {
      return;
    }

    //每一次開啟刷新Iocn
    int PetType;

    for (int i = 0; i < IconList.Count; i++) {
      PetType = EntityManager.Instance.ComposeTable.ReadField_AsInt("Pet_Type" + (i + 1).ToString(), id);

      //是否達到合體需求的圖示
      if (PetTeamManager.instance.PetTypeNum.ContainsKey(PetType) == true && PetTeamManager.instance.PetTypeNum[PetType] != 0) {
        IconList[i].alpha = 1;
      } else if (PetType != 0) {
        IconList[i].alpha = 0.5f;
      } else {
        IconList[i].alpha = 0;
      }
    }
  }
}
