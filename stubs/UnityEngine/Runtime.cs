// Stand-in for Unity's runtime services the game calls: Time, Debug, Application, Screen,
// Camera, Input (fed by the start), the inspector attributes and the asset types. Assets
// hold state only: nothing renders and no sound is heard; playing is recorded in DeviceLog.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime
        {
            get { return Engine.FrameTime; }
        }

        public static float realtimeSinceStartup
        {
            // Unity's value is real elapsed time, unaffected by time scale or pauses, but this
            // stub just returns Time.time.
            get { return time; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            DeviceLog.Write("log: " + message);
        }

        public static void LogWarning(object message)
        {
            DeviceLog.Write("warning: " + message);
        }

        public static void LogError(object message)
        {
            DeviceLog.Write("error: " + message);
        }

        public static void LogException(Exception e)
        {
            // Only the first line of the stack trace is kept, on a single log line, whereas Unity
            // logs the whole exception with its full trace.
            var frame = (e.StackTrace ?? "").Split('\n')[0].Trim();
            LogError(e.GetType().Name + ": " + e.Message + " " + frame);
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player");

        public static RuntimePlatform platform
        {
            // This value is fixed here, whereas Unity reports the platform the player actually
            // runs on.
            get { return RuntimePlatform.Android; }
        }

        public static string version
        {
            get { return "1.7.0"; }
        }

        public static NetworkReachability internetReachability
        {
            // This stub always reports a local network connection, whereas Unity reports the
            // device's current connection.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void OpenURL(string url)
        {
            DeviceLog.Write("open url: " + url);
        }

        public static void Quit()
        {
            PlayerPrefs.Save();
            DeviceLog.Write("application quit");
            Engine.QuitRequested = true;
        }
    }

    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture()
        {
            DeviceLog.Write("screenshot");
            return new Texture2D();
        }
    }

    public static class Screen
    {
        public static bool fullScreen;
        /// <summary>
        /// These are plain settable fields with a fixed portrait size, whereas in Unity width and
        /// height are read-only and follow the actual display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // Any Camera found counts here, whereas Unity returns the first enabled camera tagged
            // MainCamera, or null.
            get { return Object.FindObjectOfType<Camera>(); }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }
    }

    public enum KeyCode
    {
        None,
        Escape,
        LeftArrow,
        RightArrow,
        UpArrow,
        DownArrow,
        G
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        public static bool multiTouchEnabled;
        private static readonly Queue<(KeyCode key, Touch[] touches, bool mouseUp)> queued = new Queue<(KeyCode, Touch[], bool)>();
        private static KeyCode key;
        private static Touch[] current = new Touch[0];
        private static bool mouseUp;

        /// <summary>Queues one frame of input: a key pressed, touches, a mouse button released.</summary>
        public static void Feed(KeyCode key = KeyCode.None, Touch[] touches = null, bool mouseUp = false)
        {
            queued.Enqueue((key, touches ?? new Touch[0], mouseUp));
        }

        internal static void NextFrame()
        {
            if (queued.Count > 0)
            {
                (key, current, mouseUp) = queued.Dequeue();
            }
        }

        internal static void EndFrame()
        {
            key = KeyCode.None;
            current = new Touch[0];
            mouseUp = false;
        }

        internal static void Clear()
        {
            queued.Clear();
            EndFrame();
        }

        public static bool GetKeyDown(KeyCode k)
        {
            return k != KeyCode.None && key == k;
        }

        public static int touchCount
        {
            get { return current.Length; }
        }

        public static Touch[] touches
        {
            get { return current; }
        }

        public static Touch GetTouch(int index)
        {
            return current[index];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [Serializable]
    public class AnimationCurve
    {
    }

    /// <summary>A blank placeholder for missing art: only its name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>A picture of the screen; nothing renders, so it is blank and encodes to no bytes.</summary>
    public class Texture2D : Object
    {
        public byte[] EncodeToPNG()
        {
            return new byte[0];
        }
    }

    /// <summary>A blank placeholder for a missing sound: a name and a length.</summary>
    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Material : Object
    {
        public Material(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public float volume = 1f;
        private float endTime = -1f;

        public bool isPlaying
        {
            get { return Time.time < endTime; }
        }

        public void Play()
        {
            endTime = Time.time + (clip == null ? 0 : clip.length);
            if (clip != null && !mute)
            {
                DeviceLog.Write("sound: " + clip.name);
            }
        }

        public void Stop()
        {
            endTime = -1f;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value)
        {
            // The value is only stored and changes no animation state, unlike Unity's Animator.
            bools[name] = value;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
