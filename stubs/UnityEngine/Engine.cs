// Stand-in for the Unity engine (UnityEngine.dll): the life cycle, the frame loop, time, and
// the host's two calls (EngineLoop.RunFrame, EngineScene.Clear) that Unity's player makes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Finds the messages (Awake, Start, Update...) and Invoke targets by name, private ones and
    /// those of base classes too.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found))
            {
                return found;
            }
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        public static void Send(MonoBehaviour behaviour, string name)
        {
            var method = Find(behaviour.GetType(), name);
            if (method != null)
            {
                try
                {
                    method.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();

        private class Pending
        {
            public MonoBehaviour owner;
            public double due;
            public int frame;
            public Action action;
        }

        private static readonly List<Pending> pending = new List<Pending>();
        internal static double now;
        internal static int frameCount;

        internal static bool HasPending
        {
            get { return pending.Count > 0; }
        }

        internal static void Activate(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.destroyed)
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Messages.Send(behaviour, "Awake");
                }
                if (behaviour.enabled && !behaviour.onEnabled && behaviour.gameObject.activeInHierarchy)
                {
                    SetEnabledState(behaviour, true);
                }
            }
        }

        internal static void SetEnabledState(MonoBehaviour behaviour, bool on)
        {
            if (behaviour.onEnabled == on)
            {
                return;
            }
            behaviour.onEnabled = on;
            Messages.Send(behaviour, on ? "OnEnable" : "OnDisable");
        }

        private static IEnumerable<GameObject> Hierarchy(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    foreach (var gameObject in Hierarchy(child.gameObject))
                    {
                        yield return gameObject;
                    }
                }
            }
        }

        internal static void ActivateHierarchy(GameObject root)
        {
            foreach (var gameObject in Hierarchy(root).ToList())
            {
                foreach (var component in gameObject.components.ToArray())
                {
                    Activate(component);
                }
            }
        }

        internal static void DeactivateHierarchy(GameObject root)
        {
            foreach (var gameObject in Hierarchy(root).ToList())
            {
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    SetEnabledState(behaviour, false);
                }
            }
        }

        internal static void Schedule(MonoBehaviour owner, double delay, Action action)
        {
            pending.Add(new Pending { owner = owner, due = now + delay, frame = frameCount, action = action });
        }

        /// <summary>
        /// Runs a coroutine on to its next yield and schedules where it goes on.
        /// </summary>
        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext())
            {
                return;
            }
            double delay = routine.Current is WaitForSeconds wait ? wait.seconds : 0;
            Schedule(owner, delay, () => Step(owner, routine));
        }

        private static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return sceneObjects.ToArray().Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray()).ToList();
        }

        internal static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            var behaviours = LiveBehaviours();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.destroyed && behaviour.onEnabled && !behaviour.started)
                {
                    behaviour.started = true;
                    Messages.Send(behaviour, "Start");
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.destroyed && behaviour.onEnabled && behaviour.started)
                {
                    Messages.Send(behaviour, "Update");
                }
            }
            foreach (var item in pending.ToArray())
            {
                if (item.frame >= frameCount || item.due > now + 1e-6)
                {
                    continue;
                }
                pending.Remove(item);
                if (item.owner != null && item.owner.gameObject.activeInHierarchy)
                {
                    item.action();
                }
            }
            frameCount++;
            now += deltaTime;
        }

        internal static void Clear()
        {
            // Objects that an OnDestroy makes go too.
            while (sceneObjects.Count > 0)
            {
                var batch = sceneObjects.ToArray();
                sceneObjects.Clear();
                foreach (var gameObject in batch)
                {
                    foreach (var component in gameObject.components.ToArray())
                    {
                        if (component is MonoBehaviour behaviour && behaviour.awoken && !behaviour.destroyed)
                        {
                            Messages.Send(behaviour, "OnDestroy");
                        }
                        component.destroyed = true;
                    }
                    gameObject.destroyed = true;
                }
            }
            pending.Clear();
            now = 0;
            frameCount = 0;
            Time.deltaTime = 0;
        }
    }

    /// <summary>
    /// Stand-in only, for the host program: runs one frame of the game, as Unity's player loop
    /// does (pending Starts, Updates, due coroutines and Invokes), then moves game time on.
    /// </summary>
    public static class EngineLoop
    {
        public static void RunFrame(float deltaTime)
        {
            Engine.RunFrame(deltaTime);
        }

        /// <summary>
        /// True while a coroutine or an Invoke is waiting to run.
        /// </summary>
        public static bool HasPendingWork
        {
            get { return Engine.HasPending; }
        }
    }

    /// <summary>
    /// Stand-in only, for the host program: empties the scene (OnDestroy on what it destroys) and
    /// clears pending work and time, so a fresh scene can be built.
    /// </summary>
    public static class EngineScene
    {
        public static void Clear()
        {
            Engine.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Game time: it moves on only as the host runs frames.
        /// </summary>
        public static float realtimeSinceStartup
        {
            get { return (float)Engine.now; }
        }
    }

    public static class Application
    {
        public static bool isPlaying
        {
            get { return true; }
        }
    }
}
