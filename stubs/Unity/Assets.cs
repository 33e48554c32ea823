// Stand-in for Unity's assets and drawing/sound components: ScriptableObject, Resources (objects
// the start program registers, else blank placeholders named after the path), Sprite, Shader
// (property ids), Texture2D, Material, AudioClip, and data holders for renderers, animators,
// particles, audio, cameras and canvases. Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(string className)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className, false))
                .FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t));
            if (type == null)
            {
                Debug.LogError($"Instance of {className} couldn't be created because there is no script with that name.");
                return null;
            }
            return CreateInstance(type);
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = "";
            Invoke(instance, "Awake");
            Invoke(instance, "OnEnable");
            return instance;
        }

        private static void Invoke(ScriptableObject instance, string message)
        {
            System.Reflection.MethodInfo method = instance.GetType().GetMethod(message,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                null, Type.EmptyTypes, null);
            method?.Invoke(instance, null);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
        private static readonly Dictionary<(string, Type), Object> s_placeholders = new Dictionary<(string, Type), Object>();

        internal static void Register(string path, Object asset) => s_registered[path] = asset;

        internal static void Reset()
        {
            s_registered.Clear();
            s_placeholders.Clear();
        }

        // Without a type, the game loads prefabs (registered) and sounds, so an unregistered path
        // gives a blank AudioClip.
        public static Object Load(string path)
        {
            return s_registered.TryGetValue(path, out Object asset) ? asset : Load(path, typeof(AudioClip));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (s_registered.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            // Unity returns null for a path with no asset; here these types get a blank object
            // instead, kept per path and type so that repeated loads give the same one.
            if (systemTypeInstance == typeof(Sprite) || systemTypeInstance == typeof(AudioClip)
                || systemTypeInstance == typeof(Material) || systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
            {
                if (!s_placeholders.TryGetValue((path, systemTypeInstance), out Object placeholder))
                {
                    placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
                    placeholder.name = path;
                    if (placeholder is Sprite sprite)
                    {
                        // A sprite's texture is the image file it was cut from.
                        sprite.texture.name = path;
                    }
                    s_placeholders[(path, systemTypeInstance)] = placeholder;
                }
                return placeholder;
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // A sheet of sprites: registered entries under "path/", else one blank sprite.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            T[] registered = s_registered.Where(p => p.Key.StartsWith(path + "/")).Select(p => p.Value).OfType<T>().ToArray();
            if (registered.Length > 0)
            {
                return registered;
            }
            T single = Load<T>(path);
            return single == null ? new T[0] : new[] { single };
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();

        // Each property name gets one id for the whole run.
        public static int PropertyToID(string name)
        {
            if (!s_propertyIds.TryGetValue(name, out int id))
            {
                id = s_propertyIds.Count + 1;
                s_propertyIds.Add(name, id);
            }
            return id;
        }
    }

    public class Texture : Object
    {
        public int width = 1;
        public int height = 1;
    }

    public class Texture2D : Texture
    {
        public bool isReadable = true;

        public Texture2D()
        {
        }

        /// <summary>
        /// Always gives blockWidth × blockHeight clear pixels, with no bounds check; Unity returns
        /// the texture's stored pixels for that block.
        /// </summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            return Enumerable.Repeat(Color.clear, blockWidth * blockHeight).ToArray();
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture = new Texture2D();
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float pixelsPerUnit = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

        /// <summary>
        /// The pivot is dropped, so bounds stay centred on zero; in Unity the pivot sets where the
        /// bounds sit around the sprite's origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { name = texture?.name, texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class AudioClip : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material()
        {
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string propertyName, Color value) => _properties[propertyName] = value;
        public Color GetColor(string propertyName) => _properties.TryGetValue(propertyName, out object v) ? (Color)v : Color.white;
        /// <summary>
        /// Ids are stored under a separate "#" key, so a value set by id is not read back by the
        /// property's name; in Unity a name and its PropertyToID id are one property.
        /// </summary>
        public void SetFloat(int nameID, float value) => _properties["#" + nameID] = value;
        public void SetVector(string propertyName, Vector4 value) => _properties[propertyName] = value;
        public void SetVector(int nameID, Vector4 value) => _properties["#" + nameID] = value;
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => _properties[name] = value;
        public void SetFloat(string name, float value) => _properties[name] = value;
    }

    public class Renderer : Component
    {
        private Material _material;
        public bool enabled = true;
        public int sortingLayerID;
        private MaterialPropertyBlock _propertyBlock;

        public Material material
        {
            get => _material ??= new Material();
            set => _material = value;
        }

        // Here the same material as `material`: the stand-in makes no per-renderer copy.
        public Material sharedMaterial
        {
            get => material;
            set => material = value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => _propertyBlock = properties;

    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct EmissionModule
        {
            internal ParticleSystem owner;

            public MinMaxCurve rateOverDistance
            {
                get => owner._rateOverDistance;
                set => owner._rateOverDistance = value;
            }

        }

        internal MinMaxCurve _rateOverDistance;

        public EmissionModule emission => new EmissionModule { owner = this };

        /// <summary>
        /// Does nothing here; Unity's Stop halts emission.
        /// </summary>
        public void Stop()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float length;
        public bool loop;
    }

    // Keeps the state that was played; there are no clips, so each state lasts no time.
    public sealed class Animator : Behaviour
    {
        public string currentState;
        public float speed = 1f;

        public void Play(string stateName) => Play(stateName, -1, 0f);

        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);

        public void Play(string stateName, int layer, float normalizedTime) => currentState = stateName;

        // A played state is entered at once here, so there is nothing left to evaluate.
        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { state = currentState, length = 0f, loop = false };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop; in Unity it turns
        /// false once a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Only whether the object is active is checked, not the Camera component's enabled
                // flag, which Unity's Camera.main also requires.
                GameObject found = SceneManagement.SceneManager.AllLiveObjects()
                    .FirstOrDefault(go => go.activeInHierarchy && go.tag == "MainCamera" && go.GetComponent<Camera>() != null);
                return found?.GetComponent<Camera>();
            }
        }

    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        // Raised once a frame, after LateUpdate, before the canvases would be drawn.
        public static event WillRenderCanvases willRenderCanvases;

        internal static void RaiseWillRenderCanvases() => willRenderCanvases?.Invoke();

        internal static void ClearListeners() => willRenderCanvases = null;

        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool ignoreParentGroups;
    }
}
