using UnityEngine;

/// <summary>
/// Centres one child of this UIGrid in the UIDraggablePanel above it (the team pages). Each child
/// carries CenterChildIndex, whose getCenterPos is the panel position that centres it; the panel
/// glides there. Centring a team page makes it the team in use (TeamGrid.setProcessingTeamIndex).
/// </summary>
public class UICenterOnGridChild : MonoBehaviour
{
	public float springStrength = 8f;

	private Vector3 Target;
	private bool Moving = false;

	/// <summary>
	/// Moves by add pages from the page now centred; the first and last pages are the limits.
	/// </summary>
	public void CenterShift(int add)
	{
		CenterChildIndex Current = GetNearestChild();
		if (Current == null)
			return;

		int Min = int.MaxValue;
		int Max = int.MinValue;
		foreach (CenterChildIndex Child in GetComponentsInChildren<CenterChildIndex>())
		{
			Min = Mathf.Min(Min, Child.Index);
			Max = Mathf.Max(Max, Child.Index);
		}
		SetCenter(Mathf.Min(Mathf.Max(Current.Index + add, Min), Max));
	}

	/// <summary>
	/// Centres the child whose CenterChildIndex.Index is index.
	/// </summary>
	public void SetCenter(int index)
	{
		foreach (CenterChildIndex Child in GetComponentsInChildren<CenterChildIndex>())
		{
			if (Child.Index != index)
				continue;

			Vector3 CenterPos = Child.getCenterPos();
			Target = new Vector3(CenterPos.x, CenterPos.y, transform.parent.localPosition.z);
			Moving = true;

			TeamGrid Team = Child.GetComponent<TeamGrid>();
			if (Team != null)
			{
				Team.setProcessingTeamIndex();
			}
			return;
		}
	}

	void Update()
	{
		if (!Moving)
			return;

		Transform Panel = transform.parent;
		Vector3 NewPos = Vector3.Lerp(Panel.localPosition, Target, Time.deltaTime * springStrength);
		if (Vector3.Distance(NewPos, Target) < 0.5f)
		{
			NewPos = Target;
			Moving = false;
		}
		MovePanel(NewPos);
	}

	/// <summary>
	/// The child centred now, or the one the panel is on its way to.
	/// </summary>
	CenterChildIndex GetNearestChild()
	{
		Vector3 PanelPos = Moving ? Target : transform.parent.localPosition;
		CenterChildIndex Nearest = null;
		float MinDist = float.MaxValue;
		foreach (CenterChildIndex Child in GetComponentsInChildren<CenterChildIndex>())
		{
			Vector3 CenterPos = Child.getCenterPos();
			float Dist = Mathf.Abs(CenterPos.x - PanelPos.x) + Mathf.Abs(CenterPos.y - PanelPos.y);
			if (Dist < MinDist)
			{
				MinDist = Dist;
				Nearest = Child;
			}
		}
		return Nearest;
	}

	void MovePanel(Vector3 NewPos)
	{
		MovePanel(transform.parent, NewPos);
	}

	/// <summary>
	/// Moves the panel and shifts its clip area the other way, so the window stays in place.
	/// </summary>
	public static void MovePanel(Transform Panel, Vector3 NewPos)
	{
		Vector3 Offset = NewPos - Panel.localPosition;
		Panel.localPosition = NewPos;
		UIPanel PanelUI = Panel.GetComponent<UIPanel>();
		if (PanelUI != null)
		{
			Vector4 Clip = PanelUI.clipRange;
			Clip.x -= Offset.x;
			Clip.y -= Offset.y;
			PanelUI.clipRange = Clip;
		}
	}
}
