// Stand-in for the engine's runtime services: simulated time, the log, the application's paths
// and quit, the screen and display (state only), and keyboard and mouse input that the start
// feeds in.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This stub has no timeScale, so unscaled and scaled time steps are always equal; in Unity
        /// they differ whenever Time.timeScale is not 1.
        /// </summary>
        public static float unscaledDeltaTime => deltaTime;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            frameCount = 0;
        }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }
    }

    public static class Debug
    {
        /// <summary>Stand-in only: where the log goes (the start may silence it).</summary>
        public static TextWriter Output = Console.Error;

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("warning: ", message);
        public static void LogError(object message) => Write("error: ", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write("warning: ", string.Format(format, args));

        public static void LogException(Exception exception)
        {
            // Unlike Unity, the exception is also kept in Engine.Errors besides being written to
            // the log.
            Engine.Errors.Add(exception);
            Write("exception: ", exception);
        }

        private static void Write(string level, object message)
        {
            Output?.WriteLine(level + message);
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        WebGLPlayer
    }

    public static class Application
    {
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// This is a fixed string, whereas Unity reports the version set in the project's player
        /// settings.
        /// </summary>
        public static string version => "1.0.0";
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool runInBackground;

        public static string dataPath => Path.Combine(Engine.RunFolder, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath => Path.Combine(Engine.RunFolder, "persistent");

        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;

        public override string ToString() => width + " x " + height;
    }

    /// <summary>
    /// The screen keeps its state: the desktop's native resolution and the full-screen flag.
    /// </summary>
    public static class Screen
    {
        public const int NativeWidth = 1920;
        public const int NativeHeight = 1080;

        public static Resolution currentResolution => new Resolution { width = NativeWidth, height = NativeHeight };
        public static bool fullScreen { get; set; }

        internal static void Reset()
        {
            fullScreen = true;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The width and height are ignored and only the full-screen flag is stored, so
            // currentResolution stays at the native size, unlike Unity, which changes the window
            // resolution.
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public int systemWidth => Screen.NativeWidth;
        public int systemHeight => Screen.NativeHeight;
    }

    public enum KeyCode
    {
        Escape,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Alpha5,
        Alpha6,
        Alpha7
    }

    /// <summary>
    /// Keys pressed through PressKey are down during the next frame only.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>Stand-in only: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) => pending.Add(key);

        /// <summary>Stand-in only: moves the mouse pointer (screen pixels).</summary>
        public static void MoveMouse(Vector3 position) => mousePosition = position;

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        internal static void Reset()
        {
            pending.Clear();
            down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    public class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName;
        public string menuName;
    }
}
