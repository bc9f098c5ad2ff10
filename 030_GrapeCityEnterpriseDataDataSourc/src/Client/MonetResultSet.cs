using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client.Mcl.Parser;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Internal;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// A forward reader over a query's result: rows come as tuple lines from the result set
    /// response and are split when read. Values are typed through MonetDBDataTypeMappings by the
    /// column type the server reports.
    /// </summary>
    public sealed class MonetResultSet : DbDataReader
    {
        private readonly MonetCommand _command;
        private readonly ResultSetResponse _header;
        private int _row = -1;
        private string[] _values;
        private bool _closed;

        internal MonetResultSet(MonetCommand command, ResultSetResponse header)
        {
            _command = command;
            _header = header;
        }

        public override bool Read()
        {
            if (_closed || _row + 1 >= _header.tuplecount)
            {
                _values = null;
                return false;
            }
            _row++;
            _values = TupleLineParser.Parse(_header.GetLine(_row), _header.columncount);
            return true;
        }

        private string Raw(int ordinal)
        {
            if (_values == null)
                throw new InvalidOperationException("No current row.");
            return _values[ordinal];
        }

        public override bool IsDBNull(int ordinal) => Raw(ordinal) == null;

        public override string GetString(int ordinal) => Raw(ordinal);

        public override bool GetBoolean(int ordinal) => bool.Parse(Raw(ordinal));

        public override byte GetByte(int ordinal) => byte.Parse(Raw(ordinal), CultureInfo.InvariantCulture);

        public override short GetInt16(int ordinal) => short.Parse(Raw(ordinal), CultureInfo.InvariantCulture);

        public override int GetInt32(int ordinal) => int.Parse(Raw(ordinal), CultureInfo.InvariantCulture);

        public override long GetInt64(int ordinal) => long.Parse(Raw(ordinal), CultureInfo.InvariantCulture);

        public override float GetFloat(int ordinal) => float.Parse(Raw(ordinal), CultureInfo.InvariantCulture);

        public override double GetDouble(int ordinal) => double.Parse(Raw(ordinal), CultureInfo.InvariantCulture);

        public override decimal GetDecimal(int ordinal) => decimal.Parse(Raw(ordinal), NumberStyles.Float, CultureInfo.InvariantCulture);

        public override DateTime GetDateTime(int ordinal) => DateTime.Parse(Raw(ordinal), CultureInfo.InvariantCulture);

        public override Guid GetGuid(int ordinal) => Guid.Parse(Raw(ordinal));

        public override char GetChar(int ordinal) => Raw(ordinal)[0];

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
            => throw new NotSupportedException();

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            var value = Raw(ordinal) ?? string.Empty;
            if (buffer == null)
                return value.Length;
            var count = (int)Math.Max(0, Math.Min(length, value.Length - dataOffset));
            value.CopyTo((int)dataOffset, buffer, bufferOffset, count);
            return count;
        }

        /// <summary>
        /// The value typed by the column's mapping; a column type without a mapping gives the text
        /// as sent.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            var map = MonetDBDataTypeMappings.FindMapping(_header.type[ordinal]);
            if (map.SqlType == "OBJECT")
                return Raw(ordinal) ?? (object)DBNull.Value;
            return map.Accessor(this, ordinal);
        }

        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        public override object this[int ordinal] => GetValue(ordinal);

        public override object this[string name] => GetValue(GetOrdinal(name));

        public override string GetDataTypeName(int ordinal) => _header.type[ordinal];

        public override Type GetFieldType(int ordinal) => MonetDBDataTypeMappings.FindMapping(_header.type[ordinal]).ClrType;

        public override string GetName(int ordinal) => _header.name[ordinal];

        public override int GetOrdinal(string name)
        {
            for (var i = 0; i < _header.columncount; i++)
            {
                if (string.Equals(_header.name[i], name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            throw new IndexOutOfRangeException("No such column name: " + name);
        }

        public override int FieldCount => _header.columncount;

        public override bool HasRows => _header.tuplecount > 0;

        public override bool IsClosed => _closed;

        public override int RecordsAffected => -1;

        public override int Depth => 0;

        public override bool NextResult() => false;

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override void Close()
        {
            if (_closed)
                return;
            _header.Close();
            _closed = true;
            _command.CloseIfCompletion();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }
    }
}
