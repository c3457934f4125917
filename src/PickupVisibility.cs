/*
 * Passes Unity's renderer visibility callbacks to the isVisible flag of the parent WorldPickup,
 * which is found once in Awake; without a parent pickup the callbacks do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class PickupVisibility : MonoBehaviour {
    private WorldPickup parentPickup;


    void Awake() {
        parentPickup = GetComponentInParent<WorldPickup>();
    }

    void OnBecameVisible() {
        if(parentPickup != null) {
            parentPickup.isVisible = true;        
        }
    }

    void OnBecameInvisible() {
        if(parentPickup != null) {
            parentPickup.isVisible = false;        
        }
    }

    IEnumerator Debug() {
        // Tints this renderer's material red for two seconds, then sets it to white.
        GetComponent<MeshRenderer>().material.color = Color.red;
        yield return new WaitForSeconds(2f);
        GetComponent<MeshRenderer>().material.color = Color.white;
    }
}
