// Stand-in for the Unity engine's player loop, clock, input, cursor, application and scene loading:
// Unity cannot run here, so the game's scripts run on this plain replacement. Engine is the host's
// part: it registers and loads scenes, steps frames and sends Unity's messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static int pendingScene = -1;
        internal static double clock;
        /// <summary>Set while a scene is built, so that what the scene sets up is not reported
        /// as a change.</summary>
        internal static bool building;
        public static bool quit { get; internal set; }

        public static void RegisterScene(int index, Action build)
        {
            scenes[index] = build;
        }

        /// <summary>Destroys the scene's objects, builds the scene again, then sends Awake to
        /// every component of it before any Start.</summary>
        public static void LoadScene(int index)
        {
            objects.Clear();
            coroutines.Clear();
            pendingScene = -1;
            quit = false;
            Debug.Log("load scene " + index);
            building = true;
            scenes[index]();
            building = false;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Awake(behaviour);
            }
        }

        internal static void RequestScene(int index)
        {
            pendingScene = index;
        }

        /// <summary>One frame: Start where still due, Update, coroutines, then OnRenderImage for
        /// each camera's components; a scene load asked for during the frame happens at its
        /// end.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Awake(behaviour);
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Invoke(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                Invoke(behaviour, "Update");
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutines.Contains(coroutine) && clock + 1e-6 >= coroutine.resumeAt)
                {
                    Advance(coroutine);
                }
            }
            foreach (GameObject cameraObject in objects.ToArray())
            {
                Camera camera = cameraObject.GetComponent<Camera>();
                if (camera == null) continue;
                camera.activeTexture = new RenderTexture();
                cameraObject.SendMessage("OnRenderImage", new object[] { new RenderTexture(), camera.activeTexture });
            }
            Input.EndFrame();
            if (pendingScene >= 0)
            {
                LoadScene(pendingScene);
            }
        }

        /// <summary>Sends a message to every MonoBehaviour in the scene that has the method.</summary>
        public static void SendMessageToAll(string methodName, object value)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Invoke(behaviour, methodName, value);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject gameObject in objects)
            {
                foreach (Component component in gameObject.components)
                {
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }

        private static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Invoke(behaviour, "Awake");
            }
        }

        /// <summary>Calls a message method, public or not, by name. As in Unity, an exception in
        /// a script is logged and the frame goes on.</summary>
        internal static void Invoke(MonoBehaviour behaviour, string methodName, object value = null)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null) return;
            object[] arguments = method.GetParameters().Length == 0 ? null : value as object[] ?? new[] { value };
            try
            {
                method.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
        }

        private static void Advance(Coroutine coroutine)
        {
            bool running;
            try
            {
                running = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                running = false;
            }
            if (!running)
            {
                coroutines.Remove(coroutine);
                return;
            }
            WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
            // A plain yield resumes on the next frame.
            coroutine.resumeAt = clock + (wait == null ? 1e-5 : wait.seconds);
        }

        private static void LogException(Exception e)
        {
            Debug.Log(e.GetType().Name + ": " + e.Message);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Delete, Return, KeypadEnter, Escape, LeftShift,
        W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1
    }

    /// <summary>The host sets each frame's input with SetFrame; a key is down on the first frame
    /// it is held.</summary>
    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        private static float mouseX, mouseY;
        public static string inputString { get; private set; } = string.Empty;

        public static void SetFrame(IEnumerable<KeyCode> keysHeld, string text = "", float mouseXAxis = 0f, float mouseYAxis = 0f)
        {
            held = new HashSet<KeyCode>(keysHeld);
            inputString = text;
            mouseX = mouseXAxis;
            mouseY = mouseYAxis;
        }

        internal static void EndFrame()
        {
            heldLastFrame = held;
            SetFrame(held);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldLastFrame.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName)
        {
            return axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0f;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Application
    {
        /// <summary>Set by the host, which chooses where the data folder is.</summary>
        public static string dataPath { get; set; }

        public static void Quit()
        {
            Debug.Log("quit");
            Engine.quit = true;
        }
    }

    public static class QualitySettings
    {
        private static int qualityLevel;

        public static int GetQualityLevel() => qualityLevel;
        public static void SetQualityLevel(int index) => qualityLevel = index;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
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

    /// <summary>A running coroutine, as StartCoroutine hands it out to stop it by.</summary>
    public class Coroutine
    {
        internal IEnumerator routine;
        internal double resumeAt;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>As in Unity, the load completes at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestScene(sceneBuildIndex);
        }
    }
}
