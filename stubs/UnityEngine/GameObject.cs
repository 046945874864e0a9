// Stand-in for the Unity engine: the scene graph's GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal readonly bool m_isAsset;
        readonly Transform m_transform;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            m_isAsset = EngineLoop.s_assetMode;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            EngineLoop.Register(this);
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is stored as the tag here, and null becomes Untagged; Unity throws when the
        /// tag is not defined in its tag manager.
        /// </summary>
        public string tag { get { return m_tag; } set { m_tag = value ?? "Untagged"; } }
        /// <summary>
        /// Any integer is stored as the layer here; Unity accepts only 0 to 31 and logs an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                    if (!t.m_gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        // ---- activation ----
        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (m_isAsset || was == now) return;
            if (now) ActivateTree(); else DeactivateTree();
        }

        // Awake (first time) and OnEnable for every behaviour of this now-active subtree.
        internal void ActivateTree()
        {
            if (m_isAsset || EngineLoop.s_suspend > 0) return;
            foreach (Component c in m_components.ToArray())
            {
                if (m_destroyed || !activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.m_destroyed) mb.Activate();
            }
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf && !child.m_destroyed && child.m_parent == m_transform) child.m_gameObject.ActivateTree();
        }

        // OnDisable for every enabled behaviour of this subtree, which is no longer active; coroutines stop.
        internal void DeactivateTree()
        {
            if (m_isAsset) return;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_destroyed) mb.Deactivate();
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.m_gameObject.m_activeSelf && child.m_parent == m_transform) child.m_gameObject.DeactivateTree();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // Only the first type of each RequireComponent attribute is added here; Unity adds
            // each of the up to three types the attribute can name.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            // No DisallowMultipleComponent check is made here, so a second component of such a
            // type is still added; Unity refuses it.
            Component c = AddComponentRaw(type);
            if (c is MonoBehaviour mb && !m_isAsset && EngineLoop.s_suspend == 0 && activeInHierarchy) mb.Activate();
            return c;
        }
        internal Component AddComponentRaw(Type type)
        {
            if (type == typeof(Transform)) return m_transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is MonoBehaviour mb && !m_isAsset) EngineLoop.RegisterBehaviour(mb);
            return c;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        /// <summary>
        /// Lookups still run on a destroyed GameObject here, where Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component
        {
            var list = new List<T>();
            foreach (Component c in m_components)
                if (!c.m_destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() where T : Component
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
        {
            if (go.m_destroyed || (!includeInactive && !go.activeInHierarchy)) return;
            foreach (Component c in go.m_components)
                if (!c.m_destroyed && c is T t) list.Add(t);
            foreach (Transform child in go.m_transform.m_children) Collect(child.m_gameObject, includeInactive, list);
        }

        // ---- messages ----
        public void SendMessage(string methodName) { Send(methodName, null, false, true); }
        public void SendMessage(string methodName, SendMessageOptions options) { Send(methodName, null, false, options == SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { Send(methodName, value, true, true); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Send(methodName, value, true, options == SendMessageOptions.RequireReceiver); }

        void Send(string methodName, object value, bool hasValue, bool requireReceiver)
        {
            bool received = !m_destroyed && activeInHierarchy && Dispatch(methodName, value, hasValue, true);
            if (!received && requireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls methodName on every MonoBehaviour that declares it (with the value when it takes one parameter).
        internal bool Dispatch(string methodName, object value, bool hasValue, bool reportMismatch)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
                var m = Messages.Find(mb.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                int n = m.GetParameters().Length;
                if (n == 1 && value == null && !hasValue && m.GetParameters()[0].ParameterType.IsValueType)
                {
                    if (reportMismatch) Debug.LogError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ". Calling function " + methodName + " with no parameters but the function requires 1.");
                    continue;
                }
                EngineLoop.Message(mb, m, n == 0 ? null : new[] { value });
            }
            return received;
        }

        // Engine messages (physics): every MonoBehaviour of this object that declares the method, errors printed.
        internal void SendEngineMessage(string methodName, object arg)
        {
            if (m_destroyed || m_isAsset) return;
            Dispatch(methodName, arg, true, false);
        }

        // ---- Find ----
        // "/A/B": A is a root; "A/B/C": A anywhere, then the child path; "A": any object. Active objects only.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.m_destroyed || go.name != first || (rooted && go.m_transform.m_parent != null)) continue;
                if (rest == null) { if (go.activeInHierarchy) return go; continue; }
                Transform t = go.m_transform.FindPath(rest, true);
                if (t != null) return t.m_gameObject;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (!m_isAsset && activeInHierarchy) DeactivateTree();
            DestroyTree();
            m_transform.Detach();
        }
        void DestroyTree()
        {
            if (m_destroyed) return;
            foreach (Component c in m_components.ToArray())
                if (c is MonoBehaviour mb) mb.SendDestroy();
            foreach (Transform child in m_transform.m_children.ToArray()) child.m_gameObject.DestroyTree();
            foreach (Component c in m_components) c.m_destroyed = true;
            m_destroyed = true;
            EngineLoop.Unregister(this);
        }
    }
}
