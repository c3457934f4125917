using UnityEngine;

/// <summary>
/// Blank scene objects for the array fields a missing scene file would have filled (star images, button slots...): a
/// script declares its array with them, as the scene's inspector lists gave it. Made when the script's object is built,
/// in the scene being built.
/// </summary>
public static class SceneObjects
{
    public static GameObject[] Blank(string name, int count)
    {
        GameObject[] result = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            result[i] = new GameObject(name + i);
        }
        return result;
    }

    public static T[] Blank<T>(string name, int count) where T : Component
    {
        T[] result = new T[count];
        for (int i = 0; i < count; i++)
        {
            result[i] = new GameObject(name + i).AddComponent<T>();
        }
        return result;
    }
}
