// Stand-in for the Unity engine: Application (platform, language, URLs, quitting, level loading) and Screen.
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

    public enum SystemLanguage { English, French, German, Italian, Spanish, Unknown }

    public sealed class Application
    {
        // Stand-in hook, set by the player: builds the scene registered under a level name.
        public static System.Action<string> levelLoader;

        static T FromEnv<T>(string variable, T fallback) where T : struct
        {
            T value;
            string s = System.Environment.GetEnvironmentVariable(variable);
            return !string.IsNullOrEmpty(s) && System.Enum.TryParse(s.Trim(), true, out value) && System.Enum.IsDefined(typeof(T), value) ? value : fallback;
        }

        // Android unless $UNITY_PLATFORM names another member.
        public static RuntimePlatform platform { get { return FromEnv("UNITY_PLATFORM", RuntimePlatform.Android); } }

        // English unless $UNITY_LANGUAGE names another member.
        public static SystemLanguage systemLanguage { get { return FromEnv("UNITY_LANGUAGE", SystemLanguage.English); } }

        public static bool isEditor { get { return false; } }

        public static void OpenURL(string url) { System.Console.WriteLine("[OpenURL] " + url); }

        public static void Quit() { System.Console.WriteLine("[Quit]"); }

        // Builds the level at once through levelLoader; the operation is already done.
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            if (levelLoader != null) levelLoader(levelName);
            else Debug.LogWarning("no level loader for " + levelName);
            return new AsyncOperation(true);
        }
    }

    public sealed class Screen
    {
        static int? w, h;

        static int FromEnv(string variable, int fallback)
        {
            int v;
            return int.TryParse(System.Environment.GetEnvironmentVariable(variable), out v) && v > 0 ? v : fallback;
        }

        // 480 x 800 (portrait) unless $SCREEN_WIDTH / $SCREEN_HEIGHT say otherwise; the setters are stand-in hooks.
        public static int width { get { return w ?? FromEnv("SCREEN_WIDTH", 480); } set { w = value; } }
        public static int height { get { return h ?? FromEnv("SCREEN_HEIGHT", 800); } set { h = value; } }
    }
}
