using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Takes one mail over SMTP on loopback and hands out its raw text.
/// </summary>
internal sealed class SmtpListener : IDisposable
{
    private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

    public SmtpListener()
    {
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
    }

    public int Port { get; }

    public async Task<string> ReceiveAsync()
    {
        using var client = await _listener.AcceptTcpClientAsync();
        using var stream = client.GetStream();
        using var reader = new StreamReader(stream, Encoding.ASCII);
        using var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        await writer.WriteLineAsync("220 localhost");
        var data = new StringBuilder();
        while (await reader.ReadLineAsync() is { } line)
        {
            var command = line.ToUpperInvariant();
            if (command.StartsWith("EHLO") || command.StartsWith("HELO") || command.StartsWith("MAIL") || command.StartsWith("RCPT"))
            {
                await writer.WriteLineAsync("250 OK");
            }
            else if (command == "DATA")
            {
                await writer.WriteLineAsync("354 End with .");
                var buffer = new char[1];
                while (!data.ToString().EndsWith("\r\n.\r\n") && await reader.ReadAsync(buffer, 0, 1) == 1)
                {
                    data.Append(buffer[0]);
                }

                await writer.WriteLineAsync("250 OK");
            }
            else if (command == "QUIT")
            {
                await writer.WriteLineAsync("221 Bye");
                break;
            }
            else
            {
                await writer.WriteLineAsync("250 OK");
            }
        }

        // Quoted-printable soft breaks and '=' escapes.
        return data.ToString().Replace("=\r\n", string.Empty).Replace("=0A", "\n").Replace("=3D", "=");
    }

    public void Dispose() => _listener.Stop();
}
