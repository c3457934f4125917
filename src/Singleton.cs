/*
 * Gives each subclass T a lazily found static instance, which can optionally be kept across scene
 * loads.
 */
using UnityEngine;

public partial class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;
    public bool dontDestroyOnLoad;

    /// <summary>
    /// Awake never assigns _instance. The first access searches the scene with FindObjectOfType and
    /// caches the result; while no T exists it returns null and searches again on the next access.
    /// </summary>
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Subclasses that override Awake need to call base.Awake to keep the dontDestroyOnLoad
    /// behaviour.
    /// </summary>
    protected virtual void Awake()
    {
        if (dontDestroyOnLoad)
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}
