// Stand-in for the Unity engine: keyboard and touch input, set by the player for one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    /// <summary>
    /// This stub's Touch holds only finger id, position and phase; Unity's Touch also carries
    /// deltaPosition, deltaTime, tapCount and pressure.
    /// </summary>
    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase) { this.fingerId = fingerId; this.position = position; this.phase = phase; }
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Menu = 319,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>(), s_keys = new HashSet<KeyCode>();
        static Touch[] s_pendingTouches, s_touches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }
        public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
        public static int touchCount { get { return s_touches.Length; } }

        // Stand-in only: GetKeyDown(key) is true during the next frame only.
        public static void PressKey(KeyCode key) { s_pendingKeys.Add(key); }
        // Stand-in only: Input.touches holds these during the next frame only.
        public static void SetTouches(params Touch[] touches) { s_pendingTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

        internal static void BeginFrame()
        {
            s_keys.Clear();
            s_keys.UnionWith(s_pendingKeys);
            s_pendingKeys.Clear();
            s_touches = s_pendingTouches ?? new Touch[0];
            s_pendingTouches = null;
        }
        internal static void EndFrame() { s_keys.Clear(); s_touches = new Touch[0]; }
        internal static void Reset() { EndFrame(); s_pendingKeys.Clear(); s_pendingTouches = null; }
    }
}
