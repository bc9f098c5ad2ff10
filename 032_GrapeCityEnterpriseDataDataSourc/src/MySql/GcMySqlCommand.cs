/*
 * Wraps MySqlConnector commands so that every reader they return passes through a converter, which
 * picks a value accessor for each column by its MySQL type name. Columns typed date or datetime
 * are read with GetDateTime and timestamp columns with GetDateTimeOffset, and for those columns
 * the wrapping reader reports DateTime as the field type. Other columns return DBNull or the inner
 * reader's GetValue. Untyped reads (the indexers, GetValue, GetValues and enumeration) use these
 * accessors, while typed getters pass straight to the inner reader.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Data.DataSource.Common.Abstraction.Wrappers;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;
using GrapeCity.Enterprise.Data.DataSource.MySql.Internal;
using MySqlConnector;

namespace GrapeCity.Enterprise.Data.DataSource.MySql
{
    public class GcMySqlCommand : DbCommandWrap<MySqlConnection, MySqlCommand, MySqlParameter>
    {
        public GcMySqlCommand() : base() { }

        internal GcMySqlCommand(GcMySqlConnection connection) : base(connection)
        {
        }

        protected override bool NeedArrayParameterConversion => true;

        /// <summary>
        /// A new MySqlProviderInfo is created on each read of this property.
        /// </summary>
        protected override ProviderInfoBase ProviderInfo => new MySqlProviderInfo();


        protected override MySqlCommand CreateInnerCommand(MySqlConnection connection)
        {
            return connection.CreateCommand();
        }

        protected override MySqlParameter CreateInnerParameter(GCDbParameter genericParameter)
        {
            var mysqlParam = UnderlyingCommand.CreateParameter();
            // Every leading '@' is stripped before quoting, so "@id", "@@id" and "id" all reach
            // FuncQuoteParameter as "id". Only Item2 of the returned tuple becomes the parameter
            // name.
            mysqlParam.ParameterName = new MySqlProviderInfo().FuncQuoteParameter(genericParameter.ParameterName.TrimStart('@')).Item2;
            mysqlParam.Value = genericParameter.Value;
            return mysqlParam;
        }
        
        /// <summary>
        /// Every instance shares the single static converter built below, so the date mappings
        /// apply to all commands alike.
        /// </summary>
        protected override DbDataReader ConvertDbDataReader(DbDataReader innercommandDataReader)
        {
            return _dbDataReaderConverter(innercommandDataReader);
        }

        /// <summary>
        /// Returns a function that wraps a MySqlDataReader. When that function runs,
        /// funcFindMapping is asked once per column with the column's type name and returns either
        /// an accessor with the type to report, or null for the default. For columns (id INT,
        /// created DATETIME) with the mapping below, column 0 gets the default accessor and column
        /// 1 the date accessor, and overrideFieldType holds {1: DateTime}.
        /// </summary>
        public static Func<DbDataReader, DbDataReader> CreateDbDataReaderConverter(Func<string, (DataAccessor<MySqlDataReader>, Type)?> funcFindMapping)
        {
            return inputReader =>
            {
                var mysqlReader = inputReader as MySqlDataReader;
                // Any input that is not a MySqlDataReader, null included, ends in
                // InvalidOperationException.
                if (mysqlReader == null)
                    throw new InvalidOperationException("Internal error on DbDataReaderConverter.");
                int fieldCount = mysqlReader.FieldCount;
                var accessors = new DataAccessor<MySqlDataReader>[fieldCount];
                var overrideFieldType = new Dictionary<int, Type>();
                for (var i = 0; i < fieldCount; i++)
                {
                    var mapping = funcFindMapping(mysqlReader.GetDataTypeName(i));
                    if (mapping.HasValue)
                    {
                        accessors[i] = mapping.Value.Item1;
                        // Each ordinal is visited once, so Add never meets a duplicate key.
                        overrideFieldType.Add(i, mapping.Value.Item2);
                    }
                    else
                    {
                        // The fallback keeps DBNull for null columns and otherwise returns
                        // whatever the inner reader's GetValue gives.
                        accessors[i] = (r, ordinal) => r.IsDBNull(ordinal) ? DBNull.Value : r.GetValue(ordinal);
                    }
                }
                return new MySqlReaderWrap(mysqlReader, accessors, overrideFieldType);
            };
        }

        /// <summary>
        /// Typed as object so the conditionals below have a common type with the DateTime branch.
        /// </summary>
        private static object _null = DBNull.Value;

        private static Func<DbDataReader, DbDataReader> _dbDataReaderConverter = CreateDbDataReaderConverter(mysqlDataTypeName =>
        {
            // Type names are lower-cased first, so "DATETIME" and "datetime" match alike.
            switch (mysqlDataTypeName.ToLowerInvariant())
            {
                case "date":
                case "datetime":
                    return (new DataAccessor<MySqlDataReader>(
                        (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)),
                        typeof(DateTime));
                // Timestamp values are read as DateTimeOffset and only its DateTime part is kept,
                // so the offset is dropped; the reported type is still DateTime.
                case "timestamp":
                    return (new DataAccessor<MySqlDataReader>(
                        (r, i) => r.IsDBNull(i) ? _null : r.GetDateTimeOffset(i).DateTime),
                        typeof(DateTime));
                // Null sends the column to the default accessor.
                default:
                    return null;
            }
        });

        /// <summary>
        /// Forwards cursor and metadata calls to the MySqlDataReader, while routing untyped value
        /// reads through the per-column accessors.
        /// </summary>
        internal class MySqlReaderWrap : DbDataReader
        {
            private MySqlDataReader _innerReader;
            private DataAccessor<MySqlDataReader>[] _accessors;
            private readonly Dictionary<int, Type> _overrideFieldType;

            public MySqlReaderWrap(
                MySqlDataReader innerReader,
                DataAccessor<MySqlDataReader>[] accessors,
                Dictionary<int, Type> overrideFieldType)
            {
                _innerReader = innerReader;
                _accessors = accessors;
                // A null map is replaced by an empty one so GetFieldType can always call
                // TryGetValue.
                _overrideFieldType = overrideFieldType ?? new Dictionary<int, Type>();
            }

            public override DataTable GetSchemaTable() => _innerReader.GetSchemaTable();
            public override void Close() => _innerReader.Close();
            /// <summary>
            /// Disposal closes the inner reader before the base cleanup runs.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                _innerReader?.Close();
                base.Dispose(disposing);
            }

            public override System.IO.Stream GetStream(int ordinal) => _innerReader.GetStream(ordinal);

            public override object this[int ordinal] => _accessors[ordinal].Invoke(_innerReader, ordinal);

            /// <summary>
            /// The name is resolved by the inner reader's GetOrdinal, then read through the same
            /// accessor as the ordinal indexer.
            /// </summary>
            public override object this[string name] => _accessors[GetOrdinal(name)].Invoke(_innerReader, GetOrdinal(name));

            public override int Depth => _innerReader.Depth;

            public override int FieldCount => _innerReader.FieldCount;

            public override bool HasRows => _innerReader.HasRows;

            public override bool IsClosed => _innerReader.IsClosed;

            public override int RecordsAffected => _innerReader.RecordsAffected;

            public override bool GetBoolean(int ordinal) => _innerReader.GetBoolean(ordinal);

            public override byte GetByte(int ordinal) => _innerReader.GetByte(ordinal);

            public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
                => _innerReader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

            public override char GetChar(int ordinal) => _innerReader.GetChar(ordinal);

            public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
                => _innerReader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

            public override string GetDataTypeName(int ordinal) => _innerReader.GetDataTypeName(ordinal);

            /// <summary>
            /// Typed getters skip the accessors, so a timestamp column read here comes from the
            /// inner reader directly rather than through GetDateTimeOffset.
            /// </summary>
            public override DateTime GetDateTime(int ordinal) => _innerReader.GetDateTime(ordinal);

            public override decimal GetDecimal(int ordinal) => _innerReader.GetDecimal(ordinal);

            public override double GetDouble(int ordinal) => _innerReader.GetDouble(ordinal);

            /// <summary>
            /// Enumerates the field values of the current row only, as filled by GetValues, not
            /// successive rows.
            /// </summary>
            public override System.Collections.IEnumerator GetEnumerator()
            {
                var values = new object[FieldCount];
                GetValues(values);
                return values.GetEnumerator();
            }

            /// <summary>
            /// Mapped columns report the type paired with their accessor; all others report the
            /// inner reader's type.
            /// </summary>
            public override Type GetFieldType(int ordinal)
            {
                if (_overrideFieldType.TryGetValue(ordinal, out var type))
                    return type;
                return _innerReader.GetFieldType(ordinal);
            }

            public override float GetFloat(int ordinal) => _innerReader.GetFloat(ordinal);

            public override Guid GetGuid(int ordinal) => _innerReader.GetGuid(ordinal);

            public override short GetInt16(int ordinal) => _innerReader.GetInt16(ordinal);

            public override int GetInt32(int ordinal) => _innerReader.GetInt32(ordinal);

            public override long GetInt64(int ordinal) => _innerReader.GetInt64(ordinal);

            public override string GetName(int ordinal) => _innerReader.GetName(ordinal);

            public override int GetOrdinal(string name) => _innerReader.GetOrdinal(name);

            public override string GetString(int ordinal) => _innerReader.GetString(ordinal);

            public override object GetValue(int ordinal) => _accessors[ordinal].Invoke(_innerReader, ordinal);

            /// <summary>
            /// values must hold at least FieldCount entries; each is filled through GetValue, and
            /// the count is returned.
            /// </summary>
            public override int GetValues(object[] values)
            {
                int fieldCount = FieldCount;
                for (var i = 0; i < fieldCount; i++)
                    values[i] = GetValue(i);
                return fieldCount;
            }

            public override bool IsDBNull(int ordinal) => _innerReader.IsDBNull(ordinal);

            public override bool NextResult() => _innerReader.NextResult();

            public override bool Read() => _innerReader.Read();
        }
    }
}
