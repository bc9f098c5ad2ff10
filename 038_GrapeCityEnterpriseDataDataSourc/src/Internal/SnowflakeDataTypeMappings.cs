/*
 * Holds a fixed, case-insensitive table that maps Snowflake column type names to two things: the
 * CLR type a column should report, and a function that reads a cell from a SnowflakeDbDataReader.
 * The static constructor fills the table once, and afterwards it is only read, through
 * FindMapping. FindMapping returns the stored map, or a generic map returning the raw provider
 * value for any name not in the table. Each accessor checks IsDBNull first, so a null cell yields
 * DBNull.Value instead of a typed read.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Snowflake.Data.Client;
using GrapeCity.Data.DataSource.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.Snowflake.Internal
{
    internal class SnowflakeDataTypeMappings
    {
        private static readonly Dictionary<string, DbDataMap<SnowflakeDbDataReader>> _mappings;
        /// <summary>
        /// Typed as object so that each accessor's conditional has object as its result type. For
        /// example, in IsDBNull(i) ? _null : r.GetDouble(i), the double is boxed to match.
        /// </summary>
        private static readonly object _null = DBNull.Value;

        static SnowflakeDataTypeMappings()
        {
            _mappings = new List<DbDataMap<SnowflakeDbDataReader>>() {
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "FIXED", ClrType = typeof(decimal), Accessor = (r, i) => r.IsDBNull(i) ? _null : Convert.ToDecimal(r.GetValue(i)) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "REAL", ClrType = typeof(double), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "NUMBER", ClrType = typeof(decimal), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDecimal(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "DECIMAL", ClrType = typeof(decimal), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDecimal(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "NUMERIC", ClrType = typeof(decimal), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDecimal(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "INT", ClrType = typeof(int), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "INTEGER", ClrType = typeof(int), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "BIGINT", ClrType = typeof(long), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt64(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "SMALLINT", ClrType = typeof(short), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt16(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "FLOAT", ClrType = typeof(double), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "FLOAT4", ClrType = typeof(double), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "FLOAT8", ClrType = typeof(double), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "DOUBLE", ClrType = typeof(double), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "DOUBLE PRECISION", ClrType = typeof(double), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "VARCHAR", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "BINARY", ClrType = typeof(byte[]), Accessor = (r, i) => r.IsDBNull(i) ? _null : (byte[])r.GetValue(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "CHAR", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "CHARACTER", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "STRING", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "TEXT", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "VARBINARY", ClrType = typeof(byte[]), Accessor = (r, i) => r.IsDBNull(i) ? _null : (byte[])r.GetValue(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "BOOLEAN", ClrType = typeof(bool), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "DATE", ClrType = typeof(DateTime), Accessor = (r, i) => r.IsDBNull(i) ? _null : DateTime.SpecifyKind(r.GetDateTime(i), DateTimeKind.Unspecified) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "DATETIME", ClrType = typeof(DateTime), Accessor = (r, i) => r.IsDBNull(i) ? _null : DateTime.SpecifyKind(r.GetDateTime(i), DateTimeKind.Unspecified) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "TIME", ClrType = typeof(DateTime), Accessor = (r, i) => r.IsDBNull(i) ? _null : DateTime.SpecifyKind(r.GetDateTime(i), DateTimeKind.Unspecified) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "TIMESTAMP", ClrType = typeof(DateTime), Accessor = (r, i) => r.IsDBNull(i) ? _null : DateTime.SpecifyKind(r.GetDateTime(i), DateTimeKind.Unspecified) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "TIMESTAMP_LTZ", ClrType = typeof(DateTimeOffset), Accessor = (r, i) => r.IsDBNull(i) ? _null : (DateTimeOffset)r.GetValue(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "TIMESTAMP_NTZ", ClrType = typeof(DateTime), Accessor = (r, i) => r.IsDBNull(i) ? _null : DateTime.SpecifyKind(r.GetDateTime(i), DateTimeKind.Unspecified) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "TIMESTAMP_TZ", ClrType = typeof(DateTimeOffset), Accessor = (r, i) => r.IsDBNull(i) ? _null : (DateTimeOffset)r.GetValue(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "VARIANT", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "OBJECT", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "ARRAY", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            new DbDataMap<SnowflakeDbDataReader> { SqlType = "GEOGRAPHY", ClrType = typeof(string), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i) },
            }.ToDictionary(m => m.SqlType, StringComparer.InvariantCultureIgnoreCase);
        }

        public static DbDataMap<SnowflakeDbDataReader> FindMapping(string sqlDataType)
        {
            DbDataMap<SnowflakeDbDataReader> map;
            // A null sqlDataType makes TryGetValue throw ArgumentNullException instead of reaching
            // the fallback.
            if (_mappings.TryGetValue(sqlDataType, out map))
            {
                return map;
            }

            // An unknown name such as "VECTOR" gets a fresh map on each call, with ClrType object
            // and an accessor that returns GetValue unchanged. Its SqlType reads "OBJECT" like the
            // stored entry, but that stored entry's ClrType is string.
            return new DbDataMap<SnowflakeDbDataReader> { SqlType = "OBJECT", ClrType = typeof(object), Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i) };
        }

    }
}
