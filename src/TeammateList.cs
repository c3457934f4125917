/*
 * Fills a fixed set of entry slots with teammates in list order, hiding every slot at start and
 * any slot past the teammate count.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TeammateList : MonoBehaviour
{
	public static TeammateList _instance;
	public TeammateListEntry[] entries = new TeammateListEntry[0];

	public static TeammateList Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		Util.Log("Hiding all entries");
		for (int i = 0; i < entries.Length; ++i)
			entries[i].Hide();
	}

	public void Populate(List<NetworkedPlayer> teammates, Color[] iconColors, Color nameColor, Color deadColor)
	{
		for (int i = 0; i < entries.Length; ++i)
		{
			if (i >= teammates.Count)
			{
				entries[i].Hide();
				continue;
			}
			// Slots beyond iconColors get grey: three teammates and two colors leave the third
			// slot grey.
			entries[i].Populate(teammates[i], i >= iconColors.Length ? Color.grey : iconColors[i], nameColor, deadColor);
		}
	}
}
