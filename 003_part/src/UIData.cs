/*
 * Holds pointer position and rotation, tip text and position, a delay and a list of UI names for
 * one display.
 */
using UnityEngine;
using System.Collections.Generic;

internal class UIData 
{
    public Vector3 CameraPosition;
    public Vector3 PointerPosition;
    public Vector3 TipPosition;
    public Vector3 PointerRotation;
    public float Size;
    public string TipText;
    public float DelayTime;
    public List<string> UINameList;
    /// <summary>
    /// Every argument is optional: the pointer's Z defaults to -500, and all other numbers default
    /// to 0.
    /// </summary>
    public UIData(float DTime = 0, float PX = 0, float PY = 0, float PZ = -500, float RX = 0, float RY = 0, float RZ = 0, float TX = 0, float TY = 0, float TZ = 0, string Tip = "", List<string> UIName = null)
    {
        PointerPosition = new Vector3(PX, PY, PZ);
        PointerRotation = new Vector3(RX, RY, RZ);
        TipText = Tip;
        TipPosition = new Vector3(TX, TY, TZ);
        DelayTime = DTime;
        UINameList = UIName;
    }
};
