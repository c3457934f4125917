/*
 * Shows the Photon cloud region in the text field each time the object is enabled.
 */
using UnityEngine;

public partial class RegionText : MonoBehaviour
{
	public UnityEngine.UI.Text txt;

	private void OnEnable()
	{
		this.txt.text = PhotonNetwork.CloudRegion.ToString();
	}
}
