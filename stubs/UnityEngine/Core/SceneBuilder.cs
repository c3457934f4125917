// Part of the engine stand-in: builds a registered scene as the engine deserializes one. One GameObject per root
// component type, named after the type; then, standing in for the missing scene file, each null serialized reference
// field (public or [SerializeField]) of a root component is filled: a GameObject field gets a blank child named after
// the field; a Transform or engine component field a blank child carrying that component; a field of a project type
// (a component class in the global namespace) is joined to the scene's root object of that type, if there is one, else
// gets a blank inactive child carrying it, unless the registered prefabs carry that type (made at run time, so null); a
// texture field gets a blank texture, as Resources gives for missing art.
// Arrays, lists, strings and values stay as the code leaves them. Scene children that no placeholder gives are held as
// the start lists them (Held), under every scene object of the named type, before any reference is filled: they are
// joined like roots, a GameObject or Transform field joins a held child named after it, and an array the code left
// empty gets the held objects below its owner (of a project type: those carrying it; else those named after the field).
// Only after all of that: Awake/OnEnable for all.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneBuilder
	{
		// The start's list: child (a component type, else blank objects of each name given), under (a type), path (blank
		// objects between), whether the top one is active at load, how many, and the values the scene gave each (given a
		// blank object's Transform).
		internal static (string child, string under, string path, bool active, int count, Action<Component, int> set)[] Held = { };
		static readonly List<GameObject> s_Held = new List<GameObject>();

		internal static void Build(Type[] rootTypes, int sceneHandle)
		{
			var roots = new List<Component>();
			var objects = new List<GameObject>();
			foreach (var type in rootTypes)
			{
				if (type == null || !typeof(Component).IsAssignableFrom(type))
				{
					Debug.LogError("Scene root " + (type == null ? "null" : type.FullName) + " is not a component type.");
					continue;
				}
				var go = new GameObject(type.Name);
				go.m_SceneHandle = sceneHandle;
				objects.Add(go);
				var c = go.AddComponentSilently(type);
				if (c != null) roots.Add(c);
			}
			s_Held.Clear();
			foreach (var h in Held) Hold(h, roots);
			foreach (var c in roots) Fill(c, roots, 0);
			foreach (var go in objects)
				if (!go.m_Destroyed && go.activeInHierarchy) EngineHost.Activate(go);
		}

		static void Hold((string child, string under, string path, bool active, int count, Action<Component, int> set) h, List<Component> scene)
		{
			var type = typeof(SceneBuilder).Assembly.GetType(h.child);
			foreach (var parent in scene.ToArray())
			{
				if (parent.GetType().Name != h.under) continue;
				Component at = parent;
				foreach (var step in h.path.Split('/', StringSplitOptions.RemoveEmptyEntries))
				{
					var go = Child(at, step, null);
					if (at == parent) go.m_ActiveSelf = h.active;
					s_Held.Add(go);
					at = go.m_Transform;
				}
				var made = new List<GameObject>();
				foreach (var name in type != null ? new[] { type.Name } : h.child.Split(' '))
					for (int i = 0; i < h.count; i++)
					{
						var go = Child(at, name, null);
						if (at == parent) go.m_ActiveSelf = h.active;
						made.Add(go);
						if (type == null) { h.set?.Invoke(go.m_Transform, i); continue; }
						var c = go.AddComponentSilently(type);
						h.set?.Invoke(c, i);
						scene.Add(c);
					}
				s_Held.AddRange(made);
			}
		}

		// A registered prefab, as the engine deserializes one: an asset carrying the given components, and those it
		// carried on child objects of its own (one active child each, named after the type); null references are filled
		// by the same rule, a project type joined to the prefab's own component of that type.
		internal static GameObject BuildPrefab(string name, Type[] componentTypes, Type[] childComponentTypes)
		{
			var go = GameObject.CreateAsset(name);
			var own = new List<Component>();
			foreach (var type in componentTypes)
			{
				var c = go.GetComponent(type) ?? go.AddComponentSilently(type);
				if (c != null) own.Add(c);
			}
			foreach (var type in childComponentTypes)
			{
				var c = Child(go.transform, type.Name, null).AddComponentSilently(type);
				if (c != null) own.Add(c);
			}
			foreach (var c in own) Fill(c, own, 0);
			return go;
		}

		static bool IsProjectType(Type t)
		{
			return t.Namespace == null;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
			if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		const int MaxPlaceholderDepth = 3;

		static void Fill(Component owner, List<Component> roots, int depth)
		{
			for (var t = owner.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				if (!IsProjectType(t)) continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f)) continue;
					var ft = f.FieldType;
					if (ft.IsArray && (ft.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft.GetElementType())) && !(f.GetValue(owner) is Array a && a.Length > 0))
					{
						var et = ft.GetElementType();
						var found = new List<object>();
						foreach (var go in s_Held)
							if (go.m_Transform.IsChildOf(owner.m_GameObject.m_Transform) && (IsProjectType(et) ? go.GetComponent(et) != null : go.name == f.Name))
								found.Add(et == typeof(GameObject) ? go : (object)(go.GetComponent(et) ?? go.AddComponentSilently(et)));
						if (found.Count == 0) continue;
						var array = Array.CreateInstance(et, found.Count);
						for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
						f.SetValue(owner, array);
						continue;
					}
					if (typeof(Texture).IsAssignableFrom(ft) && !(f.GetValue(owner) as Object))
						f.SetValue(owner, Resources.Load(t.Name + "/" + f.Name, ft));
					if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
					var current = f.GetValue(owner) as Object;
					if (current) continue;
					object value = null;
					if (ft == typeof(GameObject))
						value = Child(owner, f.Name, null);
					else if (IsProjectType(ft))
					{
						foreach (var r in roots)
							if (ft.IsInstanceOfType(r)) { value = r; break; }
						// No root of that type: the scene held it as a child of its owner; a blank, inactive child
						// carries it (it comes alive when the code shows it), its own references filled the same way.
						// A type that the prefabs carry (players, pickups, dinosaurs) is made at run time: the field stays null.
						if (value == null && !ft.IsAbstract && !ft.ContainsGenericParameters && depth < MaxPlaceholderDepth && !Resources.IsPrefabComponent(ft))
						{
							var holder = Child(owner, f.Name, null);
							holder.m_ActiveSelf = false;
							var placeholder = holder.AddComponentSilently(ft);
							if (placeholder != null) Fill(placeholder, roots, depth + 1);
							value = placeholder;
						}
					}
					else if (typeof(Transform).IsAssignableFrom(ft))
						value = Child(owner, f.Name, ft == typeof(RectTransform) ? typeof(RectTransform) : null).transform;
					else if (!ft.IsAbstract && !ft.ContainsGenericParameters)
					{
						var child = Child(owner, f.Name, UiType(ft) ? typeof(RectTransform) : null);
						value = child.AddComponentSilently(ft);
					}
					if (value != null) f.SetValue(owner, value);
				}
			}
		}

		static bool UiType(Type t)
		{
			var ns = t.Namespace ?? "";
			return ns == "UnityEngine.UI" || ns == "TMPro" || ns == "UnityEngine.EventSystems";
		}

		static GameObject Child(Component owner, string name, Type transformType)
		{
			foreach (var t in owner.m_GameObject.m_Transform.m_Children)
				if (t.m_GameObject.name == name && s_Held.Contains(t.m_GameObject)) return t.m_GameObject;
			var go = new GameObject(name);
			if (transformType == typeof(RectTransform)) go.ReplaceTransform(new RectTransform());
			var p = owner.m_GameObject.m_Transform;
			go.m_Transform.m_Parent = p;
			p.m_Children.Add(go.m_Transform);
			return go;
		}
	}
}
