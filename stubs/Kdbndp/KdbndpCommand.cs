// Stand-in for the KingbaseES driver Kdbndp, which no package registry serves: the command hands on
// to an Npgsql command on the connection's Npgsql connection, and its reader is a KdbndpDataReader.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Kdbndp
{
    public sealed class KdbndpCommand : DbCommand
    {
        private readonly NpgsqlCommand _command = new NpgsqlCommand();
        private KdbndpConnection _connection;

        public KdbndpCommand()
        {
        }

        public override string CommandText { get => _command.CommandText; set => _command.CommandText = value; }

        public override int CommandTimeout { get => _command.CommandTimeout; set => _command.CommandTimeout = value; }

        public override CommandType CommandType { get => _command.CommandType; set => _command.CommandType = value; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get => _command.UpdatedRowSource; set => _command.UpdatedRowSource = value; }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (KdbndpConnection)value;
                _command.Connection = _connection?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => _command.Parameters;

        protected override DbTransaction DbTransaction { get => _command.Transaction; set => _command.Transaction = (NpgsqlTransaction)value; }

        public override void Cancel() => _command.Cancel();

        public override int ExecuteNonQuery() => _command.ExecuteNonQuery();

        public override object ExecuteScalar() => _command.ExecuteScalar();

        public override void Prepare() => _command.Prepare();

        protected override DbParameter CreateDbParameter() => _command.CreateParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new KdbndpDataReader(_command.ExecuteReader(behavior));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _command.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
