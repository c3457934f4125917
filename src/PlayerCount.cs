/*
 * Shows the online player total and how many are in rooms, refreshed on enable or whenever Refresh
 * is called.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerCount : MonoBehaviour
{
    public Text text;

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        text.text = PhotonNetwork.countOfPlayers.ToString() + " Players Online (" + PhotonNetwork.countOfPlayersInRooms.ToString() + " In Battle)";
    }
}
