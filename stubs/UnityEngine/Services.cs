// Stand-in for the Unity engine: time, input, cursor, application, saved preferences, scenes and layers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        internal static int frameCount;
        public static float time => (float)now;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode { Escape, E, U }

    /// <summary>Keys pressed by the start count for the next frame; axes hold their value until changed.</summary>
    public static class Input
    {
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void PressKey(KeyCode key) => keys.Add(key);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        internal static void Reset()
        {
            keys.Clear();
            axes.Clear();
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>True while the frame loop runs; Quit clears it.</summary>
        public static bool isPlaying { get; set; }
        /// <summary>False unless the start says it runs as in the editor.</summary>
        public static bool isEditor { get; set; }
        public static string loadedLevelName { get; internal set; }

        public static void Quit()
        {
            isPlaying = false;
            Console.WriteLine("quit");
        }

        /// <summary>There is no browser here: the address is printed.</summary>
        public static void OpenURL(string url) => Console.WriteLine("open " + url);
    }

    /// <summary>Kept in a file in the working directory, so values survive a new run.</summary>
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        internal static Dictionary<string, int> values;

        static Dictionary<string, int> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void Save() => File.WriteAllLines(file, Values.Select(pair => pair.Key + "=" + pair.Value));
    }

    public struct LayerMask
    {
        /// <summary>The project's layer names; a layer's number is its index.</summary>
        public static string[] names = { "Default" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Debug
    {
        /// <summary>Draws nothing.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }

    public class HideInInspector : Attribute { }

    /// <summary>Update of such a behaviour runs outside play mode too.</summary>
    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        /// <summary>Registers a scene, as the build settings do, under the name LoadScene takes.</summary>
        public static void AddScene(string sceneName, Action build) => scenes[sceneName] = build;

        /// <summary>At the end of the frame every scene object goes and the scene is built anew.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
