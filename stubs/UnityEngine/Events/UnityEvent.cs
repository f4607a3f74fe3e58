// Stand-in for Unity's UnityEvent and UnityEvent<T>: listener lists that Instantiate copies with targets remapped to the clones.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal List<Delegate> calls = new List<Delegate>();

        /// <summary>
        /// Runtime listeners added by AddListener are copied to the clone here, while Unity
        /// serializes only persistent listeners, so its Instantiate leaves runtime ones out of the
        /// copy.
        /// </summary>
        internal UnityEventBase CloneRemapped(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in calls)
            {
                object target = RemapTarget(d.Target, map);
                copy.calls.Add(target == d.Target ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }

        // A component inside the cloned hierarchy becomes its clone; so do the objects a lambda captured.
        static object RemapTarget(object target, Dictionary<object, object> map)
        {
            if (target is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (target == null || !target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) return target;
            FieldInfo[] fields = target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            bool any = false;
            foreach (FieldInfo f in fields) if (f.GetValue(target) is Object v && map.ContainsKey(v)) any = true;
            if (!any) return target;
            object closure = RuntimeHelpers.GetUninitializedObject(target.GetType());
            foreach (FieldInfo f in fields)
            {
                object v = f.GetValue(target);
                f.SetValue(closure, v is Object ov && map.TryGetValue(ov, out object m) ? m : v);
            }
            return closure;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke()
        {
            foreach (Delegate d in calls.ToArray()) ((UnityAction)d)();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in calls.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
