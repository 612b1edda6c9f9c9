/*
 * Callback signature that receives Unity objects keyed by string, plus an untyped user state
 * value.
 */
using System.Collections.Generic;

public delegate void PetPrefabLoadCompleted(Dictionary<string, UnityEngine.Object> PetDataMap, object userState);
