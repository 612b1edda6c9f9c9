/*
 * Clicking asks the Grid's UICenterOnGridChild to shift its centering by AddIndex.
 */
using UnityEngine;

public class Button_teamSlide : MonoBehaviour
{
    public GameObject Grid;
    public int AddIndex;
    void OnDestroy()
    {
        Grid = null;
    }

    void OnClick()
    {
        Grid.GetComponent<UICenterOnGridChild>().CenterShift(AddIndex);     
    }
}
