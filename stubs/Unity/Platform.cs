// Stand-in for the Unity engine: application, screen, legacy input, resources, JSON, audio and the
// serializer's filling of fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        English,
        Italian,
        ChineseSimplified,
        ChineseTraditional,
        Russian
    }

    public static class Application
    {
        /// <summary>
        /// Settable here, unlike Unity, where this path is read-only.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");

        public static event System.Action quitting;

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                // Only four languages are told apart and any other culture falls back to English,
                // unlike Unity, which reports the system language from a much longer list.
                switch (culture.TwoLetterISOLanguageName)
                {
                    case "it":
                        return SystemLanguage.Italian;
                    case "ru":
                        return SystemLanguage.Russian;
                    case "zh":
                        return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK")
                            ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                return SystemLanguage.English;
            }
        }

        public static void Quit()
        {
            // Only the quitting event is raised and the process keeps running, unlike Unity, where
            // Quit also ends the player.
            quitting?.Invoke();
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen,
        FullScreenWindow,
        MaximizedWindow,
        Windowed
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static FullScreenMode fullScreenMode { get; set; }

        /// <summary>
        /// The fullscreen argument is ignored and fullScreenMode is left as it was, unlike Unity,
        /// which sets the mode from it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetResolution(1920, 1080, true);
            fullScreenMode = FullScreenMode.ExclusiveFullScreen;
        }

        static Screen()
        {
            Reset();
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>
    /// The legacy input: the mouse state is set by whoever plays the frames.
    /// </summary>
    public static class Input
    {
        static readonly bool[] buttons = new bool[3];
        static readonly bool[] down = new bool[3];
        static readonly bool[] up = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return down[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return up[button];
        }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            down[button] = pressed && !buttons[button];
            up[button] = !pressed && buttons[button];
            buttons[button] = pressed;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }

        internal static void Reset()
        {
            Array.Clear(buttons);
            Array.Clear(down);
            Array.Clear(up);
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object
    {
        public int width { get; internal set; } = 1;
        public int height { get; internal set; } = 1;
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1.0f;
    }

    public class AudioSource : Behaviour
    {
        float playedFor;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            playedFor = 0;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        internal void Tick()
        {
            playedFor += Time.deltaTime;
            // The clip counts as finished after its length in seconds whatever the pitch, unlike
            // Unity, where pitch changes playback speed.
            if (isPlaying && !loop && playedFor >= clip.length)
            {
                isPlaying = false;
            }
        }
    }

    /// <summary>
    /// Loads what lies under Resources beside the build output: text assets from .json/.txt,
    /// ScriptableObjects from .json, sprites from .png, sorted by path.
    /// </summary>
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = Path.Combine(root, path);
            if (!Directory.Exists(folder))
            {
                return new T[0];
            }
            List<T> assets = new List<T>();
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string extension = Path.GetExtension(file).ToLowerInvariant();
                Object asset = null;
                if (typeof(T) == typeof(TextAsset) && (extension == ".json" || extension == ".txt"))
                {
                    asset = new TextAsset { text = File.ReadAllText(file) };
                }
                else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && extension == ".json")
                {
                    asset = (Object)JsonUtility.FromJson(File.ReadAllText(file), typeof(T));
                }
                else if (typeof(T) == typeof(Sprite) && extension == ".png")
                {
                    asset = new Sprite();
                }
                if (asset != null)
                {
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    assets.Add((T)asset);
                }
            }
            return assets.ToArray();
        }
    }

    /// <summary>
    /// Public fields (and [SerializeField] ones) as JSON, enums as numbers; properties are left out.
    /// Empty text gives null, malformed text an ArgumentException.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object)
                        {
                            return;
                        }
                        foreach (JsonPropertyInfo property in info.Properties.ToList())
                        {
                            if (!(property.AttributeProvider is FieldInfo))
                            {
                                info.Properties.Remove(property);
                            }
                        }
                        if (info.CreateObject == null && !info.Type.IsAbstract)
                        {
                            info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(info.Type);
                        }
                    }
                }
            }
        };

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            object result = FromJson(json, typeof(T));
            return result == null ? default(T) : (T)result;
        }

        internal static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                return JsonSerializer.Deserialize(json, type, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    /// <summary>
    /// As the engine's deserializer does for a new component: public (or [SerializeField]) fields of
    /// list, array and [Serializable] class types are created empty instead of being left null.
    /// </summary>
    static class Serialization
    {
        internal static void FillFields(object target, int depth = 0)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.IsNotSerialized
                    || field.GetValue(target) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                if (type == typeof(string))
                {
                    field.SetValue(target, "");
                }
                else if (type.IsArray)
                {
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    field.SetValue(target, Activator.CreateInstance(type));
                }
                else if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type))
                {
                    object value = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                    FillFields(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }
    }
}
