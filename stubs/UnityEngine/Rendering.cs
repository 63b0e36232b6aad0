// Stands in for the Unity engine (renderers, materials, shaders, textures, meshes, cameras, lights): a plain stand-in,
// not the engine. Nothing is drawn: the holders keep what is set and give it back; the camera's projections are real maths.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[0];
		[NonSerialized] bool m_Instanced;
		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1]; else m_SharedMaterials = (Material[])m_SharedMaterials.Clone(); m_SharedMaterials[0] = value; m_Instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_SharedMaterials.Clone(); } set { m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = false; } }
		// the first use of material(s) gives this renderer its own copies, as Unity does
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = true; }
		}
		public Material[] materials
		{
			get { Instance(); return (Material[])m_SharedMaterials.Clone(); }
			set { sharedMaterials = value; m_Instanced = true; }
		}
		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[] { new Material(Shader.Find("Diffuse")) };
			Material[] copies = new Material[m_SharedMaterials.Length];
			for (int i = 0; i < copies.Length; i++)
				if (m_SharedMaterials[i] != null) { copies[i] = new Material(m_SharedMaterials[i]); copies[i].name = m_SharedMaterials[i].name + " (Instance)"; }
			m_SharedMaterials = copies;
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
	}
	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public bool useWorldSpace { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public void SetVertexCount(int count) { Array.Resize(ref m_Positions, count); }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public int vertexCount { get { return vertices.Length; } }
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			Shader s;
			if (name == null) return null;
			if (!s_Shaders.TryGetValue(name, out s)) { s = new Shader { name = name }; s_Shaders[name] = s; }
			return s;
		}
		public int renderQueue { get { return 2000; } }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		int m_RenderQueue = -1;

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			foreach (KeyValuePair<string, object> p in source.m_Props) m_Props[p.Key] = p.Value;
		}
		public Material(string contents) { shader = Shader.Find(contents); }

		public Shader shader { get; set; }
		public int renderQueue { get { return m_RenderQueue < 0 ? (shader != null ? shader.renderQueue : 2000) : m_RenderQueue; } set { m_RenderQueue = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST.scale", Vector2.one); } set { SetTextureScale("_MainTex", value); } }

		T Get<T>(string name, T fallback) { object v; return m_Props.TryGetValue(name, out v) && v is T t ? t : fallback; }
		public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }
		public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetInt(string propertyName, int value) { m_Props[propertyName] = (float)value; }
		public int GetInt(string propertyName) { return (int)Get(propertyName, 0f); }
		public void SetVector(string propertyName, Vector4 vector) { m_Props[propertyName] = vector; }
		public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Props[propertyName + "_ST.offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Props[propertyName + "_ST.scale"] = scale; }
	}

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	// a blank texture: it keeps its size; every pixel is clear, but a PNG's that LoadImage decoded (BigGustave)
	public sealed class Texture2D : Texture
	{
		BigGustave.Png m_Png;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; }
		public TextureFormat format { get; private set; }
		// Unity's rows count from the bottom, a PNG's from the top; a point outside is clamped
		public Color GetPixel(int x, int y)
		{
			if (m_Png == null) return Color.clear;
			BigGustave.Pixel p = m_Png.GetPixel(Mathf.Clamp(x, 0, width - 1), height - 1 - Mathf.Clamp(y, 0, height - 1));
			return new Color(p.R / 255f, p.G / 255f, p.B / 255f, p.A / 255f);
		}
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		// a PNG is decoded, a JPEG's size is read from its header; bytes that are neither give Unity's 8x8 error image
		public bool LoadImage(byte[] data)
		{
			int w, h;
			bool image = ImageSize(data, out w, out h);
			m_Png = image && data[0] == 0x89 ? BigGustave.Png.Open(data) : null;
			width = image ? w : 8;
			height = image ? h : 8;
			return image;
		}
		// PNG: the IHDR chunk; JPEG: the first SOF segment
		static bool ImageSize(byte[] data, out int w, out int h)
		{
			w = h = 0;
			if (data == null) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 3 < data.Length; )
			{
				if (data[i] != 0xFF) return false;
				int m = data[i + 1];
				if (m == 0xFF) { i++; continue; }
				if (m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					if (i + 8 >= data.Length) return false;
					h = (data[i + 5] << 8) | data[i + 6];
					w = (data[i + 7] << 8) | data[i + 8];
					return true;
				}
				i += 2 + ((data[i + 2] << 8) | data[i + 3]);
			}
			return false;
		}
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool Create() { return true; }
		public void Release() { }
		public static RenderTexture active { get; set; }
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) { return new RenderTexture(width, height, depthBuffer, format); }
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
		public static void Blit(Texture source, Material mat) { }
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = Color.gray;
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_Cameras = new List<Camera>();
		float m_Aspect = -1f;

		public Camera() { s_Cameras.Add(this); }

		// the first enabled camera tagged "MainCamera"
		public static Camera main
		{
			get
			{
				s_Cameras.RemoveAll(c => c.m_Destroyed);
				foreach (Camera c in s_Cameras) if (c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}
		public static Camera current { get { return null; } }
		public static Camera[] allCameras
		{
			get
			{
				s_Cameras.RemoveAll(c => c.m_Destroyed);
				return s_Cameras.FindAll(c => c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy).ToArray();
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
			}
			set { float w = Screen.width, h = Screen.height; rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h); }
		}
		public float aspect
		{
			get { if (m_Aspect > 0f) return m_Aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
			set { m_Aspect = value; }
		}
		public void Render() { }

		public Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; } }
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (orthographic) return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
		}

		// viewport: (0,0) bottom left, (1,1) top right, z the distance in front of the camera
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 eye = worldToCameraMatrix.MultiplyPoint3x4(position);
			float d = -eye.z;
			float hh = orthographic ? orthographicSize : Math.Max(1e-6f, d) * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (!orthographic && d == 0f) hh = 1e-6f;
			return new Vector3(eye.x / (hh * aspect) * 0.5f + 0.5f, eye.y / hh * 0.5f + 0.5f, d);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float d = position.z;
			float hh = orthographic ? orthographicSize : d * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 eye = new Vector3((position.x - 0.5f) * 2f * hh * aspect, (position.y - 0.5f) * 2f * hh, -d);
			return cameraToWorldMatrix.MultiplyPoint3x4(eye);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 position) { Rect p = pixelRect; return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z); }
		public Vector3 ScreenToViewportPoint(Vector3 position) { Rect p = pixelRect; return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z); }
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(transform.position, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	// a camera's lens flares (added by name, AddComponent("FlareLayer")): nothing is drawn
	public sealed class FlareLayer : Behaviour { }


	// a text label on the old GUI layer: nothing is drawn
	public sealed class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public Material material { get; set; } = new Material(Shader.Find("GUI/Text Shader"));
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; }
		public Color color { get; set; } = Color.white;
	}

}
