// Stands in for the Unity engine: the frame loop, scene loading, time, input and the log.
// The host registers a builder per scene name, boots the first scene and runs the frames.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Application
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;

        public static void LoadLevel(string name) => pendingScene = name;

        // starts afresh: no objects, no input, time 0, then the first scene
        public static void Boot(Action firstScene)
        {
            GameObject.all.Clear();
            MonoBehaviour.all.Clear();
            Input.axes.Clear();
            Input.buttons.Clear();
            Time.time = 0;
            pendingScene = null;
            firstScene();
        }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var behaviour in MonoBehaviour.all.ToArray()) behaviour.Sync();
            foreach (var behaviour in MonoBehaviour.all.ToArray())
                if (!behaviour.started && behaviour.gameObject.activeInHierarchy) { behaviour.started = true; behaviour.Call("Start"); }
            foreach (var behaviour in MonoBehaviour.all.ToArray())
                if (behaviour.gameObject.activeInHierarchy) behaviour.Call("Update");
            if (pendingScene != null) Load();
            Input.buttons.Clear();
        }

        // every object not marked DontDestroyOnLoad is destroyed, then the scene's builder makes the new one
        static void Load()
        {
            var doomed = GameObject.all.FindAll(o => !o.persistent);
            foreach (var o in doomed) o.destroyed = true;
            foreach (var o in doomed) GameObject.Sync(o.transform);
            GameObject.all.RemoveAll(o => o.destroyed);
            MonoBehaviour.all.RemoveAll(b => b.gameObject.destroyed);
            Debug.Log("scene " + pendingScene);
            scenes[pendingScene]();
            pendingScene = null;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> buttons = new HashSet<string>();

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName);
    }

    public static class Debug
    {
        public static void Log(object message) =>
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.00}] {1}", Time.time, message));
    }
}
