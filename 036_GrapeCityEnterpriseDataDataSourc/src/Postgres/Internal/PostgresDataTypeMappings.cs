/*
 * Maps PostgreSQL type names, as reported for result columns, to a CLR type and an accessor
 * delegate that reads one column from an NpgsqlDataReader and returns DBNull.Value for SQL NULL.
 * The static constructor fills a case-insensitive dictionary of exact names and an ordered list of
 * regex-backed entries for names that carry a length or precision, such as "numeric(10, 2)".
 * FindMapping(string) tries the dictionary, then the regexes in insertion order, then builds a
 * generic object mapping. FindMapping(UDTCategory) serves user-defined types from a fixed
 * per-category table. All state is static and built once before first use, so callers need no
 * setup call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using GrapeCity.Data.DataSource.Common.Abstraction;
using Npgsql;
using NpgsqlTypes;

namespace GrapeCity.Enterprise.Data.DataSource.Postgres.Internal
{
    /// <summary>
    /// Static lookup holder; it is never instantiated, and every lookup goes through the two
    /// FindMapping overloads.
    /// </summary>
    internal class PostgresDataTypeMappings
    {
        /// <summary>
        /// Exact-name table filled by the static constructor, keyed by SqlType with a
        /// case-insensitive comparer, so "INTEGER" and "integer" find the same entry.
        /// </summary>
        static Dictionary<string, DbDataMap<NpgsqlDataReader>>? _mappings;
        /// <summary>
        /// The one boxed DBNull.Value that every null-checking accessor returns for SQL NULL, so
        /// callers see DBNull rather than a CLR null or a default value.
        /// </summary>
        static object _null = DBNull.Value;
        /// <summary>
        /// Fallback entries tried in insertion order when the exact table misses; each carries an
        /// AlternativePattern regex instead of relying on a fixed SqlType key.
        /// </summary>
        static List<DbDataMap<NpgsqlDataReader>>? _fuzzyMatchList;

        /// <summary>
        /// Reads a column through GetStream and copies it fully into memory, so the whole value
        /// must fit in one byte array; a 3-byte bytea value yields a 3-element byte[].
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _streamReader = (reader, index) =>
        {
            using Stream stream = reader.GetStream(index);
            using MemoryStream ms = new MemoryStream();
            // CopyTo pulls the stream to its end into the MemoryStream before the array is taken.
            stream.CopyTo(ms);
            // ToArray makes its array before the using declarations dispose both streams at the
            // end of the lambda, so the returned bytes outlive them.
            return ms.ToArray();
        };
        /// <summary>
        /// Typed reader with no null check of its own; it must only be given columns already known
        /// to be non-NULL.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _int32Reader = (reader, index) =>
        {
            return reader.GetInt32(index);
        };
        /// <summary>
        /// Typed string reader without a null check; the null-aware string accessors in the table
        /// call GetString directly instead.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _stringReader = (reader, index) =>
        {
            return reader.GetString(index);
        };
        /// <summary>
        /// Date/time reader without a null check; the null test is left to whoever wraps it.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _dateTimeReader = (reader, index) =>
        {
            return reader.GetDateTime(index); 
        };
        /// <summary>
        /// Decimal reader without a null check, so it expects a non-NULL column.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _decimalReader = (reader, index) =>
        {
            return reader.GetDecimal(index);
        };
        /// <summary>
        /// Single-precision reader without a null check, so it expects a non-NULL column.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _floatReader = (reader, index) =>
        {
            return reader.GetFloat(index);
        };
        /// <summary>
        /// Backs the default mapping from FindMapping(string), which does the null test before
        /// calling it.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _objectReader = (reader, index) =>
        {
            // A column whose reported type name is exactly ".<unknown>" is not read at all and
            // gets a fixed placeholder string instead.
            if (reader.GetDataTypeName(index) == ".<unknown>")
            {
                return "[Binary Data]";
            }
            // Any other type name gets whatever boxed value GetValue returns for that column.
            return reader.GetValue(index);
        };
        /// <summary>
        /// Used directly as an Accessor with no wrapper, so it does its own null test; the column's
        /// content is never read.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _unknownTypeReader = (reader, index) =>
        {
            if (reader.IsDBNull(index))
            {
                // NULL still comes back as the shared DBNull value, so these columns stay
                // distinguishable from non-NULL ones.
                return _null;
            }
            // Every non-NULL value becomes the same placeholder text, whatever ClrType the mapping
            // lists.
            return "[Unknown-typed Data]";
        };
        /// <summary>
        /// These readers take the column index as "indexer" and have no null checks; the UDT maps
        /// below add the null test around them.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _timeSpanReader = (reader, indexer) => reader.GetTimeSpan(indexer);
        static DataAccessor<NpgsqlDataReader> _timestampReader = (reader, indexer) => reader.GetDateTime(indexer);
        static DataAccessor<NpgsqlDataReader> _udtCompositeReader = (reader, indexer) => reader.GetValue(indexer);
        /// <summary>
        /// Enum-category user-defined types are read back as their text label through
        /// GetFieldValue&lt;string&gt;.
        /// </summary>
        static DataAccessor<NpgsqlDataReader> _udtEnumReader = (reader, indexer) => reader.GetFieldValue<string>(indexer);
        static DataAccessor<NpgsqlDataReader> _udtRangeReader = (reader, indexer) => reader.GetValue(indexer);
        static DataAccessor<NpgsqlDataReader> _udtOtherReader = (reader, indexer) => reader.GetValue(indexer);

        /// <summary>
        /// The four UDT maps are single shared instances, so every FindMapping(UDTCategory) call
        /// returns the same object; changes made to one by a caller are seen by all later callers.
        /// </summary>
        static DbDataMap<NpgsqlDataReader> _udtCompositeMap = new DbDataMap<NpgsqlDataReader>()
        {
            ClrType = typeof(object),
            Accessor = (r, i) => r.IsDBNull(i) ? _null : _udtCompositeReader(r, i)
        };
        /// <summary>
        /// Enum map: NULL becomes DBNull, anything else goes through _udtEnumReader as a string.
        /// </summary>
        static DbDataMap<NpgsqlDataReader> _udtEnumMap = new DbDataMap<NpgsqlDataReader>()
        {
            ClrType = typeof(object),
            Accessor = (r, i) => r.IsDBNull(i) ? _null : _udtEnumReader(r, i)
        };
        /// <summary>
        /// Range map: NULL becomes DBNull, anything else is the boxed value from GetValue.
        /// </summary>
        static DbDataMap<NpgsqlDataReader> _udtRangeMap = new DbDataMap<NpgsqlDataReader>()
        {
            ClrType = typeof(object),
            Accessor = (r, i) => r.IsDBNull(i) ? _null : _udtRangeReader(r, i)
        };
        /// <summary>
        /// Catch-all map for the Other category, with the same null-then-GetValue pattern.
        /// </summary>
        static DbDataMap<NpgsqlDataReader> _udtOtherMap = new DbDataMap<NpgsqlDataReader>()
        {
            ClrType = typeof(object),
            Accessor = (r, i) => r.IsDBNull(i) ? _null : _udtOtherReader(r, i)
        };

        /// <summary>
        /// Field initializers run in text order before the static constructor body, so this table
        /// must stay below the four UDT map fields; moved above them, it would capture null
        /// entries.
        /// </summary>
        static Dictionary<UDTCategory, DbDataMap<NpgsqlDataReader>> _extraMap = new Dictionary<UDTCategory, DbDataMap<NpgsqlDataReader>>()
        {
            { UDTCategory.Composite, _udtCompositeMap },
            { UDTCategory.Enum, _udtEnumMap },
            { UDTCategory.Range, _udtRangeMap },
            { UDTCategory.Other, _udtOtherMap },
        };

        /// <summary>
        /// Resolves a column type name in three steps: an exact case-insensitive hit, then the
        /// first matching regex, then a new generic mapping. For example, "NUMERIC" is an exact
        /// hit, "numeric(10, 2)" misses the table and matches the numeric() pattern, and
        /// "numeric(10,2)" without the space matches neither and falls to the default.
        /// </summary>
        public static DbDataMap<NpgsqlDataReader> FindMapping(string sqlDataType)
        {
            // The null-forgiving operator relies on the static constructor having set _mappings
            // before any static method can run. A null sqlDataType makes Dictionary.TryGetValue
            // throw ArgumentNullException.
            if (_mappings!.TryGetValue(sqlDataType, out var result))
            {
                // Exact entries are shared instances from the table, not copies.
                return result;
            }
            // First match wins. All current patterns are anchored with ^ and $ and so do not
            // overlap, but if overlapping patterns are added, the one added earlier takes
            // precedence.
            foreach (var item in _fuzzyMatchList!)
            {
                // Entries without a pattern are skipped, so only the regex-backed entries built in
                // the static constructor can match here.
                if (item.AlternativePattern != null && item.AlternativePattern.IsMatch(sqlDataType))
                {
                    // Returns the shared list entry, whose SqlType is the pattern label such as
                    // "numeric()", not the caller's type name.
                    return item;
                }
            }
            // default type
            return new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "object",
                ClrType = typeof(object),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : _objectReader(r, i)
            };
        }

        /// <summary>
        /// Looks up the shared map for a user-defined type category. A category missing from
        /// _extraMap gives null, so callers must handle a null result.
        /// </summary>
        public static DbDataMap<NpgsqlDataReader>? FindMapping(UDTCategory udtCategory)
        {
            // Only the four categories registered in _extraMap can hit.
            if (_extraMap.TryGetValue(udtCategory, out var result))
            {
                return result;
            }
            // Null here means no UDT mapping; it does not fall back to the object mapping that the
            // string overload builds.
            return null;
        }

        /// <summary>
        /// Runs once, before the first access to the class, after all field initializers. An
        /// exception here, such as a duplicate key, makes the type unusable for the rest of the
        /// process.
        /// </summary>
        static PostgresDataTypeMappings()
        {
            // ToDictionary keys each entry by SqlType using InvariantCultureIgnoreCase. Two
            // entries whose names differ only in case throw ArgumentException, which stops the
            // whole type from initialising. New names must therefore be unique regardless of case,
            // including aliases like "int"/"int4" and "float"/"float8", which are listed as
            // separate entries.
            _mappings = new List<DbDataMap<NpgsqlDataReader>>()
            {
                new DbDataMap<NpgsqlDataReader>()
                {
                    // Most entries follow the same shape: IsDBNull first, then a typed getter. A
                    // few differ. "oidvector" calls GetValue with no null test. "timestamp without
                    // time zone" turns DateTime.MaxValue and MinValue into DBNull. "time with time
                    // zone" converts to UTC, while "timetz" does not. "macaddr" joins the address
                    // bytes as two-digit uppercase hex with colons, so bytes 8, 0, 43, 1, 2, 3
                    // become "08:00:2B:01:02:03". Geometric, text-search and "super" entries use
                    // _unknownTypeReader and return placeholder text.
                    SqlType = "bool",
                    ClrType = typeof(bool),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "boolean",
                    ClrType = typeof(bool),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "smallint",
                    ClrType = typeof(short),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt16(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "integer",
                    ClrType = typeof(int),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "bigint",
                    ClrType = typeof(long),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt64(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "real",
                    ClrType = typeof(float),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFloat(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "double precision",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "numeric",
                    ClrType = typeof(decimal),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDecimal(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "decimal",
                    ClrType = typeof(decimal),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDecimal(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "money",
                    ClrType = typeof(decimal),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDecimal(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "text",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "super",
                    ClrType = typeof(string),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "nchar",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "nvarchar",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "character varying",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "character",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "citext",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "json",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "jsonb",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "xml",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "point",
                    ClrType = typeof(NpgsqlPoint),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "lseg",
                    ClrType = typeof(NpgsqlLSeg),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "path",
                    ClrType = typeof(NpgsqlPath),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "polygon",
                    ClrType = typeof(NpgsqlPolygon),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "line",
                    ClrType = typeof(NpgsqlLine),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "circle",
                    ClrType = typeof(NpgsqlCircle),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "box",
                    ClrType = typeof(NpgsqlBox),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "bit(1)",
                    ClrType = typeof(bool),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "bit(n)",
                    ClrType = typeof(BitArray),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<BitArray>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "bit varying",
                    ClrType = typeof(BitArray),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<BitArray>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "hstore",
                    ClrType = typeof(IDictionary<string, string>),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "uuid",
                    ClrType = typeof(Guid),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetGuid(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "cidr",
                    ClrType = typeof((IPAddress, int)),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "inet",
                    ClrType = typeof(IPAddress),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "macaddr",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : string.Join(":", r.GetFieldValue<PhysicalAddress>(i).GetAddressBytes().Select(b => b.ToString("X2")))
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "tsquery",
                    ClrType = typeof(NpgsqlTsQuery),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "tsvector",
                    ClrType = typeof(NpgsqlTsVector),
                    Accessor = _unknownTypeReader
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "date",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "interval",
                    ClrType = typeof(TimeSpan),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetTimeSpan(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "timestamp",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "timestamp with time zone",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "timestamp without time zone",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i) is var t && t != DateTime.MaxValue && t != DateTime.MinValue ? t : _null
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "time with time zone",
                    ClrType = typeof(DateTimeOffset),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<DateTimeOffset>(i).ToUniversalTime()
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "bytea",
                    ClrType = typeof(byte[]),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : _streamReader(r, i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "oid",
                    ClrType = typeof(uint),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "xid",
                    ClrType = typeof(uint),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "cid",
                    ClrType = typeof(uint),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetValue(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "oidvector",
                    ClrType = typeof(uint[]),
                    Accessor = (r, i) => r.GetValue(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "name",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "(internal) char",
                    ClrType = typeof(char),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetChar(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "record",
                    ClrType = typeof(object[]),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<object[]>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "enum types",
                    ClrType = typeof(Enum),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<Enum>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "array types",
                    ClrType = typeof(Array),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<Array>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "int2",
                    ClrType = typeof(short),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt16(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "int",
                    ClrType = typeof(int),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "int4",
                    ClrType = typeof(int),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "int8",
                    ClrType = typeof(long),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt64(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "float4",
                    ClrType = typeof(float),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFloat(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "float8",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "float",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "varchar",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "char",
                    ClrType = typeof(char),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetChar(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "bpchar",
                    ClrType = typeof(string),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "varbit",
                    ClrType = typeof(BitArray),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<BitArray>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "timestamptz",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "timetz",
                    ClrType = typeof(DateTimeOffset),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<DateTimeOffset>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "array",
                    ClrType = typeof(Array),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<Array>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "abstime",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "bit",
                    ClrType = typeof(bool),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "_bpchar",
                    ClrType = typeof(Array),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<Array>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "character[]",
                    ClrType = typeof(Array),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<string[]>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "integer[]",
                    ClrType = typeof(int[]),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<int[]>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "_text",
                    ClrType = typeof(Array),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<Array>(i)
                },
                new DbDataMap<NpgsqlDataReader>()
                {
                    SqlType = "text[]",
                    ClrType = typeof(Array),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<Array>(i)
                }
            }.ToDictionary(m => m.SqlType, StringComparer.InvariantCultureIgnoreCase);

            // Built after the exact table. Insertion order below is the order FindMapping tries
            // the patterns.
            _fuzzyMatchList = new List<DbDataMap<NpgsqlDataReader>>();

            // Matches "character varying(255)". Because of \d*, empty parentheses also match, but
            // the bare name without parentheses is served by the exact table.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "character varying()",
                AlternativePattern = new Regex(@"^character varying\(\d*\)$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(string),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
            });
            // Fixed-length "character(10)" goes to GetString. It is anchored so "character(10)[]"
            // falls through to the array entry that follows.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "character()",
                AlternativePattern = new Regex(@"^character\(\d*\)$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(string),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetString(i)
            });
            // Arrays of fixed-length character such as "character(5)[]" come back as string[],
            // with NULL as DBNull.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "character()[]",
                AlternativePattern = new Regex(@"^character\(\d*\)\[\]$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(string[]),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<string[]>(i)
            });
            // Precision with an optional scale. The scale part needs exactly a comma and one
            // space, so "numeric(10, 2)" and "numeric(10)" match but "numeric(10,2)" does not and
            // reaches the default mapping.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "numeric()",
                AlternativePattern = new Regex(@"^numeric\(\d*(, \d+)?\)$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(decimal),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDecimal(i)
            });
            // Timestamps with a precision and "with time zone", such as "timestamp(3) with time
            // zone", are read as DateTime.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "timestamp() with time zone",
                AlternativePattern = new Regex(@"^timestamp\(\d*\) with time zone$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(DateTime),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
            });
            // Unlike the exact "timestamp without time zone" entry, this accessor returns
            // DateTime.MaxValue and MinValue unchanged instead of mapping them to DBNull.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "timestamp() without time zone",
                AlternativePattern = new Regex(@"^timestamp\(\d*\) without time zone$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(DateTime),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
            });
            // Anchored at the closing parenthesis, so it matches only the bare "timestamp(6)" form
            // and never the zone-qualified names handled above.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "timestamp()",
                AlternativePattern = new Regex(@"^timestamp\(\d*\)$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(DateTime),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
            });
            // Like the exact "time with time zone" entry, the value is converted to UTC, so
            // "time(2) with time zone" always comes back with a zero offset.
            _fuzzyMatchList.Add(new DbDataMap<NpgsqlDataReader>()
            {
                SqlType = "time() with time zone",
                AlternativePattern = new Regex(@"^time\(\d*\) with time zone$", RegexOptions.Compiled | RegexOptions.IgnoreCase),
                ClrType = typeof(DateTimeOffset),
                Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetFieldValue<DateTimeOffset>(i).ToUniversalTime()
            });
        }
    }
}
