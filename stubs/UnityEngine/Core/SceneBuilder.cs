// Part of the engine stand-in: builds a registered scene as the engine deserializes one. One GameObject per root
// component type, named after the type; then, standing in for the missing scene file, each null serialized reference
// field (public or [SerializeField]) of a root component is filled: a GameObject field gets a blank child named after
// the field; a Transform or engine component field a blank child carrying that component; a field of a project type
// (a component class in the global namespace) is joined to the scene's root object of that type, if there is one; a
// texture field gets a blank texture, as Resources gives for missing art.
// Arrays, lists, strings and values stay as the code leaves them. Only after all of that: Awake/OnEnable for all.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class SceneBuilder
	{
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
			foreach (var c in roots) Fill(c, roots, 0);
			foreach (var go in objects)
				if (!go.m_Destroyed && go.activeInHierarchy) EngineHost.Activate(go);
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
						if (value == null && !ft.IsAbstract && !ft.ContainsGenericParameters && depth < MaxPlaceholderDepth)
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
			var go = new GameObject(name);
			if (transformType == typeof(RectTransform)) go.ReplaceTransform(new RectTransform());
			var p = owner.m_GameObject.m_Transform;
			go.m_Transform.m_Parent = p;
			p.m_Children.Add(go.m_Transform);
			return go;
		}
	}
}
