// Stands in for UnityEngine.Material and UnityEngine.Shader. A material keeps the values set on it by property id
// (colours, floats, vectors, textures and their offsets/scales) and reads them back; a shader is only a name, and
// the global shader values are kept the same way. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		public int maximumLOD { get; set; } = int.MaxValue;
		// The queue the engine gives opaque geometry.
		public int renderQueue { get { return 2000; } }

		private Shader(string name) { this.name = name; }

		/// <summary>
		/// Any non-empty name yields a shader, made on the first call and then cached by name,
		/// whereas Unity returns null for a name that matches no shader.
		/// </summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!found.TryGetValue(name, out s)) found[name] = s = new Shader(name);
			return s;
		}

		// Each property name gets one id for the life of the program.
		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
			return id;
		}

		public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(int nameID, float value) { globals[nameID] = value; }
		public static void SetGlobalInt(string name, int value) { globals[PropertyToID(name)] = (float)value; }
		public static void SetGlobalVector(string name, Vector4 value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { globals[PropertyToID(name)] = value; }
		public static void SetGlobalTexture(string name, Texture value) { globals[PropertyToID(name)] = value; }
		public static float GetGlobalFloat(string name) { return Get<float>(globals, PropertyToID(name)); }
		public static int GetGlobalInt(string name) { return (int)Get<float>(globals, PropertyToID(name)); }
		public static Vector4 GetGlobalVector(string name) { return Get<Vector4>(globals, PropertyToID(name)); }
		public static Color GetGlobalColor(string name) { return Get<Color>(globals, PropertyToID(name)); }
		public static Matrix4x4 GetGlobalMatrix(string name) { return Get<Matrix4x4>(globals, PropertyToID(name)); }
		public static Texture GetGlobalTexture(string name) { return Get<Texture>(globals, PropertyToID(name)); }

		internal static void ResetAll()
		{
			globals.Clear();
			globalMaximumLOD = int.MaxValue;
		}

		internal static T Get<T>(Dictionary<int, object> from, int id)
		{
			object v;
			return from.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}
	}

	public class Material : Object
	{
		// The material the engine falls back on for a renderer with none assigned.
		private static Material _default;
		internal static Material defaultMaterial { get { return _default ?? (_default = new Material(Shader.Find("Standard")) { name = "Default-Material" }); } }

		private readonly Dictionary<int, object> values = new Dictionary<int, object>();
		private readonly HashSet<string> keywords = new HashSet<string>();
		private int _renderQueue = -1;

		public Shader shader { get; set; }

		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_renderQueue = source._renderQueue;
			foreach (var kv in source.values) values[kv.Key] = kv.Value;
			keywords.UnionWith(source.keywords);
		}

		// -1 means the shader's own queue.
		public int renderQueue
		{
			get { return _renderQueue >= 0 ? _renderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { _renderQueue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		/// <summary>
		/// This is true only once a value has been set under that name, whereas Unity asks the
		/// shader whether it declares the property, so a declared but unset property counts there
		/// and a set but undeclared one does not.
		/// </summary>
		public bool HasProperty(string name) { return values.ContainsKey(Shader.PropertyToID(name)); }

		public void SetFloat(string name, float value) { values[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { values[nameID] = value; }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
		public void SetColor(string name, Color value) { values[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { values[nameID] = value; }
		public void SetVector(string name, Vector4 value) { values[Shader.PropertyToID(name)] = value; }
		public void SetVector(int nameID, Vector4 value) { values[nameID] = value; }
		public void SetTexture(string name, Texture value) { values[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int nameID, Texture value) { values[nameID] = value; }
		public void SetTextureOffset(string name, Vector2 value) { values[Shader.PropertyToID(name + "_ST.offset")] = value; }
		public void SetTextureScale(string name, Vector2 value) { values[Shader.PropertyToID(name + "_ST.scale")] = value; }

		public float GetFloat(string name) { return Shader.Get<float>(values, Shader.PropertyToID(name)); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		// A colour never set reads as white, as the engine's default colour properties do.
		public Color GetColor(string name)
		{
			object v;
			return values.TryGetValue(Shader.PropertyToID(name), out v) && v is Color ? (Color)v : Color.white;
		}
		public Vector4 GetVector(string name) { return Shader.Get<Vector4>(values, Shader.PropertyToID(name)); }
		public Texture GetTexture(string name) { return Shader.Get<Texture>(values, Shader.PropertyToID(name)); }
		public Vector2 GetTextureOffset(string name) { return Shader.Get<Vector2>(values, Shader.PropertyToID(name + "_ST.offset")); }
		public Vector2 GetTextureScale(string name)
		{
			object v;
			return values.TryGetValue(Shader.PropertyToID(name + "_ST.scale"), out v) ? (Vector2)v : Vector2.one;
		}

		public void EnableKeyword(string keyword) { keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
	}
}
