// Stand-in for the Unity engine, which is not rebuilt: the frame loop and static services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Drives frames on demand: RunFrame calls Start on behaviours not yet started, then Update and
    /// LateUpdate, then steps coroutines and applies queued destroys; unlike Unity, Awake, OnEnable
    /// and FixedUpdate are never sent.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static List<KeyValuePair<MonoBehaviour, IEnumerator>> waiting = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        public static float FrameSeconds = 0.02f;

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        internal static void Register(GameObject gameObject) => objects.Add(gameObject);

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        public static void RunFrame()
        {
            // A fixed step, not the real time between frames as in Unity.
            Time.deltaTime = FrameSeconds * Time.timeScale;
            var behaviours = objects.Where(o => o.activeInHierarchy)
                .SelectMany(o => o.Components.OfType<MonoBehaviour>())
                .Where(b => b.enabled).ToList();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started && Live(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (var message in new[] { "Update", "LateUpdate" })
            {
                foreach (var behaviour in behaviours)
                {
                    if (Live(behaviour))
                    {
                        Send(behaviour, message);
                    }
                }
            }
            ResumeCoroutines();
            ApplyDestroys();
        }

        public static void Reset()
        {
            objects.Clear();
            destroyQueue.Clear();
            waiting.Clear();
            Time.timeScale = 1f;
            Input.Clear();
        }

        static bool Live(MonoBehaviour behaviour) => behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        // Calls a message method found by name, private or public, without parameters.
        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = new KeyValuePair<Type, string>(behaviour.GetType(), message);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (var type = key.Key; method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        /// <summary>
        /// This runs even for an inactive owner, which Unity refuses with an error.
        /// </summary>
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (Step(routine))
            {
                waiting.Add(new KeyValuePair<MonoBehaviour, IEnumerator>(owner, routine));
            }
        }

        // Advances a coroutine; false when it ended or failed.
        static bool Step(IEnumerator routine)
        {
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return false;
            }
        }

        // Coroutines of destroyed or inactive objects are dropped, as in Unity.
        static void ResumeCoroutines()
        {
            var current = waiting;
            waiting = new List<KeyValuePair<MonoBehaviour, IEnumerator>>();
            foreach (var pair in current)
            {
                if (pair.Key && pair.Key.gameObject.activeInHierarchy && Step(pair.Value))
                {
                    waiting.Add(pair);
                }
            }
        }

        static void ApplyDestroys()
        {
            var queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var obj in queue)
            {
                var gameObject = obj as GameObject;
                if (gameObject != null)
                {
                    MarkDestroyed(gameObject);
                    gameObject.transform.AttachKeepLocal(null);
                }
                else if (obj is Component && !(obj is Transform))
                {
                    obj.destroyed = true;
                    ((Component)obj).gameObject.Detach((Component)obj);
                }
            }
        }

        static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            foreach (Transform child in gameObject.transform)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
    }

    public static class Input
    {
        static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// An unset button reads false and an unset axis reads 0, where Unity throws for names
        /// missing from its input settings.
        /// </summary>
        public static bool GetButton(string name) => buttons.TryGetValue(name, out var value) && value;

        public static float GetAxis(string name) => axes.TryGetValue(name, out var value) ? value : 0f;

        public static void SetButton(string name, bool value) => buttons[name] = value;

        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void Clear()
        {
            buttons.Clear();
            axes.Clear();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Settable here; in Unity it is read-only and set per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "BrireLor");

        public static event Action quitting;

        // Only tells the listeners; the process goes on.
        public static void Quit() => quitting?.Invoke();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width => 1280;

        public static int height => 720;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties, which Unity's JsonUtility skips.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    // A yield marker; every yielded value resumes at the end of the frame.
    public class WaitForEndOfFrame
    {
    }
}
