using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Centres one cell of the vertical single-line list (SingleLineList's UIGrid) in the
/// UIDraggablePanel above it: the cell at local y is centred when the panel is at y = -y. The cells
/// are taken in their on-screen order (top to bottom), because SingleLineList moves recycled cells
/// from one end to the other.
/// </summary>
public class UISingleLineCenter : MonoBehaviour
{
	public float springStrength = 8f;

	private Vector3 Target;
	private bool Moving = false;

	/// <summary>
	/// Glides add cells down (add > 0) or up from the centred cell. Past either end it wraps round
	/// when cycle is set, otherwise it stops at the end.
	/// </summary>
	public void CenterShift(int add, bool cycle)
	{
		List<Transform> Cells = GetCells();
		if (Cells.Count == 0)
			return;

		int Index = Cells.IndexOf(GetNearestCell(Cells)) + add;
		if (cycle)
		{
			Index = ((Index % Cells.Count) + Cells.Count) % Cells.Count;
		}
		else
		{
			Index = Mathf.Min(Mathf.Max(Index, 0), Cells.Count - 1);
		}

		Target = GetCenterPos(Cells[Index]);
		Moving = true;
	}

	/// <summary>
	/// Centres child index at once; -1 centres the cell nearest the centre.
	/// </summary>
	public void MoveDirect(int index)
	{
		Transform Cell;
		if (index < 0)
		{
			List<Transform> Cells = GetCells();
			if (Cells.Count == 0)
				return;
			Cell = GetNearestCell(Cells);
		}
		else
		{
			Cell = transform.GetChild(index);
		}

		Moving = false;
		MovePanel(GetCenterPos(Cell));
	}

	void Update()
	{
		if (!Moving)
			return;

		Vector3 NewPos = Vector3.Lerp(transform.parent.localPosition, Target, Time.deltaTime * springStrength);
		if (Vector3.Distance(NewPos, Target) < 0.5f)
		{
			NewPos = Target;
			Moving = false;
		}
		MovePanel(NewPos);
	}

	Vector3 GetCenterPos(Transform Cell)
	{
		Vector3 PanelPos = transform.parent.localPosition;
		return new Vector3(PanelPos.x, -Cell.localPosition.y, PanelPos.z);
	}

	/// <summary>
	/// The shown cells, top first.
	/// </summary>
	List<Transform> GetCells()
	{
		List<Transform> Cells = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform Child = transform.GetChild(i);
			if (Child.gameObject.activeSelf)
			{
				Cells.Add(Child);
			}
		}
		Cells.Sort(delegate (Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); });
		return Cells;
	}

	/// <summary>
	/// The cell centred now, or the one the panel is on its way to.
	/// </summary>
	Transform GetNearestCell(List<Transform> Cells)
	{
		float PanelY = Moving ? Target.y : transform.parent.localPosition.y;
		Transform Nearest = Cells[0];
		foreach (Transform Cell in Cells)
		{
			if (Mathf.Abs(Cell.localPosition.y + PanelY) < Mathf.Abs(Nearest.localPosition.y + PanelY))
			{
				Nearest = Cell;
			}
		}
		return Nearest;
	}

	/// <summary>
	/// Moves the panel the same way UICenterOnGridChild does.
	/// </summary>
	void MovePanel(Vector3 NewPos)
	{
		UICenterOnGridChild.MovePanel(transform.parent, NewPos);
	}
}
