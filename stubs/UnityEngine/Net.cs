// Stand-in for Unity's WWW and AssetBundle (UnityEngine): an HTTP GET on a background task
// (HttpClient, which honours http_proxy), and bundles read as zips of asset files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<(byte[] data, string error)> task;
        Texture2D tex;
        AssetBundle bundle;
        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    using HttpResponseMessage r = await client.GetAsync(url);
                    byte[] body = await r.Content.ReadAsByteArrayAsync();
                    return r.IsSuccessStatusCode ? (body, (string)null) : (body, (int)r.StatusCode + " " + r.ReasonPhrase);
                }
                catch (Exception e) { return (new byte[0], e.Message); }
            });
        }

        public bool isDone => task.IsCompleted;
        (byte[] data, string error) Result => task.IsCompleted ? task.Result : (null, null);
        public string error => Result.error;
        public byte[] bytes => Result.data ?? new byte[0];
        public int bytesDownloaded => bytes.Length;
        public string text => Result.data == null ? "" : Encoding.UTF8.GetString(Result.data);
        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    try { tex = Texture2D.Decode(bytes); tex.name = ""; }
                    catch (Exception) { tex = new Texture2D(8, 8); }
                }
                return tex;
            }
        }
        public AssetBundle assetBundle => bundle ??= AssetBundle.LoadFromMemory(bytes);
        public void Dispose() { }
    }

    /// <summary>A zip of asset files, read like Resources.</summary>
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
        public static AssetBundle LoadFromMemory(byte[] data)
        {
            try
            {
                var b = new AssetBundle();
                using var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
                foreach (ZipArchiveEntry e in zip.Entries.Where(e => e.Length > 0).OrderBy(e => e.FullName, StringComparer.Ordinal))
                {
                    using var s = new MemoryStream();
                    e.Open().CopyTo(s);
                    Object o = Resources.ReadFile(Path.GetFileNameWithoutExtension(e.Name), s.ToArray(), Path.GetExtension(e.Name).ToLowerInvariant());
                    if (o != null) b.assets.Add(o);
                }
                return b;
            }
            catch (InvalidDataException) { return null; }
        }
        public Object[] LoadAllAssets() => assets.ToArray();
        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();
        public Object LoadAsset(string name) => assets.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}
