/*
 * Draws two fixed help labels with automatic layout on every GUI pass.
 */
using UnityEngine;

public class GameGUI : MonoBehaviour
{
	void OnGUI() {
		GUILayout.Label("Use W,A,S and D to control your sphere");
		GUILayout.Label("Warning: can go through walls");
	}
}
