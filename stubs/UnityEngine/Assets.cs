// Stand-in for Unity's assets and plain data components (the engine is not here): Resources reads
// files from a folder; sprites, textures and sounds are blank; nothing is drawn or played.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>A .csv, .txt or .json file is a TextAsset, a .png a Texture; anything else null.</summary>
        public static Object Load(string path) => Load(path, typeof(Texture));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type type)
        {
            var file = Path.Combine(Engine.resourcesRoot, path);
            foreach (var ext in new[] { ".csv", ".txt", ".json" })
                if (File.Exists(file + ext)) return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file + ext) };
            // A GameObject is never loaded here, so a prefab load gives null, whereas Unity's
            // Resources.Load returns prefabs.
            if (!File.Exists(file + ".png") || type == typeof(GameObject)) return null;
            var texture = Texture.FromPng(file + ".png");
            return type == typeof(Sprite) ? new Sprite { name = texture.name, texture = texture } : (Object)texture;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var dir = Path.Combine(Engine.resourcesRoot, folder);
            if (!Directory.Exists(dir)) return new T[0];
            // Only .png files are listed, so LoadAll<TextAsset> finds nothing here, unlike Unity,
            // which loads every asset of the asked type in the folder.
            return Directory.GetFiles(dir, "*.png").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.Combine(folder, Path.GetFileNameWithoutExtension(f)), typeof(T)) as T)
                .Where(a => a != null).ToArray();
        }
    }

    public class TextAsset : Object { public string text; }

    public class Texture : Object
    {
        public int width, height;
        public Texture(int width, int height) { this.width = width; this.height = height; }
        internal static Texture FromPng(string file)
        {
            var header = new byte[24];
            using (var s = File.OpenRead(file)) s.ReadExactly(header, 0, 24);
            int Read(int at) => header[at] << 24 | header[at + 1] << 16 | header[at + 2] << 8 | header[at + 3];
            return new Texture(Read(16), Read(20)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    public class Sprite : Object { public Texture texture; }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, float> floats = new System.Collections.Generic.Dictionary<string, float>();
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out var v) ? v : 0f;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        public string stateName;
        public void Play(string stateName) { this.stateName = stateName; }
    }

    public class AudioClip : Object
    {
        public int samples, frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause is called; Unity clears it when a non-looping
        /// clip reaches its end.
        /// </summary>
        public void Play() { isPlaying = true; isPaused = false; }
        public void Stop() { isPlaying = false; isPaused = false; }
        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void UnPause() { if (isPaused) { isPlaying = true; isPaused = false; } }
        void OnDisable() => Stop();
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.durationSeconds; set => system.durationSeconds = value; }
        }
        float durationSeconds = 5f;
        public float time;
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public virtual Bounds bounds => new Bounds(transform.position + (Vector3)offset, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// Size and offset are taken as given, with no transform scale or rotation, which Unity's
        /// bounds do take in.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + (Vector3)offset, size);
    }
}
