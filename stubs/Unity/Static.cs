// Stand-in for Unity's static services: Time (a fixed frame clock), Debug (a log the start program
// prints), Application, Screen, Cursor, QualitySettings and Random (Xorshift128 with a savable
// state).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameLength = 0.02f;

        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Unlike Unity, where deltaTime is the measured time of the last frame, here it is always
        /// the fixed 0.02 seconds scaled by timeScale.
        /// </summary>
        public static float deltaTime => FrameLength * timeScale;
        public static float unscaledDeltaTime => FrameLength;
        public static int frameCount { get; internal set; }

        internal static void Advance()
        {
            frameCount++;
            time += FrameLength * timeScale;
            unscaledTime += FrameLength;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = 0f;
            unscaledTime = 0f;
            timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static event Action<LogType, string> Logged;

        private static void Write(LogType type, string message) => Logged?.Invoke(type, message);

        public static void Log(object message) => Write(LogType.Log, message?.ToString());

        /// <summary>
        /// The context object is dropped here, whereas Unity's Console uses it to highlight that
        /// object when the message is selected.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);

        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString());

        public static void LogError(object message) => Write(LogType.Error, message?.ToString());

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());

        internal static void ClearListeners() => Logged = null;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        Switch = 32
    }

    public static class Application
    {
        internal static event Action QuitRequested;

        public static event Func<bool> wantsToQuit;

        /// <summary>
        /// Always true here, whereas Unity gives false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Unity gives a fixed per-platform folder; this stub takes the GAME_DATA_DIR variable or a
        /// save folder under the working directory, and creates the folder on every read.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        // Asks the wantsToQuit listeners first; any of them may keep the player running.
        public static void Quit()
        {
            if (wantsToQuit != null)
            {
                foreach (Func<bool> listener in wantsToQuit.GetInvocationList())
                {
                    if (!listener())
                    {
                        return;
                    }
                }
            }
            // Unity ends the player at this point; here only the QuitRequested event is raised, so
            // quitting depends on whoever listens to it.
            QuitRequested?.Invoke();
        }

        internal static void ClearListeners()
        {
            wantsToQuit = null;
        }

        /// <summary>
        /// Unity hands the address to the system to open; this stub only logs it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Here this repeats the window size set by SetResolution, whereas Unity reports the
        /// monitor's resolution when windowed.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        // The texture set last (StandIn.Runtime.CursorTexture shows it).
        internal static Texture2D s_texture;

        /// <summary>
        /// The hotspot and cursor mode are ignored, unlike in Unity, which uses them to place and
        /// draw the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => s_texture = texture;

    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] private int s0;
            [SerializeField] private int s1;
            [SerializeField] private int s2;
            [SerializeField] private int s3;

            internal State(uint a, uint b, uint c, uint d)
            {
                s0 = (int)a;
                s1 = (int)b;
                s2 = (int)c;
                s3 = (int)d;
            }

            internal uint this[int i] => (uint)(i == 0 ? s0 : i == 1 ? s1 : i == 2 ? s2 : s3);

            public override string ToString() => $"{s0:X8}{s1:X8}{s2:X8}{s3:X8}";
        }

        private static uint s_x, s_y, s_z, s_w;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            // The seed is spread into four words, as Unity does, with a multiplier of 1812433253.
            s_x = (uint)seed;
            s_y = s_x * 1812433253u + 1u;
            s_z = s_y * 1812433253u + 1u;
            s_w = s_z * 1812433253u + 1u;
        }

        public static State state
        {
            get => new State(s_x, s_y, s_z, s_w);
            set
            {
                s_x = value[0];
                s_y = value[1];
                s_z = value[2];
                s_w = value[3];
            }
        }

        private static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y;
            s_y = s_z;
            s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // A float in [0, 1], both ends included.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            ulong span = (ulong)((long)maxExclusive - minInclusive);
            return (int)((long)minInclusive + (long)(Next() % span));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, 2f * Mathf.PI);
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    // Also on a field-like event (NavigationPanel.onNavigationChanged), as Unity's compiler takes it.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        /// <summary>
        /// The height is discarded, while Unity's SpaceAttribute keeps it in a public height field.
        /// </summary>
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public readonly int order;

        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad,
        AfterAssembliesLoaded,
        BeforeSplashScreen,
        SubsystemRegistration
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute()
        {
        }

        /// <summary>
        /// The load type is discarded; Unity keeps it in a loadType property that decides when the
        /// method runs.
        /// </summary>
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
        }
    }
}
