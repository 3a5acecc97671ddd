// Stand-in for the Dapr sidecar and the platform apps behind it (tenant, basicplatform-api,
// admin-webapi, development-web, fileservice-api, message, datapush), which can't be had here.
// It takes service invocations on loopback, keeps each request and replies from its answers.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Stubs
{
    /// <summary>
    /// Listens on http://127.0.0.1:{port}/ for /v1.0/invoke/{appId}/method/{path}, whatever the
    /// verb.
    /// </summary>
    public class DaprSidecar : IDisposable
    {
        private const string InvokePrefix = "/v1.0/invoke/";
        private const string MethodSegment = "/method/";
        private readonly HttpListener _listener = new HttpListener();

        public DaprSidecar(int port)
        {
            Port = port;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public int Port { get; }

        /// <summary>
        /// The JSON text to reply with, by "{VERB} {appId}/{path with query}".
        /// </summary>
        public ConcurrentDictionary<string, string> Answers { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Each invocation received, in order.
        /// </summary>
        public ConcurrentQueue<SidecarRequest> Requests { get; } = new ConcurrentQueue<SidecarRequest>();

        /// <summary>
        /// Raised for each invocation, with the status it was answered with.
        /// </summary>
        public event Action<SidecarRequest, int> Received;

        public void Start()
        {
            _listener.Start();
            _ = Task.Run(ListenAsync);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ListenAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                await AnswerAsync(context);
            }
        }

        private async Task AnswerAsync(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            string rawUrl = context.Request.RawUrl ?? "";
            int methodAt = rawUrl.IndexOf(MethodSegment, StringComparison.Ordinal);
            if (!rawUrl.StartsWith(InvokePrefix, StringComparison.Ordinal) || methodAt < InvokePrefix.Length)
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }

            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            var request = new SidecarRequest
            {
                Verb = context.Request.HttpMethod,
                AppId = rawUrl.Substring(InvokePrefix.Length, methodAt - InvokePrefix.Length),
                Path = rawUrl.Substring(methodAt + MethodSegment.Length),
                Authorization = context.Request.Headers["Authorization"],
                Body = body,
            };
            Requests.Enqueue(request);

            if (Answers.TryGetValue(request.Key, out string answer))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                response.StatusCode = 200;
                response.ContentType = "application/json";
                response.ContentLength64 = bytes.Length;
                await response.OutputStream.WriteAsync(bytes);
            }
            else
            {
                response.StatusCode = 404;
            }
            Received?.Invoke(request, response.StatusCode);
            response.Close();
        }
    }

    /// <summary>
    /// One invocation as the sidecar received it.
    /// </summary>
    public class SidecarRequest
    {
        public string Verb { get; set; }

        public string AppId { get; set; }

        /// <summary>
        /// The method path after /method/, with its query string.
        /// </summary>
        public string Path { get; set; }

        public string Authorization { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// The key of its answer: "{VERB} {appId}/{path}".
        /// </summary>
        public string Key => $"{Verb} {AppId}/{Path}";
    }
}
