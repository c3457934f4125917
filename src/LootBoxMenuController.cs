using UnityEngine;

public partial class LootBoxMenuController : MonoBehaviour {
	public LootBox lootBox;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Open(int boxType, bool noDuplicates=false)
	{
		// The menu two levels above the box is made visible before the box starts.
		lootBox.transform.parent.parent.gameObject.SetActive (true);
		lootBox.StartLootBox(boxType, noDuplicates);
	}
}
