// Stand-in for Unity's rendering types (headless): nothing is drawn; renderers, materials, meshes, lights
// and cameras keep what is set, textures keep real pixels (PNG in and out), and cameras project with a
// real perspective onto the 1280x720 screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine {

public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1 }
/// <summary>
/// Unity's Directional type (1) and its area light types are not declared here.
/// </summary>
public enum LightType { Spot = 0, Point = 2 }
public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }
public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

public class Shader : Object { }

// Properties by name; the table is replaced, never changed in place, so memberwise copies stay apart.
public class Material : Object {
	internal Renderer owner;
	Dictionary<string, object> props = new Dictionary<string, object>();
	/// <summary>
	/// The shader argument is ignored and the material starts with no properties, while Unity's
	/// material takes the shader and its default property values.
	/// </summary>
	public Material(Shader shader) { }
	public Material(Material source) { props = source.props; name = source.name; }

	T Get<T>(string key) { object v; return props.TryGetValue(key, out v) ? (T)v : default(T); }
	void Set(string key, object value) { props = new Dictionary<string, object>(props); props[key] = value; }
	public Color GetColor(string propertyName) { return Get<Color>("c" + propertyName); }
	public void SetColor(string propertyName, Color color) { Set("c" + propertyName, color); }
	public void SetFloat(string propertyName, float value) { Set("f" + propertyName, value); }
	public Vector2 GetTextureOffset(string propertyName) { return Get<Vector2>("o" + propertyName); }
	public void SetTextureOffset(string propertyName, Vector2 offset) { Set("o" + propertyName, offset); }
	public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
	public Texture mainTexture { get { return Get<Texture>("t_MainTex"); } set { Set("t_MainTex", value); } }
	public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
}

public class Texture : Object {
	internal int w, h;
	public int width { get { return w; } }
	public int height { get { return h; } }
	public TextureWrapMode wrapMode { get; set; }
	public int anisoLevel { get; set; }
}

// Pixels are stored bottom row first, as in Unity; Apply builds the mip levels GetPixels(level) reads.
public class Texture2D : Texture {
	Color[] pixels;
	Color[][] mips = new Color[0][];
	readonly TextureFormat format;
	readonly bool mipmap;

