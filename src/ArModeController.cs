using System.Collections;
using UnityEngine;

/// <summary>
/// Looks after the connection of an AR match and leaving AR mode. In AR mode the lobby's chat
/// messages are handed here: a lobby update for an AR game names the room to join.
/// </summary>
public partial class ArModeController : Singleton<ArModeController>
{
	/// <summary>
	/// Joins the room named by a lobby update for an AR game, unless already in a room. Messages
	/// that are not lobby updates are ignored.
	/// </summary>
	public void OnGetMessages(string channelName, string[] senders, object[] messages)
	{
		if (messages == null || PhotonNetwork.inRoom)
		{
			return;
		}
		for (int i = 0; i < messages.Length; ++i)
		{
			LobbyManager.LobbyUpdateMessage update = null;
			try
			{
				update = JsonUtility.FromJson<LobbyManager.LobbyUpdateMessage>(messages[i] as string);
			}
			catch
			{
				update = null;
			}
			if (update != null && update.gameType == GameType.AR && !string.IsNullOrEmpty(update.gameName))
			{
				Util.LogFormat("AR mode joining room {0}", update.gameName);
				PhotonNetwork.JoinRoom(update.gameName, null);
				return;
			}
		}
	}

	/// <summary>
	/// Leaves the AR match and AR mode: the room is left, the match cleaned up, the AR session
	/// stopped, and the start menu opened once the empty scene has loaded.
	/// </summary>
	public void QuitArMode()
	{
		ArMatchManager.freeze = false;
		if (MatchManager.Instance() != null)
		{
			MatchManager.Instance().CleanUp();
		}
		if (PhotonNetwork.inRoom)
		{
			PhotonNetwork.LeaveRoom();
		}
		GameController.arMode = false;
		if (ArSupportWrapper.Instance() != null)
		{
			ArSupportWrapper.Instance().StartSession(false);
		}
		Application.LoadLevel("Empty");
		CoroutineManager.instance.StartCoroutine(WaitThenOpenStartMenu());
	}

	private static IEnumerator WaitThenOpenStartMenu()
	{
		// Waits one frame so the scene load finishes before the menu opens.
		yield return null;
		if (MenuTransition.Instance() != null)
		{
			MenuTransition.Instance().DoTransition(MenuType.START);
		}
	}
}
