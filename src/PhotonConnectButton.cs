/*
 * Restarts the Photon connection on click and shows a connecting prompt. Reaching the master
 * server or joining a lobby hides both that prompt and the connectivity prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public partial class PhotonConnectButton : PunBehaviour
{
	public GameObject connectivityPrompt;
	public GameObject connectingPrompt;

	public void OnClick()
    {
        NetworkManagerTorrinex.Instance().Disconnect();
        NetworkManagerTorrinex.Instance().Connect();
        connectingPrompt.SetActive(true);
    }

    public override void OnConnectedToMaster()
    {
        connectivityPrompt.SetActive(false);
        connectingPrompt.SetActive(false);
    }

    public override void OnJoinedLobby()
    {
        connectivityPrompt.SetActive(false);
        connectingPrompt.SetActive(false);
    }
}
