// Stand-in for the Unity engine: Object, the base of everything in a scene (name, Instantiate, Destroy, fake null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_name = "";
        internal bool m_destroyed;
        static int s_nextId;
        readonly int m_id = ++s_nextId;

        /// <summary>
        /// The name stays readable after the object is destroyed here; Unity throws a
        /// MissingReferenceException.
        /// </summary>
        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? ""; }
        public int GetInstanceID() { return m_id; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public override bool Equals(object other)
        {
            if (other == null) return m_destroyed;
            var o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }
        public override int GetHashCode() { return m_id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            EngineLoop.ScheduleDestroy(obj, Time.s_time + Math.Max(0f, t));
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { m_destroyed = true; }

        // ---- Find ----
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in FindObjectsOfType(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) result.Add(go);
                foreach (Component c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) result.Add(c);
            }
            return result.ToArray();
        }

        // ---- Instantiate ----
        // Clones a GameObject hierarchy (or a component's GameObject) with every component and its field values;
        // references into the cloned hierarchy are remapped to the clones. The clone lives in the scene.
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var comp = original as Component;
            var go = comp != null ? comp.gameObject : original as GameObject;
            if (go == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.m_name = original.name + "(Clone)";
                copy.m_destroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            EngineLoop.s_suspend++;
            try
            {
                clone = CloneTree(go, map);
                foreach (var pair in map)
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
                clone.name = go.name + "(Clone)";
                Transform t = clone.transform, ot = go.transform;
                t.m_localPosition = ot.position;
                t.m_localRotation = ot.rotation;
                t.m_localScale = ot.localScale;
            }
            finally { EngineLoop.s_suspend--; }
            if (!clone.m_isAsset && clone.activeInHierarchy) clone.ActivateTree();
            return comp != null ? map[comp] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.m_activeSelf = src.m_activeSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.m_localPosition = src.transform.m_localPosition;
            dst.transform.m_localRotation = src.transform.m_localRotation;
            dst.transform.m_localScale = src.transform.m_localScale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                map[c] = dst.AddComponentRaw(c.GetType());
            }
            foreach (Transform child in src.transform.m_children)
            {
                if (child.m_destroyed) continue;
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_parent = dst.transform;
                dst.transform.m_children.Add(cc.transform);
            }
            return dst;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] CopiedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            // Every instance field that is neither readonly nor NonSerialized is copied, private
            // ones included; Unity copies only public fields and those marked SerializeField.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly) list.Add(f);
            return s_fields[type] = list.ToArray();
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_enabled = sb.m_enabled;
            foreach (FieldInfo f in CopiedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                return copy;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var copy = (IList)Activator.CreateInstance(t, src.Count);
                foreach (object e in src) copy.Add(CopyValue(e, map));
                return copy;
            }
            // Dictionaries and HashSets are copied into new collections here; Unity does not
            // serialize these types, so a clone's field keeps whatever its initializer creates.
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
                return Activator.CreateInstance(t, v);
            // Any other reference, such as an instance of a Serializable class, is shared with the
            // original here; Unity gives the clone its own copy.
            return v;
        }
    }
}
