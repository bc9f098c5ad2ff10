using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

public class RpTests
{
    [Fact]
    public async Task PostsTheTokenAndReportsSuccessOrTheServersError()
    {
        var url = FreeUrl();
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();

        var request = Answer(listener, "{}");
        var (exit, output) = Tool.Run("rp", url, "the-token");
        var (path, body) = await request;
        Assert.Equal(0, exit);
        Assert.Contains("Reset admin password success.", output);
        Assert.Equal("/api/v1/users/reset-password", path);
        Assert.Equal("the-token", body["Token"]);
        Assert.Equal("admin", body["Password"]);

        request = Answer(listener, "{\"errors\":[{\"message\":\"Invalid token\"}]}");
        (exit, output) = Tool.Run("rp", url, "old-token");
        await request;
        Assert.Equal(1, exit);
        Assert.Contains("Sorry, reset admin password failed. Error: Invalid token", output);
    }

    [Fact]
    public void BadArgumentsExitOne()
    {
        Assert.Equal((1, "Usage: dotnet rp.dll 'IdentityServerUrl' 'SecurityToken'."), Trim(Tool.Run("rp", "http://localhost")));
        Assert.Equal((1, "Invalid URI 'not a url'."), Trim(Tool.Run("rp", "not a url", "token")));
        Assert.Equal((1, "Invalid security token."), Trim(Tool.Run("rp", "http://localhost", " ")));
    }

    private static (int, string) Trim((int Exit, string Output) r) => (r.Exit, r.Output.Trim());

    private static async Task<(string Path, JObject Body)> Answer(HttpListener listener, string reply)
    {
        var context = await listener.GetContextAsync();
        var body = JObject.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
        var bytes = Encoding.UTF8.GetBytes(reply);
        context.Response.ContentType = "application/json";
        await context.Response.OutputStream.WriteAsync(bytes);
        context.Response.Close();
        return (context.Request.Url.AbsolutePath, body);
    }

    private static string FreeUrl()
    {
        var socket = new TcpListener(IPAddress.Loopback, 0);
        socket.Start();
        var port = ((IPEndPoint)socket.LocalEndpoint).Port;
        socket.Stop();
        return $"http://127.0.0.1:{port}/";
    }
}
