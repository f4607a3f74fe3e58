// Stand-in for Unity's MonoBehaviour: script base with coroutines, Invoke and print; messages are found by name in Engine.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, value == null ? -1 : 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            var routine = m.Invoke(this, args) as IEnumerator;
            if (routine == null) return null;
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }
}
