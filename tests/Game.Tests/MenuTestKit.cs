using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>What the menu tests share: booting the start scene, and the menu parts the scene held below its roots.</summary>
static class MenuTestKit
{
    /// <summary>A component as the scene held it: its null GameObject and engine-component fields get blank children;
    /// setup sets the rest before it wakes.</summary>
    public static T Make<T>(Transform parent = null, Action<T> setup = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent, false);
        T c = go.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(c) as UnityEngine.Object != null)
                continue;
            if (f.FieldType == typeof(GameObject))
                f.SetValue(c, Child(go, f.Name));
            else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Namespace != null && !f.FieldType.IsAbstract)
                f.SetValue(c, Child(go, f.Name).AddComponent(f.FieldType));
        }
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>Runs frames until the condition holds (a real HTTP request ends in its own time), at most 10 s.</summary>
    public static bool RunUntil(Func<bool> done)
    {
        var end = DateTime.Now.AddSeconds(10);
        while (!done() && DateTime.Now < end)
        {
            EngineHost.RunFrames(1);
            System.Threading.Thread.Sleep(5);
        }
        return done();
    }
}
