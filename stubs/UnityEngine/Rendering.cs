// Stand-in for Unity's engine (UnityEngine): renderers, meshes, materials, animation, particles
// and audio. Nothing is drawn and no sound is made; the state the scripts read is kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new Shader here, unlike Unity, which returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; name = source.name;
            foreach (var t in source.textures) textures[t.Key] = t.Value;
        }
        public void SetTexture(string property, Texture texture) => textures[property] = texture;
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        Material[] own;
        public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }
        /// <summary>The renderer's own copies of its materials, made on first use and the same ones after.</summary>
        public Material[] materials
        {
            get
            {
                if (own == null || own.Length != sharedMaterials.Length)
                {
                    own = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    sharedMaterials = own;
                }
                return own;
            }
            set { own = value; sharedMaterials = value; }
        }
        public Material material { get { return materials.FirstOrDefault(); } set { materials = new[] { value }; } }
        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                Bounds b = mf != null && mf.mesh != null ? mf.mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                // Rotation is ignored: the mesh box is only moved and scaled. Unity's
                // Renderer.bounds is the world box around the rotated mesh.
                return new Bounds(transform.TransformPoint(b.center), Vector3.Scale(b.size, Abs(transform.lossyScale)));
            }
        }
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        internal override void OnAdded() { own = null; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class AnimationState
    {
        internal float startedAt;
        internal bool playing;
        public AnimationClip clip { get; internal set; }
        public float length => clip.length;
        public float time => playing ? Time.time - startedAt : 0f;
    }

    /// <summary>Legacy animation: clips by name, each with a length; playing one starts its clock.</summary>
    public class Animation : Behaviour
    {
        public List<AnimationClip> clips = new List<AnimationClip>();
        Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState s))
                {
                    AnimationClip c = clips.FirstOrDefault(x => x.name == name);
                    if (c == null) return null;
                    states[name] = s = new AnimationState { clip = c };
                }
                return s;
            }
        }
        public bool IsPlaying(string name) => this[name] is AnimationState s && s.playing && s.time < s.length;
        /// <summary>Stops the others; a clip still playing goes on without rewinding.</summary>
        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null) return false;
            bool running = IsPlaying(name);
            foreach (AnimationState o in states.Values) o.playing = false;
            s.playing = true;
            if (!running) s.startedAt = Time.time;
            return true;
        }
        public void AddClip(AnimationClip c, string name) { c.name = name; clips.Add(c); }
        internal override void OnAdded() { states = new Dictionary<string, AnimationState>(); }
    }

    public class ParticleSystem : Component
    {
        internal bool emitting = true;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;
        float startedAt = -1f;
        bool playing;
        public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length);
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
