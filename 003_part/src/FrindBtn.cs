using UnityEngine;

/// <summary>
/// Toggles an open flag on each click and reports the new state to the registered callback,
/// starting from closed.
/// </summary>
public class FrindBtn : MonoBehaviour
{

	// Use this for initialization

	void Start()
	{

	}

	// Update is called once per frame

	void Update()
	{
	}
	BtnDownCallBack _cb;
	bool isOpen;
	public void SetCallBack(BtnDownCallBack cb)
	{
		_cb = cb;
	}
	void OnClick()
	{
		isOpen = !isOpen;
		if (_cb != null) {
			_cb(isOpen);
		}
	}
}
