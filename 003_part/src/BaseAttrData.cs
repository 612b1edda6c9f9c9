/*
 * Keeps one shared table that maps long attribute names to short codes. The private constructor
 * builds it once, and the Singleton base hands the same instance to every caller. Callers read one
 * code per property or take the whole list of codes.
 */
using UnityEngine;
using System.Collections.Generic;


public class BaseAttrData : Singleton<BaseAttrData>
{
    Dictionary<string, string> BaseAttrMap = null;
    List<string> BaseAttrList = null;
    // Use this for initialization
    private BaseAttrData()
    {

        // Each long name is added once, because a repeated Add with the same key throws. A new
        // attribute needs a new entry here and a matching property below.
        BaseAttrMap = new Dictionary<string, string>();
        BaseAttrMap.Add("Attack", "ATK");
        BaseAttrMap.Add("Defense", "DEF");
        BaseAttrMap.Add("ProtectPower", "SP");
        BaseAttrMap.Add("KillBrokenCount", "KB");
        BaseAttrMap.Add("DamageAbsorb", "DA");
        BaseAttrMap.Add("HP", "HP");
        BaseAttrMap.Add("Crit", "Crit");
        BaseAttrMap.Add("Resist_Crit", "Resist_Crit");
        BaseAttrMap.Add("Heal", "Heal");
        // The codes are copied after every entry is added, so the list holds the map's values, not
        // its keys.
        BaseAttrList = new List<string>(BaseAttrMap.Values);
    }

    /// <summary>
    /// Each property reads through the indexer, so a key missing from the map throws
    /// KeyNotFoundException.
    /// </summary>
    public string Attack
    {
        get
        {
            return BaseAttrMap["Attack"];
        }
    }
    public string Defense
    {
        get
        {
            return BaseAttrMap["Defense"];
        }
    }
    public string ProtectPower
    {
        get
        {
            return BaseAttrMap["ProtectPower"];
        }
    }
    public string KillBrokenCount
    {
        get
        {
            return BaseAttrMap["KillBrokenCount"];
        }
    }
    public string DamageAbsorb
    {
        get
        {
            return BaseAttrMap["DamageAbsorb"];
        }
    }

    public string HP
    {
        get
        {
            return BaseAttrMap["HP"];
        }
    }

    public string Crit
    {
        get
        {
            return BaseAttrMap["Crit"];
        }
    }
    public string Resist_Crit
    {
        get
        {
            return BaseAttrMap["Resist_Crit"];
        }
    }
    public string Heal
    {
        get
        {
            return BaseAttrMap["Heal"];
        }
    }

    /// <summary>
    /// Returns the same list object on every call, so a caller that changes it changes it for every
    /// later caller.
    /// </summary>
    public List<string> getAllAttrKey()
    {
        return BaseAttrList;
    }
}
