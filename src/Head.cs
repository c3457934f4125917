/*
 * Character head that adds unlock rules, alternate head models and a persisted head selection to
 * BodyPart. Unlock state is the PlayerPrefs value under id. The TryUnlock methods act on the first
 * matching definition, and Unlock and Lock notify AchievementTracker only when the stored value
 * changes. The Show methods switch the active head model, and static helpers store the selected
 * head id and swatch.
 */
using UnityEngine;
using System;

public partial class Head : BodyPart {
	public Head.UnlockDefinition[] unlockDefinitions;
	public bool skipNormalStart;
	public Sprite trophyRoadSprite;
	public string charName;
	public bool male;
	public Body body;
	public GameObject headModel_normal;
	public GameObject headModel_shooting;
	public GameObject headModel_blink1;
	public GameObject headModel_blink2;


	[Serializable]
	public partial class UnlockDefinition{
		public Head.UnlockType unlockType;
		public int count;
		public string identifier;

		/// <summary>
		/// Costlier unlocks get lower weights. GEMS falls linearly from 1 at 30 gems to 0.1 at 2000
		/// (1015 gems gives 0.55) and is clamped outside that range. VIDEOS_WATCHED falls from 0.8
		/// at 5 to 0.1 at 55, and LEAGUE or any unlisted type uses 0.75.
		/// </summary>
		public float SelectionWeight()
		{
			switch (unlockType)
			{
				case UnlockType.GEMS:
					return Mathf.Lerp(1f,0.1f,Mathf.InverseLerp(30f,2000f,(float)count));
				case UnlockType.VIDEOS_WATCHED:
					return Mathf.Lerp(.8f,.1f,Mathf.InverseLerp(5f,55f,(float)count));
				case UnlockType.SHARES:
					return .1f;
				case UnlockType.FOLLOW_INSTA:
				case UnlockType.FOLLOW_FACEBOOK:
				case UnlockType.SUBSCRIBE_YOUTUBE:
					return .4f;
				case UnlockType.VIP:
					return .2f;
				case UnlockType.IAP_SINGLE:
					return .2f;
				case UnlockType.IAP_PACK:
					return .3f;
				default:
					return .75f;
			}

		}

		public bool UnlockByCount(UnlockType type, int ct)
		{
			if(unlockType == type && ct >= count)
				return true;
			else
				return false;
		}

		public bool UnlockByIdentifier(UnlockType type, string id)
		{
			if (unlockType == type && String.Equals(identifier, id))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// LEAGUE prints its count; any type not listed gives an empty string.
		/// </summary>
		public override string ToString() {
			switch (unlockType) {
				case UnlockType.GEMS:
				case UnlockType.VIDEOS_WATCHED:
				case UnlockType.SHARES:
				case UnlockType.FOLLOW_INSTA:
				case UnlockType.FOLLOW_FACEBOOK:
				case UnlockType.SUBSCRIBE_YOUTUBE:
				case UnlockType.LEAGUE:
					return string.Format("{0}: {1}", unlockType, count);
				case UnlockType.VIP:
				case UnlockType.IAP_SINGLE:
				case UnlockType.IAP_PACK:
					return string.Format("{0}: {1}", unlockType, identifier);

			}
			return string.Empty;
		}
	}

	public Head()
	{
		// Avoid 'no field initializers'
		charName = "name";
	}

	public Body CreateBody()
	{
		// An assigned body prefab is cloned at the origin; otherwise Body.Create builds one from
		// the male flag.
		if (body != null)
		{
			GameObject newObject = (GameObject)UnityEngine.Object.Instantiate(body.gameObject, Vector3.zero, Quaternion.identity);

			return newObject.GetComponent<Body>();
		}
		else
			return Body.Create (male);
	}

	public override bool IsUnlocked()
	{
		// A head with no unlock definitions is always reported as unlocked.
		if(unlockDefinitions.Length == 0)
		{
			return true;
		}

		return PlayerPrefs.GetInt(id, 0) == 1;
	}

	public bool TryUnlockByCount(UnlockType unlockType, int count)
	{
		// The first definition whose type matches and whose threshold is at or below count unlocks
		// the head.
		foreach (UnlockDefinition d in unlockDefinitions)
		{
			if (d.UnlockByCount(unlockType, count))
			{
				Unlock();
				return true;
			}
		}
		return false;
	}

	public void TryUnlockByIdentifier(UnlockType unlockType, string identifier)
	{
		foreach (UnlockDefinition d in unlockDefinitions)
		{
			if (d.UnlockByIdentifier(unlockType, identifier))
			{
				Unlock();
				return;
			}
		}
		return;
	}

