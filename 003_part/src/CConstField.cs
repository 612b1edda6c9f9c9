/*
 * Holds one constant as text and returns it unchanged or parsed as an int, giving -1 when parsing
 * fails.
 */
using UnityEngine;

public class CConstField
{
    public string m_ConstValue;
    public CConstField(string constvalue)
    {
        m_ConstValue = constvalue;
    }

    public int AsInt()
    {
        int iRet = 0;
        if (!int.TryParse(m_ConstValue, out iRet))
            return -1;

        return iRet;
    }

    public string AsString()
    {
        return m_ConstValue;
    }
}
