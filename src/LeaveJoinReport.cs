/*
 * Shows one player's name in a leave/join report row.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class LeaveJoinReport : MonoBehaviour {
	public Text playerName;

	public void SetContents(string name)
	{
		this.playerName.text = name;
	}
}
