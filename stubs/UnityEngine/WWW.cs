// Stand-in for the Unity engine: WWW and WWWForm over HttpClient, asset bundles as zip files of text assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        readonly int bundleVersion = -1;
        volatile bool finished;
        byte[] data;
        string failure;
        AssetBundle bundle;

        public WWW(string url) : this(url, (WWWForm)null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(() => Fetch(form));
        }

        WWW(string url, int version)
        {
            this.url = url;
            bundleVersion = version;
            Task.Run(() => Fetch(null));
        }

        /// <summary>
        /// This stub always downloads and never reads the cache, while Unity loads an already
        /// cached version from its disk cache.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, version);

        async Task Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    data = File.ReadAllBytes(new Uri(url).LocalPath);
                else
                {
                    HttpResponseMessage response = form == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    data = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                if (failure == null && bundleVersion >= 0)
                    lock (Caching.cached)
                        Caching.cached.Add(url + "#" + bundleVersion);
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
                data = new byte[0];
            }
            finished = true;
        }

        public override bool keepWaiting => !finished;
        public bool isDone => finished;
        /// <summary>
        /// Jumps from 0 to 1 in this stub; Unity reports partial progress during the download.
        /// </summary>
        public float progress => finished ? 1f : 0f;
        public string error => finished ? failure : null;
        public byte[] bytes => finished ? data : new byte[0];
        public string text => finished ? Encoding.UTF8.GetString(data) : string.Empty;

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && finished && failure == null)
                    bundle = new AssetBundle(data, url);
                return bundle;
            }
        }

        /// <summary>
        /// Empty here; Unity's Dispose aborts an unfinished request and frees its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text)
        {
            content = text;
        }

        public string text => content;
    }

    // A bundle is a zip archive; each entry is a text asset named by its entry path.
    public class AssetBundle : Object
    {
        readonly Dictionary<string, string> assets = new Dictionary<string, string>();

        internal AssetBundle(byte[] data, string url)
        {
            name = Path.GetFileName(url);
            using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    if (entry.FullName.EndsWith("/"))
                        continue;
                    using (StreamReader reader = new StreamReader(entry.Open()))
                        assets[entry.FullName] = reader.ReadToEnd();
                }
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (KeyValuePair<string, string> a in assets)
            {
                string path = a.Key;
                string file = Path.GetFileName(path);
                if (string.Equals(path, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(path), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.ChangeExtension(path, null), name, StringComparison.OrdinalIgnoreCase))
                {
                    TextAsset asset = new TextAsset(a.Value);
                    asset.name = Path.GetFileNameWithoutExtension(path);
                    // Only text assets exist here, so any other T gives null, unlike Unity, which
                    // loads assets of any type.
                    return asset as T;
                }
            }
            return null;
        }

        public string[] GetAllAssetNames() => new List<string>(assets.Keys).ToArray();
    }

    public sealed class Caching
    {
        internal static readonly HashSet<string> cached = new HashSet<string>();

        /// <summary>
        /// Always true in this stub; Unity gives false until its cache is ready.
        /// </summary>
        public static bool ready => true;

        public static bool IsVersionCached(string url, int version)
        {
            lock (cached)
                return cached.Contains(url + "#" + version);
        }
    }
}
