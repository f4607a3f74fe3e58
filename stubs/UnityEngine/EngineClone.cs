// Stand-in for Unity's Instantiate: clones a hierarchy or asset by reflection, copying serialized fields and remapping references to the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake) =>
            (GameObject)CloneObject(original, position, rotation, null, true, beforeAwake);

        internal static Object CloneObject(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldSpace, Action<GameObject> beforeAwake = null)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var pairs = new List<(Component, Component)>();
            var created = new List<GameObject>();
            suppress++;
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, map, pairs, created);
                foreach (var (from, to) in pairs) CopyFields(from, to, map, 0);
                clone.name = srcGo.name + "(Clone)";
                Transform t = clone.transform, s = srcGo.transform;
                if (position.HasValue)
                {
                    t.SetParentRaw(parent);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent != null)
                {
                    t.SetParentRaw(parent);
                    if (worldSpace) { t.position = s.position; t.rotation = s.rotation; }
                }
                else { t.position = s.position; t.rotation = s.rotation; }
            }
            finally { suppress--; }

            version++;
            beforeAwake?.Invoke(clone);
            foreach (GameObject go in created)
                if (!go.destroyed)
                    foreach (Component c in go.components.ToArray()) RefreshComponent(c);
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs, List<GameObject> created)
        {
            var go = new GameObject(src.name, true);
            created.Add(go);
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveRaw(src.activeSelf);
            if (src.transform is RectTransform) go.EnsureRectTransform();
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                GameObject cg = CloneTree(child.gameObject, map, pairs, created);
                cg.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly engineAssembly = typeof(Engine).Assembly;

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!Copyable(f.FieldType)) continue;
                    bool engineField = f.DeclaringType.Assembly == engineAssembly;
                    if (engineField || f.IsPublic || f.IsDefined(typeof(SerializeField))) list.Add(f);
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool Copyable(Type t)
        {
            // Every struct counts as copyable here, so a public struct field is copied even when
            // its type lacks [Serializable]. Unity serializes only built-in or [Serializable]
            // structs, so it leaves such a field as the new component's constructor set it.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !(t.Namespace ?? "").StartsWith("System");
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, Remap(f.GetValue(from), map, depth));
        }

        static object Remap(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object m) ? m : o;
                case string _: return v;
                case UnityEventBase e: return e.CloneRemapped(map);
            }
            Type t = v.GetType();
            // A struct is handed back as it is, so an Object reference held inside a serialized
            // struct still points into the original hierarchy. Unity instead remaps it to the
            // clone, like any other serialized reference.
            if (t.IsValueType) return v;
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(Remap(item, map, depth));
                return copy;
            }
            if (depth > 8) return null;
            object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
