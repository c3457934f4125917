// Part of the engine stand-in: makes components and copies objects for Instantiate. A GameObject is copied with its
// children and components (a new instance of each component's type, every instance field copied; references to
// objects inside the copied hierarchy are pointed at their copies; arrays, lists, sets, dictionaries and [Serializable]
// data objects are copied rather than shared; delegates are not copied). Nothing runs until the copy is complete;
// then the copy gets Awake/OnEnable if it is active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		sealed class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Component CreateComponent(Type type)
		{
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException && e.InnerException != null) EngineHost.LogException(e.InnerException);
				c = (Component)RuntimeHelpers.GetUninitializedObject(type);
				c.AssignInstanceID();
				var b = c as Behaviour;
				if (b != null) b.m_Enabled = true;
			}
			return c;
		}

		internal static Object Clone(Object original, Transform parent, bool instantiateInWorldSpace, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (!EngineHost.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcComp = original as Component;
			var srcGo = original as GameObject ?? (srcComp != null ? srcComp.m_GameObject : null);
			if (srcGo == null) return original.CloneLoose();

			var map = new Dictionary<object, object>(new RefComparer());
			var root = CloneTree(srcGo, map);
			root.name = srcGo.name + "(Clone)";
			foreach (var kv in new List<KeyValuePair<object, object>>(map))
			{
				var sc = kv.Key as Component;
				if (sc != null && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
			}

			var st = srcGo.m_Transform;
			var t = root.m_Transform;
			if (parent != null)
			{
				root.m_SceneHandle = parent.root.m_GameObject.m_SceneHandle;
				t.m_Parent = parent;
				parent.m_Children.Add(t);
				if (instantiateInWorldSpace && !setPose)
				{
					t.position = st.position;
					t.rotation = st.rotation;
				}
			}
			else if (!setPose && st.m_Parent != null)
			{
				t.m_LocalPosition = st.position;
				t.m_LocalRotation = st.rotation;
			}
			if (setPose)
			{
				t.position = position;
				t.rotation = rotation;
			}
			if (root.activeInHierarchy) EngineHost.Activate(root);
			if (original is GameObject) return root;
			object clone;
			return map.TryGetValue(srcComp, out clone) ? (Object)clone : null;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name);
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			var srt = src.m_Transform as RectTransform;
			if (srt != null)
			{
				var rt = new RectTransform();
				go.ReplaceTransform(rt);
				rt.CopyLayoutFrom(srt);
			}
			var st = src.m_Transform;
			var t = go.m_Transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			map[st] = t;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var copy = CreateComponent(c.GetType());
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				var mb = copy as MonoBehaviour;
				if (mb != null) EngineHost.Register(mb);
				map[c] = copy;
			}
			foreach (var child in src.m_Transform.m_Children)
			{
				if (child.m_Destroyed) continue;
				var cc = CloneTree(child.m_GameObject, map);
				cc.m_Transform.m_Parent = t;
				t.m_Children.Add(cc.m_Transform);
			}
			return go;
		}

		// The instance fields a copy takes over: those of the script classes and of the engine components below
		// Component (Behaviour's enabled flag included), but not the engine's own bookkeeping.
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] result;
			if (s_Fields.TryGetValue(type, out result)) return result;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform)) continue;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					list.Add(f);
			}
			result = list.ToArray();
			s_Fields[type] = result;
			return result;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			// Every instance field is copied, including private ones without SerializeField and
			// dictionaries and hash sets. Unity's Instantiate copies only serialized data (public
			// or SerializeField fields of serializable types) and leaves the clone's other fields
			// as the constructor and initializers set them.
			foreach (var f in FieldsOf(src.GetType()))
			{
				object v = f.GetValue(src);
				if (v is Delegate) continue;
				f.SetValue(dst, CopyValue(v, map, 0));
			}
		}

		static readonly object Skip = new object();

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			var o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (v is Delegate) return Skip;
			var type = v.GetType();
			if (type.IsValueType || v is string || v is Type || depth > 8) return v;
			var arr = v as Array;
			if (arr != null)
			{
				var et = type.GetElementType();
				// A multi-dimensional array, or an array of primitives or enums, gets only a
				// shallow Clone, so reference elements in a multi-dimensional array stay shared
				// with the original. Unity does not serialize multi-dimensional arrays at all.
				if (arr.Rank != 1 || et.IsPrimitive || et.IsEnum) return arr.Clone();
				var copy = new List<object>();
				foreach (var e in arr) { var c = CopyValue(e, map, depth + 1); if (c != Skip) copy.Add(c); }
				var result = Array.CreateInstance(et, copy.Count);
				for (int i = 0; i < copy.Count; i++) result.SetValue(copy[i], i);
				return result;
			}
			if (type.IsGenericType)
			{
				var def = type.GetGenericTypeDefinition();
				if (def == typeof(List<>))
				{
					var list = (IList)Activator.CreateInstance(type);
					foreach (var e in (IList)v) { var c = CopyValue(e, map, depth + 1); if (c != Skip) list.Add(c); }
					return list;
				}
				if (def == typeof(Dictionary<,>))
				{
					var dict = (IDictionary)Activator.CreateInstance(type);
					foreach (DictionaryEntry e in (IDictionary)v)
					{
						var k = CopyValue(e.Key, map, depth + 1);
						var c = CopyValue(e.Value, map, depth + 1);
						if (k != Skip && c != Skip && k != null) dict[k] = c;
					}
					return dict;
				}
				if (def == typeof(HashSet<>))
				{
					var set = Activator.CreateInstance(type);
					var add = type.GetMethod("Add");
					foreach (var e in (IEnumerable)v) { var c = CopyValue(e, map, depth + 1); if (c != Skip) add.Invoke(set, new[] { c }); }
					return set;
				}
			}
			if (type.IsClass && !type.IsAbstract && type.IsSerializable && type.Namespace != "System" && !(type.Namespace ?? "").StartsWith("System."))
			{
				object copy;
				try { copy = RuntimeHelpers.GetUninitializedObject(type); }
				catch (Exception) { return v; }
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						var c = CopyValue(f.GetValue(v), map, depth + 1);
						f.SetValue(copy, c == Skip ? null : c);
					}
				}
				return copy;
			}
			return v;
		}
	}
}
