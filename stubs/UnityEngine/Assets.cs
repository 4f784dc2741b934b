// Stand-in for Unity's engine (UnityEngine): Resources over the Resources folder beside the built
// assemblies, and the asset types the scripts load (text, textures, sprites, fonts, audio clips).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

        static IEnumerable<(string key, string file)> Files(string root) =>
            Directory.Exists(root)
                ? Directory.GetFiles(root, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                    .Select(f => (Key(Path.GetRelativePath(root, f)), f))
                : Enumerable.Empty<(string, string)>();
        internal static string Key(string relative)
        {
            relative = relative.Replace('\\', '/');
            string ext = Path.GetExtension(relative);
            return (ext.Length > 0 ? relative.Substring(0, relative.Length - ext.Length) : relative).ToLowerInvariant();
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            string key = path.Trim('/').ToLowerInvariant();
            foreach (var p in Engine.prefabs) if (p.Key.ToLowerInvariant() == key && type.IsInstanceOfType(p.Value)) return p.Value;
            foreach (var (k, f) in Files(Root).OrderBy(x => x.file, StringComparer.Ordinal))
                if (k == key) { Object o = Read(f, type); if (o != null) return o; }
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            string prefix = path.Trim('/').ToLowerInvariant();
            bool Under(string k) => prefix.Length == 0 || k.StartsWith(prefix + "/") || k == prefix;
            var found = new List<(string, Object)>();
            foreach (var p in Engine.prefabs)
                if (Under(p.Key.ToLowerInvariant()) && type.IsInstanceOfType(p.Value)) found.Add((p.Key.ToLowerInvariant(), p.Value));
            foreach (var (k, f) in Files(Root))
                if (Under(k)) { Object o = Read(f, type); if (o != null) found.Add((Path.GetRelativePath(Root, f).Replace('\\', '/').ToLowerInvariant(), o)); }
            return found.OrderBy(x => x.Item1, StringComparer.Ordinal).Select(x => x.Item2).ToArray();
        }

        /// <summary>Reads one asset file (cached, so the same file gives the same object).</summary>
        internal static Object Read(string file, Type type)
        {
            if (!cache.TryGetValue(file, out Object o))
            {
                o = ReadFile(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file), Path.GetExtension(file).ToLowerInvariant());
                if (o != null) cache[file] = o;
            }
            // Each call makes a new Sprite holding only the texture's name, ignoring rect and
            // pivot. Unity returns the same imported sprite for a path, and its Sprite.Create
            // keeps the texture, rect and pivot.
            if (o is Texture2D tex && type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            return type.IsInstanceOfType(o) ? o : null;
        }

        internal static Object ReadFile(string name, byte[] data, string ext)
        {
            Object o;
            switch (ext)
            {
                case ".txt": case ".xml": case ".bytes": case ".csv": case ".json": o = new TextAsset(data); break;
                case ".png": case ".jpg": o = Texture2D.Decode(data); break;
                case ".wav": o = AudioClip.FromWav(data); break;
                // Other files, such as fonts and mp3 or ogg audio, load as null here, whereas
                // Unity imports them.
                default: return null;
            }
            o.name = name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }


    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color(0.804f, 0.804f, 0.804f, 0.804f);
        }
        /// <summary>Rows of a PNG run top-down; Unity's y counts up from the bottom.</summary>
        internal static Texture2D Decode(byte[] data)
        {
            ImageResult img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            var t = new Texture2D(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                    t.pixels[y * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
                }
            return t;
        }
        static int Wrap(int v, int n) => ((v % n) + n) % n;
        public Color GetPixel(int x, int y) => pixels[Wrap(y, height) * width + Wrap(x, width)];
        public void SetPixel(int x, int y, Color c)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c;
        }
        /// <summary>
        /// Apply is empty here; in Unity it uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.pixels = (Color[])pixels.Clone();
            return t;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        /// <summary>Reads the length from a RIFF/WAVE header (fmt's byte rate and the data chunk's size).</summary>
        internal static AudioClip FromWav(byte[] d)
        {
            var clip = new AudioClip();
            int byteRate = 0;
            for (int p = 12; p + 8 <= d.Length;)
            {
                string id = Encoding.ASCII.GetString(d, p, 4);
                int size = BitConverter.ToInt32(d, p + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(d, p + 16);
                if (id == "data")
                {
                    int len = Math.Min(size, d.Length - p - 8);
                    clip.length = byteRate > 0 ? (float)len / byteRate : 0f;
                    break;
                }
                p += 8 + size + (size & 1);
            }
            return clip;
        }
    }
}
