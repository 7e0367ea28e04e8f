// Stand-in for Unity's MonoBehaviour: coroutines and Invoke; the engine sends its messages (see EngineHost).
using System.Collections;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool started;

        public bool useGUILayout { get; set; } = true;
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = EngineHost.Call(this, methodName, value == null ? new object[0] : new[] { value }, out bool found) as IEnumerator;
            if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return routine == null ? null : EngineHost.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(c => c == routine);
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(string methodName) => EngineHost.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(c => c.owner == this);

        public void Invoke(string methodName, float time) => EngineHost.AddInvoke(this, methodName, time);
        public bool IsInvoking(string methodName) => EngineHost.Invokes.Exists(i => i.target == this && i.method == methodName);
    }
}
