// Stands in for UnityEngine.Resources and TextAsset. A data file under <app folder>/Resources/ (path without
// extension: .txt, .json, .bytes, .csv, .xml, .html, .yaml) loads as a TextAsset. A prefab the host registered
// (EngineHost.RegisterPrefab) is built with its components. The other prefabs and art the build does not have come back as blank placeholders: a GameObject prefab as a blank inactive-as-prefab object (not in any scene,
// never updated; Instantiate makes a live copy), a prefab asked for by a component type carries that component, any
// other asset type a blank instance if it can be made (a render texture at the engine's default 256x256). Each path answers the same object each time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_Extensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		// The prefabs the host registered (path: components, those on child objects, the values the prefab held), and those built so far.
		static readonly Dictionary<string, Tuple<Type[], Type[], Action<GameObject>>> s_Prefabs = new Dictionary<string, Tuple<Type[], Type[], Action<GameObject>>>();
		static readonly Dictionary<string, GameObject> s_Built = new Dictionary<string, GameObject>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void ResetCache()
		{
			s_Cache.Clear();
			s_Prefabs.Clear();
			s_Built.Clear();
		}

		internal static void RegisterPrefab(string path, Type[] componentTypes, Type[] childComponentTypes, Action<GameObject> values)
		{
			s_Prefabs[path] = Tuple.Create(componentTypes ?? new Type[0], childComponentTypes ?? new Type[0], values);
			s_Built.Remove(path);
		}

		// Whether a registered prefab carries a component of that type: such objects are made at run time, never held by a scene.
		internal static bool IsPrefabComponent(Type type)
		{
			foreach (var entry in s_Prefabs.Values)
				foreach (var types in new[] { entry.Item1, entry.Item2 })
					foreach (var t in types)
						if (type.IsAssignableFrom(t)) return true;
			return false;
		}

		// The registered prefab at that path, built once (its values set after it is built, so they may load other prefabs).
		static GameObject RegisteredPrefab(string path)
		{
			GameObject go;
			if (s_Built.TryGetValue(path, out go) && go) return go;
			Tuple<Type[], Type[], Action<GameObject>> entry;
			if (!s_Prefabs.TryGetValue(path, out entry)) return null;
			int slash = path.LastIndexOf('/');
			go = SceneBuilder.BuildPrefab(path.Substring(slash + 1), entry.Item1, entry.Item2);
			s_Built[path] = go;
			if (entry.Item3 != null) entry.Item3(go);
			return go;
		}

		static string FindFile(string path)
		{
			string root = Root;
			foreach (var ext in s_Extensions)
			{
				string f = Path.Combine(root, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			var type = systemTypeInstance ?? typeof(Object);
			string key = path + "|" + type.FullName;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && cached) return cached;
			var result = LoadUncached(path, type);
			if (result != null) s_Cache[key] = result;
			return result;
		}

		static Object LoadUncached(string path, Type type)
		{
			string shortName = path;
			int slash = path.LastIndexOf('/');
			if (slash >= 0) shortName = path.Substring(slash + 1);

			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file != null) return TextAsset.FromFile(file, shortName);
				if (type == typeof(TextAsset)) return null;
			}
			var prefab = RegisteredPrefab(path);
			if (prefab != null)
				return type == typeof(Object) || type == typeof(GameObject) ? prefab : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
			if (type == typeof(Object) || type == typeof(GameObject))
				return GameObject.CreateAsset(shortName);
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				var go = GameObject.CreateAsset(shortName);
				return go.AddComponentSilently(type);
			}
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			try
			{
				var o = (Object)Activator.CreateInstance(type, true);
				o.name = shortName;
				return o;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var list = new List<T>();
			foreach (var o in LoadAll(path, typeof(T))) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var list = new List<Object>();
			var type = systemTypeInstance ?? typeof(Object);
			if (type != typeof(Object) && type != typeof(TextAsset)) return list.ToArray();
			string dir = Path.Combine(Root, path ?? "");
			if (!Directory.Exists(dir)) return list.ToArray();
			var files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (var f in files)
			{
				if (Array.IndexOf(s_Extensions, Path.GetExtension(f).ToLowerInvariant()) < 0) continue;
				string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
				rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
				var o = Load(rel, typeof(TextAsset));
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}
	}

	public class TextAsset : Object
	{
		string m_Text;
		byte[] m_Bytes;

		public TextAsset() : this("") { }

		public TextAsset(string text)
		{
			m_Text = text ?? "";
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		internal static TextAsset FromFile(string file, string name)
		{
			var bytes = File.ReadAllBytes(file);
			var t = new TextAsset();
			t.m_Bytes = bytes;
			t.m_Text = new UTF8Encoding(false).GetString(bytes);
			if (t.m_Text.Length > 0 && t.m_Text[0] == '\uFEFF') t.m_Text = t.m_Text.Substring(1);
			t.name = name;
			return t;
		}

		public string text { get { return m_Text; } }
		public byte[] bytes { get { return m_Bytes; } }

		public override string ToString()
		{
			return m_Text;
		}
	}
}
