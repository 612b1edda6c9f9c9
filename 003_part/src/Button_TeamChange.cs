/*
 * Holds an integer step value for a team-change button; its click handler performs no action.
 */
using UnityEngine;

public class Button_TeamChange : MonoBehaviour
{
  public int AddValue;

  void OnClick()
  {
    
  }
}
