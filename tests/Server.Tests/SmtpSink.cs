using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Server.Tests
{
    /// <summary>
    /// A mail server on loopback for the e-mail channel: answers the SMTP dialogue and keeps
    /// each message's DATA.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        public BlockingCollection<string> Messages { get; } = new();
        public int Port { get; }

        public SmtpSink()
        {
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private async Task Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                await writer.WriteLineAsync("220 sink ESMTP");
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    var command = line.ToUpperInvariant();
                    if (command.StartsWith("EHLO")) { await writer.WriteLineAsync("250-sink"); await writer.WriteLineAsync("250 8BITMIME"); }
                    else if (command.StartsWith("DATA"))
                    {
                        await writer.WriteLineAsync("354 end with .");
                        var data = new StringBuilder();
                        while ((line = await reader.ReadLineAsync()) != null && line != ".") data.AppendLine(line);
                        Messages.Add(data.ToString());
                        await writer.WriteLineAsync("250 queued");
                    }
                    else if (command.StartsWith("QUIT")) { await writer.WriteLineAsync("221 bye"); return; }
                    else await writer.WriteLineAsync("250 OK");
                }
            }
        }

        public void Dispose() => _listener.Stop();
    }
}
