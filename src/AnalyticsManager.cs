using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour {

	public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) {

		if (eventData == null) {
			eventData = BaseData();
		}
		else {
			// merge base data with event data
			foreach (KeyValuePair<string, object> kvp in BaseData()) {
				// Add throws if the caller's data already has a "gameVersion" key, and it also
				// changes the caller's dictionary.
				eventData.Add(kvp);
			}
		}
		// With no event data the shared base dictionary itself is sent.
		Analytics.CustomEvent(customEventName, eventData);
	}

	private static Dictionary<string, object> _baseData = null;

	private static Dictionary<string, object> BaseData() {
		// these are dimensions that don't change with each event, no need to fire them for every event
		if (_baseData == null) {
			_baseData = new Dictionary<string, object>();
			// The version is read once and cached for the rest of the session.
			_baseData.Add("gameVersion", NetworkManagerTorrinex.Instance().GameVersion());
		}
		return _baseData;
	}
}
