// Stand-in for the Unity engine's built-in components (Camera, Rigidbody, colliders and raycasts,
// Renderer and Material, ParticleSystem, render textures, audio): Unity cannot run here, so the
// game's scripts run on this plain replacement. Nothing is drawn; what a player would hear is
// written to standard output.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// The aspect is fixed until set, whereas Unity works it out from the screen or target
        /// size.
        /// </summary>
        public float aspect = 16f / 9f;
        /// <summary>The image this frame's OnRenderImage wrote to.</summary>
        public RenderTexture activeTexture { get; internal set; }

        /// <summary>The camera on the object tagged "MainCamera".</summary>
        public static Camera main => Engine.objects.Find(o => o.tag == "MainCamera")?.GetComponent<Camera>();
    }

    public class Rigidbody : Component
    {
        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void MovePosition(Vector3 position)
        {
            // It moves at once with no collision, whereas Unity moves a kinematic body there at
            // the next physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }
    }

    public class Collider : Component
    {
    }

    /// <summary>A box of the given size around center, in the object's own space.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>The distance along the ray to the box, or -1 where the ray misses it or
        /// starts inside it.</summary>
        internal float Raycast(Vector3 origin, Vector3 direction)
        {
            Vector3 from = transform.InverseTransformPoint(origin) - center;
            Vector3 along = transform.InverseTransformPoint(origin + direction) - center - from;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            float[] start = { from.x, from.y, from.z }, step = { along.x, along.y, along.z }, half = { size.x / 2f, size.y / 2f, size.z / 2f };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(step[i]) < 1e-9f)
                {
                    if (Math.Abs(start[i]) > half[i]) return -1f;
                    continue;
                }
                float t1 = (-half[i] - start[i]) / step[i], t2 = (half[i] - start[i]) / step[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            return enter >= 0f && enter <= exit ? enter : -1f;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics
    {
        /// <summary>Every layer but 2, Ignore Raycast.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest box collider on a layer in layerMask within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            direction = direction.normalized;
            if (direction.magnitude == 0f) return false;
            foreach (GameObject gameObject in Engine.objects)
            {
                BoxCollider box = gameObject.GetComponent<BoxCollider>();
                // Only box colliders are ever hit here; Unity's raycast also hits sphere, capsule
                // and mesh colliders.
                if (box == null || (layerMask & (1 << gameObject.layer)) == 0) continue;
                float distance = box.Raycast(origin, direction);
                if (distance >= 0f && distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = box, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        private bool materialIsOwn;

        /// <summary>This renderer's own copy of its material, made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!materialIsOwn)
                {
                    sharedMaterial = new Material(sharedMaterial);
                    materialIsOwn = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                materialIsOwn = true;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Vector2 mainTextureOffset;

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            mainTextureOffset = source.mainTextureOffset;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public void SetColor(string propertyName, Color value) => colors[propertyName] = value;
        public Color GetColor(string propertyName) => colors.TryGetValue(propertyName, out Color value) ? value : Color.white;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float value) ? value : 0f;
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }

        public void Emit(int count)
        {
            // The count only grows, since no particle dies here; in Unity it falls again as
            // particles' lifetimes end.
            particleCount += count;
        }
    }

    /// <summary>An image: what it was last blitted from, and through which material.</summary>
    public class RenderTexture : Object
    {
        public RenderTexture source { get; internal set; }
        public Material blitMaterial { get; internal set; }
    }

    public static class Graphics
    {
        public static void Blit(RenderTexture source, RenderTexture dest, Material mat)
        {
            dest.source = source;
            dest.blitMaterial = mat;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play()
        {
            // loop changes nothing here; Play only writes the clip's name once.
            Debug.Log("sound: " + clip.name);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // The volume scale, like volume, is ignored, so a sound at volume 0 is still written
            // out, while Unity would play it silently.
            Debug.Log("sound: " + clip.name);
        }
    }
}
