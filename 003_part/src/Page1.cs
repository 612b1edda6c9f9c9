using UnityEngine;

/// <summary>
/// First page of a pet flow (composite, evolution, friend choice). A click on a pet card stores the
/// pet in ProcessingInfo.PetUID and shows Box, the page's confirm box for that pet.
/// </summary>
public class Page1 : MonoBehaviour
{
	public GameObject Box;

	void OnDestroy()
	{
		Box = null;
	}

	public void ShowBox(bool Show)
	{
		Box.SetActive(Show);
	}
}
