// Stand-in for Unity's GameObject: name, tag, layer, active state, components and tag look-ups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool dontDestroy;
        [NonSerialized] internal bool isAsset;
        [NonSerialized] internal int order;
        private bool m_Active = true;

        /// <summary>
        /// Any string is accepted here, and FindGameObjectWithTag then just finds no match, while
        /// Unity throws when a tag being set or searched for is not defined.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            this.components.Add(m_Transform);
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.gameObject = this;
            components.Add(m_Transform);
            if (register) Engine.Register(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;

        public bool activeSelf => m_Active;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parentInternal)
                    if (!t.gameObject.m_Active) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Engine.RefreshTree(this);
        }

        internal void SetActiveRaw(bool value) => m_Active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform) || Engine.NeedsRectTransform(type))
            {
                EnsureRectTransform();
                if (type == typeof(RectTransform)) return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.version++;
            Engine.RefreshComponent(c);
            return c;
        }

        internal void EnsureRectTransform()
        {
            if (m_Transform is RectTransform) return;
            var rt = new RectTransform();
            rt.CopyFrom(m_Transform);
            rt.gameObject = this;
            components[components.IndexOf(m_Transform)] = rt;
            m_Transform.destroyed = true;
            m_Transform = rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(m_Transform, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(m_Transform, includeInactive, list, false);
            return list.ToArray();
        }

        static bool Collect<T>(Transform t, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return false;
            foreach (Component c in t.gameObject.components)
                if (c is T x) { list.Add(x); if (firstOnly) return true; }
            foreach (Transform child in t.children.ToArray())
                if (Collect(child, includeInactive, list, firstOnly) && firstOnly) return true;
            return false;
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parentInternal)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.components) if (c is T x) return x;
            }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.ActiveObjects()) if (go.tag == tag) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (GameObject go in Engine.ActiveObjects()) if (go.tag == tag) list.Add(go);
            return list.ToArray();
        }
        /// <summary>
        /// Only whole names are compared, while Unity's Find also takes a path of parent and child
        /// names joined by slashes.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.ActiveObjects()) if (go.name == name) return go;
            return null;
        }
    }
}
