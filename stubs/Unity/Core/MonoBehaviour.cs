// Stand-in for the engine's MonoBehaviour, its message lifecycle (Awake, OnEnable, Start, Update...) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        public bool useGUILayout { get; set; } = true;

        internal override void OnCloned()
        {
            awoken = false;
            started = false;
            coroutines = new List<Coroutine>();
            ResetUnserializedFields();
        }

        /// <summary>Like the engine, a copy gets only the serialized fields (public or [SerializeField], not readonly) of its
        /// original; a script's other fields start as a new instance has them.</summary>
        private void ResetUnserializedFields()
        {
            object fresh;
            try { fresh = Activator.CreateInstance(GetType(), true); } catch (Exception) { return; }
            for (var t = GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) f.SetValue(this, f.GetValue(fresh));
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!isActiveAndEnabled)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)LifeCycle.Invoke(this, methodName, null));
        public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine((IEnumerator)LifeCycle.Invoke(this, methodName, value));

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.done = true;
            coroutines.Remove(routine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in coroutines.Where(c => c.Runs(routine)).ToArray()) StopCoroutine(co);
        }

        /// <summary>
        /// This stub stops nothing; Unity stops the coroutines started with that method name.
        /// </summary>
        public void StopCoroutine(string methodName) { }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines) co.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time) => FrameClock.Schedule(time, () => { if (this) LifeCycle.Invoke(this, methodName, null); }, this);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            void Repeat()
            {
                if (!this) return;
                LifeCycle.Invoke(this, methodName, null);
                FrameClock.Schedule(repeatRate, Repeat, this);
            }
            FrameClock.Schedule(time, Repeat, this);
        }

        public void CancelInvoke() => FrameClock.Cancel(this);
        /// <summary>
        /// The method name is ignored, so this cancels every pending Invoke of the behaviour; Unity
        /// cancels only those of the named method.
        /// </summary>
        public void CancelInvoke(string methodName) => FrameClock.Cancel(this);
        public bool IsInvoking() => FrameClock.HasScheduled(this);
        /// <summary>
        /// This also ignores the name and reports whether anything at all is pending for the
        /// behaviour, where Unity checks only the named method.
        /// </summary>
        public bool IsInvoking(string methodName) => FrameClock.HasScheduled(this);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float resumeAt = -1f;
        private Func<bool> waitCondition;
        private int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Runs(IEnumerator routine) => stack.Contains(routine);

        /// <summary>Runs the routine until its next yield, if what it waits for is over.</summary>
        internal void Step()
        {
            if (done) return;
            if (!owner || !owner.isActiveAndEnabled) { Finish(); return; }
            if (lastFrame == Time.frameCount) return;
            if (resumeAt >= 0 && Time.time < resumeAt) return;
            if (waitCondition != null && !waitCondition()) return;
            resumeAt = -1f;
            waitCondition = null;
            lastFrame = Time.frameCount;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case null: return;
                    case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
                    case Coroutine other: waitCondition = () => other.done; return;
                    case CustomYieldInstruction c: if (c.keepWaiting) { waitCondition = () => !c.keepWaiting; return; } continue;
                    case IEnumerator nested: stack.Push(nested); continue;
                    // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate among
                    // them, resumes at the next Step on a later frame; Unity resumes those at the
                    // end of the frame and after the next physics step.
                    default: return;
                }
            }
            Finish();
        }

        private void Finish()
        {
            done = true;
            owner?.coroutines.Remove(this);
        }
    }

    /// <summary>Calls the engine's messages (Awake, Start, Update...) on components by name, as the engine does.</summary>
    internal static class LifeCycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();

        internal static MethodInfo Find(Type type, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && !x.IsAbstract)
                        .OrderBy(x => x.GetParameters().Length)
                        .FirstOrDefault();
                    if (m != null) break;
                }
                cache[(type, name)] = m;
                return m;
            }
        }

        internal static object Call(object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m == null || m.GetParameters().Length != 0) return null;
            try
            {
                var result = m.Invoke(target, null);
                if (result is IEnumerator e && target is MonoBehaviour mb && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static object Invoke(object target, string name, object arg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Created(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                EnsureAwake(mb);
                if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
            }
            else if (c is Behaviour) { }
        }

        internal static void EnsureAwake(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.awoken) return;
            mb.awoken = true;
            Live.Add(mb);
            Call(mb, "Awake");
        }

        internal static void Frame(string message)
        {
            foreach (var mb in Live.ToArray())
            {
                if (!mb) { Live.Remove(mb); continue; }
                if (!mb.isActiveAndEnabled) continue;
                if (!mb.started)
                {
                    mb.started = true;
                    Call(mb, "Start");
                    if (!mb || !mb.isActiveAndEnabled) continue;
                }
                if (message != null) Call(mb, message);
            }
        }

        internal static void StepCoroutines()
        {
            foreach (var mb in Live.ToArray())
                foreach (var co in mb.coroutines.ToArray()) co.Step();
        }
    }
}
