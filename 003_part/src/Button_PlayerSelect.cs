/*
 * Each button holds one sex value and listens for Player_Click. A click broadcasts the button's
 * value, and every listening button whose value differs turns gray. The matching one stores the
 * value in PlayerInfo and NewPlayerInfo, and the clicked button then turns itself white.
 */
using UnityEngine;

public class Button_PlayerSelect : MonoBehaviour
{
    public int sex;
    void Awake()
    {
        Singleton<EventSystemMgr>.instance().RegisterEvent("Player_Click", SelectedSexChange);
        // Starts with sex 1 chosen, so the button holding 1 writes it and the others gray out.
        SelectedSexChange(1);
    }

    void SelectedSexChange(string EventName, object[] args)
    {
        // The event's first argument must be a boxed int, or the cast throws.
        SelectedSexChange((int)args[0]);
    }

    void SelectedSexChange(int SelectedSex)
    {
        if (SelectedSex != sex)
        {
            SetDisable();
        }
        else
        {
            Singleton<PlayerInfo>.instance().PlayerSex = sex;
            NewPlayerInfo.instance.PlayerSex = sex;
        }
    }

    void OnClick()
    {
        Singleton<EventSystemMgr>.instance().OnEvent("Player_Click", sex);
        SetEnable();
    }

    void SetEnable()
    {
        transform.FindChild("Sprite_Player").GetComponent<UISprite>().color = Color.white;
        transform.FindChild("BackGround").GetComponent<UISprite>().color = Color.white;
        transform.FindChild("BackGround02").GetComponent<UISprite>().color = Color.white;
    }

    void SetDisable()
    {
        transform.FindChild("Sprite_Player").GetComponent<UISprite>().color = Color.gray;
        transform.FindChild("BackGround").GetComponent<UISprite>().color = Color.gray;
        transform.FindChild("BackGround02").GetComponent<UISprite>().color = Color.gray;
    }

    void SetAlpha(float Alpha)
    {
        transform.FindChild("Sprite_Player").GetComponent<UISprite>().alpha = Alpha;
    }
}
