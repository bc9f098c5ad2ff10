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
            return new ProxiedDataReader(columns.Select(c => c.Name).ToArray(), columns.Select(c => c.Type).ToArray(), rows);
        }

        private sealed class ProxiedDataReader : LanviVanReaderBase
        {
            private readonly string[] _names;
            private readonly System.Type[] _types;
            private readonly System.Collections.Generic.List<object[]> _rows;
            private int _index = -1;
            private bool _closed;

            public ProxiedDataReader(string[] names, System.Type[] types, System.Collections.Generic.List<object[]> rows)
            {
                _names = names;
                _types = types;
                _rows = rows;
            }

            public override object this[int ordinal] => _rows[_index][ordinal];

            public override object this[string name] => this[GetOrdinal(name)];

            public override int Depth => 0;

            public override int FieldCount => _names.Length;

            public override bool HasRows => _rows.Count > 0;

            public override bool IsClosed => _closed;

            public override int RecordsAffected => -1;

            public override void Close() => _closed = true;

            public override System.Type GetFieldType(int ordinal) => _types[ordinal];

            public override string GetName(int ordinal) => _names[ordinal];

            public override int GetOrdinal(string name)
            {
                var index = System.Array.FindIndex(_names, n => string.Equals(n, name, System.StringComparison.OrdinalIgnoreCase));
                if (index < 0) throw new System.IndexOutOfRangeException(name);
                return index;
            }

            public override bool IsDBNull(int ordinal) => this[ordinal] == null || this[ordinal] is System.DBNull;

            public override bool NextResult() => false;

            public override bool Read() => ++_index < _rows.Count;

            public override System.Collections.IEnumerator GetEnumerator() => new DbEnumerator(this, closeReader: false);
        }
    }
}
