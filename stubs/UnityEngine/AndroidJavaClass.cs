// Stand-in for the Unity engine's Android bridge: static calls into a Java class are handed to the player's Java side.
namespace UnityEngine
{
    public class AndroidJavaClass
    {
        // Stand-in hook, set by the player: (class name, method, arguments). Unset, each call is printed.
        public static System.Action<string, string, object[]> javaSide;

        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            if (args == null) args = new object[0];
            if (javaSide != null) { javaSide(className, methodName, args); return; }
            System.Console.WriteLine("[java] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
    }
}