	public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
		w = width; h = height; this.format = format; this.mipmap = mipmap;
		pixels = new Color[w * h];
	}

	public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
	public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }
	public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) {
		if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h || colors.Length < blockWidth * blockHeight)
			throw new ArgumentException("Texture2D.SetPixels: block " + blockWidth + "x" + blockHeight + " at " + x + "," + y + " does not fit " + w + "x" + h);
		for (int j = 0; j < blockHeight; j++) Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
	}
	public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) {
		if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h)
			throw new ArgumentException("Texture2D.GetPixels: block " + blockWidth + "x" + blockHeight + " at " + x + "," + y + " does not fit " + w + "x" + h);
		Color[] c = new Color[blockWidth * blockHeight];
		for (int j = 0; j < blockHeight; j++) Array.Copy(pixels, (y + j) * w + x, c, j * blockWidth, blockWidth);
		return c;
	}
	public Color[] GetPixels(int miplevel) {
		if (miplevel == 0) return (Color[])pixels.Clone();
		// Levels above 0 exist here only after Apply, and never for a texture made without
		// mipmaps, while Unity allocates the mip chain when a mipmapped texture is created.
		if (miplevel > mips.Length) throw new ArgumentException("Texture2D.GetPixels: no mip level " + miplevel);
		return (Color[])mips[miplevel - 1].Clone();
	}
	// Each mip level averages 2x2 blocks of the one above, down to 1x1.
	public void Apply() {
		List<Color[]> l = new List<Color[]>();
		Color[] src = pixels;
		for (int sw = w, sh = h; mipmap && (sw > 1 || sh > 1); ) {
			int dw = Math.Max(1, sw / 2), dh = Math.Max(1, sh / 2);
			Color[] d = new Color[dw * dh];
			for (int y = 0; y < dh; y++)
				for (int x = 0; x < dw; x++) {
					int x1 = Math.Min(2 * x + 1, sw - 1), y1 = Math.Min(2 * y + 1, sh - 1);
					d[y * dw + x] = (src[2 * y * sw + 2 * x] + src[2 * y * sw + x1] + src[y1 * sw + 2 * x] + src[y1 * sw + x1]) * 0.25f;
				}
			l.Add(d); src = d; sw = dw; sh = dh;
		}
		mips = l.ToArray();
	}
	// Headless a camera draws only its background: this reads that of the camera rendered this frame, else
	// of the main camera (black without one).
	public void ReadPixels(Rect source, int destX, int destY) {
		Camera cam = Camera.renderedFrame == Time.frameCount && Camera.rendered ? Camera.rendered : Camera.main;
		Color bg = cam ? cam.backgroundColor : Color.black;
		for (int y = 0; y < (int)source.height; y++)
			for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, bg);
	}

	// 8-bit PNG: RGB for RGB24, RGBA otherwise.
	public byte[] EncodeToPNG() {
		int ch = format == TextureFormat.RGB24 ? 3 : 4;
		MemoryStream raw = new MemoryStream();
		for (int y = h - 1; y >= 0; y--) {
			raw.WriteByte(0);
			for (int x = 0; x < w; x++) {
				Color c = pixels[y * w + x];
				raw.WriteByte(Byte(c.r)); raw.WriteByte(Byte(c.g)); raw.WriteByte(Byte(c.b));
				if (ch == 4) raw.WriteByte(Byte(c.a));
			}
		}
		MemoryStream z = new MemoryStream();
		using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
		byte[] ihdr = new byte[13];
		Put(ihdr, 0, w); Put(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = (byte)(ch == 4 ? 6 : 2);
		Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}
	// Reads an 8-bit, non-interlaced gray, gray+alpha, RGB or RGBA PNG and takes its size; false otherwise.
	public bool LoadImage(byte[] data) {
		// Unity's LoadImage also accepts JPG and 16-bit PNG data, while this stub returns false
		// for them.
		try {
			int pw = 0, ph = 0, type = -1, pos = 8;
			MemoryStream idat = new MemoryStream();
			while (pos + 8 <= data.Length) {
				int len = Get(data, pos);
				string kind = Encoding.ASCII.GetString(data, pos + 4, 4);
				if (kind == "IHDR") {
					pw = Get(data, pos + 8); ph = Get(data, pos + 12); type = data[pos + 17];
					if (data[pos + 16] != 8 || data[pos + 20] != 0) return false;
				}
				else if (kind == "IDAT") idat.Write(data, pos + 8, len);
				pos += len + 12;
			}
			int ch = type == 0 ? 1 : type == 4 ? 2 : type == 2 ? 3 : type == 6 ? 4 : 0;
			if (ch == 0 || pw <= 0 || ph <= 0) return false;
			idat.Position = 0;
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
			byte[] b = raw.ToArray();
			int stride = pw * ch;
			byte[] prev = new byte[stride], cur = new byte[stride];
			Color[] px = new Color[pw * ph];
			for (int row = 0; row < ph; row++) {
				int f = b[row * (stride + 1)];
				for (int i = 0; i < stride; i++) {
					int a = i >= ch ? cur[i - ch] : 0, up = prev[i], c = i >= ch ? prev[i - ch] : 0, v = b[row * (stride + 1) + 1 + i];
					int p = a + up - c, pa = Math.Abs(p - a), pb = Math.Abs(p - up), pc = Math.Abs(p - c);
					cur[i] = (byte)(v + (f == 1 ? a : f == 2 ? up : f == 3 ? (a + up) / 2 : f == 4 ? (pa <= pb && pa <= pc ? a : pb <= pc ? up : c) : 0));
				}
				for (int x = 0; x < pw; x++) {
					int o = x * ch;
					float g = cur[o] / 255f;
					px[(ph - 1 - row) * pw + x] = ch <= 2 ? new Color(g, g, g, ch == 2 ? cur[o + 1] / 255f : 1)
						: new Color(g, cur[o + 1] / 255f, cur[o + 2] / 255f, ch == 4 ? cur[o + 3] / 255f : 1);
				}
				byte[] t = prev; prev = cur; cur = t;
			}
			w = pw; h = ph; pixels = px;
			Apply();
			return true;
		}
		catch (Exception) { return false; }
	}

	static byte Byte(float f) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255); }
	static int Get(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
	static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
	static void Chunk(Stream s, string kind, byte[] data) {
		byte[] b = new byte[data.Length + 12];
		Put(b, 0, data.Length);
		Encoding.ASCII.GetBytes(kind, 0, 4, b, 4);
		data.CopyTo(b, 8);
		uint crc = 0xFFFFFFFF;
		for (int i = 4; i < data.Length + 8; i++) {
			crc ^= b[i];
			for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
		}
		Put(b, data.Length + 8, (int)~crc);
		s.Write(b, 0, b.Length);
	}
}

public class Mesh : Object {
	Vector3[] v = new Vector3[0];
	public Vector3[] vertices { get { return (Vector3[])v.Clone(); } set { v = (Vector3[])value.Clone(); RecalculateBounds(); } }
	public Vector3[] normals { get; private set; } = new Vector3[0];
	/// <summary>
	/// uv and triangles are plain fields here, so a read gives the stored array itself, while
	/// Unity's properties of these names return and take copies.
	/// </summary>
	public Vector2[] uv = new Vector2[0];
	public int[] triangles = new int[0];
	internal Bounds bounds;
	// Each vertex gets the normalised sum of the normals of the triangles it is in.
	public void RecalculateNormals() {
		Vector3[] n = new Vector3[v.Length];
		for (int i = 0; i + 2 < triangles.Length; i += 3) {
			int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
			Vector3 f = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
			n[a] += f; n[b] += f; n[c] += f;
		}
		for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
		normals = n;
	}
	public void RecalculateBounds() {
		Vector3 lo = v.Length > 0 ? v[0] : Vector3.zero, hi = lo;
		foreach (Vector3 p in v) { lo = Physics.Min(lo, p); hi = Physics.Max(hi, p); }
		bounds = new Bounds((lo + hi) * 0.5f, hi - lo);
	}
}

