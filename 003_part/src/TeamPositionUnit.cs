using UnityEngine;

/// <summary>
/// One member ("Member<Index>") of the battle position page. Location is its place in the line,
/// 0 being the front; the member stands at x = Const.Pet_Position[Location], y = Const.Y_Position.
/// The player drags members sideways; PositionPage.UpdatePosition then orders the line by x, and
/// every member glides to the x of its new Location. Member 0 always stays first.
/// </summary>
public class TeamPositionUnit : MonoBehaviour
{
	public int Index;

	private int location;
	private bool Dragging = false;
	private bool Moving = false;

	/// <summary>
	/// Setting it lets the member glide to its place at Const.RepositionSpeed.
	/// </summary>
	public int Location
	{
		get { return location; }
		set
		{
			location = value;
			Moving = true;
		}
	}

	/// <summary>
	/// Places the member at once, without gliding.
	/// </summary>
	public void SetLocation(int iLocation_)
	{
		location = iLocation_;
		Moving = false;
		transform.localPosition = GetLocationPosition();
	}

	void OnPress(bool isDown)
	{
		if (Index == 0)
			return;

		Dragging = isDown;
		if (!isDown)
		{
			transform.parent.GetComponent<PositionPage>().UpdatePosition();
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (Index == 0 || !Dragging)
			return;

		transform.localPosition += new Vector3(delta.x, 0, 0);
		transform.parent.GetComponent<PositionPage>().UpdatePosition();
	}

	void Update()
	{
		if (Dragging || !Moving)
			return;

		Vector3 Target = GetLocationPosition();
		transform.localPosition = Vector3.Lerp(transform.localPosition, Target, Time.deltaTime * Const.RepositionSpeed);
		if (Vector3.Distance(transform.localPosition, Target) < 1.0f)
		{
			transform.localPosition = Target;
			Moving = false;
		}
	}

	Vector3 GetLocationPosition()
	{
		return new Vector3(Const.Pet_Position[location], Const.Y_Position, transform.localPosition.z);
	}
}
