// Stand-in for the Unity engine API: the engine's own loop (not a Unity type), driven by the host and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<GameObject> assetObjects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Type> placeholderTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		internal static int assetDepth;
		static int building;
		static bool inFrame;
		static string pendingLevel;

		// ---- the API for the host and tests ----

		// One frame: Start for new components, physics, Update, coroutines, LateUpdate, OnGUI,
		// end-of-frame coroutines, destroys, then a pending level load.
		public static void Frame(float dt = 1f / 30f)
		{
			inFrame = true;
			try
			{
				// Time moves forward by the dt given here, not by measured wall-clock time as in
				// Unity, so each call stands for one frame of exactly that length.
				Time.Advance(dt);
				RunStarts();
				// Physics advances once per frame by the frame's deltaTime and no FixedUpdate is
				// sent, unlike Unity, whose fixed-timestep physics may run several times or not at
				// all in a frame.
				StepPhysics();
				RunPhase("Update");
				RunCoroutines(false);
				RunPhase("LateUpdate");
				// OnGUI runs once per frame with no GUI event, whereas Unity calls it once for
				// each GUI event, such as layout and repaint, within a frame.
				RunPhase("OnGUI");
				RunCoroutines(true);
				ProcessDestroys();
				if (pendingLevel != null)
				{
					string level = pendingLevel;
					pendingLevel = null;
					LoadLevelNow(level);
					ProcessDestroys();
				}
			}
			finally
			{
				inFrame = false;
				Input.EndFrame();
			}
		}

		public static void Frames(int n, float dt = 1f / 30f)
		{
			for (int i = 0; i < n; i++) Frame(dt);
		}

		// The builder creates the scene's objects; their Awake/OnEnable run after it returns, as on a scene load.
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Built on its first Resources.Load(path), as an asset.
		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; }

		public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

		// Resources.Load of an unknown path under this prefix answers a blank object of this type.
		public static void RegisterPlaceholderType(string pathPrefix, Type t) { placeholderTypes[pathPrefix] = t; }

		// GameObjects made between these calls are assets: outside the scene and without lifecycle calls.
		public static void BeginAsset() { assetDepth++; }
		public static void EndAsset() { if (assetDepth > 0) assetDepth--; }

		public static GameObject[] AllGameObjects { get { return scene.ToArray(); } }

		// Sends OnApplicationQuit to the scene's scripts and saves PlayerPrefs, as Unity does on exit.
		public static void Quit()
		{
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components.ToArray())
					Lifecycle(c, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		// For tests: drops every object without lifecycle calls and resets time, input and pending work.
		// Registrations stay; lazily built prefabs and placeholders are built again on their next load.
		public static void Reset()
		{
			foreach (GameObject go in scene) MarkDestroyed(go);
			scene.Clear();
			foreach (Object o in Resources.loaded.Values)
				if (o is GameObject) RemoveAsset((GameObject)o);
			Resources.loaded.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			timedDestroys.Clear();
			pendingLevel = null;
			building = 0;
			assetDepth = 0;
			inFrame = false;
			Time.Reset();
			Input.Reset();
			Application.loadedLevelName = "";
			Debug.errors.Clear();
		}

		// ---- objects ----

		internal static void Register(GameObject go)
		{
			if (go.isAsset) assetObjects.Add(go);
			else scene.Add(go);
		}

		internal static GameObject[] SceneObjects() { return scene.ToArray(); }
		internal static GameObject[] AssetObjects() { return assetObjects.ToArray(); }

		internal static Object[] TypedArray(List<Object> items, Type type)
		{
			if (!typeof(Object).IsAssignableFrom(type)) type = typeof(Object);
			Array a = Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
			return (Object[])a;
		}

		static void MarkDestroyed(GameObject go)
		{
			go.isDestroyed = true;
			foreach (Component c in go.components) c.isDestroyed = true;
		}

		static void RemoveAsset(GameObject go)
		{
			foreach (Transform t in go.transform.children) RemoveAsset(t.gameObject);
			MarkDestroyed(go);
			assetObjects.Remove(go);
		}

		/// <summary>
		/// Unlike Unity, where Destroy always waits for the end of the current frame, an object
		/// destroyed while no Frame is running goes at once; inside a frame it waits for
		/// ProcessDestroys, and a delay counts from Time.time.
		/// </summary>
		internal static void QueueDestroy(Object obj, float t)
		{
			if ((object)obj == null || obj.isDestroyed) return;
			if (t > 0f) timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
			else if (inFrame) destroyQueue.Add(obj);
			else DestroyNow(obj);
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < timedDestroys.Count; i++)
			{
				if (timedDestroys[i].Value > Time.time) continue;
				destroyQueue.Add(timedDestroys[i].Key);
				timedDestroys.RemoveAt(i--);
			}
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed) return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				Transform p = go.transform.parentTransform;
				if (p != null) p.children.Remove(go.transform);
				go.transform.parentTransform = null;
			}
			else if (c is Transform)
			{
				Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (c != null)
			{
				if (c.enabledCalled) { c.enabledCalled = false; Lifecycle(c, "OnDisable"); }
				if (c.awoken) Lifecycle(c, "OnDestroy");
				c.isDestroyed = true;
				c.go.components.Remove(c);
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
			else obj.isDestroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c.awoken && !c.isDestroyed) Lifecycle(c, "OnDestroy");
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components)
			{
				c.isDestroyed = true;
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
			go.isDestroyed = true;
			if (!scene.Remove(go)) assetObjects.Remove(go);
		}

		// ---- lifecycle ----

		// Awake and OnEnable for the components of an object that is (now) active in the scene.
		internal static void Activate(GameObject go)
		{
			if (building > 0 || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
			{
				if (c.isDestroyed) continue;
				if (!go.activeInHierarchy) return;
				if (!c.awoken) { c.awoken = true; Lifecycle(c, "Awake"); }
				if (!c.isDestroyed && go.activeInHierarchy && c.IsEnabled && !c.enabledCalled)
				{
					c.enabledCalled = true;
					Lifecycle(c, "OnEnable");
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
		}

		// OnDisable for an object that stopped being active; its coroutines stop, as in Unity.
		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.enabledCalled) { c.enabledCalled = false; Lifecycle(c, "OnDisable"); }
				if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, null);
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		internal static void ActivityChanged(GameObject go, bool before)
		{
			bool after = go.activeInHierarchy;
			if (before == after) return;
			if (after) Activate(go);
			else Deactivate(go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || b.isDestroyed) return;
			if (b.enabled && building == 0 && b.awoken && !b.enabledCalled && b.go.activeInHierarchy)
			{
				b.enabledCalled = true;
				Lifecycle(b, "OnEnable");
			}
			else if (!b.enabled && b.enabledCalled)
			{
				b.enabledCalled = false;
				Lifecycle(b, "OnDisable");
			}
		}

		static void Lifecycle(Component c, string method)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = FindMethod(c.GetType(), method);
			if (m == null) return;
			IEnumerator routine = Call(m, c, null) as IEnumerator;
			if (routine != null) StartCoroutine((MonoBehaviour)c, routine, method);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (GameObject go in SceneObjects())
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour && c.enabledCalled && !c.started && !c.isDestroyed)
						{
							c.started = true;
							any = true;
							Lifecycle(c, "Start");
						}
				if (!any) return;
			}
		}

		static void RunPhase(string method)
		{
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && c.enabledCalled && c.started && !c.isDestroyed)
					{
						MethodInfo m = FindMethod(c.GetType(), method);
						if (m != null) Call(m, c, null);
					}
		}

		static void StepPhysics()
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb != null) rb.Step(Time.deltaTime);
			}
			Physics.Contacts();
		}

		// ---- level loading ----

		internal static void LoadLevel(string name)
		{
			if (inFrame) pendingLevel = name;
			else LoadLevelNow(name);
		}

		static void LoadLevelNow(string name)
		{
			string key = null;
			foreach (string k in scenes.Keys)
				if (string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) key = k;
			if (key == null)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in SceneObjects())
				if (!go.isDestroyed && go.transform.parentTransform == null && !go.dontDestroyOnLoad) DestroyNow(go);
			Application.loadedLevelName = key;
			building++;
			try { scenes[key](); }
			catch (Exception e) { LogException(e); }
			finally { building--; }
			foreach (GameObject go in SceneObjects())
				if (go.transform.parentTransform == null) Activate(go);
		}

		// ---- messages and reflection ----

		// Methods of that name with at most one parameter, the most derived class first.
		static MethodInfo[] FindMethods(Type type, string name)
		{
			MethodInfo[] found;
			if (methodCache.TryGetValue((type, name), out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
			found = list.ToArray();
			methodCache[(type, name)] = found;
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			foreach (MethodInfo m in FindMethods(type, name))
				if (m.GetParameters().Length == 0) return m;
			return null;
		}

		// Calls the method on every script of an active object; IEnumerator results run as coroutines.
		internal static bool Send(GameObject go, string name, object value, bool hasValue)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || c.isDestroyed) continue;
				MethodInfo[] methods = FindMethods(c.GetType(), name);
				if (methods.Length == 0) continue;
				received = true;
				MethodInfo chosen = null;
				object[] args = null;
				if (hasValue)
					foreach (MethodInfo m in methods)
					{
						ParameterInfo[] ps = m.GetParameters();
						object converted;
						if (ps.Length == 1 && Accepts(ps[0].ParameterType, value, out converted)) { chosen = m; args = new object[] { converted }; break; }
					}
				if (chosen == null) chosen = FindMethod(c.GetType(), name);
				if (chosen == null)
				{
					Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + (hasValue
						? ": no overload takes " + (value == null ? "null" : value.GetType().Name)
						: ". Calling function " + name + " with no parameters but the function requires 1."));
					continue;
				}
				IEnumerator routine = Call(chosen, c, args) as IEnumerator;
				if (routine != null) StartCoroutine((MonoBehaviour)c, routine, name);
			}
			return received;
		}

		static bool Accepts(Type p, object value, out object converted)
		{
			converted = value;
			if (value == null) return !p.IsValueType || Nullable.GetUnderlyingType(p) != null;
			if (p.IsInstanceOfType(value)) return true;
			try
			{
				if (p.IsEnum && value is IConvertible) { converted = Enum.ToObject(p, value); return true; }
				if (p.IsPrimitive && value is IConvertible && value.GetType().IsPrimitive)
				{
					converted = Convert.ChangeType(value, p, System.Globalization.CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception) { }
			return false;
		}

		// Invokes a game method; an exception is logged and the engine goes on, as Unity does.
		internal static object Call(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			return null;
		}

		static void LogException(Exception e) { Debug.LogError(e.ToString()); }

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (owner.isDestroyed || owner.go == null || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in coroutines)
				if (ReferenceEquals(co.owner, owner) && (name == null || co.methodName == name)) co.done = true;
		}

		static void Step(Coroutine co)
		{
			object y;
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					// A coroutine waiting for this one goes on in the same frame, as in Unity.
					Coroutine waiter = co.waiter;
					if (waiter != null && !waiter.done && waiter.child == co && !waiter.owner.isDestroyed && waiter.owner.go.activeInHierarchy) Step(waiter);
					return;
				}
				y = co.routine.Current;
			}
			catch (Exception e)
			{
				co.done = true;
				LogException(e);
				return;
			}
			co.yieldFrame = Time.frameCount;
			co.child = null;
			co.www = null;
			co.wait = Coroutine.Wait.Other;
			if (y is WaitForSeconds) { co.wait = Coroutine.Wait.Seconds; co.resumeTime = Time.time + ((WaitForSeconds)y).seconds; }
			else if (y is WaitForEndOfFrame) co.wait = Coroutine.Wait.EndOfFrame;
			else if (y is Coroutine) co.child = (Coroutine)y;
			else if (y is IEnumerator) co.child = StartCoroutine(co.owner, (IEnumerator)y, null);
			else if (y is WWW) co.www = (WWW)y;
			else co.wait = Coroutine.Wait.Frame;
			if (co.child != null) co.child.waiter = co;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co.wait == Coroutine.Wait.EndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= co.yieldFrame) return false;
			if (co.wait == Coroutine.Wait.Seconds) return Time.time >= co.resumeTime;
			if (co.child != null) return co.child.done;
			return co.www == null || co.www.isDone;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.isDestroyed || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}
	}
}
