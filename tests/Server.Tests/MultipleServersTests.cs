using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using StackExchange.Redis;
using Xunit;

namespace Server.Tests
{
    /// <summary>
    /// Multi-server start: the server takes its start-up lock and shares its state through Redis
    /// (Debian's redis-server on 127.0.0.1:6379, started by .ci/redis), here in a database index
    /// of its own.
    /// </summary>
    public class MultipleServersTests
    {
        [Fact]
        public async Task StartsWithItsStateInRedis()
        {
            var db = Random.Shared.Next(1, 16);
            await using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379,allowAdmin=true");
            var server = redis.GetServer("127.0.0.1", 6379);
            await server.FlushDatabaseAsync(db);
            try
            {
                await using (var node = await ServerProcess.StartAsync(new Dictionary<string, string>
                {
                    ["EnableMultipleServers"] = "true",
                    ["Cache:DistributedMemoryCache:ConfigString"] = $"Server=127.0.0.1;Port=6379;Db={db}",
                    ["Cluster:Host"] = "127.0.0.1",
                }))
                {
                    var token = await node.RequestTokenAsync();
                    Assert.True(token.StatusCode == HttpStatusCode.OK, await token.Content.ReadAsStringAsync());
                    Assert.NotEmpty(server.Keys(db).ToList());
                }
            }
            finally
            {
                await server.FlushDatabaseAsync(db);
            }
        }
    }
}
