using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Npgsql;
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

        [Fact]
        public async Task AFailedExportLeavesItsFinalStatusInRedis()
        {
            var db = Random.Shared.Next(1, 16);
            var storage = ServerProcess.Connection("server_export_" + Guid.NewGuid().ToString("N").Substring(0, 12));
            await using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379,allowAdmin=true");
            var server = redis.GetServer("127.0.0.1", 6379);
            await server.FlushDatabaseAsync(db);
            try
            {
                await using var node = await ServerProcess.StartAsync(new Dictionary<string, string>
                {
                    ["EnableMultipleServers"] = "true",
                    ["Cache:DistributedMemoryCache:ConfigString"] = $"Server=127.0.0.1;Port=6379;Db={db}",
                    ["Cluster:Host"] = "127.0.0.1",
                    ["Storage:ConnectionString"] = storage,
                });
                using var admin = await node.AdminClientAsync();
                var form = new MultipartFormDataContent { { new ByteArrayContent(ApiAreaFixture.Png(5, 5, 5)), "Files", "lost.png" } };
                var id = (await ApiAreaFixture.JsonAsync(await admin.PostAsync("api/upload", form))).GetProperty("uploadResult").GetProperty("lost").GetProperty("id").GetString();
                await using (var connection = new NpgsqlConnection(storage))
                {
                    await connection.OpenAsync();
                    // the document's content is gone, so its export fails
                    await new NpgsqlCommand("update \"server_Document\" set \"AttachmentId\" = 'missing' where \"Id\" = @id", connection) { Parameters = { new("id", id) } }.ExecuteNonQueryAsync();
                }
                var export = new StringContent(JsonSerializer.Serialize(new { include = new[] { new { type = "$$documents", items = new[] { id } } } }), Encoding.UTF8, "application/json");
                var session = (await ApiAreaFixture.JsonAsync(await admin.PostAsync("admin/api/export", export))).GetString();
                try { await admin.GetByteArrayAsync($"admin/api/export/{session}"); } catch (HttpRequestException) { }
                var status = await ApiAreaFixture.JsonAsync(await admin.GetAsync($"admin/api/export/status/{session}"));
                Assert.Equal(2, status.GetProperty("statusCode").GetInt32());
            }
            finally
            {
                await server.FlushDatabaseAsync(db);
                NpgsqlConnection.ClearAllPools();
                await using var postgres = new NpgsqlConnection(ServerProcess.Admin);
                await postgres.OpenAsync();
                await new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{new NpgsqlConnectionStringBuilder(storage).Database}\" WITH (FORCE)", postgres).ExecuteNonQueryAsync();
            }
        }
    }
}
