// Stand-in for the SAP HANA vendor driver (Sap.Data.Hana.Core.v2.1): connection. It keeps the
// connection string but cannot reach a server, so Open fails with a HanaException.
using System.Data;
using System.Data.Common;

namespace Sap.Data.Hana
{
    public sealed class HanaConnection : DbConnection
    {
        private string _connectionString = string.Empty;

        public HanaConnection() { }

        public HanaConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get => _connectionString;
            set => _connectionString = value ?? string.Empty;
        }

        public override string Database => Setting("databaseName") ?? Setting("currentSchema") ?? string.Empty;

        public override string DataSource => Setting("server") ?? string.Empty;

        public override string ServerVersion => throw new InvalidOperationException("The connection is not open.");

        public override ConnectionState State => ConnectionState.Closed;

        public override void Open()
        {
            throw new HanaException($"Cannot connect to SAP HANA server '{DataSource}': the SAP HANA client library is not installed.");
        }

        public override void Close() { }

        public override void ChangeDatabase(string databaseName)
            => throw new InvalidOperationException("The connection is not open.");

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
            => throw new InvalidOperationException("The connection is not open.");

        public new HanaCommand CreateCommand() => new HanaCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => CreateCommand();

        private string Setting(string key)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = _connectionString };
            return builder.TryGetValue(key, out var value) ? value?.ToString() : null;
        }
    }
}
