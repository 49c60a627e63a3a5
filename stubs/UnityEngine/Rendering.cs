// Stand-in of the Unity engine API (plain, written from the callers in src/): renderers, materials,
// shaders, textures, sprites, meshes, text meshes, particles, gizmos and Graphics. They store what the
// scripts set and draw nothing. As in Unity, Renderer.material and MeshFilter.mesh hand out a copy owned
// by that renderer or filter the first time, so a script never changes a material or mesh it shares.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		static readonly List<string> sSortingLayers = new List<string> { "Default" };
		Material[] m_materials = new Material[1];
		string m_sortingLayerName = "Default";

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		/// <summary>
		/// Setting this leaves sortingLayerName unchanged in this stub, and its value is the
		/// layer's position in a list of the names seen so far. In Unity, sorting layer IDs are
		/// unique IDs that select the layer.
		/// </summary>
		public int sortingLayerID { get; set; }
		public string sortingLayerName
		{
			get { return m_sortingLayerName; }
			set
			{
				m_sortingLayerName = value;
				// Any name not seen before becomes a new layer here, whereas in Unity only the
				// layers set up in the project exist.
				if (!sSortingLayers.Contains(value)) sSortingLayers.Add(value);
				sortingLayerID = sSortingLayers.IndexOf(value);
			}
		}

		Material Own(int i)
		{
			Material m = m_materials[i];
			if (m == null || m.m_owner != this) { m = m == null ? new Material(Shader.Find("Sprites/Default")) : new Material(m); m.m_owner = this; m_materials[i] = m; }
			return m;
		}
		public Material sharedMaterial
		{
			get { return m_materials.Length == 0 ? null : m_materials[0]; }
			set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
		}
		public Material material
		{
			get { if (m_materials.Length == 0) m_materials = new Material[1]; return Own(0); }
			set { sharedMaterial = value; }
		}
		/// <summary>A copy of the array of this renderer's own materials; assign it back to change them.</summary>
		public Material[] materials
		{
			get { for (int i = 0; i < m_materials.Length; i++) Own(i); return (Material[])m_materials.Clone(); }
			set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null || m_mesh.m_owner != this) { m_mesh = m_mesh == null ? new Mesh() : m_mesh.Copy(); m_mesh.m_owner = this; }
				return m_mesh;
			}
			set { m_mesh = value; }
		}
	}

	public class Mesh : Object
	{
		internal Component m_owner;
		Vector3[] m_vertices = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		List<int[]> m_triangles = new List<int[]> { new int[0] };

		public Mesh() { name = "Mesh"; }
		internal Mesh Copy()
		{
			var m = new Mesh { name = name, m_vertices = vertices, m_uv = uv };
			m.m_triangles = m_triangles.Select(t => (int[])t.Clone()).ToList();
			return m;
		}
		/// <summary>Returns a copy; assign the array back to change the mesh.</summary>
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		public int[] triangles { get { return m_triangles.SelectMany(t => t).ToArray(); } set { m_triangles = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() }; } }
		public int subMeshCount
		{
			get { return m_triangles.Count; }
			set { while (m_triangles.Count < value) m_triangles.Add(new int[0]); if (value > 0 && m_triangles.Count > value) m_triangles.RemoveRange(value, m_triangles.Count - value); }
		}
		public void SetTriangles(int[] tris, int submesh)
		{
			if (submesh < 0 || submesh >= m_triangles.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
			m_triangles[submesh] = (int[])tris.Clone();
		}
		public int[] GetTriangles(int submesh) { return (int[])m_triangles[submesh].Clone(); }
		public void Clear() { m_vertices = new Vector3[0]; m_uv = new Vector2[0]; m_triangles = m_triangles.Select(t => new int[0]).ToList(); }
		/// <summary>The local box around the vertices.</summary>
		public Bounds bounds
		{
			get
			{
				if (m_vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 lo = m_vertices[0], hi = m_vertices[0];
				foreach (Vector3 v in m_vertices)
				{
					lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
					hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
				}
				return new Bounds((lo + hi) * 0.5f, hi - lo);
			}
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		Shader(string name) { this.name = name; }
		public static Shader Find(string name)
		{
			Shader s;
			// Any name gives a shader, created on first use, unlike Unity, where Find returns null
			// for a shader it cannot find.
			if (!sShaders.TryGetValue(name, out s) || s == null) sShaders[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object
	{
		internal Renderer m_owner;
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "Material" : shader.name; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (var p in source.m_props) m_props[p.Key] = p.Value;
		}
		/// <summary>From shader source text; the shader is named by its first quoted word.</summary>
		public Material(string contents)
		{
			string[] parts = contents.Split('"');
			shader = Shader.Find(parts.Length > 1 ? parts[1] : "");
			name = shader.name;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>
		/// _Color counts as present on every material here, whatever the shader, while Unity
		/// answers from the material's shader.
		/// </summary>
		public bool HasProperty(string propertyName) { return propertyName == "_Color" || m_props.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color value) { m_props[propertyName] = value; }
		public Color GetColor(string propertyName) { object v; return m_props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white; }
		public void SetTexture(string propertyName, Texture value) { m_props[propertyName] = value; }
		public Texture GetTexture(string propertyName) { object v; return m_props.TryGetValue(propertyName, out v) ? v as Texture : null; }
		public void SetVector(string propertyName, Vector4 value) { m_props[propertyName] = value; }
		public void SetInt(string propertyName, int value) { m_props[propertyName] = value; }
		public void SetMatrix(string propertyName, Matrix4x4 value) { m_props[propertyName] = value; }
	}

	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// format and mipmap are ignored here, so the texture keeps only its size.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
		/// <summary>Checks the block like Unity does; the pixels themselves are not kept.</summary>
		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
				throw new ArgumentException("Texture rectangle is out of bounds (" + x + "+" + blockWidth + " > " + width + " or " + y + "+" + blockHeight + " > " + height + ")");
			if (colors == null || colors.Length < blockWidth * blockHeight)
				throw new ArgumentException("Array size must be at least width*height");
		}
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		/// <summary>
		/// depth is ignored here.
		/// </summary>
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public sealed class Sprite : Object
	{
		Sprite() { }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>In pixels from the rect's corner.</summary>
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		/// <summary>Local bounds, in units, before the transform.</summary>
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
				Vector2 center = new Vector2((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit);
				return new Bounds(center, size);
			}
		}
		/// <summary>pivot is normalized (0.5, 0.5 is the centre) as in Unity.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture == null ? "Sprite" : texture.name };
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	/// <summary>Plays no particles. isPlaying is true from Play until duration seconds of game time have passed
	/// (unless loop) or Stop.</summary>
	public class ParticleSystem : Component
	{
		bool m_playing;
		float m_playStart;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public bool isPlaying { get { return m_playing && (loop || Time.time - m_playStart < duration); } }
		public void Play() { m_playing = true; m_playStart = Time.time; }
		public void Stop() { m_playing = false; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
