using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.LongRunningTask;
using Xunit;

public partial class LongRunningTaskTests
{
    [Fact]
    public async Task QuickJobIsAnsweredInstantlyAndItsResultVerified()
    {
        var (app, client) = await StartAsync(TimeSpan.Zero);
        await using var _ = app;

        var result = await LRTClientImpl.GetLRTResponse(client, new HttpRequestMessage(HttpMethod.Post, new Uri(client.BaseAddress, "/work")), null, CancellationToken.None);

        Assert.Equal(HttpStatusCode.OK, result.Response.StatusCode);
        Assert.StartsWith("done:", await result.Response.Content.ReadAsStringAsync());
        Assert.True((await LRTClientImpl.VerifyResult(client, result, CancellationToken.None)).IsCorrect);
    }
}
