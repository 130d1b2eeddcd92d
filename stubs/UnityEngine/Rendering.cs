// Stand-in for the Unity engine API: renderers, materials, textures, meshes, text meshes, cameras (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = { new Material() };
		bool ownMaterials;

		public bool enabled { get; set; } = true;

		// As in Unity, reading material(s) first gives this renderer its own copies of the shared ones.
		public Material material
		{
			get { OwnMaterials(); return mats.Length > 0 ? mats[0] : null; }
			set
			{
				if (mats.Length == 0) mats = new Material[1];
				mats[0] = value;
				ownMaterials = true;
			}
		}

		public Material[] materials
		{
			get { OwnMaterials(); return (Material[])mats.Clone(); }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); ownMaterials = true; }
		}

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}

		// The object's own placement: centred on it, as large as its scale.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		void OwnMaterials()
		{
			if (ownMaterials) return;
			ownMaterials = true;
			for (int i = 0; i < mats.Length; i++)
				if (mats[i])
				{
					string name = mats[i].name;
					mats[i] = (Material)mats[i].CloneObject();
					mats[i].name = name + " (Instance)";
				}
		}

		internal override void ResetState()
		{
			base.ResetState();
			ownMaterials = false;
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public Material() { }
		public Material(Material source)
		{
			CopyTables(source);
			name = source.name;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return floats.TryGetValue(propertyName, out f) ? f : 0f; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f); }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f); }

		internal override Object CloneObject()
		{
			Material copy = (Material)base.CloneObject();
			copy.CopyTables(this);
			return copy;
		}

		void CopyTables(Material source)
		{
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();

		public static void SetGlobalColor(string propertyName, Color color) { globalColors[propertyName] = color; }
		public static Color GetGlobalColor(string propertyName) { Color c; return globalColors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture2D : Texture
	{
		Color[] pixels;

		Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			// The format and mipmap arguments are ignored here, unlike Unity, which creates the
			// texture in that format with a mip chain when mipmap is true.
			pixels = new Color[Math.Max(0, width * height)];
		}

		// Coordinates outside the texture are clamped to its edge.
		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
			// Unity clamps or repeats out-of-range coordinates by the texture's wrap mode; this
			// stub always clamps.
			return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		/// <summary>
		/// Unity uploads the pixels to the GPU here; this stub keeps only the pixel array, so the
		/// call does nothing.
		/// </summary>
		public void Apply() { }

		internal override Object CloneObject()
		{
			Texture2D copy = (Texture2D)base.CloneObject();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Unity frees the texture's GPU memory here; this stub holds none, so nothing happens.
		/// </summary>
		public void Release() { }
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public FontStyle fontStyle { get; set; }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			// Screen size is used even when targetTexture is set; Unity measures against the
			// camera's own pixel rect.
			float half = Screen.height / 2f;
			float nx = (position.x - Screen.width / 2f) / half, ny = (position.y - half) / half;
			Transform t = transform;
			if (orthographic)
				return new Ray(t.position + t.right * (nx * orthographicSize) + t.up * (ny * orthographicSize), t.forward);
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			// The perspective ray starts at the camera's position, whereas Unity's starts on the
			// near clip plane.
			return new Ray(t.position, t.forward + t.right * (nx * tan) + t.up * (ny * tan));
		}
	}

	public static class GUI
	{
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the texture during OnGUI.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
	}
}
