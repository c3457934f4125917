/*
 * Persistent singleton whose Show and Hide only toggle its own GameObject. Instance returns the
 * copy that woke most recently.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MenuArena : MonoBehaviour
{
    public static MenuArena _instance;

    public static MenuArena Instance()
    {
        return _instance;
    }

	void Awake()
    {
		DontDestroyOnLoad (gameObject);
        _instance = this;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
