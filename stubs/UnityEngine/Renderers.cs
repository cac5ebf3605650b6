// Stand-in for the Unity engine: renderers (Renderer, SpriteRenderer, MeshRenderer, LineRenderer), MeshFilter, TextMesh, Camera. They hold values; nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] mats = new Material[] { new Material { name = "Default-Material" } };

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public bool receiveShadows { get; set; } = true;

		// As in the engine, reading material gives this renderer its own copy of a material it does not own yet.
		public Material material
		{
			get => mats.Length == 0 ? null : Own(0);
			set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
		}

		public Material[] materials
		{
			get { Material[] r = new Material[mats.Length]; for (int i = 0; i < mats.Length; i++) r[i] = Own(i); return r; }
			set => mats = value == null ? new Material[0] : (Material[])value.Clone();
		}

		private Material Own(int i)
		{
			Material m = mats[i];
			if (m != null && !ReferenceEquals(m.owner, this))
			{
				m = new Material(m) { name = m.name + " (Instance)", owner = this };
				Material[] copy = (Material[])mats.Clone();	// the array may be shared with a clone's source
				copy[i] = m;
				mats = copy;
			}
			return m;
		}
	}

	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		private Mesh _mesh;
		public Mesh mesh { get => _mesh ??= new Mesh(); set => _mesh = value; }
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] positions = { new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 1f) };
		private int positionsOwner;	// instance id of the renderer that owns the array (a clone copies it before writing)

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public int numCapVertices { get; set; }

		public int positionCount
		{
			get => positions.Length;
			set
			{
				Vector3[] a = new Vector3[value < 0 ? 0 : value];
				System.Array.Copy(positions, a, System.Math.Min(a.Length, positions.Length));
				positions = a;
				positionsOwner = GetInstanceID();
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			// An index outside 0..positionCount-1 is silently ignored here, while Unity's
			// SetPosition logs an index error.
			if (index < 0 || index >= positions.Length) return;
			if (positionsOwner != GetInstanceID()) { positions = (Vector3[])positions.Clone(); positionsOwner = GetInstanceID(); }
			positions[index] = position;
		}

		public Vector3 GetPosition(int index) => index >= 0 && index < positions.Length ? positions[index] : Vector3.zero;
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }
		public int cullingMask { get; set; } = -1;
		public int eventMask { get; set; } = -1;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		/// <summary>
		/// A plain stored value, identity by default, so it does not follow orthographic,
		/// orthographicSize or the clip planes, whereas Unity's camera builds its projection from
		/// those settings.
		/// </summary>
		public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
	}
}
