// Stand-in for Unity's rendering side (UnityEngine.CoreModule, TextRenderingModule, IMGUIModule,
// ParticleSystemModule): renderers, materials, textures (pixels kept, PNG written blank-capable),
// meshes, cameras, TextMesh, fonts, text assets, particle systems and the immediate-mode GUI.
// Nothing is drawn: values are kept as Unity keeps them, and the GUI's controls are pressed by the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material m_SharedMaterial;
        Material m_Instance;
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_SharedMaterial; }
            set { m_SharedMaterial = value; m_Instance = null; }
        }

        /// <summary>As in Unity, the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_Instance == null && m_SharedMaterial != null)
                {
                    // Unity names this copy after the shared material with " (Instance)" appended,
                    // while the copy here keeps the same name.
                    m_Instance = new Material(m_SharedMaterial);
                    m_SharedMaterial = m_Instance;
                }
                return m_SharedMaterial;
            }
            set { m_SharedMaterial = m_Instance = value; }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                MeshFilter mf = GetComponent<MeshFilter>();
                Vector3 size = mf != null && mf.mesh != null ? Vector3.Scale(mf.mesh.bounds.size, s) : s;
                // The box is centered on the transform's position and ignores both the mesh's own
                // center and the rotation. Unity's renderer bounds enclose the mesh as placed in
                // the world.
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
            }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        [SerializeField] Texture m_MainTexture;
        [SerializeField] Color m_Color = Color.white;
        readonly System.Collections.Generic.Dictionary<string, float> m_Floats = new System.Collections.Generic.Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            m_MainTexture = source.m_MainTexture;
            m_Color = source.m_Color;
            mainTextureOffset = source.mainTextureOffset;
            foreach (var f in source.m_Floats) m_Floats[f.Key] = f.Value;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Vector2 mainTextureOffset { get; set; }

        public void SetTextureOffset(string property, Vector2 offset)
        {
            // Only _MainTex is kept and other texture names are ignored, while Unity stores an
            // offset for any texture property.
            if (property == "_MainTex") mainTextureOffset = offset;
        }

        public void SetFloat(string property, float value) => m_Floats[property] = value;
        public float GetFloat(string property) => m_Floats.TryGetValue(property, out float v) ? v : 0f;
    }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Keeps its pixels; EncodeToPNG writes them out, LoadImage reads a PNG's size (the art is blank).</summary>
    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height) => Resize(width, height);

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            m_Pixels = new Color32[w * h];
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: size of data to be filled was larger than the size of data in the texture");
            Array.Copy(colors, m_Pixels, colors.Length);
        }
        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public void Apply() { }

        public bool LoadImage(byte[] data)
        {
            // Only PNG signatures pass, so JPG data gives false here, though Unity decodes it.
            // Width and height come straight from the IHDR fields.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            Resize(w, h);
            return true;
        }

        /// <summary>An RGBA PNG of the pixels, rows from the top as PNG stores them.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteInt(ihdr, width);
            WriteInt(ihdr, height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", Zlib(raw.ToArray()));
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] Zlib(byte[] data)
        {
            var o = new MemoryStream();
            o.WriteByte(0x78); o.WriteByte(0x9C);
            using (var d = new DeflateStream(o, CompressionLevel.Optimal, true)) d.Write(data, 0, data.Length);
            uint a = 1, b = 0;
            foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
            WriteInt(o, (int)((b << 16) | a));
            return o.ToArray();
        }

        static void WriteInt(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            WriteInt(s, data.Length);
            byte[] t = Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in t) crc = Crc(crc, x);
            foreach (byte x in data) crc = Crc(crc, x);
            WriteInt(s, (int)~crc);
        }

        static uint Crc(uint crc, byte x)
        {
            crc ^= x;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
        public bool useMipMap { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        /// <summary>
        /// These four hand out and keep the caller's own array, while Unity copies them as vertices
        /// does here. Unity also rejects triangle indices beyond the vertex count, which nothing
        /// checks here.
        /// </summary>
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear()
        {
            m_Vertices = new Vector3[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
            tangents = new Vector4[0];
            triangles = new int[0];
        }
        public Bounds bounds
        {
            get
            {
                if (m_Vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
                foreach (Vector3 v in m_Vertices)
                {
                    lo = new Vector3(Math.Min(lo.x, v.x), Math.Min(lo.y, v.y), Math.Min(lo.z, v.z));
                    hi = new Vector3(Math.Max(hi.x, v.x), Math.Max(hi.y, v.y), Math.Max(hi.z, v.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    /// <summary>Maps screen points to rays for an orthographic or perspective camera looking along its forward axis.</summary>
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// New cameras start orthographic here, while a new Unity camera is perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        float PixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        float PixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public Ray ScreenPointToRay(Vector3 p)
        {
            float aspect = PixelWidth / PixelHeight;
            float nx = p.x / PixelWidth * 2f - 1f, ny = p.y / PixelHeight * 2f - 1f;
            // Both rays start in the camera's own plane through its position, while Unity starts
            // them on the near clip plane.
            if (orthographic)
            {
                Vector3 origin = transform.TransformPoint(Vector3.zero) + transform.rotation * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0);
                return new Ray(origin, transform.forward);
            }
            float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Ray(transform.position, transform.rotation * new Vector3(nx * tan * aspect, ny * tan, 1f));
        }
    }

    public class Font : Object { }

    public class TextMesh : Component, IShownText
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize;
        string IShownText.ShownText => m_Text;
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => Encoding.UTF8.GetString(m_Bytes);
    }

    public class ParticleSystem : Component
    {
        public Vector3 startRotation3D { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text, string tooltip) { this.text = text; }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7 }

    /// <summary>The GUI event that OnGUI is handling: a key going down or up this frame, else a repaint.</summary>
    public class Event
    {
        /// <summary>
        /// This is never null here, while in Unity it is null outside OnGUI and the other GUI
        /// callbacks.
        /// </summary>
        public static Event current { get; internal set; } = new Event(EventType.Repaint, KeyCode.None);
        internal Event(EventType type, KeyCode key) { this.type = type; keyCode = key; }
        public EventType type { get; }
        public EventType rawType => type;
        public KeyCode keyCode { get; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }

    /// <summary>The immediate-mode GUI draws nothing here; the console presses the control that shows a text.</summary>
    public static class GUI
    {
        static readonly Dictionary<string, float> s_Asked = new Dictionary<string, float>(), s_HeldUntil = new Dictionary<string, float>();

        /// <summary>The control showing that text is pressed at its next drawing; a RepeatButton is held that many seconds, else one frame.</summary>
        public static void Press(string text, float seconds) => s_Asked[text] = seconds;

        internal static bool Pressed(string text, bool repeat = false)
        {
            if (repeat && s_HeldUntil.TryGetValue(text, out float until) && until > Engine.s_UnscaledTime - Engine.FrameDelta / 2) return true;
            if (!s_Asked.TryGetValue(text, out float seconds)) return false;
            s_Asked.Remove(text);
            if (repeat) s_HeldUntil[text] = Engine.s_UnscaledTime + Math.Max(0f, seconds - Engine.FrameDelta);
            return true;
        }

        public delegate void WindowFunction(int id);
        public static Color contentColor { get; set; } = Color.white;
        public static bool Button(Rect position, string text) => Pressed(text);
        public static void Label(Rect position, string text) { }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static bool Button(GUIContent content, params GUILayoutOption[] options) => GUI.Pressed(content.text);
        public static bool RepeatButton(string text, params GUILayoutOption[] options) => GUI.Pressed(text, true);
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => value != GUI.Pressed(content.text);
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
    }
}
