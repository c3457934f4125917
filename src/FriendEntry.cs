using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friends menu: the friend's name and whether the friend is online.
/// MenuFriends makes one from its prototype for each friend status.
/// </summary>
public class FriendEntry : MonoBehaviour
{
    public Text nameText;
    public GameObject onlineIndicator;

    private NetworkManagerTorrinex.FriendStatus friendStatus;

    public void Populate(NetworkManagerTorrinex.FriendStatus status)
    {
        friendStatus = status;

        if (nameText != null)
        {
            nameText.text = status.displayName;
        }

        if (onlineIndicator != null)
        {
            onlineIndicator.SetActive(status.isOnline);
        }
    }
}
