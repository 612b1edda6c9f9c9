/*
 * Mirrors UsefulComposeMgr's shared show flag on the GoGoIcon checkmark. OnEnable syncs the icon,
 * and a click flips the flag; each SetGoGoIcon call raises Show_Useful_Compose so listeners
 * refresh.
 */
using UnityEngine;

public class ShowUseFulCompose : MonoBehaviour
{
    public GameObject GoGoIcon;
    /// <summary>
	/// Awake this instance.
	/// </summary>
    void Awake()
    {
    }

	void Start () {
	
	}
    void OnDestroy()
    {
        GoGoIcon = null;
    }

    void OnEnable()
    {
        SetGoGoIcon(Singleton<UsefulComposeMgr>.instance().m_bShowUsefulFlag);
    }
    //滑鼠事件，用來改變ＵＩ顯示與否
    void OnClick()
    {
        // The flag lives on the singleton, so it keeps its value while this object is disabled.
        Singleton<UsefulComposeMgr>.instance().m_bShowUsefulFlag = !Singleton<UsefulComposeMgr>.instance().m_bShowUsefulFlag;
        SetGoGoIcon(Singleton<UsefulComposeMgr>.instance().m_bShowUsefulFlag);
    }
    private void RegisterEvent()
    {
    }
   
    /// <summary>
    /// 切換勾勾ＩＣＯＮ
    /// </summary>
    /// <param name="bFlag_"></param>
    private void SetGoGoIcon(bool bFlag_)
    {
        GoGoIcon.SetActive(bFlag_);
        //需要刷新可合成物件
        Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Show_Useful_Compose);
    }
}
