// Stand-in for the Unity engine's player loop: lifecycle messages (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy, OnValidate), coroutines, frame time and end-of-frame destruction.
// Engine is not a Unity type: it is the host's handle on the loop, stepped by example/ and tests/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Script execution order (Project Settings): lower runs first; 0 by default.</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        /// <summary>Runs each frame before the Updates; input systems hook in here.</summary>
        public static event Action BeforeUpdate;

        /// <summary>Raised by Reset, so that other stand-ins can clear their state.</summary>
        public static event Action Resetting;

        internal static double now;
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static List<MonoBehaviour> buildingBehaviours;
        internal static List<ScriptableObject> buildingAssets;

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            now += deltaTime;
            Time.frameCount++;
            SceneManager.CompleteOperations();
            Guard(() => BeforeUpdate?.Invoke());
            foreach (var mb in behaviours.ToList())
                if (mb.awakened && !mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (var mb in behaviours.ToList())
                if (mb.started && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy)) c.done = true;
                if (!c.done && c.frame < Time.frameCount && Ready(c)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var mb in behaviours.ToList())
                if (mb.started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            Screen.EndOfFrame();
            FlushDestroyed();
        }

        /// <summary>Runs frames of deltaTime until seconds of game time have passed.</summary>
        public static void Run(float seconds, float deltaTime = 1f / 60f)
        {
            for (double end = now + seconds - 1e-6; now < end && !Application.hasQuit;) Step(deltaTime);
        }

        /// <summary>Creates assets as the asset database loads them: OnValidate runs once they have
        /// all their values.</summary>
        public static void LoadAssets(Action create)
        {
            buildingAssets = new List<ScriptableObject>();
            try
            {
                create();
            }
            finally
            {
                var created = buildingAssets;
                buildingAssets = null;
                // OnValidate runs on every load here; Unity sends it only in the Editor, never in
                // a player build.
                foreach (var so in created) Send(so, "OnValidate");
            }
        }

        /// <summary>Unloads every scene and clears the engine, for a fresh start of the program.</summary>
        public static void Reset()
        {
            SceneManager.Reset();
            FlushDestroyed();
            behaviours.Clear();
            assets.Clear();
            coroutines.Clear();
            ExecutionOrder.Clear();
            now = 0;
            Time.frameCount = 0;
            Time.deltaTime = 0;
            Input.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Application.hasQuit = false;
            Resetting?.Invoke();
        }

        internal static IEnumerable<Component> LiveComponents() =>
            SceneManager.AllObjects().SelectMany(g => g.components).Where(c => c);

        internal static void Added(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            Serialization.Fill(mb);
            int order = Order(mb), index = behaviours.Count;
            while (index > 0 && Order(behaviours[index - 1]) > order) index--;
            behaviours.Insert(index, mb);
            if (buildingBehaviours != null && mb.gameObject.sceneData == SceneManager.building)
                buildingBehaviours.Add(mb);
            else if (mb.gameObject.activeInHierarchy)
                Activated(mb);
        }

        internal static void AddedAsset(ScriptableObject so)
        {
            Serialization.Fill(so);
            assets.Add(so);
            buildingAssets?.Add(so);
            Send(so, "Awake");
            Send(so, "OnEnable");
        }

        /// <summary>After a scene's objects have all their values: OnValidate, then Awake and
        /// OnEnable in execution order, as Unity does when a scene loads.</summary>
        internal static void FinishBuild(List<MonoBehaviour> built, List<ScriptableObject> builtAssets)
        {
            foreach (var so in builtAssets) Send(so, "OnValidate");
            foreach (var mb in built)
            {
                Serialization.Fill(mb);
                Send(mb, "OnValidate");
            }
            foreach (var mb in built.OrderBy(Order))
                if (mb && mb.gameObject.activeInHierarchy) Activated(mb);
        }

        static int Order(MonoBehaviour mb)
        {
            for (var t = mb.GetType(); t != null; t = t.BaseType)
                if (ExecutionOrder.TryGetValue(t, out int order)) return order;
            return 0;
        }

        internal static void Activated(Component c)
        {
            if (c is not MonoBehaviour mb || !mb || buildingBehaviours != null && buildingBehaviours.Contains(mb)) return;
            if (!mb.awakened)
            {
                mb.awakened = true;
                Send(mb, "Awake");
            }
            if (mb && mb.enabled && !mb.enableSent && mb.gameObject.activeInHierarchy)
            {
                mb.enableSent = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Deactivated(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            if (mb.enableSent)
            {
                mb.enableSent = false;
                Send(mb, "OnDisable");
            }
            if (!mb.gameObject.activeInHierarchy) StopCoroutines(co => co.owner == mb);
        }

        internal static void Destroyed(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(co => co.owner == mb);
                if (mb.awakened) Send(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                obj.DestroyNow();
                if (obj is ScriptableObject so) assets.Remove(so);
            }
        }

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines.Where(c => match(c))) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            try
            {
                if (c.done || !c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
                return;
            }
            c.frame = Time.frameCount;
            c.wait = c.routine.Current;
            if (c.wait is WaitForSeconds w) c.resumeAt = now + w.seconds - 1e-6;
            if (c.wait is IEnumerator nested) c.wait = StartCoroutine(c.owner, nested);
        }

        static bool Ready(Coroutine c) => c.wait switch
        {
            WaitForSeconds => now >= c.resumeAt,
            AsyncOperation op => op.isDone,
            Coroutine inner => inner.done,
            _ => true,
        };
        #endregion

        internal static void Send(object target, string message)
        {
            var type = target.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method != null) Guard(() => method.Invoke(target, null));
        }

        /// <summary>Like Unity, an exception in a script is logged and the frame goes on.</summary>
        internal static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.now;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int frame;
        internal double resumeAt;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
