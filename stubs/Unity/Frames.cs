// Stand-in for the Unity engine: MonoBehaviour, its lifecycle messages and coroutines, and Frames,
// the frame runner (not an engine API) that the player and the tests drive on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates MonoBehaviour and coroutines, driven by Frames on simulated time: each Step
    /// advances Time, calls Start on unstarted behaviours, then Update, then resumes due
    /// coroutines, ticks audio sources and ends the input frame. Awake, OnEnable and OnDisable are
    /// sent by reflection as objects are added, activated or deactivated, and exceptions from
    /// messages and coroutines are gathered in Frames.errors.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            if (!gameObject.activeInHierarchy)
            {
                // Unity reports this as an error; here it goes through Debug.Log and the coroutine
                // is handed back already done.
                Debug.Log("Coroutine couldn't be started because " + name + " is inactive");
                coroutine.done = true;
                return coroutine;
            }
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        internal void StopCoroutines()
        {
            foreach (Coroutine coroutine in coroutines)
            {
                coroutine.done = true;
            }
            coroutines.Clear();
        }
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

    /// <summary>
    /// No fixed update runs in this stub, so a coroutine yielding this simply resumes on the next
    /// frame, not after Unity's physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waiting;
        float resumeAt;
        internal int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (waiting is WaitForSeconds)
            {
                return Time.time >= resumeAt;
            }
            if (waiting is Coroutine inner)
            {
                return inner.done;
            }
            return lastFrame != Frames.frameCount;
        }

        internal void Step()
        {
            lastFrame = Frames.frameCount;
            while (!done)
            {
                if (stack.Count == 0)
                {
                    done = true;
                    owner.coroutines.Remove(this);
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Frames.Report(e);
                    done = true;
                    owner.coroutines.Remove(this);
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waiting = top.Current;
                if (waiting is WaitForSeconds wait)
                {
                    resumeAt = Time.time + wait.seconds;
                }
                return;
            }
        }
    }

    /// <summary>
    /// Runs the engine's frames on simulated time with a fixed step, never sleeping: Start before the
    /// first Update, Update on every active behaviour, then the coroutines that are due.
    /// </summary>
    public static class Frames
    {
        public const float step = 1.0f / 30.0f;
        public static int frameCount;
        public static readonly List<Exception> errors = new List<Exception>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset()
        {
            foreach (GameObject gameObject in GameObject.all)
            {
                gameObject.destroyed = true;
                foreach (Component component in gameObject.components)
                {
                    component.destroyed = true;
                    (component as MonoBehaviour)?.StopCoroutines();
                }
            }
            GameObject.all.Clear();
            errors.Clear();
            frameCount = 0;
            Time.time = 0;
            Time.deltaTime = step;
            Screen.Reset();
            Input.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            UnityEngine.InputSystem.InputSystem.Reset();
        }

        /// <summary>
        /// Only Start, Update and coroutines run; unlike Unity's player loop there is no
        /// FixedUpdate or LateUpdate.
        /// </summary>
        public static void Step()
        {
            frameCount++;
            Time.deltaTime = step;
            Time.time += step;
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                if (Live(behaviour))
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (Live(behaviour))
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (MonoBehaviour behaviour in ActiveBehaviours())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToArray())
                {
                    if (!coroutine.done && coroutine.lastFrame != frameCount && coroutine.Ready())
                    {
                        coroutine.Step();
                    }
                }
            }
            foreach (AudioSource source in GameObject.all.ToArray().SelectMany(g => g.components.OfType<AudioSource>()))
            {
                source.Tick();
            }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / step);
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>
        /// Steps until the condition holds; false if it still does not after the given seconds.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 60)
        {
            for (float t = 0; t < seconds; t += step)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        static bool Live(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            return GameObject.all.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().Where(b => b.awoken && b.enabled)).ToList();
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = Message(behaviour.GetType(), message);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        static MethodInfo Message(Type type, string message)
        {
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            return method;
        }

        internal static void Awaken(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                if (behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Call(behaviour, "OnEnable");
                }
            }
        }

        internal static void Activated(GameObject gameObject)
        {
            foreach (Component component in gameObject.components.ToArray())
            {
                if (gameObject.activeInHierarchy)
                {
                    Awaken(component);
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && child.gameObject.activeInHierarchy)
                {
                    Activated(child.gameObject);
                }
            }
        }

        internal static void Deactivated(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                behaviour.StopCoroutines();
                if (behaviour.awoken && behaviour.enabled)
                {
                    Call(behaviour, "OnDisable");
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivated(child.gameObject);
                }
            }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Always Frames.step here; in Unity deltaTime is the measured length of the previous
        /// frame.
        /// </summary>
        public static float deltaTime { get; internal set; } = Frames.step;
        public static float time { get; internal set; }
    }
}
