// Stand-in for the Unity engine: the frame loop (lifecycle messages, coroutines, pending destroys) and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal interface IWaitable { bool keepWaiting { get; } }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction, IWaitable
    {
        internal AsyncOperation(bool done) { isDone = done; }
        public bool isDone { get; internal set; }
        bool IWaitable.keepWaiting { get { return !isDone; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        // What the coroutine waits for: resume frame, time, end of frame, a waitable or another coroutine.
        internal int m_resumeFrame;
        internal double m_resumeTime = double.NegativeInfinity;
        internal int m_endOfFrame = -1;
        internal IWaitable m_waitable;
        internal Coroutine m_waitCoroutine;
        List<Coroutine> m_waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }

        bool OwnerGone { get { return m_owner.m_destroyed || m_owner.m_dead || !m_owner.gameObject.activeInHierarchy; } }

        internal bool ReadyInUpdate(int frame)
        {
            if (m_endOfFrame >= 0 || frame < m_resumeFrame || Time.s_time + 1e-6 < m_resumeTime) return false;
            if (m_waitable != null && m_waitable.keepWaiting) return false;
            if (m_waitCoroutine != null && !m_waitCoroutine.m_done) return false;
            return true;
        }

        // Runs the iterator up to its next yield and records what it waits for.
        internal void Step()
        {
            m_endOfFrame = -1; m_waitable = null; m_waitCoroutine = null; m_resumeTime = double.NegativeInfinity;
            while (!m_done)
            {
                if (OwnerGone) { Finish(); return; }
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                int frame = EngineLoop.frameCount;
                m_resumeFrame = frame + 1;
                if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
                if (y is WaitForSeconds w) m_resumeTime = Time.s_time + w.m_seconds;
                else if (y is WaitForEndOfFrame) m_endOfFrame = EngineLoop.s_inEndOfFrame ? frame + 1 : frame;
                else if (y is IWaitable wt) m_waitable = wt;
                else if (y is Coroutine co && !co.m_done) { m_waitCoroutine = co; (co.m_waiters = co.m_waiters ?? new List<Coroutine>()).Add(this); }
                return;
            }
        }
        // A coroutine that waits for this one resumes at once, as after `yield return StartCoroutine(...)`.
        void Finish()
        {
            m_done = true; m_stack.Clear(); m_owner.m_coroutines.Remove(this);
            if (m_waiters == null) return;
            foreach (Coroutine w in m_waiters.ToArray()) if (!w.m_done && w.m_waitCoroutine == this) w.Step();
            m_waiters = null;
        }
    }

    // Unity's messages, found by name at any visibility from the most derived type up (the first declaration wins).
    internal static class Messages
    {
        internal const int Awake = 0, OnEnable = 1, Start = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7;
        static readonly string[] s_names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        static readonly Dictionary<Type, MethodInfo[]> s_lifecycle = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_byName = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Lifecycle(Type type, int message)
        {
            MethodInfo[] ms;
            if (!s_lifecycle.TryGetValue(type, out ms))
            {
                ms = new MethodInfo[s_names.Length];
                for (int i = 0; i < ms.Length; i++)
                    foreach (MethodInfo m in Candidates(type, s_names[i]))
                        if (m.GetParameters().Length == 0) { ms[i] = m; break; }
                s_lifecycle[type] = ms;
            }
            return ms[message];
        }

        static MethodInfo[] Candidates(Type type, string name)
        {
            MethodInfo[] found;
            if (s_byName.TryGetValue((type, name), out found)) return found;
            found = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var list = new List<MethodInfo>();
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
                if (list.Count > 0) { found = list.ToArray(); break; }
            }
            return s_byName[(type, name)] = found;
        }

        // A method taking the value (or a compatible single parameter), else one with no parameter.
        internal static MethodInfo Find(Type type, string name, object value)
        {
            MethodInfo none = null, any = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { none = none ?? m; continue; }
                any = any ?? m;
                if (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)) return m;
            }
            return none ?? any;
        }
    }

    public static class EngineLoop
    {
        public static int frameCount { get; private set; }
        internal static bool s_assetMode, s_inEndOfFrame;
        internal static int s_suspend;
        static readonly List<GameObject> s_scene = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> s_destroys = new List<KeyValuePair<Object, double>>();
        static bool s_sceneDirty;

        // GameObjects created between BeginAssets and EndAssets are assets (prefabs, resources): no lifecycle, not found.
        public static void BeginAssets() { s_assetMode = true; }
        public static void EndAssets() { s_assetMode = false; }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        /// <summary>
        /// Unity drives frames itself, but here the player calls this, and each call runs one whole
        /// frame in the order below.
        /// </summary>
        public static void RunFrame()
        {
            frameCount++;
            Time.Advance();
            Input.BeginFrame();
            StartPass();
            // FixedUpdate and one physics step run exactly once per frame here, whereas Unity runs
            // them zero or more times per frame depending on elapsed time.
            UpdatePass(Messages.FixedUpdate);
            try { Physics.Simulate(Time.fixedDeltaTime); }
            catch (Exception e) { Debug.LogException(e); }
            StartPass();
            UpdatePass(Messages.Update);
            CoroutinePass(false);
            UpdatePass(Messages.LateUpdate);
            // Nothing is rendered here, so WaitForEndOfFrame coroutines resume straight after
            // LateUpdate rather than after cameras and GUI are drawn as in Unity.
            s_inEndOfFrame = true;
            CoroutinePass(true);
            s_inEndOfFrame = false;
            ProcessDestroys();
            Input.EndFrame();
            Compact();
        }

        // Destroys every scene object at once; time, input, random and frame count back to 0.
        public static void Reset()
        {
            foreach (GameObject go in s_scene.ToArray())
                if (!go.m_destroyed && go.transform.m_parent == null) go.DestroyNow();
            foreach (GameObject go in s_scene.ToArray()) if (!go.m_destroyed) go.DestroyNow();
            s_scene.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_destroys.Clear();
            s_assetMode = false; s_inEndOfFrame = false; s_suspend = 0;
            frameCount = 0;
            Time.Reset();
            Input.Reset();
            Random.seed = 0;
        }

        internal static void Register(GameObject go) { if (!go.m_isAsset) s_scene.Add(go); }
        internal static void Unregister(GameObject go) { s_sceneDirty = true; }
        internal static IEnumerable<GameObject> SceneObjects() { return s_scene.ToArray(); }
        internal static void RegisterBehaviour(MonoBehaviour mb) { s_behaviours.Add(mb); }
        internal static void ScheduleDestroy(Object o, double due) { s_destroys.Add(new KeyValuePair<Object, double>(o, due)); }

        internal static void StartCoroutine(Coroutine co)
        {
            s_coroutines.Add(co);
            co.Step();
        }

        static void StartPass()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started || !mb.m_awake || mb.m_destroyed || !mb.m_enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.m_started = true;
                MethodInfo m = Messages.Lifecycle(mb.GetType(), Messages.Start);
                if (m == null) continue;
                Message(mb, m, null);
            }
        }

        static void UpdatePass(int message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_started || mb.m_destroyed || !mb.m_enabled) continue;
                MethodInfo m = Messages.Lifecycle(mb.GetType(), message);
                if (m != null && mb.gameObject.activeInHierarchy) Invoke(mb, m, null);
            }
        }

        static void CoroutinePass(bool endOfFrame)
        {
            int frame = frameCount;
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                bool ready = endOfFrame ? co.m_endOfFrame >= 0 && co.m_endOfFrame <= frame : co.ReadyInUpdate(frame);
                if (ready) co.Step();
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = new List<Object>();
                for (int i = s_destroys.Count - 1; i >= 0; i--)
                    if (s_destroys[i].Value <= Time.s_time + 1e-6) { due.Add(s_destroys[i].Key); s_destroys.RemoveAt(i); }
                if (due.Count == 0) return;
                due.Reverse();
                foreach (Object o in due) if (!Object.IsNull(o)) o.DestroyNow();
            }
        }

        static void Compact()
        {
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
            if (s_sceneDirty) { s_scene.RemoveAll(g => g.m_destroyed); s_sceneDirty = false; }
        }

        internal static void Call(MonoBehaviour mb, int message)
        {
            MethodInfo m = Messages.Lifecycle(mb.GetType(), message);
            if (m != null) Invoke(mb, m, null);
        }

        // Calls a message; one that returns IEnumerator runs as a coroutine, as Unity starts it.
        internal static void Message(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (Invoke(mb, m, args) is IEnumerator routine && !mb.m_destroyed) mb.StartCoroutine(routine);
        }

        // Calls a script method; an exception is printed (message and stack) and swallowed, as Unity does.
        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }
    }
}
