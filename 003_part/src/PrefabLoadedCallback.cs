/*
 * Callback signature that receives a single GameObject, with no return value.
 */
using UnityEngine;

public delegate void PrefabLoadedCallback(GameObject go);
