using UnityEngine;

public partial class MissionsUI : MonoBehaviour {
	private float nextTimerUpdate;
	public MissionSlot[] missions = new MissionSlot[0];

	/// <summary>
	/// Slots are repopulated every time the menu opens, so anything that changed while it was
	/// closed is picked up.
	/// </summary>
	void OnEnable () {		// called anytime menu is opened
		for (int i = 0; i < missions.Length; i++) {
			missions[i].Populate(MissionsManager.Instance().GetActiveMission(missions[i].slot));
		}
	}

	void Update () {
	// only check for mission timers every quarter second
		if (Time.time > nextTimerUpdate) {
			for (int i = 0; i < missions.Length; i++) {
				missions[i].UpdateTimer();
			}
			
			// The next check is scheduled relative to now, so a slow frame delays later checks
			// instead of causing catch-up calls.
			nextTimerUpdate = Time.time + 0.25f;
		}
	}
}
