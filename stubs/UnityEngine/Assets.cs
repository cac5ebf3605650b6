// Stand-in for the Unity engine: blank assets (Sprite, Texture, Texture2D, RenderTexture, Material, Mesh, Font, AudioClip, animator assets).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17, RGBAFloat = 20 }

	public class Texture : Object
	{
		public FilterMode filterMode = FilterMode.Bilinear;
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		private Color[] pixels = new Color[0];

		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
		/// <summary>
		/// Format, mip chain and linear flag are ignored here, and only the size shapes the pixel
		/// array; Unity uses them to lay out the texture's storage.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[Math.Max(width, 0) * Math.Max(height, 0)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}

		/// <summary>
		/// Outside the texture this gives clear, unlike Unity, which clamps or repeats the
		/// coordinates by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.clear;

		/// <summary>
		/// Empty: pixels live only in the array here, while Unity uploads them to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public bool released;
		public void Release() { released = true; }
	}

	public class Sprite : Object
	{
		public Rect rect;
		public Vector2 pivot;
		public Texture2D texture;
	}

	public class Material : Object
	{
		internal object owner;	// the renderer whose instance this is (Renderer.material copies a material it does not own)
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			vectors = new Dictionary<string, Vector4>(source.vectors);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
		public void SetInt(string name, int value) { floats[name] = value; }
		public int GetInt(string name) => (int)GetFloat(name);
		public void SetColor(string name, Color value) { colors[name] = value; }
		public Color GetColor(string name) => colors.TryGetValue(name, out Color v) ? v : (name == "_Color" ? Color.white : Color.clear);
		public void SetVector(string name, Vector4 value) { vectors[name] = value; }
		public Vector4 GetVector(string name) => vectors.TryGetValue(name, out Vector4 v) ? v : new Vector4();
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture v) ? v : null;
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
	}

	public class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private int[] _triangles = new int[0];
		private Color[] _colors = new Color[0];

		// As in the engine, the getters hand out copies.
		public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		public int[] triangles { get => (int[])_triangles.Clone(); set => _triangles = value == null ? new int[0] : (int[])value.Clone(); }
		public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = value == null ? new Color[0] : (Color[])value.Clone(); }

		public void Clear() { _vertices = new Vector3[0]; _triangles = new int[0]; _colors = new Color[0]; }
	}

	public class Font : Object
	{
		public Material material = new Material { mainTexture = new Texture2D() };
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int frequency { get; set; } = 44100;
		public int channels { get; set; } = 2;
		public int samples => (int)(length * frequency);

		/// <summary>
		/// Always true here; Unity reports whether loading succeeded.
		/// </summary>
		public bool LoadAudioData() => true;

		// No sound data here: the samples read as silence.
		public bool GetData(float[] data, int offsetSamples)
		{
			Array.Clear(data, 0, data.Length);
			return true;
		}
	}

	public class RuntimeAnimatorController : Object { }

	public class AnimationClip : Object
	{
		/// <summary>
		/// Defaults to one second and can be set here; in Unity it is the clip's own read-only
		/// duration.
		/// </summary>
		public float length { get; set; } = 1f;
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
	}
}
