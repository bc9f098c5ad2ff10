using System;
using System.Threading;
using Grapecity.Enterprise.MonetDb.Cluster.Common.Extensions;

namespace MonetDbCluster.Tests;

/// <summary>
/// A token turned into a task: the task ends when the token is cancelled, and a token that can
/// never be cancelled gives a task that stays pending.
/// </summary>
public class CancellationTokenExtensionsTests
{
    [Fact]
    public async Task AsTask_EndsOnlyWhenTheTokenIsCancelled()
    {
        var never = CancellationToken.None.AsTask();
        using var source = new CancellationTokenSource();
        var cancelled = source.Token.AsTask();
        Assert.False(cancelled.IsCompleted);

        source.Cancel();
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
        Assert.False(never.IsCompleted);
    }
}
