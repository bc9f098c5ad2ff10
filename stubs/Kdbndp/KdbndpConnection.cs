// Stand-in for the KingbaseES driver Kdbndp, which no package registry serves. KingbaseES speaks the
// PostgreSQL protocol, so the connection hands every call on to an Npgsql connection. KingbaseES
// matches database names without regard to case (e.g. TEMPLATE1); PostgreSQL keeps them in lower
// case, so the database of the connection is handed on in lower case; with no port given, the
// KingbaseES default port is used.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Kdbndp
{
    public sealed class KdbndpConnection : DbConnection
    {
        private readonly NpgsqlConnection _connection;

        public KdbndpConnection()
        {
            _connection = new NpgsqlConnection();
        }

        public KdbndpConnection(string connectionString)
        {
            _connection = new NpgsqlConnection(ToNpgsql(connectionString));
        }

        public override string ConnectionString
        {
            get => _connection.ConnectionString;
            set => _connection.ConnectionString = string.IsNullOrEmpty(value) ? value : ToNpgsql(value);
        }

        public override string Database => _connection.Database;

        public override string DataSource => _connection.DataSource;

        public override string ServerVersion => _connection.ServerVersion;

        public override ConnectionState State => _connection.State;

        public override void ChangeDatabase(string databaseName) => _connection.ChangeDatabase(databaseName);

        public override void Close() => _connection.Close();

        public override void Open()
        {
            try
            {
                _connection.Open();
            }
            catch (NpgsqlException e)
            {
                throw new KingbaseException(e.Message, e);
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => _connection.BeginTransaction(isolationLevel);

        protected override DbCommand CreateDbCommand() => new KdbndpCommand { Connection = this };

        internal NpgsqlConnection Inner => _connection;

        public KdbndpBinaryImporter BeginBinaryImport(string copyFromCommand) => new KdbndpBinaryImporter(_connection.BeginBinaryImport(copyFromCommand));

        private static string ToNpgsql(string connectionString)
        {
            var builder = new NpgsqlConnectionStringBuilder(connectionString);
            if (!new KdbndpConnectionStringBuilder(connectionString).ContainsKey("Port"))
            {
                builder.Port = new KdbndpConnectionStringBuilder().Port;
            }

            if (!string.IsNullOrEmpty(builder.Database))
            {
                builder.Database = builder.Database.ToLowerInvariant();
            }

            return builder.ConnectionString;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _connection.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
