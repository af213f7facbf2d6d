// A stand-in for the Unity engine: the host's side that Unity runs itself (the scene, the frame loop, Invoke,
// Instantiate and Destroy, touch input, time, player prefs and quitting), with the calls the host makes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<GameObject> destroyed = new List<GameObject>();
        private static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        private static int frameCount;

        public static bool quitRequested { get; internal set; }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return roots.ToList().SelectMany(Tree);
        }

        private static IEnumerable<GameObject> Tree(GameObject root)
        {
            return new[] { root }.Concat(root.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));
        }

        private static List<MonoBehaviour> Behaviours(IEnumerable<GameObject> objects)
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        // Awake runs once for each behaviour: at scene load, and for copies at Instantiate.
        private static void Awake(IEnumerable<GameObject> objects)
        {
            foreach (MonoBehaviour behaviour in Behaviours(objects).Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
        }

        // A prefab stays out of the scene: Find does not see it and it gets no messages.
        public static void MakePrefab(GameObject prefab)
        {
            roots.Remove(prefab);
        }

        // One frame: physics and its trigger messages, Start, Update, the due Invoke calls, then Destroy.
        public static void Frame()
        {
            frameCount++;
            Time.time = frameCount * Time.deltaTime;

            Awake(SceneObjects());

            // Physics runs before Start here, whereas in Unity a new behaviour's Start runs before
            // its first physics step.
            Physics2D.Step(SceneObjects().ToList());

            // Behaviours instantiated by a Start start in the same frame.
            List<MonoBehaviour> starting;
            while ((starting = Behaviours(SceneObjects()).Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (MonoBehaviour behaviour in starting)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }

            foreach (MonoBehaviour behaviour in Behaviours(SceneObjects()))
            {
                behaviour.Send("Update");
            }

            var due = invokes.Where(i => i.time <= Time.time + 1e-4f).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (var call in due)
            {
                call.target.Send(call.method);
            }

            foreach (GameObject obj in destroyed)
            {
                roots.Remove(obj);
                obj.transform.parent?.children.Remove(obj.transform);
                var gone = Behaviours(Tree(obj));
                invokes.RemoveAll(i => gone.Contains(i.target));
            }
            destroyed.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
            {
                Frame();
            }
        }

        public static void SetTouch(Vector2 screenPosition, TouchPhase phase)
        {
            Input.touch = new Touch { position = screenPosition, phase = phase };
            Input.mousePosition = screenPosition;
        }

        public static void LiftTouch()
        {
            Input.touch = null;
        }

        // Clears the scene and the static state, so that a new scene starts afresh.
        public static void Reset()
        {
            roots.Clear();
            destroyed.Clear();
            invokes.Clear();
            frameCount = 0;
            Time.time = 0f;
            Input.touch = null;
            Input.mousePosition = Vector3.zero;
            PlayerPrefs.values.Clear();
            Physics2D.touching.Clear();
            quitRequested = false;
        }

        internal static GameObject Instantiate(GameObject original, Vector3 position)
        {
            GameObject copy = Copy(original, null);
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            Awake(Tree(copy));
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag };
            if (parent != null)
            {
                copy.transform.parent = parent;
            }

            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            copy.components.AddRange(original.components.Where(c => !(c is Transform)).Select(c => c.CopyTo(copy)));

            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform);
            }

            return copy;
        }

        internal static void Destroy(GameObject obj)
        {
            destroyed.Add(obj);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add((target, method, Time.time + delay));
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        /// <summary>
        /// Fixed at 0.02 here, whereas Unity's deltaTime is each frame's real length.
        /// </summary>
        public static float deltaTime => 0.02f;

        public static float fixedDeltaTime => 0.02f;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    // One touch or none; the mouse follows it, as Unity's mouse-from-touch does.
    public static class Input
    {
        internal static Touch? touch;

        public static int touchCount => touch.HasValue ? 1 : 0;

        public static Vector3 mousePosition { get; internal set; }

        public static Touch GetTouch(int index)
        {
            // The index is ignored because there is at most one touch; Unity returns the touch at
            // that index.
            return touch.Value;
        }

        public static float GetAxis(string axisName)
        {
            return axisName == "Fire1" && touch.HasValue && touch.Value.phase != TouchPhase.Ended ? 1f : 0f;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept only in memory and cleared by Engine.Reset, whereas Unity saves player prefs
        /// between runs.
        /// </summary>
        internal static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only sets the flag that Program's loop checks; Unity closes the application.
            Engine.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
