/*
 * Pairs a GameObject with a name and two destroy-related settings, a bool flag and a float offset.
 * One constructor sets all four.
 */
using UnityEngine;

public struct NotisfyRecord
{
    public GameObject gameObject;
    public string notisfyName;
    public bool destroyWhenArrived;
    public float destroyTimeOffset;

    public NotisfyRecord(GameObject go, string name, bool isToDestroy, float destroyTimeGap)
    {
        gameObject = go;
        notisfyName = name;
        destroyWhenArrived = isToDestroy;
        destroyTimeOffset = destroyTimeGap;
    }
}
