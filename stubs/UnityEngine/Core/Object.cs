// Stands in for UnityEngine.Object: the base of every engine object. Keeps Unity's null semantics (a destroyed object
// compares equal to null and is false as a bool), unique instance ids, Destroy at the end of the frame, Instantiate
// (a copy of a GameObject with its components and children), DontDestroyOnLoad and FindObjectOfType(s) over the live
// active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		internal int m_InstanceID;
		internal bool m_Destroyed;
		internal bool m_DestroyQueued;
		string m_Name;

		public Object()
		{
			AssignInstanceID();
		}

		internal void AssignInstanceID()
		{
			m_InstanceID = ++s_NextInstanceID;
		}

		public string name
		{
			get
			{
				var c = this as Component;
				if (c != null && c.m_GameObject != null) return c.m_GameObject.name;
				return m_Name ?? "";
			}
			set
			{
				var c = this as Component;
				if (c != null && c.m_GameObject != null) { c.m_GameObject.name = value; return; }
				m_Name = value;
			}
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (o == null && other != null) return false;
			return this == o;
		}

		public override string ToString()
		{
			if (m_Destroyed) return "null";
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_Destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !IsAlive(x), yNull = !IsAlive(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		// ---- destroy ----
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj)) return;
			var go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_GameObject : null);
			if (go != null && go.IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			DestroyImmediate(obj, false);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored here, so assets are destroyed too. Unity refuses to
			// destroy an asset, and logs an error, unless that argument is true.
			if (!IsAlive(obj)) return;
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target)) return;
			var go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
			if (go == null) return;
			if (go.m_Transform.m_Parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_SceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
		}

		// ---- instantiate ----
		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, false, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, false, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Instantiate((Object)original, parent, worldPositionStays);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		// Shallow copy with a new identity, for objects that are neither GameObjects nor components (materials, data assets).
		internal Object CloneLoose()
		{
			var copy = (Object)MemberwiseClone();
			copy.AssignInstanceID();
			copy.m_Destroyed = false;
			copy.m_DestroyQueued = false;
			copy.m_Name = name + "(Clone)";
			return copy;
		}

		// ---- find ----
		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in FindLive(type, false)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in FindLive(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return FindObjectsOfType(type, false);
		}

		// includeInactive: also the objects whose GameObject is inactive (as Unity's overload of that name).
		public static Object[] FindObjectsOfType(Type type, bool includeInactive)
		{
			var list = new List<Object>();
			foreach (var o in FindLive(type, includeInactive)) list.Add(o);
			return list.ToArray();
		}

		// Live objects of that type (on GameObjects active in the hierarchy, unless inactive ones are asked for too), in the order they were made.
		static IEnumerable<Object> FindLive(Type type, bool includeInactive)
		{
			var all = EngineHost.s_GameObjects.ToArray();
			bool wantGo = type == typeof(GameObject) || type == typeof(Object);
			foreach (var go in all)
			{
				if (go.m_Destroyed || !(includeInactive ? !go.IsAsset : go.activeInHierarchy)) continue;
				if (wantGo) yield return go;
				if (type == typeof(GameObject)) continue;
				foreach (var c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}
	}
}
