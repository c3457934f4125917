/*
 * Maps colliders to Unity objects in a separate table for each generic type argument, so code
 * holding a Collider can find the object registered for it. Register, Deregister and TryGet all
 * key on typeof(T), not on the stored object's runtime type. Every table is emptied when a scene
 * named "Empty" finishes loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ColliderDictionaryManager : MonoBehaviour {
    public static ColliderDictionaryManager instance;
    /// <summary>
    /// The outer key is the T used at registration. An object registered through
    /// Register&lt;Component&gt; is found only by TryGet&lt;Component&gt; and removed only by
    /// Deregister&lt;Component&gt;, not by calls using its subclass type.
    /// </summary>
    private Dictionary<Type, Dictionary<Collider, UnityEngine.Object>> dict = new Dictionary<Type, Dictionary<Collider, UnityEngine.Object>>();

    // STATIC PROPERTIES
    public static ColliderDictionaryManager Instance {
        get {
            // Lazily searches the scene on first use, so Instance returns null when no manager
            // exists.
            if (instance == null)
                instance = FindObjectOfType<ColliderDictionaryManager>();

            return instance;
        }
    }
    // END


    // MEMBER METHODS
    public void Register<T>(Collider col, T obj) where T : UnityEngine.Object {
        if (col == null || obj == null)
            return;

        Type type = typeof(T);
        if (!dict.ContainsKey(type))
            dict.Add(type, new Dictionary<Collider, UnityEngine.Object>());

        Dictionary<Collider, UnityEngine.Object> innerDict = dict[type];
        // The first registration for a collider wins. A later Register with the same type and
        // collider is ignored instead of replacing the stored object.
        if (!innerDict.ContainsKey(col))
            innerDict.Add(col, obj);
        else
            return;
    }

    public void Deregister<T>(Collider col) {
        if (col == null)
            return;

        Type type = typeof(T);
        if (!dict.ContainsKey(type))
            return;

        Dictionary<Collider, UnityEngine.Object> innerDict = dict[type];
        if (!innerDict.ContainsKey(col))
            return;

        innerDict.Remove(col);
    }

    public bool TryGet<T>(Collider col, out T obj) where T : UnityEngine.Object {
        Type type = typeof(T);

        obj = default(T);
        if (!dict.ContainsKey(type))
            return false;

        Dictionary<Collider, UnityEngine.Object> innerDict = dict[type];
        if (!innerDict.ContainsKey(col))
            return false;

        UnityEngine.Object safeObj = innerDict[col];
        // The != null test uses Unity's overloaded equality, so an object that was destroyed after
        // it was registered yields false and leaves obj at its default.
        if (safeObj is T && safeObj != null) {
            obj = (T)safeObj;
            return true;
        }

        return false;
    }

    public void Purge() {
        foreach (Type type in dict.Keys)
            dict[type].Clear();

        dict.Clear();
    }

    void OnEnable() {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable() {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
        // Purge and the arena's own purge run together here, so no collider mapping survives into
        // that scene.
        if (string.Equals(scene.name, "Empty")) {
            Purge();
            Arena.PurgeColliderDictionaries();
        }
    }
    // END
}
