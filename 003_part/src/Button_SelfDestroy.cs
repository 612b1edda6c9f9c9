/*
 * On click, forwards the click to Target if one is set, then detaches this object and destroys it
 * at once.
 */
using UnityEngine;

public class Button_SelfDestroy : MonoBehaviour
{
  public GameObject Target;

  void OnDestroy() {
    Target = null;
  }

    void OnClick()
    {
        if (Target != null)
        {
            Target.SendMessage("OnClick");
        }
        this.transform.parent = null;
        DestroyImmediate(gameObject);
     }			
}
