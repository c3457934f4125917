/*
 * Base for selectable character parts whose unlock state is stored in PlayerPrefs under the part's
 * id as 1 or 0. Unlock and Lock write that key, and Start reads it back into the unlocked field.
 */
using UnityEngine;

public partial class BodyPart : MonoBehaviour {
	public string id;
	protected bool unlocked;

	void Awake () {

	}

	protected virtual void Start () {
		// check unlocked
		if(PlayerPrefs.HasKey(id)){
			// Any stored value other than 1 counts as locked, and a missing key also means locked.
			unlocked = PlayerPrefs.GetInt(id) == 1;
		}
		else{
			unlocked = false;
		}
	}

	public static BodyPart CreateRandom(){
		BodyPart bp = null;

		// Random parts are always heads; their shadows are turned off and the whole hierarchy is
		// moved to the UI layer.
		bp = Head.Create(PrefabFactory.Instance.RandomHeadPrefabId());

		foreach (MeshRenderer mr in bp.GetComponentsInChildren<MeshRenderer>()) {
			mr.receiveShadows = false;
			mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}

		Util.SetLayerRecursively(bp.gameObject, LayerMask.NameToLayer("UI"));

		bp.name = "RandomBodyPart";

		return bp;
	}

	public string Id()
	{
		return id;
	}

	public virtual bool IsUnlocked()
	{
		return true;
	}
	public static bool IsUnlocked(string id)
	{
		return true;
	}

	public virtual void Unlock()
	{
		unlocked = true;
		PlayerPrefs.SetInt(id, 1);
	}

	public virtual void Lock()
	{
		unlocked = false;
		PlayerPrefs.SetInt (id, 0);
	}

	public virtual bool Select(){ return false; }

	public Color GetGibsColor()
	{
		return Color.red;
	}

	public void StopAnimations()
	{
		Animator animator = gameObject.GetComponent<Animator>();
		if (animator != null)
			animator.enabled = false;
	}
}
