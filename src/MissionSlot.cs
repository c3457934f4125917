/*
 * Shows one mission slot in one of four panels, chosen by the mission's started, completed and
 * claimed flags: available, active, completed, or waiting once claimed. Populate picks the panel.
 * For a null or expired mission it asks MissionsManager for a replacement for this slot and
 * recurses with it. StartMission and ClaimReward change the mission and then call Populate again.
 * UpdateTimer refreshes the countdown and progress and repopulates when the mission expires or
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MissionSlot : MonoBehaviour {
	private MissionsManager.Mission mission;
	/// <summary>
	/// Identifies this slot to MissionsManager, and 3 + slot is passed as a position argument to
	/// the currency reward calls.
	/// </summary>
	public int slot;
	public UnityEngine.UI.Text[] goalTexts;
	private System.TimeSpan timeLeft;
	public UnityEngine.UI.Text[] rewardTexts;
	public GameObject[] gemIcons;
	public GameObject[] coinIcons;
	private string timerString;
	public GameObject waitingState;
	public GameObject availableState;
	public GameObject activeState;
	public GameObject completedState;
	public Text startReward;
	public Text progressText;
	public Image progressBar;
	public Text[] timerTexts;

	public void Populate (MissionsManager.Mission m) {
		mission = m;

		// If ReplaceMission returns null, the panels are left exactly as they were.
		if ((null == m) || m.TimeIsUp()) {		// expired or null
			MissionsManager.Mission _newMission = MissionsManager.Instance().ReplaceMission(slot);
			if (null != _newMission) {
				mission = _newMission;
				Populate(_newMission);
			}
		} else {
			if (!m.started) {
				waitingState.SetActive(false);
				availableState.SetActive(true);
				activeState.SetActive(false);
				completedState.SetActive(false);

				string _info = m.Stringify(true);

				foreach (Text t in goalTexts) {
					// Only active Text objects are filled in, and any TextScroller on them is
					// re-initialised so it resets and re-measures for the new text.
					if (t.IsActive()) {
						t.text = _info;

						if (null != t.GetComponent<TextScroller>())
							t.GetComponent<TextScroller>().Init();
					}
				}

				startReward.text = string.Format("+{0}", m.acceptValue);

			} else if (!m.IsCompleted()) {
				waitingState.SetActive(false);
				availableState.SetActive(false);
				activeState.SetActive(true);
				completedState.SetActive(false);

				string _info = m.Stringify(true);

				foreach (Text t in goalTexts) {
					if (t.IsActive()) {
						t.text = _info;

						if (null != t.GetComponent<TextScroller>())
							t.GetComponent<TextScroller>().Init();
					}
				}

				progressText.text = string.Format("{0}/{1}", mission.goalProgress, mission.goalAmount);
				// Shows the fraction of the goal reached, so progress 3 of 10 fills 0.3 of the
				// bar.
				progressBar.fillAmount = (float)mission.goalProgress / (float)mission.goalAmount;

				foreach (Text t in rewardTexts) {
					t.text = string.Format("+{0}", mission.rewardValue);
				}

				foreach (GameObject g in gemIcons) {
					g.SetActive(mission.isRewardGems);
				}

				foreach (GameObject g in coinIcons) {
					g.SetActive(!mission.isRewardGems);
				}

			} else if (!m.claimed) {
				waitingState.SetActive(false);
				availableState.SetActive(false);
				activeState.SetActive(false);
				completedState.SetActive(true);

				string _info = m.Stringify(true);

				foreach (Text t in goalTexts) {
					if (t.IsActive()) {
						t.text = _info;

						if (null != t.GetComponent<TextScroller>())
							t.GetComponent<TextScroller>().Init();
					}
				}

				foreach (Text t in rewardTexts) {
					t.text = string.Format("+{0}", mission.rewardValue);
				}

				foreach (GameObject g in gemIcons) {
					g.SetActive(mission.isRewardGems);
				}

				foreach (GameObject g in coinIcons) {
					g.SetActive(!mission.isRewardGems);
				}
			} else {
				// A claimed mission sits in the waiting panel until it expires and UpdateTimer
				// triggers a replacement.
				waitingState.SetActive(true);
				availableState.SetActive(false);
				activeState.SetActive(false);
				completedState.SetActive(false);
			}
		}
	}

	public void StartMission() {
		if (null == mission) {
			Populate(null);
			return;
		}

		mission.Start();

		// Starting a mission pays out its accept value straight away.
		CurrencyUI.Instance().GiveRewardedCoins(mission.acceptValue, 3 + slot, 0f);

		Populate(mission);
	}

	public void ClaimReward() {
		if (null == mission) {
			Populate(null);
			return;
		}

		// Rewards and the notification prompt happen only when Claim returns true. The
		// promptedForNotifications key limits the prompt to one time.
		if (mission.Claim()) {
			if (PlayerPrefs.HasKey("notificationsAccepted"))
				MissionsManager.Instance().DoNotifications();
			else if (!PlayerPrefs.HasKey("promptedForNotifications")) {
				MissionsManager.Instance().PromptNotifications();
				PlayerPrefs.SetInt("promptedForNotifications", 1);
			}
			

			if (mission.isRewardGems)
				CurrencyUI.Instance().GiveRewardedGems(mission.rewardValue, 3 + slot, 0f);
			else
				CurrencyUI.Instance().GiveRewardedCoins(mission.rewardValue, 3 + slot, 0f);
		}

		Populate(mission);
	}

	public void UpdateTimer () {
		if (null == mission)
			return;

		if (UnbiasedTime.Instance.Now() > mission._endDate) {		// the mission has expired
			mission = null;
			Populate(null);
		} else {
			// The countdown is refreshed only in the waiting and active panels.
			if (waitingState.activeSelf || activeState.activeSelf) {		// waiting for a new mission, or started but not completed
				timeLeft = mission._endDate.Subtract(UnbiasedTime.Instance.Now());
				// Hours and Minutes are components of the span, not totals, so 1 h 30 min 59 s
				// shows "1h 30m".
				timerString = string.Format("{0}h {1}m", timeLeft.Hours, timeLeft.Minutes);

				for (int i = 0; i < timerTexts.Length; i++) {
					timerTexts[i].text = timerString;
				}

				if (activeState.activeSelf) {
					progressBar.fillAmount = (float)mission.goalProgress / (float)mission.goalAmount;
					progressText.text = string.Format("{0}/{1}", mission.goalProgress, mission.goalAmount);

				// in case completion check was done before time ran out
					if (mission.IsCompleted())
						Populate(mission);
				}
			}
		}
	}
}
