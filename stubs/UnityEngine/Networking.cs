// Stand-in for UnityEngine.Networking: UnityWebRequest sends real HTTP through HttpClient; GAME_API_URL redirects the game's API host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone => request.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        static readonly string[] apiHosts = { "https://api-prod.game-backend.example", "https://api-stage.game-backend.example" };

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders;
        Task<(long code, byte[] body, Dictionary<string, string> headers, string error)> task;
        CancellationTokenSource cancel;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT) { uploadHandler = new UploadHandlerRaw(bodyData), downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData));
        public static UnityWebRequest Post(string uri, string postData) =>
            new UnityWebRequest(uri, kHttpVerbPOST) { uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData)) { contentType = "application/x-www-form-urlencoded" }, downloadHandler = new DownloadHandlerBuffer() };

        public void SetRequestHeader(string name, string value) => headers[name] = value;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var target = url;
            var api = Environment.GetEnvironmentVariable("GAME_API_URL");
            var host = apiHosts.FirstOrDefault(h => target.StartsWith(h));
            // With GAME_API_URL set, a url beginning with one of the listed hosts gets that prefix
            // swapped for the variable's value minus any trailing slash, keeping the rest of the
            // path and query.
            if (!string.IsNullOrEmpty(api) && host != null) target = api.TrimEnd('/') + target.Substring(host.Length);
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), target);
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                // A timeout of 0 becomes 100 seconds, whereas in Unity 0 means no timeout.
                cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100));
                task = Send(msg, cancel.Token);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                cancel = new CancellationTokenSource();
                task = Task.FromResult((0L, (byte[])null, new Dictionary<string, string>(), "Malformed URL or request: " + e.Message));
            }
            inFlight.Add(this);
            return new UnityWebRequestAsyncOperation { request = this };
        }

        static async Task<(long, byte[], Dictionary<string, string>, string)> Send(HttpRequestMessage msg, CancellationToken token)
        {
            try
            {
                using var response = await client.SendAsync(msg, token).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                var heads = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value));
                return ((long)response.StatusCode, body, heads, null);
            }
            catch (OperationCanceledException) { return (0, null, new Dictionary<string, string>(), "Request timeout"); }
            catch (Exception) { return (0, null, new Dictionary<string, string>(), "Cannot connect to destination host"); }
        }

        void Finish()
        {
            inFlight.Remove(this);
            if (isDone) return;
            var (code, body, heads, err) = task.Result;
            responseCode = code;
            responseHeaders = heads;
            if (downloadHandler != null) downloadHandler.data = body;
            if (err != null) { error = err; result = Result.ConnectionError; }
            else if (code >= 400) { error = "HTTP/1.1 " + code + " " + ReasonPhrase(code); result = Result.ProtocolError; }
            else result = Result.Success;
            isDone = true;
        }

        static string ReasonPhrase(long code) => new HttpResponseMessage((System.Net.HttpStatusCode)code).ReasonPhrase;

        public void Abort()
        {
            if (isDone || task == null) return;
            cancel.Cancel();
            inFlight.Remove(this);
            error = "Request aborted";
            result = Result.ConnectionError;
            responseHeaders = new Dictionary<string, string>();
            isDone = true;
        }

        public void Dispose() => Abort();

        internal static void CompleteAll()
        {
            // Requests finish only here: each in-flight task is waited on and its result filled
            // in, blocking the caller, whereas Unity completes requests by itself over later
            // frames; until then isDone stays false.
            foreach (var r in inFlight.ToList()) { r.task.Wait(); r.Finish(); }
        }

        internal static void AbortAll()
        {
            foreach (var r in inFlight.ToList()) r.Abort();
        }
    }
}
