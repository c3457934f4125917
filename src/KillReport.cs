/*
 * Fills a kill-feed row. The killer name is shown as given, and zone, zone-ball and drone kills
 * show "AI" as the killee.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class KillReport : MonoBehaviour {
	public Text killerName;
	public Text killeeName;

	public void SetContents(string killerName, string killeeName, KillType killType)
	{
		this.killerName.text = killerName;

		switch (killType)
		{
		case KillType.ZONE:
		case KillType.ZONE_BALL:
		case KillType.DRONE:
			this.killeeName.text = "AI";
			break;
		// Every other kill type shows the passed killee name.
		default:
			this.killeeName.text = killeeName;
			break;
		}
	}
}
