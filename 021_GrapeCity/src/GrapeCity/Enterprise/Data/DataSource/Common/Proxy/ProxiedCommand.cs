using System.Data;
using System.Data.Common;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Reader;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy
{
    /// <summary>
    /// Command run by the JDBC proxy service; the rows it returns are read into memory.
    /// </summary>
    public class ProxiedCommand : DbCommand
    {
        private readonly GCDbParameterCollection _parameters = new GCDbParameterCollection();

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

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new GCDbParameter();
        }

        public override int ExecuteNonQuery()
        {
            throw new GcException(GcErrorCode.CommandExecuteNonQueryNotSupported);
        }

        public override object ExecuteScalar()
        {
            using var reader = ExecuteDbDataReader(CommandBehavior.Default);
            return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (!(DbConnection is ProxiedConnection connection) || connection.State != ConnectionState.Open)
            {
                throw new GcException(GcErrorCode.CommandWithClosedConnection);
            }
            var (columns, rows) = connection.Query(CommandText, _parameters.Cast<DbParameter>(), CommandTimeout);
            return new ProxiedDataReader(columns.Select(c => new ColumnInfo { ColumnName = c.Name, DataType = c.Type }).ToArray(), rows, null);
        }
    }
}
