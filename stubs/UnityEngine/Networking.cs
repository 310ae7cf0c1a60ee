// Stand-in for the Unity engine: networking (UnityWebRequest, download handlers, WWWForm, WWW,
// AsyncOperation). Requests are real HTTP through one HttpClient, run off the main thread; the
// coroutine waiting on one resumes in the player loop. With GAME_SERVER_URL set (such as
// http://127.0.0.1:5080), a request to any host ending in ".example" goes there, same path and query.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
        /// <summary>
        /// Only 0 or 1 here, so a running request reports 0 until it finishes; Unity reports
        /// fractions in between as the data moves.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public class WWWForm
    {
        readonly List<(string name, string value)> fields = new List<(string, string)>();
        readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value) => fields.Add((fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            files.Add((fieldName, contents ?? Array.Empty<byte>(), fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

        // Fields alone go url-encoded; with binary data, multipart/form-data.
        internal HttpContent ToContent()
        {
            if (files.Count == 0)
                return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
            // Shaped as Unity sends it: a bare boundary, quoted name and filename.
            var multipart = new MultipartFormDataContent();
            NameValueHeaderValue boundary = multipart.Headers.ContentType.Parameters.First(p => p.Name == "boundary");
            boundary.Value = boundary.Value.Trim('"');
            foreach (var (name, value) in fields) multipart.Add(Part(new StringContent(value), name, null));
            foreach (var (name, data, fileName, mimeType) in files)
            {
                var part = new ByteArrayContent(data);
                part.Headers.ContentType = MediaTypeHeaderValue.Parse(mimeType);
                multipart.Add(Part(part, name, fileName));
            }
            return multipart;
        }

        static HttpContent Part(HttpContent content, string name, string fileName)
        {
            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                { Name = "\"" + name + "\"", FileName = fileName == null ? null : "\"" + fileName + "\"" };
            return content;
        }
    }

    // The old download API: a GET started at once, yieldable until done.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url) : this(url, UnityWebRequest.Get(url)) { }
        public WWW(string url, WWWForm form) : this(url, UnityWebRequest.Post(url, form)) { }
        WWW(string url, UnityWebRequest r) { this.url = url; request = r; r.SendWebRequest(); }

        public string url { get; }
        public bool isDone => request.isDone;
        public override bool keepWaiting => !request.isDone;
        public string error =>
            !isDone || request.result == UnityWebRequest.Result.Success ? null
            : request.result == UnityWebRequest.Result.ProtocolError ? request.responseCode + " " + request.reason
            : request.error;
        public byte[] bytes => isDone ? request.downloadHandler.data : Array.Empty<byte>();
        public string text => isDone ? request.downloadHandler.text : "";

        // Bytes that are no image give Unity's small placeholder texture.
        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }

        public void Dispose() => request.Dispose();
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
    }

    public class DownloadHandler : IDisposable
    {
        byte[] bytes;
        public virtual byte[] data => bytes ?? Array.Empty<byte>();
        public virtual string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        internal virtual void Receive(byte[] body) => bytes = body;
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    // Writes the body to the file; it gives no data or text of its own.
    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        public override byte[] data => null;
        public override string text => null;
        internal override void Receive(byte[] body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllBytes(path, body);
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
            { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        WWWForm form;
        volatile bool done;
        internal Task task;
        internal bool delivered;
        internal string reason;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer(), form = formData };

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; } // seconds; 0 is the default, 30 s here
        public bool isDone => done;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Nothing stops a second call from starting another run of the same request; Unity
            // throws when a request is sent twice.
            EngineHost.inFlight.Add(this);
            task = Task.Run(Run);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        async Task Run()
        {
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                {
                    Fail(Result.ConnectionError, "Cannot resolve destination host");
                    return;
                }
                if (uri.IsFile)
                {
                    if (!File.Exists(uri.LocalPath)) { Fail(Result.ConnectionError, "Cannot connect to destination host"); return; }
                    downloadHandler?.Receive(File.ReadAllBytes(uri.LocalPath));
                    responseCode = 200;
                    result = Result.Success;
                    return;
                }
                string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
                if (!string.IsNullOrEmpty(server) && uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
                    uri = new Uri(server.TrimEnd('/') + uri.PathAndQuery);
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (form != null) message.Content = form.ToContent();
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                // In Unity a timeout of 0 means the request never times out; here 0 falls back to
                // 30 seconds.
                using var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30));
                using HttpResponseMessage response = await client.SendAsync(message, cancel.Token).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                responseCode = (long)response.StatusCode;
                reason = response.ReasonPhrase;
                downloadHandler?.Receive(body);
                if (responseCode >= 400) Fail(Result.ProtocolError, "HTTP/1.1 " + responseCode + " " + reason);
                else result = Result.Success;
            }
            catch (OperationCanceledException) { Fail(Result.ConnectionError, "Request timeout"); }
            catch (HttpRequestException e)
            {
                Fail(Result.ConnectionError, e.HttpRequestError == HttpRequestError.NameResolutionError
                    ? "Cannot resolve destination host" : "Cannot connect to destination host");
            }
            catch (Exception e) { Fail(Result.DataProcessingError, e.Message); }
            finally { done = true; }
        }

        void Fail(Result r, string message) { result = r; error = message; }

        /// <summary>
        /// Does nothing here; Unity's Dispose frees the request and, by default, disposes its
        /// download handler too.
        /// </summary>
        public void Dispose() { }
    }
}
