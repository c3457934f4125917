/*
 * Hides its GameObject as soon as it wakes, so it starts inactive.
 */
using UnityEngine;

public class ArButton : MonoBehaviour {
    void Awake() {
        gameObject.SetActive( false );
    }
}
