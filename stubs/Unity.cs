// Stand-in for the Unity engine, which does not run here: the members of UnityEngine,
// UnityEngine.UI and TMPro that the plug-in calls. Textures really hold pixels; nothing is drawn.
// Time.Advance runs one frame of the loop that the engine would run by itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// Only textures are destroyed here, and they hold no memory but their pixels, which the
        /// garbage collector takes.
        public static void Destroy(Object obj)
        {
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();

        public Transform parent { get; private set; }
        public int childCount => m_children.Count;
        public Vector3 position { get; set; }

        /// <summary>
        /// worldPositionStays is ignored and position is left as it was, where Unity changes the
        /// local position, rotation and scale to keep the world ones when it is true.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.m_children.Remove(this);
            parent = newParent;
            newParent?.m_children.Add(this);
        }

        /// <summary>
        /// Matches only a direct child by its exact name; Unity's Find also follows a path of names
        /// split by '/'.
        /// </summary>
        public Transform Find(string childName) => m_children.FirstOrDefault(c => c.gameObject.name == childName);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 anchoredPosition { get; set; }
    }

    public class GameObject : Object
    {
        /// Every GameObject, for Time.Advance.
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            s_all.Add(this);
        }

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable runs, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        /// Runs the new component's Awake, as the engine does.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            // A RectTransform takes the place of the plain Transform.
            if (component is Transform)
            {
                m_components.Remove(transform);
                transform = component as Transform;
            }
            m_components.Add(component);
            // Only Awake runs here; OnEnable and Start are never called, where Unity runs both
            // before the component's first Update.
            Invoke(component, "Awake");
            return component;
        }

        internal static void Invoke(Component component, string method)
        {
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(component, null);
        }
    }

    public static class Time
    {
        public static int frameCount { get; private set; }
        public static float time { get; private set; }

        /// Stand-in only: one frame of the engine's loop. Calls Update on every enabled
        /// component of every GameObject that is active with all its parents.
        public static void Advance(float seconds)
        {
            frameCount++;
            time += seconds;
            foreach (GameObject gameObject in GameObject.s_all.ToList())
                if (Active(gameObject.transform))
                    foreach (Behaviour behaviour in gameObject.m_components.OfType<Behaviour>().ToList())
                        if (behaviour.enabled)
                            GameObject.Invoke(behaviour, "Update");
        }

        private static bool Active(Transform transform) => transform == null || transform.gameObject.activeSelf && Active(transform.parent);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color clear => new Color(0f, 0f, 0f, 0f);

        public static Color Lerp(Color from, Color to, float t) =>
            new Color(Mathf.Lerp(from.r, to.r, t), Mathf.Lerp(from.g, to.g, t), Mathf.Lerp(from.b, to.b, t), Mathf.Lerp(from.a, to.a, t));

        public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() => FormattableString.Invariant($"({x:F1}, {y:F1})");
    }

    public struct Vector3
    {
        public float x, y, z;
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        /// Exactly a at 0 and b at 1.
        public static float Lerp(float a, float b, float t) => a * (1f - Clamp01(t)) + b * Clamp01(t);
    }

    public enum TextureFormat { RGBA32 }
    public enum RenderTextureFormat { ARGB32 }
    public enum RenderTextureReadWrite { Default }
    public enum FilterMode { Point, Bilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    /// Pixels row by row from the bottom left.
    public class Texture : Object
    {
        internal readonly Color[] m_pixels;

        public int width { get; }
        public int height { get; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }

        protected Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        /// Bilinear between the four nearest pixel centres, clamped at the edges.
        internal Color Sample(float u, float v)
        {
            float x = Mathf.Clamp(u * width - 0.5f, 0f, width - 1);
            float y = Mathf.Clamp(v * height - 0.5f, 0f, height - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, width - 1), y1 = Math.Min(y0 + 1, height - 1);
            Color below = Color.Lerp(m_pixels[y0 * width + x0], m_pixels[y0 * width + x1], x - x0);
            Color above = Color.Lerp(m_pixels[y1 * width + x0], m_pixels[y1 * width + x1], x - x0);
            return Color.Lerp(below, above, y - y0);
        }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The format and the mip chain are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        public void SetPixels(Color[] colors) => colors.CopyTo(m_pixels, 0);

        /// <summary>
        /// wrapMode is ignored and sampling always clamps at the edges, where Unity wraps a texture
        /// set to Repeat.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => Sample(u, v);

        /// Copies the source rectangle of RenderTexture.active to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    m_pixels[(destY + y) * width + destX + x] = from.m_pixels[((int)source.y + y) * from.width + (int)source.x + x];
        }

        /// There is no graphics card to upload to.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        private RenderTexture(int width, int height) : base(width, height)
        {
        }

        /// <summary>
        /// Depth, format and read-write mode are ignored, and every call makes a new texture.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer,
            RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height);

        /// There is no pool: the texture is left to the garbage collector.
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Always samples bilinearly whatever the source's filterMode, where Unity takes the
        /// nearest pixel of a texture set to Point.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.m_pixels[y * dest.width + x] = source.Sample((x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }

        /// <summary>
        /// The pivot is dropped.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, textureRect = rect };
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text { get; set; }
        public float fontSize { get; set; }
    }
}
