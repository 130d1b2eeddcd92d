// Stand-in for the Unity engine API: UnityEngine.Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// What Load has made or read so far; the same path answers the same object.
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// A registered asset or prefab, else a text file under Resources/ beside the program, else a blank placeholder.
		public static Object Load(string path)
		{
			Object found;
			if (Engine.assets.TryGetValue(path, out found) && found) return found;
			if (loaded.TryGetValue(path, out found) && found) return found;
			Func<GameObject> build;
			// When no registered prefab and no text file matches, this stub still returns an
			// object: a blank placeholder of the type registered for the longest matching path
			// prefix, or a GameObject. Unity's Resources.Load returns null for a path it cannot
			// find.
			if (Engine.prefabs.TryGetValue(path, out build)) found = BuildAsset(build);
			else if ((found = ReadText(path)) == null) found = Placeholder(path);
			if (found.name == "") found.name = path.Substring(path.LastIndexOf('/') + 1);
			loaded[path] = found;
			return found;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject[] list in new[] { Engine.SceneObjects(), Engine.AssetObjects() })
				foreach (GameObject go in list)
				{
					if (type.IsInstanceOfType(go)) found.Add(go);
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c)) found.Add(c);
				}
			foreach (Dictionary<string, Object> table in new[] { Engine.assets, loaded })
				foreach (Object o in table.Values)
					if (!(o is GameObject) && o && type.IsInstanceOfType(o) && !found.Contains(o)) found.Add(o);
			return Engine.TypedArray(found, type);
		}

		static GameObject BuildAsset(Func<GameObject> build)
		{
			Engine.BeginAsset();
			try { return build(); }
			finally { Engine.EndAsset(); }
		}

		static TextAsset ReadText(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(file);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(file) + ".*"))
				return new TextAsset(File.ReadAllText(f));
			return null;
		}

		static Object Placeholder(string path)
		{
			Type type = typeof(GameObject);
			int best = -1;
			foreach (var pair in Engine.placeholderTypes)
				if (path.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase) && pair.Key.Length > best)
				{
					best = pair.Key.Length;
					type = pair.Value;
				}
			if (type == typeof(GameObject)) return BuildAsset(() => new GameObject(path.Substring(path.LastIndexOf('/') + 1)));
			return (Object)Activator.CreateInstance(type, true);
		}
	}

	public class TextAsset : Object
	{
		TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; }
	}
}
