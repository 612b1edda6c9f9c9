using UnityEngine;

/// <summary>
/// Holds no behaviour; ButtonObj is never assigned here.
/// </summary>
public class Button_ShowUsefulCompose : MonoBehaviour {
  private GameObject ButtonObj;
	// Use this for initialization
	void Awake () {
	}
}
