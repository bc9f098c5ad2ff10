using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace GrapeCity.Data.DataSource.Common.Abstraction
{
    /// <summary>
    /// Reads the value of column <paramref name="ordinal"/> of the current row of a driver's reader.
    /// </summary>
    public delegate object DataAccessor<in TReader>(TReader reader, int ordinal);

    /// <summary>
    /// How values of one server data type are read: the server type name (or a pattern matching
    /// several names), the CLR type reported for the column and the accessor that reads it.
    /// </summary>
    public class DbDataMap<TReader>
    {
        public string SqlType { get; set; }

        public Regex AlternativePattern { get; set; }

        public Type ClrType { get; set; }

        public DataAccessor<TReader> Accessor { get; set; }
    }

    /// <summary>
    /// Wraps a driver's data reader so every column is read through the accessor mapped from its
    /// server type name, and reports the mapped CLR type.
    /// </summary>
    public static class DbDataReaderConverter
    {
        public static Func<DbDataReader, DbDataReader> CreateDbDataReaderConverter<TReader>(Func<string, DbDataMap<TReader>> funcFindMapping)
            where TReader : DbDataReader
        {
            return inputReader =>
            {
                if (!(inputReader is TReader reader))
                {
                    throw new InvalidOperationException("Internal error on DbDataReaderConverter.");
                }
                var fieldCount = reader.FieldCount;
                var accessors = new DataAccessor<TReader>[fieldCount];
                var clrTypes = new Type[fieldCount];
                for (var i = 0; i < fieldCount; i++)
                {
                    var mapping = funcFindMapping(reader.GetDataTypeName(i));
                    if (mapping?.Accessor != null)
                    {
                        accessors[i] = mapping.Accessor;
                        clrTypes[i] = mapping.ClrType;
                    }
                    else
                    {
                        accessors[i] = (r, ordinal) => r.IsDBNull(ordinal) ? DBNull.Value : r.GetValue(ordinal);
                    }
                }
                return new ReaderWrap<TReader>(reader, accessors, clrTypes);
            };
        }

        public class ReaderWrap<TReader> : DbDataReader
            where TReader : DbDataReader
        {
            private readonly TReader _innerReader;
            private readonly DataAccessor<TReader>[] _accessors;
            private readonly Type[] _clrTypes;

            /// <summary>
            /// A null entry in <paramref name="clrTypes"/> keeps the field type the inner reader reports.
            /// </summary>
            public ReaderWrap(TReader innerReader, DataAccessor<TReader>[] accessors, Type[] clrTypes)
            {
                _innerReader = innerReader;
                _accessors = accessors;
                _clrTypes = clrTypes ?? new Type[accessors.Length];
            }

            public override object this[int ordinal] => GetValue(ordinal);

            public override object this[string name] => GetValue(GetOrdinal(name));

            public override int Depth => _innerReader.Depth;

            public override int FieldCount => _innerReader.FieldCount;

            public override bool HasRows => _innerReader.HasRows;

            public override bool IsClosed => _innerReader.IsClosed;

            public override int RecordsAffected => _innerReader.RecordsAffected;

            public override DataTable GetSchemaTable() => _innerReader.GetSchemaTable();

            public override void Close() => _innerReader.Close();

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _innerReader.Dispose();
                }
                base.Dispose(disposing);
            }

            public override System.IO.Stream GetStream(int ordinal) => _innerReader.GetStream(ordinal);

            public override object GetValue(int ordinal) => _accessors[ordinal](_innerReader, ordinal);

            public override int GetValues(object[] values)
            {
                var count = Math.Min(values.Length, FieldCount);
                for (var i = 0; i < count; i++)
                {
                    values[i] = GetValue(i);
                }
                return count;
            }

            public override Type GetFieldType(int ordinal) => _clrTypes[ordinal] ?? _innerReader.GetFieldType(ordinal);

            public override bool GetBoolean(int ordinal) => Convert.ToBoolean(GetValue(ordinal));

            public override byte GetByte(int ordinal) => Convert.ToByte(GetValue(ordinal));

            public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
                => _innerReader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

            public override char GetChar(int ordinal) => Convert.ToChar(GetValue(ordinal));

            public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
                => _innerReader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

            public override string GetDataTypeName(int ordinal) => _innerReader.GetDataTypeName(ordinal);

            public override DateTime GetDateTime(int ordinal) => Convert.ToDateTime(GetValue(ordinal));

            public override decimal GetDecimal(int ordinal) => Convert.ToDecimal(GetValue(ordinal));

            public override double GetDouble(int ordinal) => Convert.ToDouble(GetValue(ordinal));

            public override float GetFloat(int ordinal) => Convert.ToSingle(GetValue(ordinal));

            public override Guid GetGuid(int ordinal)
            {
                var value = GetValue(ordinal);
                return value is Guid guid ? guid : _innerReader.GetGuid(ordinal);
            }

            public override short GetInt16(int ordinal) => Convert.ToInt16(GetValue(ordinal));

            public override int GetInt32(int ordinal) => Convert.ToInt32(GetValue(ordinal));

            public override long GetInt64(int ordinal) => Convert.ToInt64(GetValue(ordinal));

            public override string GetString(int ordinal) => Convert.ToString(GetValue(ordinal));

            public override string GetName(int ordinal) => _innerReader.GetName(ordinal);

            public override int GetOrdinal(string name) => _innerReader.GetOrdinal(name);

            public override bool IsDBNull(int ordinal) => _innerReader.IsDBNull(ordinal);

            public override bool NextResult() => _innerReader.NextResult();

            public override bool Read() => _innerReader.Read();

            public override IEnumerator GetEnumerator() => new DbEnumerator(this, closeReader: false);
        }
    }
}
