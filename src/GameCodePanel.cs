/*
 * Edits a game code in an input field, forcing upper case and showing the button cover while the
 * text is not a valid short id; Join hands the text to the lobby manager.
 */
using System;
using UnityEngine;

public partial class GameCodePanel : MonoBehaviour
{
	public UnityEngine.UI.InputField input;
	public GameObject buttonCover;

	public void OnValueChanged(string gameCode)
	{
		string text = gameCode.ToUpper();
		if (!string.Equals(gameCode, text))
		{
			this.input.text = text;
			return;
		}
		this.buttonCover.SetActive(!Util.IsValidShortId(gameCode));
	}

	public void OnEndEdit(string gameCode)
	{
		this.buttonCover.SetActive(!Util.IsValidShortId(gameCode));
	}

	private void OnEnable()
	{
		// Prefills the field from the clipboard only when it already holds a valid code.
		if (Util.IsValidShortId(UniClipboard.GetText()))
		{
			this.input.text = UniClipboard.GetText();
		}
	}

	public void Join()
	{
		LobbyManager.Instance().TryGameLobby(this.input.text, true, GameType.COUNT);
	}

	public void Paste()
	{
		if (Util.IsValidShortId(UniClipboard.GetText()))
		{
			this.input.text = UniClipboard.GetText();
		}
	}
}
