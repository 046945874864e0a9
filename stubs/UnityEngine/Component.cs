// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (lifecycle state, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
        internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }
        internal override void SetName(string value) { if (m_gameObject != null) m_gameObject.name = value; else base.SetName(value); }

        public Renderer renderer { get { return m_gameObject.GetComponent<Renderer>(); } }
        public Collider collider { get { return m_gameObject.GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return m_gameObject.GetComponent<Rigidbody>(); } }
        public Camera camera { get { return m_gameObject.GetComponent<Camera>(); } }

        public T GetComponent<T>() where T : Component { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }

        // Destroying a component alone: removed from its GameObject.
        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (this is MonoBehaviour mb) { mb.Deactivate(); mb.SendDestroy(); }
            m_destroyed = true;
            m_gameObject.m_components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && mb.m_awake && !m_destroyed && m_gameObject.activeInHierarchy)
                {
                    if (value) mb.Activate(); else mb.Deactivate(false);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awake, m_started, m_onEnableSent, m_dead;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_destroyed || m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_coroutines.Add(co);
            EngineLoop.StartCoroutine(co);
            return co;
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in m_coroutines) co.m_done = true;
            m_coroutines.Clear();
        }

        // Awake the first time, then OnEnable when enabled.
        internal void Activate()
        {
            if (m_destroyed || m_gameObject.m_isAsset) return;
            if (!m_awake)
            {
                m_awake = true;
                EngineLoop.Call(this, Messages.Awake);
                if (m_destroyed || !m_gameObject.activeInHierarchy) return;
            }
            if (m_enabled && !m_onEnableSent)
            {
                m_onEnableSent = true;
                EngineLoop.Call(this, Messages.OnEnable);
            }
        }
        // OnDisable if OnEnable was sent; coroutines stop when the object itself goes inactive.
        internal void Deactivate(bool stopCoroutines = true)
        {
            if (stopCoroutines) StopAllCoroutines();
            if (!m_onEnableSent) return;
            m_onEnableSent = false;
            EngineLoop.Call(this, Messages.OnDisable);
        }
        internal void SendDestroy()
        {
            if (m_dead) return;
            m_dead = true;
            StopAllCoroutines();
            if (m_awake) EngineLoop.Call(this, Messages.OnDestroy);
        }
    }
}
