/// <summary>
/// On click, tells the linked target list to show entries of Type.
/// </summary>
public class Button_ITType : UnityEngine.MonoBehaviour
{
    public int Type;
    public ItemChangeTargetList List;

    void OnDestroy()
    {
        List = null;
    }

    void OnClick()
    {
        List.UpdateList(Type);
    }

}
