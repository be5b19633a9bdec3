// Part of the engine stand-in: stands in for Unity 4's WWW and WWWForm (real HTTP through
// System.Net.Http; file:// URLs read the file), AsyncOperation and the yield instructions.
// The request starts in the constructor; a coroutine that yields the WWW resumes on the next frame
// with the response in (that frame waits for it, up to WWW.TimeoutSeconds).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal int frame;
        internal float resumeAt;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string level;
        public bool isDone { get; internal set; }
        /// <summary>
        /// progress is only ever 0 or 1 here, while Unity reports values in between as a load goes
        /// on.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        /// <summary>The fields, form-urlencoded.</summary>
        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    public sealed class WWW
    {
        public static int TimeoutSeconds = 30;
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Task task;
        byte[] _bytes = new byte[0];
        string _error;
        long _length = -1, _received;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, (IDictionary)null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, (IDictionary)headers) { }
        WWW(string url, byte[] postData, IDictionary headers)
        {
            this.url = url;
            task = Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string address, byte[] postData, IDictionary headers)
        {
            try
            {
                if (!Uri.TryCreate(address, UriKind.Absolute, out var uri)) { _error = "<url> malformed"; return; }
                if (uri.IsFile)
                {
                    if (File.Exists(uri.LocalPath)) _bytes = File.ReadAllBytes(uri.LocalPath);
                    else _error = "Couldn't open file " + uri.LocalPath;
                    return;
                }
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
                string contentType = "application/x-www-form-urlencoded";
                if (postData != null) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (DictionaryEntry h in headers)
                    {
                        string k = h.Key.ToString(), v = h.Value?.ToString() ?? "";
                        if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = v;
                        else req.Headers.TryAddWithoutValidation(k, v);
                    }
                if (req.Content != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(TimeoutSeconds)))
                using (var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                {
                    _length = resp.Content.Headers.ContentLength ?? -1;
                    var ms = new MemoryStream();
                    using (var s = await resp.Content.ReadAsStreamAsync(cts.Token))
                    {
                        var buf = new byte[16384]; int n;
                        while ((n = await s.ReadAsync(buf, 0, buf.Length, cts.Token)) > 0) { ms.Write(buf, 0, n); _received += n; }
                    }
                    _bytes = ms.ToArray();
                    if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) { _error = "Request timed out"; }
            catch (Exception e) { _error = (e.InnerException ?? e).Message; }
        }

        /// <summary>Blocks until the request has finished (or TimeoutSeconds passed); used by the frame loop.</summary>
        internal bool WaitDone()
        {
            task.Wait(TimeSpan.FromSeconds(TimeoutSeconds + 1));
            return true;
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : _length > 0 ? (float)_received / _length : 0f; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(_bytes) : ""; } }
        /// <summary>The downloaded bytes as a bundle (there is nothing to load from it), or null before done or on error.</summary>
        public AssetBundle assetBundle { get { return isDone && _error == null ? new AssetBundle { name = url, data = _bytes } : null; } }

    }

    /// <summary>A bundle holds its bytes only; no assets are unpacked from it.</summary>
    public class AssetBundle : Object
    {
        internal byte[] data;
        /// <summary>
        /// The request comes back already done and the bundle only keeps the bytes, unlike Unity,
        /// where creating from memory finishes asynchronously and unpacks the bundle's assets.
        /// </summary>
        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            return new AssetBundleCreateRequest { isDone = true, assetBundle = new AssetBundle { data = binary } };
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public static class Caching
    {
        /// <summary>
        /// This is fixed at true here; in Unity it can be false until the cache has been made
        /// ready.
        /// </summary>
        public static bool ready { get { return true; } }
    }
}
