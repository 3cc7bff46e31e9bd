// Stand-in for the engine's player loop: a frame clock that the host and the tests advance, with Time, timers and end-of-frame work.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The engine's main loop, advanced by whoever runs the game (the host or a test).</summary>
    public static class FrameClock
    {
        private class Timer { public float at; public Action action; public object owner; }
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly List<Action> endOfFrame = new List<Action>();

        /// <summary>Work done each frame after Update and before LateUpdate (agents, AI ticks...).</summary>
        public static event Action OnFrame;

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds.</summary>
        public static void Step(float deltaTime = 0.02f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.fixedDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            LifeCycle.Frame(null);
            LifeCycle.Frame("FixedUpdate");
            LifeCycle.Frame("Update");
            foreach (var t in timers.Where(t => t.at <= Time.time).ToArray())
            {
                timers.Remove(t);
                t.action();
            }
            LifeCycle.StepCoroutines();
            foreach (var agent in Object.FindObjectsOfType<AI.NavMeshAgent>()) if (agent.enabled) agent.Tick();
            OnFrame?.Invoke();
            LifeCycle.Frame("LateUpdate");
            var work = endOfFrame.ToArray();
            endOfFrame.Clear();
            foreach (var a in work) a();
        }

        /// <summary>Runs frames until <paramref name="seconds"/> of game time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 0.02f)
        {
            float end = Time.time + seconds - deltaTime / 2;
            while (Time.time < end) Step(deltaTime);
        }

        /// <summary>Runs frames until <paramref name="condition"/> holds, at most <paramref name="maxSeconds"/>; true if it came to hold.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = 0.02f)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end) return false;
                Step(deltaTime);
            }
            return true;
        }

        internal static void Schedule(float delay, Action action, object owner = null) => timers.Add(new Timer { at = Time.time + delay, action = action, owner = owner });
        internal static void Cancel(object owner) => timers.RemoveAll(t => t.owner == owner);
        internal static bool HasScheduled(object owner) => timers.Any(t => t.owner == owner);
        internal static void EndOfFrame(Action action) => endOfFrame.Add(action);
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        public static float deltaTime { get; internal set; } = 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static double timeAsDouble => time;
        public static float timeSinceLevelLoad { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime => deltaTime;
        public static float realtimeSinceStartup { get; internal set; }
        public static float smoothDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedTime => time;
    }
}
