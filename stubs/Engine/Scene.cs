// Stand-in for the game engine's (Unity's) maths, textures, renderers, camera, input and physics.
// The world is seen from above: screen (x, y) is world (x, z), rays go straight down, and a ray
// hits the highest active sphere collider under its point. Nothing is drawn.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int Min(int a, int b) { return a < b ? a : b; }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 back { get { return new Vector3(0, 0, -1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1, 1); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.000}, {1:0.000}, {2:0.000}, {3:0.000})", r, g, b, a);
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public enum TextureWrapMode { Repeat, Clamp }

    public enum TextureFormat { RGBA32 }

    public class Texture : Object
    {
        public TextureWrapMode wrapMode;
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        /// <summary>The downloaded bytes of a texture that came from a WWW.</summary>
        public byte[] bytes = new byte[0];

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// The format and mip chain arguments are ignored here, whereas Unity creates the texture
        /// with that pixel format and with or without mipmaps.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>
        /// Does nothing in this stub, while Unity uploads the changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }
    }

    /// <summary>A camera device: Play only marks it playing.</summary>
    public class WebCamTexture : Texture
    {
        public bool isPlaying { get; private set; }

        public WebCamTexture() { name = "WebCamTexture"; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect and pivot are ignored and the sprite only takes the texture's name, unlike
        /// Unity, which builds the sprite from that region and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Texture mainTexture;

        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0; }

        public void SetFloat(string name, float value) { floats[name] = value; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// One shared material that is created with the renderer, unlike Unity, where reading
        /// material makes and returns a copy for this renderer.
        /// </summary>
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();

        public int positionCount
        {
            get { return points.Count; }
            set
            {
                while (points.Count < value) points.Add(Vector3.zero);
                if (points.Count > value) points.RemoveRange(value, points.Count - value);
            }
        }

        /// <summary>An index past positionCount is ignored, as the engine does after logging it.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Count) points[index] = position;
        }

        /// <summary>Sets the first positionCount vertices from the array.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < points.Count && i < positions.Length; i++) points[i] = positions[i];
        }

        public Vector3 GetPosition(int index) { return points[index]; }
    }

    public class Animator : Behaviour
    {
        /// <summary>Every trigger set, in order.</summary>
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name) { triggers.Add(name); }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public class Camera : Behaviour
    {
        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); } }

        /// <summary>
        /// The camera's position, rotation and projection are ignored here, unlike Unity, where the
        /// ray starts at the camera and passes through the screen point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, 1000, position.y), Vector3.down); }

        /// <summary>
        /// Gives a depth of 0 and ignores the camera, whereas Unity puts the distance from the
        /// camera in z.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) { return new Vector3(position.x, position.z, 0); }
    }

    public static class Physics
    {
        /// <summary>
        /// Ray height and direction are ignored, the sphere radius is not scaled by the transform,
        /// and the highest hit wins instead of the nearest, unlike Unity.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            Collider best = null;
            foreach (SphereCollider c in Object.FindObjectsOfType<SphereCollider>().Where(c => c.enabled))
            {
                Vector3 p = c.transform.position;
                float dx = p.x - ray.origin.x, dz = p.z - ray.origin.z;
                if (dx * dx + dz * dz <= c.radius * c.radius && (best == null || p.y > best.transform.position.y)) best = c;
            }
            hitInfo = new RaycastHit { collider = best };
            return best != null;
        }
    }

    public enum KeyCode { None, Escape }

    /// <summary>The host presses a screen point or holds a key for the next frame.</summary>
    public static class Input
    {
        static Vector3? pendingPress, press;
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only the left button (0) can be pressed in this stub, while Unity also reports buttons 1
        /// and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && press.HasValue; }

        public static bool GetKey(KeyCode key) { return keys.Contains(key); }

        public static void Press(Vector3 screenPoint) { pendingPress = screenPoint; }

        public static void HoldKey(KeyCode key) { pendingKeys.Add(key); }

        internal static void BeginFrame()
        {
            press = pendingPress;
            if (press.HasValue) mousePosition = press.Value;
            pendingPress = null;
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void EndFrame()
        {
            press = null;
            keys.Clear();
        }
    }
}
