/*
 * One teammate row: Populate resets it to the living look, and Update switches it once to the dead
 * look and toggles a spectating marker.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class TeammateListEntry : MonoBehaviour
{
	private NetworkedPlayer teammate;
	private bool dead;
	private UnityEngine.Color deadColor;
	public Image icon;
	public GameObject spectatingIcon;
	public Text playerName;
	public GameObject number;
	public GameObject skullIcon;

	public void Populate(NetworkedPlayer teammate, Color iconColor, Color playerNameColor, Color deadColor)
	{
		this.teammate = teammate;
		dead = false;
		number.SetActive(true);
		skullIcon.SetActive(false);

		icon.color = iconColor;
		playerName.color = playerNameColor;
		playerName.text = teammate.name;
		this.deadColor = deadColor;
		Show();
	}

	void Update()
	{
		// The dead flag latches, so this runs once per Populate; a destroyed teammate counts as
		// dead, and nothing changes after the match ends.
		if (!dead && !MatchManager.Instance().GameHasEnded() && (teammate == null || teammate.isDead))
		{
			number.SetActive(false);
			skullIcon.SetActive(true);
			icon.color = Color.grey;
			playerName.color = deadColor;
			dead = true;
		}

		// Marker only for the observed teammate when it is not the local player and still alive;
		// the activeSelf checks avoid needless SetActive calls.
		if (teammate != null && teammate != NetworkedPlayer.myPlayer && teammate == NetworkedPlayer.observerPlayer && teammate.IsAlive())
		{
			if (!spectatingIcon.activeSelf)
				spectatingIcon.SetActive(true);
		}
		else
		{
			if (spectatingIcon.activeSelf)
				spectatingIcon.SetActive(false);
		}
	}

	public void Hide()
	{
		icon.gameObject.SetActive(false);
	}

	private void Show()
	{
		icon.gameObject.SetActive(true);
	}
}
