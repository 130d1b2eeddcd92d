// Stand-in for the Unity engine API: UnityEngine.GameObject (components, activity, tags, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		bool active = true;
		Transform cachedTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.assetDepth > 0;
			components.Add(new Transform { go = this });
			Engine.Register(this);
		}

		// Copy of another object's own settings, without components (used by Instantiate).
		internal GameObject(GameObject source, bool asset)
		{
			name = source.name;
			tag = source.tag;
			active = source.active;
			isAsset = asset;
			Engine.Register(this);
		}

		/// <summary>
		/// Any string is accepted as a tag here, whereas Unity raises an error when the tag is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public GameObject gameObject { get { return this; } }

		public Transform transform
		{
			get
			{
				if (cachedTransform == null) cachedTransform = (Transform)components.Find(c => c is Transform);
				return cachedTransform;
			}
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (isDestroyed || !active || isAsset) return false;
				Transform p = transform.parentTransform;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value || isDestroyed) return;
			bool before = activeInHierarchy;
			active = value;
			Engine.ActivityChanged(this, before);
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is TextMesh && GetComponent<Renderer>() == null) AddComponent(typeof(Renderer));
			Engine.Activate(this);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.isDestroyed) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (!c.isDestroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}

		// This object and its active children, as Unity does by default.
		public Component[] GetComponentsInChildren(Type type)
		{
			var found = new List<Object>();
			CollectInChildren(this, type, found);
			return (Component[])Engine.TypedArray(found, typeof(Component).IsAssignableFrom(type) ? type : typeof(Component));
		}

		static void CollectInChildren(GameObject go, Type type, List<Object> found)
		{
			foreach (Component c in go.components)
				if (type.IsInstanceOfType(c) && !c.isDestroyed) found.Add(c);
			foreach (Transform child in go.transform.children)
				if (child.gameObject.activeSelf) CollectInChildren(child.gameObject, type, found);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parentTransform)
			{
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		// Finds an active scene object by name, or by a path "a/b" ("/a/b" starts at a root).
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			string rest = string.Join("/", parts, 1, parts.Length - 1);
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != parts[0] || !go.activeInHierarchy) continue;
				if (name.StartsWith("/") && go.transform.parentTransform != null) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, and FindWithTag gives null, unlike
		/// Unity, which throws for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var found = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
				if (go.tag == tag && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, true, options); }

		void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value, hasValue) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, true, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { BroadcastMessage(methodName, parameter, true, options); }

		void BroadcastMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			if (!Broadcast(this, methodName, value, hasValue) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		static bool Broadcast(GameObject go, string methodName, object value, bool hasValue)
		{
			bool received = Engine.Send(go, methodName, value, hasValue);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeInHierarchy) received |= Broadcast(child.gameObject, methodName, value, hasValue);
			return received;
		}
	}
}