public class MeshFilter : Component {
	public Mesh sharedMesh;
	/// <summary>
	/// Unlike Unity, reading mesh gives the shared mesh itself, not a copy made for this filter
	/// alone.
	/// </summary>
	public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
}

public class Renderer : Component {
	public bool enabled = true;
	Material[] materials = new Material[0];

	public Material[] sharedMaterials { get { return (Material[])materials.Clone(); } set { materials = value == null ? new Material[0] : (Material[])value.Clone(); } }
	public Material sharedMaterial {
		get { return materials.Length > 0 ? materials[0] : null; }
		set { if (materials.Length == 0) materials = new Material[1]; else materials = (Material[])materials.Clone(); materials[0] = value; }
	}
	// The first material, copied once for this renderer alone.
	public Material material {
		get {
			Material m = sharedMaterial;
			if (m && !ReferenceEquals(m.owner, this)) sharedMaterial = m = new Material(m) { owner = this, name = m.name + " (Instance)" };
			return m;
		}
	}
	// The world box of the mesh (a unit cube when there is none).
	public Bounds bounds {
		get {
			MeshFilter mf = GetComponent<MeshFilter>();
			Mesh m = this is SkinnedMeshRenderer ? ((SkinnedMeshRenderer)this).sharedMesh : mf ? mf.sharedMesh : null;
			return m ? Physics.WorldBox(transform, m.bounds.center, m.bounds.size) : Physics.WorldBox(transform, Vector3.zero, Vector3.one);
		}
	}
}

public class MeshRenderer : Renderer { }

public class SkinnedMeshRenderer : Renderer {
	public Mesh sharedMesh;
}

public class LineRenderer : Renderer {
	Vector3[] positions = new Vector3[0];
	public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
	public void SetPosition(int index, Vector3 position) { positions[index] = position; }
}

public class Light : Behaviour {
	public LightType type = LightType.Point;
	public float intensity = 1, range = 10;
	public Color color = Color.white;
	public LightRenderMode renderMode;
}

// Perspective from fieldOfView (vertical, degrees) onto the whole screen; the camera looks along its +z.
public class Camera : Behaviour {
	public float fieldOfView = 60, nearClipPlane = 0.3f;
	public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
	public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

	// The first enabled camera, or null; looked up again each frame, while there is none, or once it is off.
	static Camera mainCam;
	static int mainFrame = -1;
	public static Camera main {
		get {
			if (mainFrame != Time.frameCount || !(mainCam && mainCam.enabled && mainCam.gameObject.activeInHierarchy)) {
				mainCam = null;
				// Unity's Camera.main takes only cameras tagged MainCamera, while this stub takes
				// the first enabled camera EngineHost.All returns, whatever its tag.
				foreach (Camera c in EngineHost.All<Camera>()) if (c.enabled) { mainCam = c; break; }
				mainFrame = Time.frameCount;
			}
			return mainCam;
		}
	}
	internal static Camera rendered;
	internal static int renderedFrame = -1;
	public void Render() { rendered = this; renderedFrame = Time.frameCount; }
	/// <summary>
	/// The player setting is never read here: UsePlayerSettings is always taken as Forward.
	/// </summary>
	public RenderingPath actualRenderingPath { get { return renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath; } }

	float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
	float Aspect { get { return Screen.width / (float)Screen.height; } }
	public Ray ScreenPointToRay(Vector3 position) {
		Vector3 d = transform.rotation * new Vector3((position.x / Screen.width * 2 - 1) * TanHalf * Aspect, (position.y / Screen.height * 2 - 1) * TanHalf, 1);
		return new Ray(transform.position + d * nearClipPlane, d);
	}
	// x and y from 0 to 1 across the view, z the distance in front of the camera.
	public Vector3 WorldToViewportPoint(Vector3 position) {
		Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
		return new Vector3(0.5f + p.x / (2 * p.z * TanHalf * Aspect), 0.5f + p.y / (2 * p.z * TanHalf), p.z);
	}
	public Vector3 WorldToScreenPoint(Vector3 position) {
		Vector3 v = WorldToViewportPoint(position);
		return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
	}
}

// Headless nothing is drawn.
public sealed class Graphics {
	public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
	public static void DrawTexture(Rect screenRect, Texture texture) { }
}

public sealed class Gizmos {
	public static Color color { get; set; } = Color.white;
	public static void DrawLine(Vector3 from, Vector3 to) { }
	public static void DrawRay(Vector3 from, Vector3 direction) { }
	public static void DrawCube(Vector3 center, Vector3 size) { }
}
}
