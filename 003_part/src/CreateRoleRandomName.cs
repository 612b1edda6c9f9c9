/*
 * Fills the role-creation name field with a name picked at random from the keys of the
 * RandomPlayerName table. RandomNameMgr builds the list once, and CreateRoleRandomName asks it
 * again each time it is enabled or clicked.
 */
using System.Collections.Generic;
using UnityEngine;

// for 随机角色名称 在角色创建界面使用
public class RandomNameMgr : Singleton<RandomNameMgr>
{
    public List<string> m_listRandomName = null;

    private RandomNameMgr()
    {
        // If the table fails to load, the list is empty rather than null.
        CStaticTableEx tableRandom = StaticTableExMgr.LoadTable("RandomPlayerName");
        if( null != tableRandom )
        {
            m_listRandomName = tableRandom.GetKeys();
        }
        else
        {
            m_listRandomName = new List<string>();
        }
    }


    /// <summary>
    /// Static, so every call shares one random sequence.
    /// </summary>
    private static System.Random m_Random = new System.Random();
    public string GetRandomName()
    {
        // Next(Count) returns 0 to Count-1, so any entry can be picked.
        int nIndex = m_Random.Next(m_listRandomName.Count);
        return m_listRandomName[nIndex];
    }
}

public class CreateRoleRandomName : MonoBehaviour {

    public GameObject TextInput;

    private void SetRandomName()
    {
        if( null == TextInput )
        {
            return;
        }

        // Guards against an empty list before GetRandomName indexes into it.
        if(Singleton<RandomNameMgr>.instance().m_listRandomName == null
            || Singleton<RandomNameMgr>.instance().m_listRandomName.Count == 0)
        {
            return;
        }

        UILabel label = TextInput.GetComponent<UILabel>();
        label.text = Singleton<RandomNameMgr>.instance().GetRandomName();
    }

    void OnEnable()
    {
        SetRandomName();
    }

    void OnClick()
    {
        SetRandomName();
    }
}
