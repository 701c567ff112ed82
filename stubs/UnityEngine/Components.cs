// Stand-in for the Unity engine: camera, renderers, art placeholders, audio, animation, physics (no rendering, no sound, no device).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        const float Near = 0.3f;

        // The first enabled camera tagged MainCamera, else the first camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.enabled && cam.gameObject.tag == "MainCamera")
                        return cam;
                    // When no enabled camera is tagged MainCamera, this falls back to the first
                    // camera found, even an untagged or disabled one. Unity returns null in that
                    // case.
                    if (first == null)
                        first = cam;
                }
                return first;
            }
        }

        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            float scale = half / (Screen.height / 2f);
            Vector3 local = new Vector3((position.x - Screen.width / 2f) * scale, (position.y - Screen.height / 2f) * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            float scale = half == 0f ? 0f : (Screen.height / 2f) / half;
            return new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, Near));
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }

    public class Renderer : Component
    {
        Material mat;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material material
        {
            get => mat ?? (mat = new Material());
            set => mat = value;
        }

        // Nothing is drawn, so no camera sees a renderer.
        public bool isVisible => false;
        /// <summary>
        /// This stub gives a zero-size box at the transform position. Unity gives the renderer's
        /// world-space bounding box, which covers its drawn geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            // Here any index grows the list, filling the gap with zero points. Unity accepts only
            // indices below the line's position count and logs an out-of-bounds error for others.
            while (positions.Count <= index)
                positions.Add(Vector3.zero);
            positions[index] = position;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }
    }

    // Art: blank placeholders.
    public sealed class Sprite : Object
    {
    }

    public sealed class AudioClip : Object
    {
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        internal Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            foreach (KeyValuePair<string, float> f in source.floats)
                floats[f.Key] = f.Value;
        }

        public Color color { get; set; } = Color.white;

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name)
        {
            float v;
            return floats.TryGetValue(name, out v) ? v : 0f;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }
        public float time { get; set; }

        // No sound is made: a started source plays until it is stopped.
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // A one-shot of a blank clip ends at once.
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state;

        public static int StringToHash(string name)
        {
            int h = 0;
            foreach (char c in name)
                h = h * 31 + c;
            return h;
        }

        public void Play(string stateName) => Play(stateName, -1, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            triggers.Clear();
        }

        public void SetBool(int id, bool value) => bools[id] = value;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool enableEmission { get; set; } = true;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            isPlaying = true;
            if (withChildren)
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                    ps.isPlaying = true;
        }

        /// <summary>
        /// Only this system stops in this stub. Unity's Stop() also stops the child particle
        /// systems by default.
        /// </summary>
        public void Stop() => isPlaying = false;
    }

    public sealed class Canvas : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // Every ray misses here and gets an empty hit, whereas Unity tests the ray against
            // this collider's shape.
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
    }

    public class Collider2D : Behaviour
    {
    }

    public sealed class BoxCollider2D : Collider2D
    {
    }

    public sealed class PolygonCollider2D : Collider2D
    {
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName)
        {
            switch (layerName)
            {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "UI": return 5;
                // Only Unity's built-in layer names are known in this stub, so a layer defined in
                // the project settings gives -1 here, where Unity returns its index.
                default: return -1;
            }
        }
    }

    // No physics world: rays hit nothing.
    public class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => new RaycastHit[0];
    }

    public class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new RaycastHit2D();
    }

    public sealed class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world = screenPoint;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(screenPoint);
                Vector3 normal = rect.rotation * Vector3.forward;
                float denom = Vector3.Dot(normal, ray.direction);
                if (Math.Abs(denom) < 1E-06f)
                    return false;
                world = ray.GetPoint(Vector3.Dot(normal, rect.position - ray.origin) / denom);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
