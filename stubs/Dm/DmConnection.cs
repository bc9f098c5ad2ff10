// Stand-in for the DM (Dameng) database driver, which no package registry serves. No served package
// speaks DM's protocol, so Open reaches the server over TCP and then fails with a DmException: a
// DM database cannot be used through this stand-in.
using System;
using System.Data;
using System.Data.Common;
using System.Net.Sockets;

namespace Dm
{
    public sealed class DmConnection : DbConnection
    {
        public DmConnection()
        {
        }

        public DmConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }

        public override string Database => string.Empty;

        public override string DataSource => new DmConnectionStringBuilder(ConnectionString).Server;

        public override string ServerVersion => throw new InvalidOperationException("The connection is not open.");

        public override ConnectionState State => ConnectionState.Closed;

        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        public override void Close()
        {
        }

        public override void Open()
        {
            var builder = new DmConnectionStringBuilder(ConnectionString);
            try
            {
                using (var client = new TcpClient())
                {
                    if (!client.ConnectAsync(builder.Server ?? "localhost", builder.Port).Wait(TimeSpan.FromSeconds(10)))
                    {
                        throw new DmException($"Timed out connecting to {builder.Server}:{builder.Port}.");
                    }
                }
            }
            catch (Exception e) when (e is not DmException)
            {
                throw new DmException($"Cannot connect to {builder.Server}:{builder.Port}. {e.GetBaseException().Message}");
            }

            throw new DmException("The DM driver is not available here: the stand-in cannot log in to a DM server.");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();

        protected override DbCommand CreateDbCommand() => new DmCommand { Connection = this };
    }
}
