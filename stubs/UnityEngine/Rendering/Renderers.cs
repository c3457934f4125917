// Stands in for the engine's renderers and meshes (Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter,
// LineRenderer, TrailRenderer, Mesh, Light, UnityEngine.Rendering.ShadowCastingMode). Nothing is drawn: they hold
// the values set on them. Renderer.material (and .materials) gives the renderer its own copies of its shared
// materials on first use, as the engine does; MeshFilter.mesh likewise copies the shared mesh. Bounds are real:
// a mesh's from its vertices, a renderer's its mesh's bounds carried into world space by its transform.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Rendering.PostProcessing
{
}

namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point, Area }
	public enum LightShadows { None, Hard, Soft }

	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];

		public Mesh() { name = ""; }

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
		}
		public int vertexCount { get { return _vertices.Length; } }
		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			_vertices = new Vector3[0];
			triangles = new int[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			bounds = b;
		}

		// Each vertex's normal is the normalised sum of the faces it belongs to.
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
				n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}

		internal Mesh Copy()
		{
			return new Mesh { name = name + " Instance", _vertices = (Vector3[])_vertices.Clone(), triangles = (int[])triangles.Clone(),
				normals = (Vector3[])normals.Clone(), uv = (Vector2[])uv.Clone(), colors = (Color[])colors.Clone(), bounds = bounds };
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh _mesh;
		private bool own;

		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; own = false; } }
		// The object's own copy of the shared mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (!own) { _mesh = _mesh != null ? _mesh.Copy() : new Mesh(); own = true; }
				return _mesh;
			}
			set { _mesh = value; own = true; }
		}
	}

	public class Renderer : Component
	{
		private Material[] _shared = { Material.defaultMaterial };
		private bool own;

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		// Seen by no camera: nothing is drawn.
		public bool isVisible { get { return false; } }

		public Material sharedMaterial
		{
			get { return _shared.Length > 0 ? _shared[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])_shared.Clone(); }
			set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; own = false; }
		}
		public Material material
		{
			get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
			set { materials = new[] { value }; }
		}
		// The renderer's own copies of its shared materials, made on first use.
		public Material[] materials
		{
			get
			{
				if (!own)
				{
					var copies = new Material[_shared.Length];
					for (int i = 0; i < copies.Length; i++)
						if (_shared[i] != null) copies[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
					_shared = copies;
					own = true;
				}
				return (Material[])_shared.Clone();
			}
			set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; own = true; }
		}

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Vector3 c = local.center, e = local.extents;
				var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		internal virtual Bounds LocalBounds()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds();
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); }
		// The pose is the mesh as it stands: no bones move here.
		public void BakeMesh(Mesh mesh)
		{
			Mesh from = sharedMesh ?? new Mesh();
			mesh.vertices = from.vertices; mesh.triangles = from.triangles; mesh.normals = from.normals; mesh.uv = from.uv;
		}
	}

	public sealed class LineRenderer : Renderer
	{
		private Vector3[] points = new Vector3[0];

		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public Gradient colorGradient { get; set; } = new Gradient();

		public int positionCount
		{
			get { return points.Length; }
			set { System.Array.Resize(ref points, Mathf.Max(0, value)); }
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
		// Takes as many points as the line has (set positionCount first), as the engine does.
		public void SetPositions(Vector3[] positions) { System.Array.Copy(positions, points, Mathf.Min(positions.Length, points.Length)); }
		public int GetPositions(Vector3[] positions)
		{
			int n = Mathf.Min(positions.Length, points.Length);
			System.Array.Copy(points, positions, n);
			return n;
		}

		internal override Bounds LocalBounds()
		{
			if (points.Length == 0) return new Bounds();
			var b = new Bounds(Local(points[0]), Vector3.zero);
			foreach (Vector3 p in points) b.Encapsulate(Local(p));
			return b;
		}

		private Vector3 Local(Vector3 p) { return useWorldSpace ? transform.InverseTransformPoint(p) : p; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public float widthMultiplier { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public Gradient colorGradient { get; set; } = new Gradient();
		public bool emitting { get; set; } = true;
		public float minVertexDistance { get; set; } = 0.1f;
		// No trail points are laid down, so there are none to clear.
		public void Clear() { }
	}

	public sealed class Projector : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 10f;
		public Material material;
	}

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public float spotAngle = 30f;
		public LightShadows shadows;
		public float shadowStrength = 1f;
		public int cullingMask = -1;
	}
}
