using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Streaming.Client;
using Xunit;

namespace DatasetPlugins.Tests
{
    /// <summary>
    /// The streaming ADO.NET clients (081).
    /// </summary>
    public class StreamingClientTests
    {
        private static DbCommand CommandWithTwoParameters()
        {
            var connection = new DataSourceConnection("Host=http://127.0.0.1;AccessToken=t;DataSourceId=ds");
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = "select 1";
            foreach (var name in new[] { "@a", "@b" })
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = 1;
                command.Parameters.Add(parameter);
            }
            return command;
        }

        [Fact]
        public void A_commands_parameters_enumerate_and_copy_as_parameters()
        {
            using var command = CommandWithTwoParameters();

            var added = new[] { command.Parameters[0], command.Parameters[1] };
            var enumerated = new List<DbParameter>();
            foreach (DbParameter parameter in command.Parameters)
                enumerated.Add(parameter);
            Assert.Equal(added, enumerated);

            var copy = new DbParameter[2];
            command.Parameters.CopyTo(copy, 0);
            Assert.Equal(added, copy);
            Assert.Equal(2, command.Parameters.Count);
        }
    }

    public partial class ServerDatasetTests
    {
        [Fact]
        public async Task A_dataset_command_run_with_ExecuteNonQuery_can_run_again()
        {
            var created = await _host.PostAsync("api/streamingdatasets", new
            {
                Name = "Streamed " + Guid.NewGuid().ToString("N"),
                Columns = new[] { new { Name = "region", DbColumnName = "c1", Type = "Text" } },
                ResidenceTime = 3600000,
                PushDataToken = "m081",
            });
            Assert.True((bool)created["success"], created.ToString());
            var id = (string)created["newDatasetId"];
            var pushed = await _host.PostAsync($"api/streamingdatasets/{id}/data?pushDataToken=m081",
                new { Columns = new[] { "region" }, Rows = new object[][] { new object[] { "North" } } });
            Assert.True((bool)pushed["success"], pushed.ToString());

            using var connection = new DatasetConnection($"Host={_host.Server.Url};AccessToken={_host.Token}");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = $"DatasetId={id}";
            Assert.Equal(0, command.ExecuteNonQuery());
            // The first run's reader is closed, so the command is free for the next one.
            Assert.Equal("North", command.ExecuteScalar());
        }
    }
}
