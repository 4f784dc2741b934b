// Stand-in for Unity's WWW and AssetBundle (UnityEngine): an HTTP GET on a background task
// (HttpClient, which honours http_proxy), and bundles read as zips of asset files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Each request gets its own HttpClient, so it goes through HttpClient.DefaultProxy as it is
    /// at that moment (read from http_proxy unless the host or a test set another).</summary>
    public class WWW : IDisposable
    {
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task<(byte[] data, string error)> task;
        bool disposed;
        Texture2D tex;
        AssetBundle bundle;

        public WWW(string url)
        {
            task = Task.Run(async () =>
            {
                try
                {
                    using var client = new HttpClient();
                    using HttpResponseMessage r = await client.GetAsync(url, cancel.Token);
                    byte[] body = await r.Content.ReadAsByteArrayAsync(cancel.Token);
                    return r.IsSuccessStatusCode ? (body, (string)null) : (body, (int)r.StatusCode + " " + r.ReasonPhrase);
                }
                catch (Exception e) { return (new byte[0], e.Message); }
            });
        }

        public bool isDone => disposed || task.IsCompleted;
        (byte[] data, string error) Result => disposed ? (null, "disposed") : task.IsCompleted ? task.Result : (null, null);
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
        /// <summary>Aborts the download; afterwards the request holds no data.</summary>
        public void Dispose()
        {
            disposed = true;
            cancel.Cancel();
        }
    }

    /// <summary>A zip of asset files, read like Resources.</summary>
    public class AssetBundle : Object
    {
        readonly List<Object> assets = new List<Object>();

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
        internal static AssetBundle LoadFromMemory(byte[] data)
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
        public void Unload(bool unloadAllLoadedObjects) => destroyed = true;
    }
}
