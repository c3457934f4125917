/*
 * Shows one lobby as a row and joins it when Join is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class GameLobbyEntry : MonoBehaviour
{
	private string gameLobbyId;
	public Text text;

	public void Populate(LobbyManager.GameLobbyInfo gameLobbyInfo)
	{
		// For example, player "Host", id "ABCD", 2 of 4 gives "Host (ABCD 2/4)".
		this.text.text = string.Format("{0} ({1} {2}/{3})", new object[]
		{
			gameLobbyInfo.playerName,
			gameLobbyInfo.id,
			gameLobbyInfo.occupancy,
			gameLobbyInfo.capacity
		});
		this.gameLobbyId = gameLobbyInfo.id;
		base.gameObject.SetActive(true);
	}

	public void Join()
	{
		// A row that was never populated has no id and does nothing.
		if (!string.IsNullOrEmpty(this.gameLobbyId))
		{
			LobbyManager.Instance().TryGameLobby(this.gameLobbyId, true, GameType.COUNT);
		}
	}
}
