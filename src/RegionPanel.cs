/*
 * Keeps five check marks in step with the server region. On enable it shows the check for the
 * current region; ChangeRegion asks the network manager to switch regions before moving the check.
 */
using UnityEngine;

public partial class RegionPanel : MonoBehaviour
{
	public GameObject check_auto;
	public GameObject check_us;
	public GameObject check_eu;
	public GameObject check_asia;
	public GameObject check_sa;
	private void OnEnable()
	{
		this.SetRegion(NetworkManagerTorrinex.serverRegion);
	}

	public void ChangeRegion(int _region)
	{
		// The int from the UI event is cast straight to E_REGION; picking the current region again
		// only refreshes the checks.
		E_REGION region = (E_REGION)_region;
		if (region != NetworkManagerTorrinex.serverRegion)
		{
			NetworkManagerTorrinex.Instance().ChangeRegion(region);
		}
		this.SetRegion(region);
	}

	private void SetRegion(E_REGION region)
	{
		this.check_auto.SetActive(region == E_REGION.AUTO);
		this.check_us.SetActive(region == E_REGION.US);
		this.check_eu.SetActive(region == E_REGION.EU);
		this.check_asia.SetActive(region == E_REGION.ASIA);
		this.check_sa.SetActive(region == E_REGION.SA);
	}
}
