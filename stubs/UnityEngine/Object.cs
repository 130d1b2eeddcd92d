// Stand-in for the Unity engine API: UnityEngine.Object (names, lifetime, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objectName = "";
		internal bool isDestroyed;

		public string name
		{
			get { Component c = this as Component; return c != null && c.go != null ? c.go.name : objectName; }
			set { Component c = this as Component; if (c != null && c.go != null) c.go.name = value; else objectName = value; }
		}

		public int GetInstanceID() { return id; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && isDestroyed); }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return (object)o == null || o.isDestroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destruction happens at the end of the current frame (right away when no frame is running).
		public static void Destroy(Object obj) { Engine.QueueDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			// The flag is set on any object, even a child, whereas Unity applies DontDestroyOnLoad
			// only to root GameObjects or components on them and warns otherwise.
			Component c = target as Component;
			GameObject go = c != null ? c.gameObject : target as GameObject;
			if (go != null) go.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Active scene objects only, as a typed array (callers cast it, e.g. to GameObject[]).
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.isDestroyed) found.Add(c);
			}
			return Engine.TypedArray(found, type);
		}

		public static Object Instantiate(Object original) { return Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject go = comp != null ? comp.gameObject : original as GameObject;
			if (go == null)
			{
				Object copy = original.CloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			clone.transform.position = position ?? go.transform.position;
			clone.transform.rotation = position.HasValue ? rotation : go.transform.rotation;
			foreach (Object o in map.Values)
				if (o is Component) RemapFields((Component)o, map);
			Engine.Activate(clone);
			return comp != null ? map[comp] : clone;
		}

		// A shallow copy with its own identity; Material and others copy their own tables.
		internal virtual Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.id = ++nextId;
			copy.isDestroyed = false;
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source, Engine.assetDepth > 0);
			map[source] = clone;
			foreach (Component c in source.components)
			{
				Component cc = (Component)c.CloneObject();
				cc.go = clone;
				cc.ResetState();
				clone.components.Add(cc);
				map[c] = cc;
			}
			Transform t = clone.transform;
			t.parentTransform = parent;
			if (parent != null) parent.children.Add(t);
			foreach (Transform child in source.transform.children.ToArray())
				CloneTree(child.gameObject, t, map);
			return clone;
		}

		// Points references to objects inside the copied hierarchy at their copies; arrays and lists get their own copy.
		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			// Fields holding other class instances are not copied, so the clone shares them with
			// the original, while Unity copies serialized fields by value; only direct Object
			// references, one-dimensional arrays and List<T> are remapped here.
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object)
					{
						Object mapped;
						if (map.TryGetValue((Object)v, out mapped)) f.SetValue(c, mapped);
					}
					else if (v is Array && ((Array)v).Rank == 1)
					{
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
						f.SetValue(c, a);
					}
					else if (v is IList && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						IList l = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in (IList)v) l.Add(Remap(e, map));
						f.SetValue(c, l);
					}
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object mapped;
			return v is Object && map.TryGetValue((Object)v, out mapped) ? mapped : v;
		}
	}
}
