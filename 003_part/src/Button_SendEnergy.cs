/*
 * Clicking calls SendEnergy on the FriendRankUnit attached to this object's parent.
 */
using UnityEngine;

public class Button_SendEnergy : MonoBehaviour
{
void OnClick()
{
    this.transform.parent.GetComponent<FriendRankUnit>().SendEnergy();
}			
}
