/*
 * A menu subclass that adds empty Start and Update to the inherited behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class MenuLevelSelectSP : Menu {
	private void Start() {

	}

	private void Update() {

	}
}
