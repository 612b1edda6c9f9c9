/*
 * Shows the items an exchange needs by reusing child objects as a pool, and reports whether the
 * player holds enough of each item. UpdateList fills or creates one child per needed item, hides
 * the leftover children and repositions the grid; with no ID it only hides every child.
 * ExchangeAni then sends copies of the active children toward a target point one after another,
 * and it relies on active children coming before hidden ones.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ItemChangeSourceList : UnityEngine.MonoBehaviour
{
    public GameObject ItemUnit;
    public Transform Root;

    void OnDestroy()
    {
        ItemUnit = null;
        Root = null;
    }

    /// <summary>
    /// Returns true only if every needed item is held at least NeedNumber times. With the default
    /// -1, or an empty need list, nothing is checked and the result is true. For example, needing 3
    /// of an item while holding 2 gives false.
    /// </summary>
    public bool UpdateList(int SourceID = -1)
    {
        int i = 0;
        bool IsFullfill = true;

        if (SourceID != -1)
        {
            foreach (SimpleItemInfo T in Singleton<ExchangeMgr>.instance().GetExchangeData(SourceID).NeedItemList)
            {
                GameObject Itemobj;
                // An existing child at index i is reused before a new one is created, so repeated
                // calls don't grow the list.
                if (i < this.transform.GetChildCount())
                {
                    Itemobj = this.transform.GetChild(i).gameObject;
                    Itemobj.SetActive(true);   
                }
                else
                {
                    Itemobj = Object.Instantiate(ItemUnit) as GameObject;
                    Itemobj.transform.parent = this.transform;
                    UIPanel panel = Itemobj.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        Object.DestroyImmediate(panel);
                    }
                    Itemobj.transform.localScale = new Vector3(1, 1, 1);
                    Itemobj.transform.localPosition = new Vector3(0, 0, -80);
                }
                
                ItemIconUnit IIU = Itemobj.GetComponentInChildren<ItemIconUnit>();
                if (IIU != null)
                {
                    IIU.EnablePetProfession = false;
                    IIU.ItemID = T.ItemID;
                    IIU.ItemNum = T.NeedNumber;
                }

                // Once one item falls short, the check is skipped, but icons are still filled in
                // for the remaining items.
                if (IsFullfill == true)
                {
                    if (!PetTeamManager.instance.ItemNumberCount.ContainsKey(T.ItemID) ||
                        PetTeamManager.instance.ItemNumberCount[T.ItemID] < T.NeedNumber)
                    {
                        IsFullfill = false;
                    }
                }
                i++;
            }
        }

        // Here i counts the shown items, and every later child is hidden.
        for ( ; i < this.transform.GetChildCount(); i++)
        {
            this.transform.GetChild(i).gameObject.SetActive(false);
        }
        UIGrid G = this.GetComponent<UIGrid>();
        if (G != null)
        {
            G.Reposition();
        }

        return IsFullfill;
    }

    public void ExchangeAni(Vector3 To)
    {
        StartCoroutine(AniStart(To));
    }

    IEnumerator AniStart(Vector3 To)
    {
        for (int i = 0; i < this.transform.GetChildCount(); i++)
        {
            GameObject Org = this.transform.GetChild(i).gameObject;
            if (Org.activeSelf == false)
            {
                // Stops at the first hidden child, since UpdateList places the active children
                // first.
                break;
            }
            GameObject Copy = Object.Instantiate(Org) as GameObject;
            Object.DestroyImmediate(Copy.transform.FindChild("Lable_Num").gameObject);
            Copy.transform.parent = this.transform.parent.parent;
            Copy.transform.localScale = new Vector3(1, 1, 1);
            Copy.transform.localPosition = Org.transform.localPosition + this.transform.localPosition + this.transform.parent.localPosition;
            TweenPosition TP = Copy.GetComponent<TweenPosition>();
            TweenScale TS = Copy.GetComponent<TweenScale>();
            TweenAlpha TA = Copy.GetComponent<TweenAlpha>();
            TP.from = Copy.transform.localPosition;
            TP.to = To;
            Copy.SetActive(false);
            Copy.SetActive(true);
            // Each copy's tweens last 0.1 s longer per index. With a prefab duration of 0.5, the
            // third copy (i = 2) runs 0.7 s, and it destroys itself after that time.
            TA.duration = TS.duration = TP.duration += 0.1f * i;
            TP.enabled = TS.enabled = TA.enabled = true;

            Copy.AddComponent<Timer_SelfDestroy>();
            Copy.GetComponent<Timer_SelfDestroy>().DestroyCountDown(TP.duration);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