	public void TryUnlockBySubscription(UnlockType unlockType, bool isSubscribed)
	{
		foreach (UnlockDefinition d in unlockDefinitions)
		{
			// Only the first VIP definition decides: a subscribed player unlocks the head and an
			// unsubscribed one locks it. A head without a VIP definition is left alone.
			if (d.unlockType == UnlockType.VIP)
			{
				if(isSubscribed)
					Unlock();
				else
					Lock();
				return;
			}
		}
		return;
	}

	public override void Unlock()
	{
		
		// A missing key or a 0 means this is a new unlock, so the achievement counter is bumped
		// once per head.
		if (PlayerPrefs.GetInt(id, 0) == 0)
		{
			AchievementTracker.UnlockedCharacter();
			AchievementTracker.Save();
		}

		unlocked = true;
		PlayerPrefs.SetInt(id, 1);
	}

	public override void Lock()
	{

		// LockedCharacter fires only for a head stored as unlocked.
		if (PlayerPrefs.GetInt(id, 0) == 1)
		{
			AchievementTracker.LockedCharacter();
		}

		PlayerPrefs.SetInt(id, 0);
	}

	protected override void Start () {
		// base.Start loads the unlocked field, which Select depends on.
		base.Start();
		if(!skipNormalStart) {
			ShowNormalHead();
		}
	}

	public Transform NormalTransform()
	{
		if (headModel_normal == null)
			return null;
		else
			return headModel_normal.transform;
	}
	public Transform ShootingTransform()
	{
		if (headModel_shooting == null)
			return null;
		else
			return headModel_shooting.transform;
	}

	public void ShowNormalHead()
	{
		// headModel_normal and headModel_shooting must be assigned, and headModel_blink2 is
		// assumed to be set whenever headModel_blink1 is.
		headModel_normal.SetActive(true);
		headModel_shooting.SetActive(false);

		if(headModel_blink1 != null)
		{
			headModel_blink1.SetActive(false);
			headModel_blink2.SetActive(false);
		}
	}

	public void ShowShootingHead()
	{
		headModel_normal.SetActive(false);
		headModel_shooting.SetActive(true);

		if(headModel_blink1 != null)
		{
			headModel_blink1.SetActive(false);
			headModel_blink2.SetActive(false);
		}
	}

	public void ShowBlink1Head() {
		headModel_normal.SetActive(false);
		headModel_shooting.SetActive(false);

		if(headModel_blink1 != null) {
			headModel_blink1.SetActive(true);
			headModel_blink2.SetActive(false);
		}
	}

	public void ShowBlink2Head() {
		headModel_normal.SetActive(false);
		headModel_shooting.SetActive(false);

		if(headModel_blink1 != null) {
			headModel_blink1.SetActive(false);
			headModel_blink2.SetActive(true);
		}
	}

	public override bool Select(){
		// Select uses the unlocked field loaded in Start rather than IsUnlocked, so even a head
		// with no definitions needs a stored 1 here.
		if(!unlocked)
			return false;

		PlayerPrefs.SetString("selectedHead", id);
		return true;
	}

	public static string SelectedHeadId()
	{
		if(PlayerPrefs.HasKey("selectedHead"))
		{
			return PlayerPrefs.GetString("selectedHead");
		}

		// Falls back to GameController.defaultHeadId when no selection was saved.
		return GameController.defaultHeadId;
	}

	public static int SelectedHeadSwatchId()
	{
		if(PlayerPrefs.HasKey("headSwatch"))
		{
			return PlayerPrefs.GetInt("headSwatch");
		}

		return 0;
	}

	public static Head Create(string id)
	{
		Head h = null;

		GameObject obj = PrefabFactory.Instance.CreateHeadPrefab(id);
		// Returns null when the factory gives no object or the object has no Head.
		if (obj != null) {
			h = obj.GetComponent<Head>();

			if (h != null) {
				return h;
			}
		}

		return h;
	}

	public static void SetSelectedHeadSwatch(int i)
	{
		PlayerPrefs.SetInt("headSwatch", i);
	}

    public float SelectionWeight()
    {
        // Starts at 1 and keeps the smallest definition weight, so a head without definitions
        // weighs 1.
        float weight = 1;
        foreach(var unlock in unlockDefinitions)
        {
			weight = Mathf.Min(weight, unlock.SelectionWeight());
        }

		return weight;
    }

	public void ForceUnlock()
	{
		Unlock();
		GameController.Save();
	}

	public static bool IsDefault(string id)
	{
		// Exact, case-sensitive match against these two ids.
		if(string.Equals(id, "barbarian_head")) return true;
		if(string.Equals(id, "gary_head")) return true;

		return false;
	}

	/// <summary>
	/// How a character is unlocked.
	/// </summary>
	public enum UnlockType {
		VIP,
		GEMS,
		VIDEOS_WATCHED,
		SHARES,
		FOLLOW_INSTA,
		FOLLOW_FACEBOOK,
		SUBSCRIBE_YOUTUBE,
		IAP_SINGLE,
		IAP_PACK,
		LEAGUE
	}
}
