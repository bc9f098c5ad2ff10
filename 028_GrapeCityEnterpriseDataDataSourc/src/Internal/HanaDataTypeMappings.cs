/*
 * Maps HANA SQL type names to a CLR type and a typed accessor that reads one column of a
 * HanaDataReader. The static constructor builds every accessor and a case-insensitive dictionary
 * once per process. FindMapping looks names up in that dictionary and falls back to a generic
 * object mapping for names it does not know. Every accessor returns DBNull.Value for a null column
 * instead of calling the typed getter.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction;
using Sap.Data.Hana;

namespace GrapeCity.Enterprise.Data.DataSource.Hana.Internal
{
    internal class HanaDataTypeMappings
    {
        /// <summary>
        /// Keyed by SQL type name with InvariantCultureIgnoreCase, so "nvarchar" and "NVARCHAR"
        /// find the same entry.
        /// </summary>
        private static Dictionary<string, DbDataMap<HanaDataReader>> _mappings;

        /// <summary>
        /// Set to DBNull.Value; every accessor returns it for a null column.
        /// </summary>
        private static object _null;

        private static DataAccessor<HanaDataReader> _byteReader;

        private static DataAccessor<HanaDataReader> _int16Reader;

        private static DataAccessor<HanaDataReader> _int32Reader;

        private static DataAccessor<HanaDataReader> _int64Reader;

        private static DataAccessor<HanaDataReader> _decimalReader;

        private static DataAccessor<HanaDataReader> _floatReader;

        private static DataAccessor<HanaDataReader> _doubleReader;

        private static DataAccessor<HanaDataReader> _booleanReader;

        private static DataAccessor<HanaDataReader> _stringReader;

        private static DataAccessor<HanaDataReader> _timeSpanReader;

        private static DataAccessor<HanaDataReader> _dateTimeReader;

        private static DataAccessor<HanaDataReader> _bytesReader;


        /// <summary>
        /// Runs before the type is first used. The accessors are assigned before the list that
        /// references them is built, because each list entry captures whatever delegate its field
        /// holds at that moment.
        /// </summary>
        static HanaDataTypeMappings()
        {
            _null = System.DBNull.Value;
            // Each accessor checks IsDBNull first, so a null column yields _null and the typed
            // getter is called only for non-null values.
            _byteReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetByte(index);

            _int16Reader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt16(index);

            _int32Reader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt32(index);

            _int64Reader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt64(index);

            // HANA decimals are read as HanaDecimal and converted with ToDecimal, so DECIMAL and
            // SMALLDECIMAL both come back as System.Decimal.
            _decimalReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetHanaDecimal(index).ToDecimal();

            _floatReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetFloat(index);

            _doubleReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDouble(index);

            _booleanReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetBoolean(index);

            _stringReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetString(index);

            _timeSpanReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetTimeSpan(index);

            _dateTimeReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDateTime(index);

            // Binary columns use GetValue rather than a typed getter, so the value is whatever
            // object the reader returns for that column.
            _bytesReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetValue(index);

            // Several SQL names share one accessor. FLOAT maps to double like DOUBLE, while REAL
            // maps to float. DATE, SECONDDATE and TIMESTAMP all read as DateTime, and the
            // character, text and CLOB types all read as string. A repeated SqlType, even one that
            // differs only in case, would make ToDictionary throw inside the static constructor,
            // and the type would then be unusable.
            _mappings = new List<DbDataMap<HanaDataReader>>()
            {
                  new DbDataMap<HanaDataReader>{SqlType = "TINYINT", ClrType = typeof(byte), Accessor = _byteReader},
                  new DbDataMap<HanaDataReader>{SqlType = "SMALLINT", ClrType = typeof(short), Accessor = _int16Reader},
                  new DbDataMap<HanaDataReader>{SqlType = "INTEGER", ClrType = typeof(int), Accessor = _int32Reader},
                  new DbDataMap<HanaDataReader>{SqlType = "BIGINT", ClrType = typeof(long), Accessor = _int64Reader},
                  new DbDataMap<HanaDataReader>{SqlType = "DECIMAL", ClrType = typeof(decimal), Accessor = _decimalReader},
                  new DbDataMap<HanaDataReader>{SqlType = "SMALLDECIMAL", ClrType = typeof(decimal), Accessor = _decimalReader},
                  new DbDataMap<HanaDataReader>{SqlType = "REAL", ClrType = typeof(float), Accessor = _floatReader},
                  new DbDataMap<HanaDataReader>{SqlType = "DOUBLE", ClrType = typeof(double), Accessor = _doubleReader},
                  new DbDataMap<HanaDataReader>{SqlType = "FLOAT", ClrType = typeof(double), Accessor = _doubleReader},
                  new DbDataMap<HanaDataReader>{SqlType = "DATE", ClrType = typeof(System.DateTime), Accessor = _dateTimeReader},
                  new DbDataMap<HanaDataReader>{SqlType = "TIME", ClrType = typeof(System.TimeSpan), Accessor = _timeSpanReader},
                  new DbDataMap<HanaDataReader>{SqlType = "SECONDDATE", ClrType = typeof(System.DateTime), Accessor = _dateTimeReader},
                  new DbDataMap<HanaDataReader>{SqlType = "TIMESTAMP", ClrType = typeof(System.DateTime), Accessor = _dateTimeReader},
                  new DbDataMap<HanaDataReader>{SqlType = "VARCHAR", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "NVARCHAR", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "ALPHANUM", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "SHORTTEXT", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "VARBINARY", ClrType = typeof(byte[]), Accessor = _bytesReader},
                  new DbDataMap<HanaDataReader>{SqlType = "BOOLEAN", ClrType = typeof(bool), Accessor = _booleanReader},
                  new DbDataMap<HanaDataReader>{SqlType = "BLOB", ClrType = typeof(byte[]), Accessor = _bytesReader},
                  new DbDataMap<HanaDataReader>{SqlType = "CLOB", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "NCLOB", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "TEXT", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "BINTEXT", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "CHAR", ClrType = typeof(string), Accessor = _stringReader},
                  new DbDataMap<HanaDataReader>{SqlType = "NCHAR", ClrType = typeof(string), Accessor = _stringReader },
            }.ToDictionary(m => m.SqlType, System.StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the shared entry for a known name. For any other name, it builds a new mapping
        /// on each call with SqlType "object", CLR type object and an accessor that uses GetValue.
        /// A null name makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static DbDataMap<HanaDataReader> FindMapping(string sqlDataType)
        {
            DbDataMap<HanaDataReader> result;
            if (_mappings.TryGetValue(sqlDataType, out result))
                return result;
            return new DbDataMap<HanaDataReader>()
            {
                SqlType = "object",
                ClrType = typeof(object),
                Accessor = (HanaDataReader r, int i) => (r.IsDBNull(i) ? _null : r.GetValue(i)),
            };
        }

    }
}
