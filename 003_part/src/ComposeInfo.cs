/*
 * Shows the compose entry named by the compose-change event. Setting ID reads each slot's pet type
 * from ComposeTable and writes that type's sprite names down one icon column, one row per sprite.
 * It clones IconSet rows when needed and hides leftover icons and rows. It then repositions the
 * grid and fills the name and explanation labels; an ID of 0 hides the icon list and name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ComposeInfo : MonoBehaviour {
  private int id;

  private List<UISprite> IconList;
  private UISprite Friend_UI;
  public UILabel Name_UI;
  public UILabel Common_UI;
  public UILabel CommonTitle_UI;
  public GameObject IconSet;
  public Transform ComposeIconList;

  void Awake () {
    Singleton<EventSystemMgr>.instance().RegisterEvent(Const.Event_Compose_Change, ChangeID);
    ID = 0;
  }

  private void ChangeID(string eventName, params object[] args) {
    // Unity's null comparison catches a destroyed component, so events that arrive late are
    // ignored.
    if (this == null) {
      return;
    }
    ID = (int)args[0];
  }

  void OnDestroy() {
    Name_UI = null;
    Common_UI = null;
    IconList = null;
    Friend_UI = null;
    ComposeIconList = null;
    IconSet = null;
    ComposeIconList = null;
  }

  // 依照ID是否為0設定版面是否顯示
  private void SetVisible() {
    bool Show = (id != 0);

    ComposeIconList.gameObject.SetActive(Show);
    Name_UI.enabled = Show;
  }

  public int ID {
    get {
      return id;
    }
    set {
      int LastID = id;
      id = value;

      //若是ID變動 才設置版面
      if (LastID == 0 || value == 0) {
        // Visibility changes only when moving to or from 0: 0 to 5 shows, 5 to 0 hides, and 5 to 7
        // skips this call.
        SetVisible();
      }
      if (value <= 0) {
        return;
      }

      int PetType, MaxLine = 1;
      int i;
      UISprite Icon;
      Transform Line = null;

      // Column j takes the pet type of slot j+1; a type mapped to three sprite names fills column
      // j in rows 0, 1 and 2.
      for (int j = 0; j < Const.Pet_In_UsedTeam_Number; j++) {
        PetType = EntityManager.Instance.ComposeTable.ReadField_AsInt("Pet_Type" + (j + 1).ToString(), id);
        i = 0;

        if (PetTeamManager.instance.PetTypeSprit.ContainsKey(PetType) == true) {
          // Get sprite which is suitable and assign
          foreach (string SpriteResourceName in PetTeamManager.instance.PetTypeSprit[PetType]) {
            // 超過孩子數量，複製新的
            if (i >= ComposeIconList.GetChildCount() - 1) {
              // A new row is cloned once i reaches the child count minus one, and it is named
              // after its row index.
              GameObject Object = Instantiate(IconSet) as GameObject;
              // easy way 保留一個效能值
              DestroyImmediate(Object.GetComponent<UIPanel>());

              Object.transform.parent = ComposeIconList;
              Object.transform.localScale = new Vector3(1, 1, 1);
              Object.transform.localPosition = new Vector3(0, 0, 0);
              Line = Object.transform;

              Object.name = i.ToString();
            } else {
              Line = ComposeIconList.FindChild(i.ToString());
              Line.gameObject.SetActive(true);
            }

            Icon = Line.FindChild("Icon" + j.ToString()).GetComponent<UISprite>();
            Icon.spriteName = SpriteResourceName;
            Icon.enabled = true;

            // Column 3 also switches on the row's Friend sprite.
            if (j == 3) {
              Line.FindChild("Friend").GetComponent<UISprite>().enabled = true;
            }

            if (MaxLine < ++i) {
              MaxLine = i;
            }
          }
        }

        // Hides this column's icon in every later row that the type did not fill.
        for (; i < ComposeIconList.GetChildCount(); i++) {
          Line = ComposeIconList.FindChild(i.ToString());
          if (Line == null) {
            continue;
          }

          Icon = Line.FindChild("Icon" + j.ToString()).GetComponent<UISprite>();
          Icon.enabled = false;

          if (j == 3) {
            Line.FindChild("Friend").GetComponent<UISprite>().enabled = false;
          }
        }
      }

      //多一組common
      MaxLine++;

      //關閉用不到的line
      for (; MaxLine < ComposeIconList.GetChildCount(); MaxLine++) {
        // Rows from MaxLine onward, which is the widest column's row count plus one, are
        // deactivated unless named Common.
        GameObject Object = ComposeIconList.GetChild(MaxLine).gameObject;
        if (Object.name != "Common") { 
          Object.SetActive(false);
        }
      }

      ComposeIconList.GetComponent<UIGrid>().Reposition();
      Name_UI.text = EntityManager.Instance.ComposeTable.ReadField_AsString("Name", id);
      Common_UI.text = TxtColorMgr.TxTColorMap(EntityManager.Instance.ComposeTable.ReadField_AsString("Explain", id));
    }
  }
}
