/*
 * Exposes a shared Index through a static instance, reset to 0 in Awake and cleared on destroy.
 */
using UnityEngine;

public class ProcessingPetIndex : MonoBehaviour {
    public int Index;
    public static ProcessingPetIndex instance;

    private void OnDestroy() {
        instance = null;
    }

    void Awake() {
        instance = this;
        Index = 0;
    }
}
