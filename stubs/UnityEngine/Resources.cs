// Stand-in for the Unity engine: Resources (files under the repository's Resources/ folder plus assets the player registers) and TextAsset.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; name = ""; }

        public string text { get { return Decode(data); } }

        // UTF-8, without a leading byte-order mark.
        internal static string Decode(byte[] data)
        {
            string s = Encoding.UTF8.GetString(data);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }

        public byte[] bytes { get { return (byte[])data.Clone(); } }

        public override string ToString() { return text; }
    }

    public sealed class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);
        static readonly List<string> order = new List<string>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// Only these text extensions and the image ones below can load here, as TextAsset or
        /// Texture2D. Any other file, such as audio or a prefab, is skipped, so Load returns null
        /// for it and LoadAll leaves it out; Unity loads those asset kinds from Resources too.
        /// </summary>
        static readonly string[] textTypes = { ".txt", ".xml", ".bytes", ".json", ".csv" };
        static readonly string[] imageTypes = { ".png", ".jpg", ".jpeg" };

        static string Normalize(string path)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            return path;
        }

        // Stand-in hook: an asset (a prefab the player builds, for example) answered for this path before any file.
        public static void Register(string path, Object asset)
        {
            path = Normalize(path);
            if (!registered.ContainsKey(path)) order.Add(path);
            registered[path] = asset;
        }

        // The Resources folder: $RESOURCES_DIR, else the first "Resources" folder found walking up from the
        // program's folder, then from the current directory.
        internal static string Folder
        {
            get
            {
                string env = System.Environment.GetEnvironmentVariable("RESOURCES_DIR");
                if (!string.IsNullOrEmpty(env)) return env;
                foreach (string start in new[] { System.AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                    for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                    {
                        string r = Path.Combine(d.FullName, "Resources");
                        if (Directory.Exists(r)) return r;
                    }
                return null;
            }
        }

        static bool Is(string file, string[] types)
        {
            return System.Array.IndexOf(types, Path.GetExtension(file).ToLowerInvariant()) >= 0;
        }

        static System.Type KindOf(string file)
        {
            return Is(file, textTypes) ? typeof(TextAsset) : Is(file, imageTypes) ? typeof(Texture2D) : null;
        }

        // One loaded object per file, kept while it is not destroyed.
        static Object FromFile(string file)
        {
            Object o;
            if (loaded.TryGetValue(file, out o) && o != null) return o;
            byte[] data = File.ReadAllBytes(file);
            if (KindOf(file) == typeof(TextAsset)) o = new TextAsset(data);
            else
            {
                Texture2D t = new Texture2D(1, 1);
                t.LoadImage(data);
                o = t;
            }
            o.name = Path.GetFileNameWithoutExtension(file);
            loaded[file] = o;
            return o;
        }

        static Object Fit(Object asset, System.Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        // The path is relative to Resources/, without extension, matched without regard to case.
        public static Object Load(string path, System.Type systemTypeInstance)
        {
            path = Normalize(path);
            Object asset;
            if (registered.TryGetValue(path, out asset))
            {
                Object fit = Fit(asset, systemTypeInstance);
                if (fit != null) return fit;
            }
            string root = Folder;
            if (root == null) return null;
            string dirPath = FindDir(root, Path.GetDirectoryName(path));
            if (dirPath == null) return null;
            string name = Path.GetFileName(path);
            foreach (string file in Sorted(Directory.GetFiles(dirPath)))
            {
                System.Type kind = KindOf(file);
                if (kind == null || !string.Equals(Path.GetFileNameWithoutExtension(file), name, System.StringComparison.OrdinalIgnoreCase)) continue;
                if (systemTypeInstance.IsAssignableFrom(kind)) return FromFile(file);
            }
            return null;
        }

        // A sub-folder of Resources/ found without regard to case.
        static string FindDir(string root, string rel)
        {
            string dir = root;
            foreach (string part in (rel ?? "").Split('/'))
            {
                if (part.Length == 0) continue;
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), part, System.StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                dir = next;
            }
            return dir;
        }

        static string[] Sorted(string[] files) { System.Array.Sort(files, System.StringComparer.Ordinal); return files; }

        // Everything in the folder and its sub-folders: registered assets first, then files in path order.
        public static Object[] LoadAll(string path)
        {
            path = Normalize(path);
            List<Object> all = new List<Object>();
            HashSet<string> taken = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            foreach (string key in order)
                if (path.Length == 0 || key.Equals(path, System.StringComparison.OrdinalIgnoreCase)
                    || key.StartsWith(path + "/", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (registered[key] != null) all.Add(registered[key]);
                    taken.Add(key);
                }
            string root = Folder;
            string dir = root == null ? null : FindDir(root, path);
            if (dir != null)
                foreach (string file in Sorted(Directory.GetFiles(dir, "*", SearchOption.AllDirectories)))
                {
                    if (KindOf(file) == null) continue;
                    string rel = Path.GetRelativePath(root, file).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    if (!taken.Contains(rel)) all.Add(FromFile(file));
                }
            return all.ToArray();
        }

        // Loaded assets stay cached (a destroyed one is read again on its next load).
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(true); }
    }
}
