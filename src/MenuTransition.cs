/*
 * Persistent singleton that changes menus in two steps. DoTransition stores the target menu and
 * fires the Animator's "go" trigger, then an animation event calls OpenNewMenu to open it.
 * IsTransitioning reports true between the two.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public partial class MenuTransition : MonoBehaviour {
	private bool _transitioning;
	private static MenuTransition menuTransition;
	private UnityEngine.Animator anim;
	private MenuType changeMenu;


	public static MenuTransition Instance() {
		return menuTransition;
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
		menuTransition = this;
		anim = GetComponent<Animator>();
	}

	// Called in a menuButton just before changing the menu.
	public void DoTransition(MenuType menuType) {
		// A second call before OpenNewMenu overwrites the target, so the latest menu wins.
		changeMenu = menuType;
		_transitioning = true;
		anim.SetTrigger("go");
	}

	// Called by a prior menu's animation.
	public void OpenNewMenu() {
		MenusManager.Instance().OpenMenu(changeMenu);
		_transitioning = false;
	}

	public bool IsTransitioning() {
		return _transitioning;
	}
}
