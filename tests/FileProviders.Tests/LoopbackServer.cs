using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace FileProviders.Tests
{
    /// <summary>
    /// HTTP listener on loopback answering each path with fixed content; it records the requested URLs.
    /// </summary>
    internal sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, (string ContentType, byte[] Body)> _content = new();

        public LoopbackServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(Serve);
        }

        public string BaseUrl { get; }

        public ConcurrentQueue<string> Requests { get; } = new();

        public ConcurrentQueue<string> Bodies { get; } = new();

        public void Add(string path, string contentType, string body) => Add(path, contentType, Encoding.UTF8.GetBytes(body));

        public void Add(string path, string contentType, byte[] body) => _content[path] = (contentType, body);

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Requests.Enqueue(Uri.UnescapeDataString(context.Request.Url.PathAndQuery));
                using (var reader = new System.IO.StreamReader(context.Request.InputStream))
                {
                    Bodies.Enqueue(await reader.ReadToEndAsync());
                }
                // Elasticsearch clients check that they talk to Elasticsearch.
                context.Response.Headers["X-elastic-product"] = "Elasticsearch";
                if (_content.TryGetValue(context.Request.Url.AbsolutePath, out var content))
                {
                    context.Response.ContentType = content.ContentType;
                    await context.Response.OutputStream.WriteAsync(content.Body);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
