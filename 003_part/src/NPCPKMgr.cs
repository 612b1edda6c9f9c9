/// <summary>
/// NPC PKMgr.
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NPCPKMgr : MonoBehaviour {

    /// <summary>
    /// The instance getter first looks for an existing component in the scene and creates a new
    /// __NPCPKMgr__ object only when none is found.
    /// </summary>
    private static NPCPKMgr _instance;
    public NPCPKMgr()
    {

    }
    public static NPCPKMgr instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (NPCPKMgr)FindObjectOfType(typeof(NPCPKMgr));
                if (_instance != null)
                    return _instance;

                GameObject game = new GameObject("__NPCPKMgr__");
                _instance = game.AddComponent<NPCPKMgr>();
            }
            return _instance;
        }
    }

    void Start()
    {
        // Starts the loop that empties lHitID every 1.5 seconds, which limits how often one pet
        // can add gas.
        StartCoroutine("ClearHitID");
    }

    void Awake()
    {
    }


    void Update()
    {
    }


    #region Npc血量系统
    int mPK_HP = 1;
    int mPK_MaxHP = 1;
    /// <summary>
    /// Per-ID HP values. Their sum is the pooled maximum, and their count divides the gas-shot
    /// chances in GetSkillType.
    /// </summary>
    Dictionary<int, int> NPC_Map_HP = new Dictionary<int, int>();


    public int HP
    {
        get { return mPK_HP; }
    }

    /// <summary>
    /// NPC HP
    /// </summary>
    public void InitNPCHP(int HPValue, int ID)
    {

        if (NPC_Map_HP.ContainsKey(ID))
        {
            NPC_Map_HP[ID] = HPValue;
        }
        else
        {
            NPC_Map_HP.Add(ID, HPValue);
        }
        // Current HP and maximum are both rebuilt as the sum of all stored values, so registering
        // an ID fully refills the pool; IDs with 300 and 200 give 500/500.
        mPK_HP = 0;
        mPK_MaxHP = 0;
        foreach (KeyValuePair<int, int> kvp in NPC_Map_HP)
        {

            mPK_HP += kvp.Value;
            mPK_MaxHP += kvp.Value;
        }
        showHP();
    }

    private void showHP()
    {
        if (mPK_HP <= 0) mPK_HP = 0;
        BattleUIObj.mInstance.plNpcBloodTxt.text = string.Format("{0}/{1}", mPK_HP, mPK_MaxHP);
        BattleUIObj.mInstance.PkNpcBloodBar.fillAmount = GetHpPer();
    }

    public void SetNPCHP(int HPValue, int ID)
    {
        if (NPC_Map_HP.ContainsKey(ID))
        {
            // Current HP grows only by the amount the new value exceeds the stored one. A lower
            // value shrinks the maximum but leaves current HP as it is, and an unknown ID stores
            // nothing.
            if (HPValue > NPC_Map_HP[ID])
            {
                mPK_HP += HPValue - NPC_Map_HP[ID];
            }
            NPC_Map_HP[ID] = HPValue;
        }
        mPK_MaxHP = 0;
        foreach (KeyValuePair<int, int> kvp in NPC_Map_HP)
        {
            mPK_MaxHP += kvp.Value;
        }
        showHP();
    }

    
    public void ChangeHP(int values)
    {
        // Changes are ignored once the battle is won. Gains are capped at the pooled maximum, and
        // losses are clamped to zero later in showHP.
        if (BattleInfoMgr.instance().IsWin == 1)
            return;
        mPK_HP += values;
        if (mPK_HP > mPK_MaxHP)
        {
            mPK_HP = mPK_MaxHP;
        }
        showHP();
    }




    public float GetHpPer()
    {
        return (float)mPK_HP / (float)mPK_MaxHP;
    }
    #endregion

    #region 怪物气功波炮系统
    Dictionary<string, int> SuperGasInfo = new Dictionary<string, int>() { { "Star", 0 }, { "Gas", 0 } };

    int SuperGasMax = 30;       //氣滿30单位
    int SuperGasStarMax = 3;

    private int SuperSkillCount;  //释放气功波计数 必须在范围内全部放光 才能再次放波

    /// <summary>
    ///加氣功波 参数为宠物的ID
    /// </summary>
    List<int> lHitID = new List<int>();
    public void AddSuperGas(int PetID)
    {
        // Each pet adds gas at most once until ClearHitID empties the list.
        if (lHitID.Contains(PetID))
        {
            return;
        }
        lHitID.Add(PetID);
        // Integer Random.Range excludes its upper bound, so this gives 2 to 4 increments.
        int TGas = Random.Range(2, 5);
        for (int i = 0; i < TGas; i++)
        {
            if (SuperGasInfo["Star"] == SuperGasStarMax)
            {
                return;
            }
            // A gas count that would reach 30 becomes one star instead, so each star takes 30
            // increments. Adding stops once 3 stars are held.
            if (SuperGasInfo["Gas"] + 1 == SuperGasMax)
            {
                SuperGasInfo["Star"]++;
                SuperGasInfo["Gas"] = 0;
            }
            else
            {
                SuperGasInfo["Gas"]++;
            }

        }
        ShowGas();
    }
    /// <summary>
    /// 获得技能类型
    /// </summary>
    /// <returns>0 为无技能 1为普通技能 2为气功波</returns>
    public int GetSkillType()
    {
        int SkillType = 0;

        // After a gas shot, the next NPC_Map_HP.Count - 1 calls return 2 without spending stars,
        // so one star yields Count type-2 results in a row.
        if (SuperSkillCount > 0)     //说明还有范围没轰炸
        {
			SuperSkillCount--;
			SkillType = 2;
            return SkillType;
        }

        if (SuperGasInfo["Star"] > 0)       //有气功炮
        {
            // The chance shrinks as NPCs are added, by integer division. With 3 NPCs and 2 stars,
            // GasLv is 30/3 = 10, and a TR of 0 to 99 succeeds for 11 of 100 values. Below 10%
            // pooled HP, 25 is added.
            int GasLv = 10 / NPC_Map_HP.Count;
            if (SuperGasInfo["Star"] == 2)
            {
                GasLv = 30 / NPC_Map_HP.Count;
            }
            else if (SuperGasInfo["Star"] == 3)
            {
                GasLv = 75 / NPC_Map_HP.Count;
            }
            int TR = Random.Range(0, 100);

            if (GetHpPer() < 0.1f)
            {
                GasLv += 25;
            }

            if (TR <= GasLv)
            {                
                SkillType = 2;
                SuperGasInfo["Star"]--;         //气弹-1
                SuperSkillCount = NPC_Map_HP.Count - 1;
                ShowGas();
            }
            else
            {
                // Holding stars but missing the roll gives a normal skill; with no stars the
                // result stays 0.
                SkillType = 1;
            }
        }
        return SkillType;
    }

    private void ShowGas()
    {
        // Fill is total gas over 90 units; for example, 1 star and 15 gas gives 45/90 = 0.5.
        BattleUIObj.mInstance.pkGasBar.fillAmount = (float)(SuperGasMax * SuperGasInfo["Star"] + SuperGasInfo["Gas"]) / (float)(SuperGasMax * SuperGasStarMax);
    }



    IEnumerator ClearHitID()
    {
        yield return new WaitForSeconds(1.5f);
        if(lHitID.Count>0)
            lHitID.Clear();
        // Restarts itself by name after every wait, so the clearing repeats for the object's
        // lifetime.
        StartCoroutine("ClearHitID");
    }
    #endregion
}
