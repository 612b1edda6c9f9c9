/// <summary>
/// On click, a non-empty Msg is shown as a system message and nothing else happens; an empty Msg
/// opens the loading UI and requests the exchange for ID.
/// </summary>
public class Button_ExchangeStart : UnityEngine.MonoBehaviour
{
    public int ID;
    public string Msg = string.Empty;
    
    void OnClick()
    {
        if (Msg != string.Empty)
        {
            Singleton<EventSystemMgr>.instance().OnEvent(Const.m_strEvent_Open_SystemMsg, new object[] { Msg });
            return;
        }
        Singleton<LoadingMgr>.instance().OpenLoadingUINow();
        Singleton<PataponNetwork>.instance().Shop_ExchangeItem(ID);
    }
	

}
