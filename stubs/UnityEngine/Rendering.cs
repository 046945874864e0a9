// Stand-in for the Unity engine: renderers, materials, shaders and textures (state only, nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        public bool enabled { get; set; } = true;

        // Like Unity, a renderer works on its own instances: a material it does not own yet is copied on first read.
        // The array is replaced, never written in place, since a cloned renderer may share it with its original.
        void OwnAll()
        {
            Material[] mine = null;
            for (int i = 0; i < mats.Length; i++)
            {
                Material m = mats[i];
                if (m == null || ReferenceEquals(m.owner, this)) continue;
                if (mine == null) mine = (Material[])mats.Clone();
                mine[i] = new Material(m) { owner = this };
            }
            if (mine != null) mats = mine;
        }

        static void Claim(Material m, Renderer r) { if (m != null && m.owner == null) m.owner = r; }

        public Material material
        {
            get { OwnAll(); return mats.Length > 0 ? mats[0] : null; }
            set
            {
                Material[] next = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
                next[0] = value;
                Claim(value, this);
                mats = next;
            }
        }

        // Returns a new array of this renderer's instances: changes made through it show, and the array is assigned back.
        public Material[] materials
        {
            get { OwnAll(); return (Material[])mats.Clone(); }
            set
            {
                mats = value == null ? new Material[0] : (Material[])value.Clone();
                foreach (Material m in mats) Claim(m, this);
            }
        }

        // World box of a unit mesh centred on the transform, turned and scaled with it.
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 ax = t.right * s.x, ay = t.up * s.y, az = t.forward * s.z;
                Vector3 size = new Vector3(System.Math.Abs(ax.x) + System.Math.Abs(ay.x) + System.Math.Abs(az.x),
                                           System.Math.Abs(ax.y) + System.Math.Abs(ay.y) + System.Math.Abs(az.y),
                                           System.Math.Abs(ax.z) + System.Math.Abs(ay.z) + System.Math.Abs(az.z));
                return new Bounds(t.position, size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Material : Object
    {
        internal Renderer owner;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        Shader(string name) { this.name = name; }

        // Every name gives a shader of that name (the same object each time).
        public static Shader Find(string name)
        {
            lock (known)
            {
                Shader s;
                if (!known.TryGetValue(name ?? "", out s)) known[name ?? ""] = s = new Shader(name ?? "");
                return s;
            }
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; name = ""; }

        public void Compress(bool highQuality) { }

        // Takes the size from a PNG or JPEG header; false (size unchanged) when the bytes are neither.
        internal bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ImageSize(data, out w, out h)) return false;
            width = w; height = h;
            return true;
        }

        static int BE16(byte[] d, int i) { return (d[i] << 8) | d[i + 1]; }

        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (BE16(d, 16) << 16) | BE16(d, 18);
                h = (BE16(d, 20) << 16) | BE16(d, 22);
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF) return false;
                int marker = d[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = BE16(d, i + 5);
                    w = BE16(d, i + 7);
                    return true;
                }
                i += 2 + BE16(d, i + 2);
            }
            return false;
        }
    }
}
