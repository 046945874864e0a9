// Stand-in for the Unity engine: PlayerPrefs kept in a text file so values last between runs, as on a device.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        static readonly object gate = new object();
        static string path;
        static Dictionary<string, object> values;

        // Stand-in hook: the file in use. Defaults to $PLAYERPREFS_FILE, else playerprefs.txt in the current
        // directory; setting it switches to that file (read on next use).
        public static string filePath
        {
            get
            {
                lock (gate)
                {
                    if (path == null)
                    {
                        string env = System.Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
                        path = Path.GetFullPath(string.IsNullOrEmpty(env) ? "playerprefs.txt" : env);
                    }
                    return path;
                }
            }
            set { lock (gate) { path = value == null ? null : Path.GetFullPath(value); values = null; } }
        }

        // One line per key: key TAB type TAB value, with backslash, tab and line breaks escaped.
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(filePath)) return values;
                foreach (string line in File.ReadAllLines(filePath, Encoding.UTF8))
                {
                    string[] f = line.Split('\t');
                    if (f.Length != 3) continue;
                    string key = Unescape(f[0]), v = Unescape(f[2]);
                    int i;
                    if (f[1] == "int" && int.TryParse(v, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out i)) values[key] = i;
                    else if (f[1] == "string") values[key] = v;
                }
                return values;
            }
        }

        static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char e = s[++i];
                    b.Append(e == 't' ? '\t' : e == 'n' ? '\n' : e == 'r' ? '\r' : e);
                }
                else b.Append(c);
            }
            return b.ToString();
        }

        static void Write()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                bool isInt = kv.Value is int;
                string v = isInt ? ((int)kv.Value).ToString(System.Globalization.CultureInfo.InvariantCulture) : (string)kv.Value;
                lines.Add(Escape(kv.Key) + "\t" + (isInt ? "int" : "string") + "\t" + Escape(v));
            }
            string dir = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(filePath, lines, new UTF8Encoding(false));
        }

        static void Set(string key, object value)
        {
            // Each Set rewrites the whole file at once, while Unity keeps changes in memory until
            // Save or the application quits, so a crash here loses no earlier change.
            lock (gate) { Values[key] = value; Write(); }
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            lock (gate) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        }

        public static string GetString(string key)
        {
            lock (gate) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static bool HasKey(string key) { lock (gate) { return Values.ContainsKey(key); } }
        public static void DeleteAll() { lock (gate) { Values.Clear(); Write(); } }

        // Every change is already written.
        public static void Save() { }
    }
}
