// Stand-in for the Unity engine (not Unity's code): time, logging, the app's folders, camera, sound
// and the inspector attributes, written from how src/ calls them.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        // The frame's length scaled by timeScale.
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        // The folder that PERSISTENT_DATA_PATH names, else SaveData in the working folder; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.CurrentDirectory, "SaveData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // A plain stand-in for the browser: prints the address.
        public static void OpenURL(string url) => Console.WriteLine("[browser] opens " + url);
    }

    public class Camera : Behaviour
    {
        // The camera tagged MainCamera.
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    // A plain stand-in: it plays until stopped.
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class HideInInspector : Attribute { }

    public class SerializeField : Attribute { }
}
