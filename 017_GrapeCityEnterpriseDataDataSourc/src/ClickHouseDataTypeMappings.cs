/*
 * Maps ClickHouse column type names to a CLR type plus an accessor delegate that reads one column
 * value from a ClickHouseDataReader. Each accessor is a static lambda that returns DBNull.Value
 * for a null cell and otherwise calls one typed getter on the reader. The accessors are put into a
 * single case-insensitive table keyed by type name. FindMapping normalizes the incoming name and
 * tries an exact table lookup first. If that fails, it tries prefix rules for parameterized types
 * such as FixedString(n), DateTime64(p), LowCardinality(T), Array(T), Enum and Decimal(p, s), and
 * finally falls back to a generic object mapping.
 */
using ClickHouse.Client.ADO.Readers;
using GrapeCity.Data.DataSource.Common.Abstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using IPAddress = System.Net.IPAddress;

namespace GrapeCity.Enterprise.Data.DataSource.ClickHouse
{
    /// <summary>
    /// Provides methods to map ClickHouse data types to CLR data types.
    /// </summary>
    internal static class ClickHouseDataTypeMappings
    {
        /// <summary>
        /// Typed as object rather than DBNull so that in each accessor's conditional the DBNull
        /// branch and the typed branch (short, int, DateTime and so on) share the result type
        /// object. With a DBNull-typed field those conditionals would not compile.
        /// </summary>
        private static readonly object _null = DBNull.Value;

        /// <summary>
        /// Each accessor checks IsDBNull before calling a typed getter, because the typed getters
        /// cannot return a null cell. Every accessor below follows the same pattern, so a reader
        /// can call any of them on any row without checking for null first.
        /// </summary>
        private static readonly DataAccessor<ClickHouseDataReader> _int16Reader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt16(index);

        private static readonly DataAccessor<ClickHouseDataReader> _uint16Reader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetUInt16(index);

        private static readonly DataAccessor<ClickHouseDataReader> _int32Reader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt32(index);

        private static readonly DataAccessor<ClickHouseDataReader> _uint32Reader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetUInt32(index);

        private static readonly DataAccessor<ClickHouseDataReader> _int64Reader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetInt64(index);

        private static readonly DataAccessor<ClickHouseDataReader> _uint64Reader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetUInt64(index);

        private static readonly DataAccessor<ClickHouseDataReader> _booleanReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetBoolean(index);

        private static readonly DataAccessor<ClickHouseDataReader> _stringReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetString(index);

        /// <summary>
        /// Date values get DateTimeKind.Unspecified, so whatever kind the reader attached is
        /// dropped and a date carries no time-zone meaning. The datetime accessor below returns
        /// GetDateTime unchanged and keeps its kind.
        /// </summary>
        private static readonly DataAccessor<ClickHouseDataReader> _dateReader =
            (reader, index) => reader.IsDBNull(index) ? _null : DateTime.SpecifyKind(reader.GetDateTime(index), DateTimeKind.Unspecified);

        private static readonly DataAccessor<ClickHouseDataReader> _dateTimeReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDateTime(index);

        private static readonly DataAccessor<ClickHouseDataReader> _decimalReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDecimal(index);

        private static readonly DataAccessor<ClickHouseDataReader> _doubleReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetDouble(index);

        private static readonly DataAccessor<ClickHouseDataReader> _floatReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetFloat(index);

        private static readonly DataAccessor<ClickHouseDataReader> _byteReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetByte(index);

        /// <summary>
        /// The value is read with GetValue and cast to sbyte, which is an unboxing conversion. It
        /// succeeds only when the boxed value is exactly an sbyte; any other boxed type throws
        /// InvalidCastException.
        /// </summary>
        private static readonly DataAccessor<ClickHouseDataReader> _sbyteReader =
            (reader, index) => reader.IsDBNull(index) ? _null : (sbyte)reader.GetValue(index);

        private static readonly DataAccessor<ClickHouseDataReader> _guidReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetGuid(index);

        private static readonly DataAccessor<ClickHouseDataReader> _objectReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetValue(index);

