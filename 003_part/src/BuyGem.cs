/*
 * Asks the player to confirm trading GemNumber gems for game money. The money amount comes from
 * Const.listGemToMoney, and the prompt is tagged "BuyGameMoney" along with the gem count for
 * whoever handles the choice result.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyGem : MonoBehaviour {

	public int GemNumber = 1;

    /// <summary>
    /// Each entry is "gem:money", so "10:5000" maps 10 gems to 5000 money. A repeated gem count
    /// keeps the last entry.
    /// </summary>
    private Dictionary<int, int> _GetGemToMoney() 
    {
        Dictionary<int, int> dGemToMoney = new Dictionary<int, int>();
        for (int i = 0; i < Const.listGemToMoney.Count; i++) {
            string[] strInfo = StringUtility.instance().Split(Const.listGemToMoney[i], ":");
            int iGem_ = System.Convert.ToInt32(strInfo[0]);
            int iMoney_ = System.Convert.ToInt32(strInfo[1]);
            dGemToMoney[iGem_] = iMoney_;
        }
        return dGemToMoney;
    }

    public void OnClick() 
    {
        print("[BuyGem] OnClick");
		// GemNumber must appear as a gem count in the table, or the dictionary lookup throws.
		string strMsg_ = string.Format("確定花費{0}靈石購買遊戲幣x{1}?!", GemNumber, _GetGemToMoney()[GemNumber]);
		Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg_Choice, strMsg_, "BuyGameMoney", GemNumber);
    }


}
