// Stands in for UnityEngine.GameObject: a named object holding a Transform and components, with its own active flag,
// layer, tag and scene. AddComponent runs Awake/OnEnable when the object is active; SetActive sends OnEnable/OnDisable
// through its children; GetComponent(s) search it, its children or parents; Find/FindWithTag search the live objects;
// SendMessage/BroadcastMessage/SendMessageUpwards call script methods by name.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal int m_SceneHandle;
		string m_Tag = "Untagged";
		int m_Layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			var t = new Transform();
			t.m_GameObject = this;
			m_Transform = t;
			m_Components.Add(t);
			m_SceneHandle = SceneManager.ActiveHandle;
			EngineHost.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			if (components == null) return;
			foreach (var type in components) AddComponent(type);
		}

		// A placeholder prefab: not in any scene, never gets messages.
		internal static GameObject CreateAsset(string name)
		{
			var go = new GameObject(name);
			EngineHost.s_GameObjects.Remove(go);
			go.m_IsAsset = true;
			go.m_SceneHandle = 0;
			return go;
		}

		internal bool IsAsset
		{
			get
			{
				var t = m_Transform;
				while (t.m_Parent != null) t = t.m_Parent;
				return t.m_GameObject.m_IsAsset;
			}
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }

		public int layer
		{
			get { return m_Layer; }
			// Any int is stored as given; Unity accepts only layers 0 to 31 and logs an error for
			// a value outside that range.
			set { m_Layer = value; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted, and null or empty becomes "Untagged"; Unity accepts only
			// tags defined in the project and rejects any other name.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			// A plain string comparison, so an unknown tag just gives false; Unity first checks
			// the tag against the project's defined tags and reports an error for one that is not
			// defined.
			return m_Tag == tag;
		}

		public Scene scene
		{
			get
			{
				var t = m_Transform;
				while (t.m_Parent != null) t = t.m_Parent;
				return new Scene(t.m_GameObject.m_SceneHandle);
			}
		}

		// ---- activation ----
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed) return false;
				var t = m_Transform;
				while (true)
				{
					var go = t.m_GameObject;
					if (!go.m_ActiveSelf) return false;
					if (t.m_Parent == null) return !go.m_IsAsset;
					t = t.m_Parent;
				}
			}
		}

		[Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was == now) return;
			if (now) EngineHost.Activate(this);
			else EngineHost.Deactivate(this);
		}

		[Obsolete("gameObject.SetActiveRecursively() is obsolete. Use GameObject.SetActive(), which is now inherited by children.")]
		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			var c = AddComponentSilently(componentType);
			if (c == null) return null;
			var mb = c as MonoBehaviour;
			if (mb != null && !IsAsset) EngineHost.AwakeAndEnable(mb);
			return c;
		}

		// Adds the component (and the ones it requires) without sending any message: as deserialization does.
		internal Component AddComponentSilently(Type componentType)
		{
			if (m_Destroyed || componentType == null) return null;
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface || componentType.ContainsGenericParameters)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform(new RectTransform());
				return m_Transform;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (req == null || req == componentType) continue;
					if (GetComponent(req) == null)
					{
						if (req.IsAbstract) continue;
						AddComponentSilently(req);
					}
				}
			}
			var c = Cloner.CreateComponent(componentType);
			c.m_GameObject = this;
			m_Components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null && !IsAsset) EngineHost.Register(mb);
			return c;
		}

		internal void ReplaceTransform(Transform t)
		{
			var old = m_Transform;
			t.m_GameObject = this;
			t.m_LocalPosition = old.m_LocalPosition;
			t.m_LocalRotation = old.m_LocalRotation;
			t.m_LocalScale = old.m_LocalScale;
			t.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				int i = old.m_Parent.m_Children.IndexOf(old);
				if (i >= 0) old.m_Parent.m_Children[i] = t;
			}
			t.m_Children.AddRange(old.m_Children);
			foreach (var child in t.m_Children) child.m_Parent = t;
			old.m_Children.Clear();
			int idx = m_Components.IndexOf(old);
			m_Components[idx] = t;
			m_Transform = t;
			old.m_Destroyed = true;
		}

		public T GetComponent<T>()
		{
			var c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (var c in m_Components)
			{
				if (c.m_Destroyed) continue;
				for (var t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type || t.FullName == type) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			GetComponents(list);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (var c in m_Components)
				if (!c.m_Destroyed && c is T) results.Add((T)(object)c);
		}

		public Component[] GetComponents(Type type)
		{
			var list = new List<Component>();
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var c = GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !IsAsset) return null;
			if (includeInactive || m_ActiveSelf)
			{
				var c = GetComponent(type);
				if (c != null) return c;
			}
			foreach (var child in m_Transform.m_Children)
			{
				if (child.m_Destroyed || !includeInactive && !child.m_GameObject.m_ActiveSelf) continue;
				var c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			var found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			foreach (var c in found) results.Add((T)(object)c);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy && !IsAsset) return;
			CollectBelow(type, includeInactive, found);
		}

		void CollectBelow(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !m_ActiveSelf) return;
			foreach (var c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (var child in m_Transform.m_Children)
				if (!child.m_Destroyed) child.m_GameObject.CollectBelow(type, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			var c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy && !t.m_GameObject.IsAsset) continue;
				var c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var list = new List<T>();
			foreach (var c in GetComponentsInParent(typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy && !t.m_GameObject.IsAsset) continue;
				foreach (var c in t.m_GameObject.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, options, true); }

		void SendMessage(string methodName, object value, SendMessageOptions options, bool hasArg)
		{
			bool received = Deliver(methodName, value, hasArg);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		bool Deliver(string methodName, object value, bool hasArg)
		{
			bool received = false;
			foreach (var c in m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (EngineHost.CallMessage(mb, methodName, value, hasArg)) received = true;
			}
			return received;
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver, true); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options, false); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { SendMessageUpwards(methodName, value, options, true); }

		void SendMessageUpwards(string methodName, object value, SendMessageOptions options, bool hasArg)
		{
			bool received = false;
			for (var t = m_Transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.Deliver(methodName, value, hasArg)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver, false); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options, false); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { BroadcastMessage(methodName, parameter, options, true); }

		void BroadcastMessage(string methodName, object value, SendMessageOptions options, bool hasArg)
		{
			bool received = Broadcast(methodName, value, hasArg);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Broadcast(string methodName, object value, bool hasArg)
		{
			if (!activeInHierarchy) return false;
			bool received = Deliver(methodName, value, hasArg);
			foreach (var child in m_Transform.m_Children.ToArray())
				if (!child.m_Destroyed && child.m_GameObject.Broadcast(methodName, value, hasArg)) received = true;
			return received;
		}

		// ---- finding ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (var go in EngineHost.s_GameObjects.ToArray())
				{
					if (go.m_Destroyed || go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					var t = go.m_Transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
				}
				return null;
			}
			foreach (var go in EngineHost.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// An undefined tag finds nothing and gives null here, as it does in
			// FindGameObjectsWithTag below; in Unity, searching for a tag the project does not
			// define throws an exception instead.
			foreach (var go in EngineHost.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var go in EngineHost.s_GameObjects.ToArray())
				if (!go.m_Destroyed && go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
