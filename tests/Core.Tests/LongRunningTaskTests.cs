using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Grapecity.Enterprise.LongRunningTask;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

public partial class LongRunningTaskTests
{
    private static async Task<(WebApplication app, HttpClient client)> StartAsync(TimeSpan jobTime)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddLongRunningTasks();
        var app = builder.Build();
        app.UseLongRunningTasks();
        app.MapPost("/work", (HttpContext ctx, IJobStore store) => store.RespondOrQueue(
            new LRTSettings { InstantResponseTimeout = TimeSpan.FromMilliseconds(50), PollInterval = TimeSpan.FromSeconds(10) },
            async (key, ct, progress) => { await Task.Delay(jobTime, ct); return "done:" + key.Length; },
            (result, response) => response.WriteAsync(result), ctx.Response));
        await app.StartAsync();
        var url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return (app, new HttpClient { BaseAddress = new Uri(url) });
    }

    [Fact]
    public async Task SlowJobIsQueuedPolledAndItsResultDownloaded()
    {
        var (app, client) = await StartAsync(TimeSpan.FromMilliseconds(700));
        await using var _ = app;

        var result = await LRTClientImpl.GetLRTResponse(client, new HttpRequestMessage(HttpMethod.Post, new Uri(client.BaseAddress, "/work")), null, CancellationToken.None);

        Assert.Equal(HttpStatusCode.OK, result.Response.StatusCode);
        Assert.StartsWith("done:", await result.Response.Content.ReadAsStringAsync());
        Assert.True((await LRTClientImpl.VerifyResult(client, result, CancellationToken.None)).IsCorrect);
    }

    [Fact]
    public async Task StatusAnswersAfterAwaitMsAndUnknownJobIs404()
    {
        var (app, client) = await StartAsync(TimeSpan.FromSeconds(4));
        await using var _ = app;
        var queued = await client.PostAsync("/work", null);
        Assert.Equal(HttpStatusCode.Accepted, queued.StatusCode);

        var watch = Stopwatch.StartNew();
        var status = await client.GetStringAsync(queued.Headers.Location + "?awaitMs=400");
        Assert.Contains("Running", status);
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(3));

        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/job/nope")).StatusCode);
    }
}
