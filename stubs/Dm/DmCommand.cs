// Stand-in for the DM (Dameng) database driver, which no package registry serves: the command. The
// stand-in's connection never opens, so executing a command fails as on a closed connection.
using System;
using System.Data;
using System.Data.Common;

namespace Dm
{
    public sealed class DmCommand : DbCommand
    {
        private readonly DmParameterCollection _parameters = new DmParameterCollection();

        public DmCommand()
        {
        }

        public DmCommand(string commandText, DmConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection { get; set; }

        protected override DbParameterCollection DbParameterCollection => _parameters;

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override int ExecuteNonQuery() => throw NotOpen();

        public override object ExecuteScalar() => throw NotOpen();

        public override void Prepare() => throw NotOpen();

        protected override DbParameter CreateDbParameter() => new DmParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw NotOpen();

        private static InvalidOperationException NotOpen() => new InvalidOperationException("The connection is not open.");
    }
}
