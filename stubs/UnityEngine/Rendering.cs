// Stand-ins for what Unity draws and plays (UnityEngine, UnityEngine.UI, UnityEngine.Events): a camera with Unity's
// screen <-> world mappings, and placeholders that keep their state and draw or play nothing: renderers, materials,
// meshes, textures, sprites, line renderers, particle systems, animators, audio sources and clips, canvas, UI images,
// gizmos; and UI buttons whose click calls their handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public RenderTexture activeTexture = new RenderTexture();
        public float aspect => Screen.width / (float)Screen.height;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.gameObjects)
                    if (!go.destroyed && !go.IsAsset && go.activeInHierarchy && go.tag == "MainCamera")
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        // The camera-space point of a screen position at depth z.
        Vector3 Local(Vector3 screen, float z)
        {
            float nx = screen.x / Screen.width * 2f - 1f, ny = screen.y / Screen.height * 2f - 1f;
            if (orthographic) return new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, z);
            float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(nx * tan * aspect * z, ny * tan * z, z);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = transform.position + transform.rotation * Local(pos, nearClipPlane);
            Vector3 far = transform.position + transform.rotation * Local(pos, nearClipPlane + 1f);
            return new Ray(near, far - near);
        }

        public Vector3 ScreenToWorldPoint(Vector3 pos) => transform.position + transform.rotation * Local(pos, pos.z);

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float nx, ny;
            if (orthographic) { nx = l.x / (orthographicSize * aspect); ny = l.y / orthographicSize; }
            else
            {
                float tan = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
                nx = l.x / (l.z * tan * aspect); ny = l.y / (l.z * tan);
            }
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, l.z);
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { public void DiscardContents() { } }

    public class Sprite : Object
    {
        public Vector2 size = new Vector2(100, 100);
    }

    public class Mesh : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Color color = Color.white;

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float v) ? v : 0f;
        /// <summary>
        /// The texture is ignored and nothing is stored, whereas Unity's Material keeps the
        /// assigned texture under that property name.
        /// </summary>
        public void SetTexture(string property, Texture value) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material instance;

        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial = instance;
                }
                return instance;
            }
            set { sharedMaterial = value; instance = value; }
        }

        internal override void OnCloned() { instance = null; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public float startWidth = 1f;
        public float endWidth = 1f;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An index past the end grows the array to fit, whereas Unity's LineRenderer does not
            // change its position count here, so positionCount must be set first there.
            if (index >= positions.Length) Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }

        public void SetPositions(Vector3[] values)
        {
            for (int i = 0; i < values.Length && i < positions.Length; i++) positions[i] = values[i];
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Reads and writes the shared mesh directly, whereas Unity's MeshFilter.mesh getter first
        /// makes an instance copy of the shared mesh.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        internal Color startColor = Color.white;
        internal Mesh shapeMesh;

        public bool isPlaying => playing;
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.playing = false; }

        /// <summary>
        /// The time and restart arguments are ignored: no particles are advanced, and only the
        /// stopped state is kept, as Unity leaves the system paused after simulating.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.playing = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxGradient startColor { get => new MinMaxGradient(system.startColor); set => system.startColor = value.color; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public Mesh mesh { get => system.shapeMesh; set => system.shapeMesh = value; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        public void Play(string stateName) { }
        public void Play(string stateName, int layer) { }
        public void CrossFade(string stateName, float transitionDuration) { }
        public void CrossFadeInFixedTime(string stateName, float transitionDuration) { }
        public void SetTrigger(string name) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, frequency = frequency, length = lengthSamples / (float)frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        float startedAt = -1f;

        public bool isPlaying => startedAt >= 0f && clip != null && (loop || Time.unscaledTime < startedAt + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch)));

        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            startedAt = Time.unscaledTime;
        }

        public void Stop() => startedAt = -1f;
        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);
        public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // The handlers a click calls, in the order they were added.
    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() { foreach (UnityAction call in calls) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class MaskableGraphic : Graphic { }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = sprite.size;
        }
    }
}
