// Stand-in for the DingTalk / WeChat Work server APIs: a loopback HTTP listener that hands out access
// tokens for the configured key and secret and routes each call to the API it stands in for.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudLoginApiStandIn
{
    public abstract class LoopbackApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, bool> _tokens = new ConcurrentDictionary<string, bool>();

        protected LoopbackApiServer(StandInDirectory directory, int port = 0)
        {
            Directory = directory;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseAddress = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            Task.Run(ListenAsync);
        }

        public StandInDirectory Directory { get; }

        /// <summary>Address to give a provider as its API base address.</summary>
        public string BaseAddress { get; }

        /// <summary>Number of access tokens handed out so far.</summary>
        public int TokensIssued => _tokens.Count;

        protected abstract JObject Handle(string method, string path, NameValueCollection query, JObject body);

        protected static JObject Error(int code, string message)
        {
            return new JObject { ["errcode"] = code, ["errmsg"] = message };
        }

        protected static JObject Ok(JObject data)
        {
            data["errcode"] = 0;
            data["errmsg"] = "ok";
            return data;
        }

        protected JObject IssueToken(string key, string secret)
        {
            if (key != Directory.Key || secret != Directory.Secret)
                return Error(40001, "invalid credential");
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = true;
            return Ok(new JObject { ["access_token"] = token, ["expires_in"] = 7200 });
        }

        protected bool IsValidToken(NameValueCollection query)
        {
            var token = query["access_token"];
            return token != null && _tokens.ContainsKey(token);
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
                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            JObject result;
            try
            {
                JObject body = null;
                if (context.Request.HasEntityBody)
                {
                    using var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8);
                    var text = reader.ReadToEnd();
                    body = string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<JObject>(text);
                }
                result = Handle(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.QueryString, body);
            }
            catch (Exception ex)
            {
                result = Error(-1, ex.Message);
            }

            context.Response.StatusCode = result == null ? 404 : 200;
            var bytes = Encoding.UTF8.GetBytes(result == null ? "not found" : result.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
