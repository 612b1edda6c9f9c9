using UnityEngine;

public class OnHoverSuperSkillBtn : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    void OnHover(bool isOver)
    {
    }
}
