// Stand-in for Unity's engine components (Camera, renderers, Animator, audio, ParticleSystem, colliders, mesh holders):
// their values are kept and their geometry is computed, but nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    // Cameras are orthographic by default here: the game is 2D and its scene cameras are placeholders.
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        private float aspectValue = -1f;

        public static Camera main
        {
            get { return allCameras.FirstOrDefault(camera => camera.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>().Where(camera => camera.enabled).OrderBy(camera => camera.depth).ToArray(); }
        }

        public int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); }
        }

        public int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); }
        }

        public float aspect
        {
            get { return aspectValue > 0f ? aspectValue : pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
            set { aspectValue = value; }
        }

        public void ResetAspect()
        {
            aspectValue = -1f;
        }

        // Nothing is drawn.
        public void Render()
        {
        }

        // Half the height of the view at the given distance in front of the camera.
        private float HalfHeight(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            var half = HalfHeight(local.z);
            if (half == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / (2f * half * aspect) + 0.5f, local.y / (2f * half) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfHeight(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * half * aspect, (position.y - 0.5f) * 2f * half, position.z);
            return transform.TransformPoint(local);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var viewport = WorldToViewportPoint(position);
            return new Vector3(Screen.width * rect.x + viewport.x * pixelWidth, Screen.height * rect.y + viewport.y * pixelHeight, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var viewport = new Vector3((position.x - Screen.width * rect.x) / pixelWidth, (position.y - Screen.height * rect.y) / pixelHeight, position.z);
            return ViewportToWorldPoint(viewport);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, (far - near).normalized);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Material sharedMaterial;

        // Unity gives each renderer its own copy of the shared material on first use.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !sharedMaterial.instance)
                {
                    sharedMaterial = new Material(sharedMaterial) { instance = true };
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var local = sprite.bounds;
                var scale = transform.lossyScale;
                return new Bounds(transform.TransformPoint(local.center), Vector3.Scale(local.size, new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z))));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh;
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string fullName;
        internal string shortName;

        public int shortNameHash
        {
            get { return Animator.StringToHash(shortName ?? ""); }
        }

        public int fullPathHash
        {
            get { return Animator.StringToHash(fullName ?? ""); }
        }

        // No clips are played: a state has no length.
        public float length
        {
            get { return 0f; }
        }

        public bool IsName(string name)
        {
            return name == fullName || name == shortName;
        }
    }

    // Parameters are stored and Play sets the current state of a layer; no animation is played, but a trigger sends the
    // events its clip would (AnimatorControllers).
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, AnimatorControllerParameter> declared = new Dictionary<int, AnimatorControllerParameter>();
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

        public bool isInitialized
        {
            get { return gameObject.activeInHierarchy; }
        }

        public AnimatorControllerParameter[] parameters
        {
            get { return declared.Values.ToArray(); }
        }

        // Unity hashes names with CRC-32.
        public static int StringToHash(string name)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (var i = 0; i < 8; i++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        private void Set(string name, AnimatorControllerParameterType type, object value)
        {
            var hash = StringToHash(name);
            if (!declared.ContainsKey(hash)) declared[hash] = new AnimatorControllerParameter { name = name, nameHash = hash, type = type };
            values[hash] = value;
        }

        private void Set(int hash, AnimatorControllerParameterType type, object value)
        {
            if (!declared.ContainsKey(hash)) declared[hash] = new AnimatorControllerParameter { name = "", nameHash = hash, type = type };
            values[hash] = value;
        }

        private T Get<T>(int hash)
        {
            return values.TryGetValue(hash, out var value) && value is T typed ? typed : default(T);
        }

        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, true); AnimatorControllers.Trigger(this, StringToHash(name)); }
        public void SetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, true); AnimatorControllers.Trigger(this, id); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, false); }
        public void ResetTrigger(int id) { Set(id, AnimatorControllerParameterType.Trigger, false); }
        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value); AnimatorControllers.Trigger(this, StringToHash(name), value); }
        public void SetBool(int id, bool value) { Set(id, AnimatorControllerParameterType.Bool, value); AnimatorControllers.Trigger(this, id, value); }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { Set(id, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { Set(id, AnimatorControllerParameterType.Float, value); }

        public string GetLayerName(int layerIndex)
        {
            return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var index = Math.Max(layer, 0);
            var prefix = GetLayerName(index) + ".";
            var shortName = stateName.StartsWith(prefix) ? stateName.Substring(prefix.Length) : stateName;
            states[index] = new AnimatorStateInfo { shortName = shortName, fullName = prefix + shortName };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return states.TryGetValue(layerIndex, out var state) ? state : new AnimatorStateInfo { shortName = "", fullName = "" };
        }
    }

    public class AudioListener : Behaviour
    {
    }

    // Values are kept; no sound is made. A clip "plays" until Stop, as a looping or long clip would here.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
    }

    // Particles are kept as values; none are simulated or drawn. As in Unity, a particle system comes with its renderer.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        private readonly List<Particle> particles = new List<Particle>();
        internal float gravityModifier;
        internal int maxParticles = 1000;
        internal float startLifetimeMultiplier = 1f;
        internal float startSizeMultiplier = 1f;
        internal bool collisionEnabled;
        internal float rateOverDistanceMultiplier;

        public bool isPlaying { get; private set; }

        public MainModule main { get { return new MainModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { particles.Clear(); }

        public void Emit(int count)
        {
            for (var i = 0; i < count && particles.Count < maxParticles; i++) particles.Add(new Particle { position = transform.position });
        }

        public int GetParticles(Particle[] buffer)
        {
            var count = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            particles.AddRange(buffer.Take(size));
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve gravityModifier
            {
                get { return system.gravityModifier; }
                set { system.gravityModifier = value.constant; }
            }

            public int maxParticles
            {
                get { return system.maxParticles; }
                set { system.maxParticles = value; }
            }

            public float startLifetimeMultiplier
            {
                get { return system.startLifetimeMultiplier; }
                set { system.startLifetimeMultiplier = value; }
            }

            public float startSizeMultiplier
            {
                get { return system.startSizeMultiplier; }
                set { system.startSizeMultiplier = value; }
            }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem system;

            internal CollisionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.collisionEnabled; }
                set { system.collisionEnabled = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float rateOverDistanceMultiplier
            {
                get { return system.rateOverDistanceMultiplier; }
                set { system.rateOverDistanceMultiplier = value; }
            }
        }
    }
}
