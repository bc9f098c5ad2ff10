using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.ExternalLoginProvider;
using Xunit;

public class TasksThrottleTests
{
    [Fact]
    public async Task RunsEveryParameterWithAtMostCapacityAtOnce()
    {
        int running = 0, peak = 0;
        var throttle = new TasksThrottle<int, int>(Enumerable.Range(1, 20), async i =>
        {
            var now = Interlocked.Increment(ref running);
            lock (this) { peak = System.Math.Max(peak, now); }
            await Task.Delay(5);
            Interlocked.Decrement(ref running);
            return i * 2;
        }, 3);

        var results = (await throttle.RunAsync()).OrderBy(x => x).ToArray();

        Assert.Equal(Enumerable.Range(1, 20).Select(i => i * 2), results);
        Assert.True(peak <= 3);
    }
}
