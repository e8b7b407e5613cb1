// Stand-in for the game engine's player loop (UnityEngine): frames, time, input and coroutines.
// Engine is the host's side of it and is not part of the engine's script API.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene's frames on simulated time and unloads the scene.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float resumeAt)> coroutines = new List<(MonoBehaviour, IEnumerator, float)>();

        /// <summary>
        /// Every live object, in the order of creation.
        /// </summary>
        public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed);

        /// <summary>
        /// One frame of the given unscaled length: Start for new scripts, then Update, then the
        /// coroutines that are due.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.realtimeSinceStartup += seconds;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
            var scripts = components.OfType<MonoBehaviour>().ToArray();
            foreach (var m in scripts.Where(m => !m.started && m.Running))
            {
                m.started = true;
                Send(m, "Start");
            }
            foreach (var m in scripts.Where(m => m.started && m.Running))
            {
                Send(m, "Update");
            }
            coroutines.RemoveAll(c => c.owner.destroyed);
            foreach (var c in coroutines.Where(c => c.resumeAt <= Time.realtimeSinceStartup).ToArray())
            {
                coroutines.Remove(c);
                Step(c.owner, c.routine);
            }
        }

        /// <summary>
        /// Destroys every object and drops what the stand-ins hold in memory, so the next scene
        /// starts from the data folder alone.
        /// </summary>
        public static void UnloadScene()
        {
            foreach (var root in Objects.Where(o => o.transform.parent is null).ToArray())
            {
                root.Destroy();
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            Time.timeScale = 1;
            Input.acceleration = new Vector3(0, 0, -1);
            AudioListener.volume = 1;
            PlayerPrefs.prefs = null;
            ChartboostSDK.Chartboost.Reset();
        }

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                float wait = routine.Current is WaitForSecondsRealtime w ? w.seconds : 0;
                coroutines.Add((owner, routine, Time.realtimeSinceStartup + wait));
            }
        }

        /// <summary>
        /// Calls a script's message method, public or private, if it has one.
        /// </summary>
        internal static void Send(Component target, string method, object arg = null)
        {
            var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    /// <summary>
    /// The device's accelerometer; the host sets it.
    /// </summary>
    public static class Input
    {
        public static Vector3 acceleration = new Vector3(0, 0, -1);
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }
}
