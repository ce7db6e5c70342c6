// Stand-in for UnityEngine's runtime services: Debug, Application, Screen, SystemInfo, Input, Social, Ping, WWW, attributes, Gizmos.
using System;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message?.ToString(), null);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString(), null);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString(), null);
        /// <summary>
        /// The context object is ignored in this stub; Unity uses it to link the logged exception
        /// to that object.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        static void Write(LogType type, string message, string stackTrace)
        {
            var line = type == LogType.Log ? message : type + ": " + message;
            if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(line);
            else Console.Error.WriteLine(stackTrace == null ? line : line + "\n" + stackTrace);
            Application.RaiseLog(message, stackTrace ?? "", type);
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// Fixed in this stub; Unity reports the platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Fixed in this stub; Unity returns the version set in the player settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// Settable in this stub and never changes by itself; Unity's is read-only and follows the
        /// device's network.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string streamingAssetsPath => System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// Unity closes the player; this stub only sends OnApplicationQuit to live behaviours and
        /// sets Engine.QuitRequested.
        /// </summary>
        public static void Quit()
        {
            foreach (var mb in Engine.behaviours.ToArray()) if (mb.live) Engine.Call(mb, "OnApplicationQuit");
            Engine.QuitRequested = true;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub; Unity reports the real screen size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    public enum KeyCode { None, Escape = 27, UpArrow = 273, DownArrow, RightArrow, LeftArrow }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>
        /// Always false in this stub; Unity reports keys that are held down.
        /// </summary>
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => Array.IndexOf(KeysDown, key) >= 0;
        // the keys pressed in the next frame; the frame loop lets them go at its end
        public static KeyCode[] KeysDown { get; set; } = new KeyCode[0];
        public static int touchCount => touches.Length;
        public static Touch[] touches { get; set; } = new Touch[0];
    }

    public static class Social
    {
        sealed class LocalUser : ILocalUser { public bool authenticated => false; }
        sealed class LocalPlatform : ISocialPlatform { public ILocalUser localUser { get; } = new LocalUser(); }
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();
        public static ILocalUser localUser => Active.localUser;
    }

    public sealed class Ping
    {
        /// <summary>
        /// In this stub the address is ignored and the ping is done at once with time 0; Unity
        /// sends a real ping.
        /// </summary>
        public Ping(string address) { }
        public bool isDone => true;
        public int time => 0;
    }

    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class WWW : CustomYieldInstruction
    {
        public WWW(string url) { this.url = url; }
        public string url { get; }
        public bool isDone => true;
        public override bool keepWaiting => !isDone;
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(url) };
        public static string EscapeURL(string s, Encoding e) => System.Web.HttpUtility.UrlEncode(s, e);
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
    public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser { bool authenticated { get; } }
    public interface ISocialPlatform { ILocalUser localUser { get; } }
}
