// Stand-in for the Unity engine (not available here): the frame loop that the start and the tests
// drive, with time, input, coroutines, scene loading and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Loads scenes from the builders registered here and steps one frame at a time.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static bool quit;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frame;
        internal static string activeScene;
        internal static string sceneToLoad;
        internal static KeyCode[] held = new KeyCode[0];
        internal static KeyCode[] pressed = new KeyCode[0];

        /// <summary>
        /// One frame with these keys held: FixedUpdate, the physics step, Update, OnGUI for each key
        /// first pressed, then the coroutines. A scene asked for during the frame loads at its end.
        /// </summary>
        public static void Step(params KeyCode[] keys)
        {
            frame++;
            pressed = keys.Except(held).ToArray();
            held = keys;
            Broadcast("FixedUpdate");
            Physics2D.Step();
            Broadcast("Update");
            foreach (KeyCode key in pressed.Where(k => k < KeyCode.Mouse0))
            {
                Event.current = new Event { type = EventType.KeyDown, keyCode = key };
                Broadcast("OnGUI");
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && frame >= c.resumeFrame && Time.time >= c.resumeTime)
                {
                    c.Advance();
                }
            }
            coroutines.RemoveAll(c => c.done);
            pressed = new KeyCode[0];
            if (sceneToLoad != null)
            {
                activeScene = sceneToLoad;
                sceneToLoad = null;
                objects.Clear();
                coroutines.Clear();
                scenes[activeScene]();
                Broadcast("Awake");
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (GameObject o in objects.ToList())
            {
                Send(o, message);
            }
        }

        /// <summary>
        /// Calls the message, public or private, on each script of an active object.
        /// </summary>
        internal static void Send(GameObject o, string message, params object[] args)
        {
            foreach (MonoBehaviour script in o.components.OfType<MonoBehaviour>().ToList())
            {
                if (o.activeInHierarchy)
                {
                    MethodInfo m = script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    m?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
                }
            }
        }
    }

    public class Coroutine
    {
        internal bool done;
        internal int resumeFrame;
        internal float resumeTime;
        private readonly IEnumerator routine;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        /// <summary>
        /// Runs to the next yield: null resumes next frame, WaitForSeconds after that much game time.
        /// </summary>
        internal void Advance()
        {
            done = !routine.MoveNext();
            resumeFrame = Engine.frame + 1;
            resumeTime = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float time => Engine.frame * deltaTime;
    }

    public enum KeyCode
    {
        Return, Escape, Space, A, D, E, S, W, Mouse0, Mouse1
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => Engine.pressed.Contains(key);

        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    public enum EventType
    {
        KeyDown
    }

    public class Event
    {
        public static Event current;
        public EventType type;
        public KeyCode keyCode;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        /// <summary>
        /// Draws only in the editor, which is not here.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
