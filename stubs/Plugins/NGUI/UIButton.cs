// Stand-in for NGUI 2's UIButton: marks a clickable object (the game only holds references to it).
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
