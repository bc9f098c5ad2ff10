/*
 * Maps SQL Server column type names to a CLR type and an accessor that reads one column of a
 * SqlDataReader as an object. The static constructor builds a case-insensitive lookup once, and
 * FindMapping normalizes a type name and looks it up, falling back to a generic object mapping.
 * Every accessor returns DBNull.Value for SQL NULL, so callers get one null marker whatever the
 * column type.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using GrapeCity.Data.DataSource.Common.Abstraction;
using System.Data.SqlTypes;
using Microsoft.Data.SqlClient;
using System.Numerics;

namespace GrapeCity.Enterprise.Data.DataSource.SqlServer.Internal
{
    internal static class SqlServerDataTypeMappings
    {
        /// <summary>
        /// Keyed by SqlType, ignoring case; filled in the static constructor and read by
        /// FindMapping.
        /// </summary>
        private static Dictionary<string, DbDataMap<SqlDataReader>> _mappings;
        /// <summary>
        /// Shared boxed DBNull that the accessors return for SQL NULL instead of a C# null.
        /// </summary>
        private static object _null = DBNull.Value;

        /// <summary>
        /// Detects NULL through SqlBinary.IsNull rather than IsDBNull; a non-null value comes back
        /// as its byte array. Binary, image, rowversion, timestamp, varbinary, filestream and the
        /// spatial and hierarchyid types all use this reader.
        /// </summary>
        private static DataAccessor<SqlDataReader> _bytesReader = (reader, index) =>
        {
            var s = reader.GetSqlBinary(index);
            if (!s.IsNull)
                return s.Value;

            return _null;
        };


        /// <summary>
        /// SqlXml.Value yields the XML as a string, which matches the string ClrType given to the
        /// xml entry.
        /// </summary>
        private static DataAccessor<SqlDataReader> _xmlReader = (reader, index) =>
         {
             var s = reader.GetSqlXml(index);
             if (!s.IsNull)
                 return s.Value;

             return _null;
         };

        /// <summary>
        /// The typed getters of SqlDataReader throw on a NULL column, so each of these readers
        /// checks IsDBNull first and returns _null instead; the value read is boxed into the object
        /// result.
        /// </summary>
        private static DataAccessor<SqlDataReader> _int16Reader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt16(index);
        private static DataAccessor<SqlDataReader> _int32Reader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt32(index);
        private static DataAccessor<SqlDataReader> _int64Reader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt64(index);
        private static DataAccessor<SqlDataReader> _booleanReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetBoolean(index);
        private static DataAccessor<SqlDataReader> _stringReader = (reader, index) => { if (!reader.IsDBNull(index)) return reader.GetString(index); return _null; };
        private static DataAccessor<SqlDataReader> _timeSpanReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetTimeSpan(index);
        private static DataAccessor<SqlDataReader> _dateTimeReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDateTime(index);
        private static DataAccessor<SqlDataReader> _dateTimeOffsetReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDateTimeOffset(index);
        private static DataAccessor<SqlDataReader> _decimalReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDecimal(index);
        private static DataAccessor<SqlDataReader> _doubleReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDouble(index);
        private static DataAccessor<SqlDataReader> _floatReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetFloat(index);
        private static DataAccessor<SqlDataReader> _byteReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetByte(index);
        private static DataAccessor<SqlDataReader> _guidReader = (reader, index) => reader.IsDBNull(index) ? _null : reader.GetGuid(index);
        /// <summary>
        /// No null check here because GetValue already returns DBNull.Value for a NULL column; used
        /// for sql_variant, whose value type varies from row to row.
        /// </summary>
        private static DataAccessor<SqlDataReader> _objectReader = (reader, index) => reader.GetValue(index);

        /// <summary>
        /// ToDictionary throws on a duplicate key, so each SqlType in the list must be unique
        /// ignoring case; a repeated name would make the type fail to initialize on first use.
        /// </summary>
        static SqlServerDataTypeMappings()
        {         
            _mappings = new List<DbDataMap<SqlDataReader>>
            {
                new DbDataMap<SqlDataReader>
                {
                    // Several SQL types share one accessor and CLR type: date, datetime, datetime2
                    // and smalldatetime all read through GetDateTime, and decimal, numeric, money
                    // and smallmoney all read through GetDecimal.
                    SqlType="bigint",
                    ClrType=typeof(long),
                    Accessor=_int64Reader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="binary",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="bit",
                    ClrType=typeof(bool),
                    Accessor=_booleanReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="char",
                    ClrType=typeof(string),
                    Accessor=_stringReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="date",
                    ClrType=typeof(DateTime),
                    Accessor=_dateTimeReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="time",
                    ClrType=typeof(TimeSpan),
                    Accessor=_timeSpanReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="datetime",
                    ClrType=typeof(DateTime),
                    Accessor=_dateTimeReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="datetime2",
                    ClrType=typeof(DateTime),
                    Accessor=_dateTimeReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="datetimeoffset",
                    ClrType=typeof(DateTimeOffset),
                    Accessor=_dateTimeOffsetReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="decimal",
                    ClrType=typeof(decimal),
                    Accessor=_decimalReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="filestream",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="float",
                    ClrType=typeof(double),
                    Accessor=_doubleReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="image",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="int",
                    ClrType=typeof(int),
                    Accessor=_int32Reader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="money",
                    ClrType=typeof(decimal),
                    Accessor=_decimalReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="nchar",
                    ClrType=typeof(string),
                    Accessor=_stringReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="ntext",
                    ClrType=typeof(string),
                    Accessor=_stringReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="numeric",
                    ClrType=typeof(decimal),
                    Accessor=_decimalReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="nvarchar",
                    ClrType=typeof(string),
                    Accessor=_stringReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="real",
                    ClrType=typeof(float),
                    Accessor=_floatReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="rowversion",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="smalldatetime",
                    ClrType=typeof(DateTime),
                    Accessor=_dateTimeReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="smallint",
                    ClrType=typeof(short),
                    Accessor=_int16Reader,
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="smallmoney",
                    ClrType=typeof(decimal),
                    Accessor=_decimalReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="sql_variant",
                    ClrType=typeof(object),
                    Accessor=_objectReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="text",
                    ClrType=typeof(string),
                    Accessor=_stringReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="timestamp",
                    ClrType=typeof(byte[]),
                    Accessor=(r,i)=>_bytesReader(r,i),
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="tinyint",
                    ClrType=typeof(byte),
                    Accessor=_byteReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="uniqueidentifier",
                    ClrType=typeof(Guid),
                    Accessor=_guidReader
                },
                new DbDataMap<SqlDataReader>
                {
                    SqlType="varbinary",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="varchar",
                    ClrType=typeof(string),
                    Accessor=_stringReader
                },

                new DbDataMap<SqlDataReader>
                {
                    SqlType="xml",
                    ClrType=typeof(string),
                    Accessor=_xmlReader
                },
                new DbDataMap<SqlDataReader>
                {
                    SqlType="geography",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },
                new DbDataMap<SqlDataReader>
                {
                    SqlType="geometry",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },
                new DbDataMap<SqlDataReader>
                {
                    SqlType="hierarchyid",
                    ClrType=typeof(byte[]),
                    Accessor=_bytesReader
                },
            }
            .ToDictionary(m => m.SqlType, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Null input throws at ToLower. Splitting on '.' keeps only the last segment, so
        /// "sys.NVARCHAR" becomes "nvarchar" and matches. A name with a length such as
        /// "nvarchar(50)" is kept whole, is not a key, and falls back to the object mapping.
        /// </summary>
        public static DbDataMap<SqlDataReader> FindMapping(string sqlDataType)
        {
            var type = sqlDataType.ToLower().Split('.').LastOrDefault();
            DbDataMap<SqlDataReader> result;
            // Split always returns at least one element, so type is never null here; an empty name
            // becomes "" and simply misses the lookup.
            if (!_mappings.TryGetValue(type, out result))
            {
                // The fallback is built fresh on each miss. Its accessor checks IsDBNull before
                // calling GetValue, so a NULL still comes back as the shared DBNull marker.
                return new DbDataMap<SqlDataReader>
                {
                    SqlType = "object",
                    ClrType = typeof(object),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : _objectReader(r, i)
                };
            }

            return result;
        }
    }
}
