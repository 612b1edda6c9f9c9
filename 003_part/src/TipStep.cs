using UnityEngine;

/// <summary>
/// Marks a UI object as the target of tutorial steps: Step and Step2 are the TeachProcess step
/// numbers at which this object is the one to tap.
/// </summary>
public class TipStep : MonoBehaviour
{
	public int Step;
	public int Step2;
}
