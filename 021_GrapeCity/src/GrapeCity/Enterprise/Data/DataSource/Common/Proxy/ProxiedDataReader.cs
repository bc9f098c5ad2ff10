using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.Enterprise.Data.DataSource.Common.Reader;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy
{
    /// <summary>
    /// Name and CLR type of a column read off a proxy response.
    /// </summary>
    public class ColumnInfo
    {
        public string ColumnName { get; set; }

        public Type DataType { get; set; }
    }

    /// <summary>
    /// Reader over the rows of a proxy response, already decoded into memory. The source the rows
    /// were read from (the response's file reader), when given, is disposed when this reader closes.
    /// </summary>
    public sealed class ProxiedDataReader : GCReaderBase
    {
        private readonly ColumnInfo[] _columns;
        private readonly List<object[]> _rows;
        private readonly IDisposable _source;
        private int _index = -1;
        private bool _closed;

        public ProxiedDataReader(ColumnInfo[] columns, List<object[]> rows, IDisposable source)
        {
            _columns = columns;
            _rows = rows;
            _source = source;
        }

        public override object this[int ordinal] => _rows[_index][ordinal];

        public override object this[string name] => this[GetOrdinal(name)];

        public override int Depth => 0;

        public override int FieldCount => _columns.Length;

        public override bool HasRows => _rows.Count > 0;

        public override bool IsClosed => _closed;

        public override int RecordsAffected => -1;

        public override void Close()
        {
            if (_closed) return;
            _closed = true;
            _source?.Dispose();
        }

        public override Type GetFieldType(int ordinal) => _columns[ordinal].DataType;

        public override string GetName(int ordinal) => _columns[ordinal].ColumnName;

        public override int GetOrdinal(string name)
        {
            var index = Array.FindIndex(_columns, c => string.Equals(c.ColumnName, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0) throw new IndexOutOfRangeException(name);
            return index;
        }

        public override bool IsDBNull(int ordinal) => this[ordinal] == null || this[ordinal] is DBNull;

        public override bool NextResult() => false;

        public override bool Read() => ++_index < _rows.Count;

        public override IEnumerator GetEnumerator() => new DbEnumerator(this, closeReader: false);
    }
}
