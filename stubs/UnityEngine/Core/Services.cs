// Stand-in for Unity's runtime services (UnityEngine): Time, Application, Screen, Input, Touch and Debug for running the game off-engine.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.Now;
        public static float deltaTime => Engine.inFixed ? Engine.fixedDeltaTime : Engine.deltaTime;
        public static float unscaledTime => (float)Engine.unscaledTime;
        public static float unscaledDeltaTime => Engine.unscaledDeltaTime;
        public static float fixedTime => (float)Engine.fixedTime;

        public static float fixedDeltaTime { get => Engine.fixedDeltaTime; set => Engine.fixedDeltaTime = value; }

        public static float timeScale { get => Engine.timeScale; set => Engine.timeScale = value; }
    }

    public enum SystemLanguage
    {
        English = 10, German = 15, Russian = 30
    }

    public static class Application
    {
        static string dataPath;

        public static string identifier { get; set; } = "com.dordevel.tankrunner";
        public static string installerName { get; set; } = "";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static string persistentDataPath
        {
            // Unity's persistentDataPath is a fixed folder for each platform and has no setter;
            // here it is a new temporary folder until a path is set.
            get => dataPath ?? (dataPath = Directory.CreateTempSubdirectory("unity-data-").FullName);
            set => dataPath = value;
        }

        internal static void Reset(string path)
        {
            identifier = "com.dordevel.tankrunner";
            installerName = "";
            systemLanguage = SystemLanguage.English;
            dataPath = path ?? Directory.CreateTempSubdirectory("unity-data-").FullName;
            Directory.CreateDirectory(dataPath);
        }
    }

    public static class Screen
    {
        public static int width => Engine.screenWidth;
        public static int height => Engine.screenHeight;
    }

    public struct Touch
    {
    }

    public static class Input
    {
        public static int touchCount => Engine.TouchCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(null, message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);

        public static void LogException(Exception exception)
        {
            Engine.Logs.Add(exception.GetType().Name + ": " + exception.Message);
            Console.WriteLine("[Exception] " + exception);
        }


        /// <summary>
        /// The body is empty here. Unity draws the line in the Scene view for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true)
        {
        }

        static void Write(string level, object message)
        {
            string s = message == null ? "Null" : message.ToString();
            Engine.Logs.Add(s);
            Console.WriteLine(level == null ? s : "[" + level + "] " + s);
        }
    }
}
