// Stand-in for Unity's Object: names, destroyed objects comparing equal to null, Destroy, Instantiate, FindObjectOfType, DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        private string m_Name = "";

        /// <summary>
        /// The name stays readable after the object is destroyed, while Unity throws a
        /// MissingReferenceException for that.
        /// </summary>
        public virtual string name { get => m_Name; set => m_Name = value; }

        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => base.GetHashCode();
        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && IsNull(this);
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null && go.isAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            Engine.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            // The root is marked even when the target is a child, while Unity's DontDestroyOnLoad
            // works only on root objects and warns otherwise.
            go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Engine.FindObjects(typeof(T))) return (T)o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }

        public static Object Instantiate(Object original) => Engine.CloneObject(original, null, null, null, false);
        public static Object Instantiate(Object original, Transform parent) => Engine.CloneObject(original, null, null, parent, false);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.CloneObject(original, position, rotation, null, true);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Engine.CloneObject(original, position, rotation, parent, true);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
    }
}