        /// <summary>
        /// GetIPAddress is specific to ClickHouseDataReader, not part of DbDataReader. The IPv4 and
        /// IPv6 entries share this accessor and both report System.Net.IPAddress.
        /// </summary>
        private static readonly DataAccessor<ClickHouseDataReader> _ipReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetIPAddress(index);

        /// <summary>
        /// The whole column value comes back as one System.Array, whatever the element type. The
        /// mapping table reports the CLR type as Array for the same reason.
        /// </summary>
        private static readonly DataAccessor<ClickHouseDataReader> _arrayReader =
            (reader, index) => reader.IsDBNull(index) ? _null : reader.GetFieldValue<Array>(index);

        /// <summary>
        /// A non-null cell yields a fixed placeholder string instead of its real value, while null
        /// cells still yield DBNull. Only the "unsupport decimal type" entry uses this accessor,
        /// and FindSpecialMapping selects that entry.
        /// </summary>
        private static readonly DataAccessor<ClickHouseDataReader> _unsupportTypeReader =
            (reader, index) => reader.IsDBNull(index) ? _null : "[Unsupport-typed Data]";

        /// <summary>
        /// Keys are built with InvariantCultureIgnoreCase, so lookups ignore case. ToDictionary
        /// throws on a duplicate key, and two names that differ only in case also count as
        /// duplicates. That exception would surface during type initialization, on the first use of
        /// this class. The key strings "fixedstring", "datetime", "array", "string" and "unsupport
        /// decimal type" are also looked up by name in FindSpecialMapping. Renaming one of them
        /// makes that prefix rule fall through silently.
        /// </summary>
        private static readonly Dictionary<string, DbDataMap<ClickHouseDataReader>> _mappings = new List<DbDataMap<ClickHouseDataReader>>()
        {
            new() { SqlType = "int8",                                                   ClrType = typeof(sbyte),                           Accessor = _sbyteReader },
            new() { SqlType = "tinyint signed",                                         ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "int1 signed",                                            ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "int1",                                                   ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "tinyint",                                                ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "byte",                                                   ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "uint8",                                                  ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "int1 unsigned",                                          ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "tinyint unsigned",                                       ClrType = typeof(byte),                            Accessor = _byteReader },
            new() { SqlType = "int16",                                                  ClrType = typeof(short),                           Accessor = _int16Reader },
            new() { SqlType = "smallint",                                               ClrType = typeof(short),                           Accessor = _int16Reader },
            new() { SqlType = "smallint signed",                                        ClrType = typeof(short),                           Accessor = _int16Reader },
            new() { SqlType = "uint16",                                                 ClrType = typeof(ushort),                          Accessor = _uint16Reader },
            new() { SqlType = "smallint unsigned",                                      ClrType = typeof(ushort),                          Accessor = _uint16Reader },
            new() { SqlType = "int32",                                                  ClrType = typeof(int),                             Accessor = _int32Reader },
            new() { SqlType = "integer signed",                                         ClrType = typeof(int),                             Accessor = _int32Reader },
            new() { SqlType = "int signed",                                             ClrType = typeof(int),                             Accessor = _int32Reader },
            new() { SqlType = "mediumint",                                              ClrType = typeof(int),                             Accessor = _int32Reader },
            new() { SqlType = "integer",                                                ClrType = typeof(int),                             Accessor = _int32Reader },
            new() { SqlType = "int",                                                    ClrType = typeof(int),                             Accessor = _int32Reader },
            new() { SqlType = "mediumint signed",                                       ClrType = typeof(int),                             Accessor = _int32Reader },
            new() { SqlType = "uint32",                                                 ClrType = typeof(uint),                            Accessor = _uint32Reader },
            new() { SqlType = "integer unsigned",                                       ClrType = typeof(uint),                            Accessor = _uint32Reader },
            new() { SqlType = "int unsigned",                                           ClrType = typeof(uint),                            Accessor = _uint32Reader },
            new() { SqlType = "mediumint unsigned",                                     ClrType = typeof(uint),                            Accessor = _uint32Reader },
            new() { SqlType = "int64",                                                  ClrType = typeof(long),                            Accessor = _int64Reader },
            new() { SqlType = "bigint signed",                                          ClrType = typeof(long),                            Accessor = _int64Reader },
            new() { SqlType = "bigint",                                                 ClrType = typeof(long),                            Accessor = _int64Reader },
            new() { SqlType = "uint64",                                                 ClrType = typeof(ulong),                           Accessor = _uint64Reader },
            new() { SqlType = "bigint unsigned",                                        ClrType = typeof(ulong),                           Accessor = _uint64Reader },
            new() { SqlType = "int128",                                                 ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "int256",                                                 ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "uint256",                                                ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "decimal",                                                ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "fixed",                                                  ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "numeric",                                                ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "dec",                                                    ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "decimal32",                                              ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "decimal64",                                              ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "decimal128",                                             ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "decimal256",                                             ClrType = typeof(decimal),                         Accessor = _decimalReader },
            new() { SqlType = "bool",                                                   ClrType = typeof(bool),                            Accessor = _booleanReader },
            new() { SqlType = "boolean",                                                ClrType = typeof(bool),                            Accessor = _booleanReader },
            new() { SqlType = "float32",                                                ClrType = typeof(float),                           Accessor = _floatReader },
            new() { SqlType = "single",                                                 ClrType = typeof(float),                           Accessor = _floatReader },
            new() { SqlType = "float",                                                  ClrType = typeof(float),                           Accessor = _floatReader },
            new() { SqlType = "real",                                                   ClrType = typeof(float),                           Accessor = _floatReader },
            new() { SqlType = "float64",                                                ClrType = typeof(double),                          Accessor = _doubleReader },
            new() { SqlType = "double precision",                                       ClrType = typeof(double),                          Accessor = _doubleReader },
            new() { SqlType = "double",                                                 ClrType = typeof(double),                          Accessor = _doubleReader },
            new() { SqlType = "string",                                                 ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "national char varying",                                  ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "binary varying",                                         ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "nchar large object",                                     ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "national character varying",                             ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "national character large object",                        ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "national character",                                     ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "national char",                                          ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "character varying",                                      ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "longblob",                                               ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "mediumtext",                                             ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "text",                                                   ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "tinyblob",                                               ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "varchar2",                                               ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "character large object",                                 ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "longtext",                                               ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "nvarchar",                                               ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "varchar",                                                ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "char varying",                                           ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "mediumblob",                                             ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "nchar",                                                  ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "char",                                                   ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "tinytext",                                               ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "clob",                                                   ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "nchar varying",                                          ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "binary large object",                                    ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "bytea",                                                  ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "char large object",                                      ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "character",                                              ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "blob",                                                   ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "fixedstring",                                            ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "binary",                                                 ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "ipv4",                                                   ClrType = typeof(IPAddress),                       Accessor = _ipReader },
            new() { SqlType = "inet4",                                                  ClrType = typeof(IPAddress),                       Accessor = _ipReader },
            new() { SqlType = "ipv6",                                                   ClrType = typeof(IPAddress),                       Accessor = _ipReader },
            new() { SqlType = "inet6",                                                  ClrType = typeof(IPAddress),                       Accessor = _ipReader },
            new() { SqlType = "uuid",                                                   ClrType = typeof(Guid),                            Accessor = _guidReader },
            new() { SqlType = "date",                                                   ClrType = typeof(DateTime),                        Accessor = _dateReader },
            new() { SqlType = "datetime",                                               ClrType = typeof(DateTime),                        Accessor = _dateTimeReader },
            new() { SqlType = "timestamp",                                              ClrType = typeof(DateTime),                        Accessor = _dateTimeReader },
            new() { SqlType = "datetime64",                                             ClrType = typeof(DateTime),                        Accessor = _dateTimeReader },
            new() { SqlType = "multipolygon",                                           ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "point",                                                  ClrType = typeof(string),                          Accessor = _stringReader },
            new() { SqlType = "array",                                                  ClrType = typeof(Array),                           Accessor = _arrayReader },
            new() { SqlType = "unsupport decimal type",                                 ClrType = typeof(object),                          Accessor = _unsupportTypeReader },
        }.ToDictionary(m => m.SqlType, StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Finds the CLR data type mapping for the specified SQL data type.
        /// </summary>
        /// <param name="sqlDataType">The SQL data type.</param>
        /// <returns>The CLR data type mapping.</returns>
        public static DbDataMap<ClickHouseDataReader> FindMapping(string sqlDataType)
        {
            // The name is lowercased and only the text after the last '.' is kept, so "a.b.Int32"
            // becomes "int32". Split always returns at least one element, so LastOrDefault does
            // not yield null here. A null sqlDataType throws on ToLower before any lookup.
            var revisedSqlDataType = sqlDataType.ToLower().Split('.').LastOrDefault();
            // The exact lookup runs before the prefix rules. That way "decimal32", "decimal",
            // "datetime" and "datetime64" resolve to their own entries. Otherwise the "decimal"
            // prefix rule would send "decimal32" to the placeholder mapping.
            if (_mappings.TryGetValue(revisedSqlDataType, out var m)) return m;

            // Only names with no exact table entry reach the prefix rules. Examples are
            // parameterized forms such as "fixedstring(16)" or "lowcardinality(string)".
            var special = FindSpecialMapping(revisedSqlDataType);
            if (special != null) return special;

            // If neither the table nor the prefix rules match, a new map is built on each call. It
            // reports object and returns whatever GetValue produces. For example,
            // "nullable(int32)" and "date32" match no key and no prefix, so they end up here.
            return new DbDataMap<ClickHouseDataReader>()
            {
                SqlType = "object",
                ClrType = typeof(object),
                Accessor = ((r, i) => r.IsDBNull(i) ? _null : _objectReader(r, i))
            };
        }

        /// <summary>
        /// The rules are checked in order and the first match wins, so the order of the if
        /// statements matters. Each rule returns an existing table entry, not a new map. A null
        /// return tells FindMapping to use its generic object fallback.
        /// </summary>
        private static DbDataMap<ClickHouseDataReader> FindSpecialMapping(string revisedSqlDataType)
        {
            // For example, "fixedstring(16)" starts with "fixedstring" and gets the plain string
            // entry. The declared length is not kept in the returned mapping.
            if (revisedSqlDataType.StartsWith("fixedstring") && _mappings.TryGetValue("fixedstring", out var fsm)) return fsm;
            // For example, "datetime64(3)" and "datetime('utc')" start with "datetime" and both
            // get the "datetime" entry. Precision and time-zone arguments are ignored, and the
            // value is read through GetDateTime.
            if (revisedSqlDataType.StartsWith("datetime") && _mappings.TryGetValue("datetime", out var dtm)) return dtm;
            // The LowCardinality wrapper is unwrapped to reach its inner type name. If that inner
            // name is not an exact table key, control falls through to the remaining prefix
            // checks. None of them can match a name starting with "lowcardinality", so the result
            // is null.
            if (revisedSqlDataType.StartsWith("lowcardinality"))
            {
                // Splitting on '(' and taking the last piece keeps only the innermost argument.
                // "lowcardinality(string)" becomes "string)", and trimming gives "string".
                // "lowcardinality(nullable(string))" becomes "string))", and TrimEnd removes every
                // trailing ')' to give "string" again. Arguments with their own parentheses, such
                // as "lowcardinality(fixedstring(8))", give "8" after trimming, which is not a
                // key.
                var typename = revisedSqlDataType.Split('(').Last()?.TrimEnd(')');
                if (_mappings.TryGetValue(typename, out var lowcardinality))
                    return lowcardinality;
            }
            // For example, "array(int32)" gets the single array entry whatever the element type.
            // The accessor then returns the value as System.Array.
            if (revisedSqlDataType.StartsWith("array") && _mappings.TryGetValue("array", out var arraym)) return arraym;
            // For example, "enum8('a' = 1, 'b' = 2)" starts with "enum" and is mapped to the
            // string entry, so enum cells are read through GetString.
            if (revisedSqlDataType.StartsWith("enum") && _mappings.TryGetValue("string", out var em)) return em;
            // Only decimal names that missed the exact lookup reach this rule. For example,
            // "decimal(18, 2)" is not a key, so it gets the placeholder entry, and non-null cells
            // come back as text instead of a number. Bare "decimal" and "decimal32" through
            // "decimal256" never get here, because the exact lookup in FindMapping catches them
            // first.
            if (revisedSqlDataType.StartsWith("decimal") && _mappings.TryGetValue("unsupport decimal type", out var dec)) return dec;
            // Null means no prefix rule applied, and FindMapping then builds its generic object
            // mapping.
            return null;
        }

    }
}
