// Stand-in for the Unity engine: MonoBehaviour, coroutines and yield instructions.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            if (GetType().Assembly != typeof(Object).Assembly)
                PlayerLoop.behaviours.Add(this);
        }

        // Runs the routine to its first yield at once; the loop resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine gives null here and nothing runs, whereas Unity throws a
            // NullReferenceException for it.
            if (routine == null)
                return null;
            if (gameObject == null || !gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            PlayerLoop.coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, 1) ?? Messages.Find(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine(Messages.Invoke(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator);
        }

        /// <summary>
        /// A null routine matches nothing here and nothing stops, whereas Unity throws a
        /// NullReferenceException.
        /// </summary>
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in PlayerLoop.coroutines.ToArray())
                if (ReferenceEquals(c.owner, this) && c.routine == routine)
                    PlayerLoop.Finish(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            // A null Coroutine is quietly ignored here, whereas Unity throws a
            // NullReferenceException for it.
            if (routine != null && ReferenceEquals(routine.owner, this))
                PlayerLoop.Finish(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in PlayerLoop.coroutines.ToArray())
                if (ReferenceEquals(c.owner, this))
                    PlayerLoop.Finish(c);
        }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);

        /// <summary>
        /// No repeat rate is refused here, whereas Unity throws for a negative rate or one at or
        /// below 0.00001 other than zero; Invoke passes -1 as the rate.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            PlayerLoop.invokes.Add(new PlayerLoop.InvokeEntry { target = this, method = methodName, at = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() => PlayerLoop.invokes.RemoveAll(e => e.target == (object)this);
        public void CancelInvoke(string methodName) => PlayerLoop.invokes.RemoveAll(e => e.target == (object)this && e.method == methodName);
        public bool IsInvoking(string methodName) => PlayerLoop.invokes.Exists(e => e.target == (object)this && e.method == methodName);
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal PlayerLoop.Wait wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal Coroutine child;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }
}
