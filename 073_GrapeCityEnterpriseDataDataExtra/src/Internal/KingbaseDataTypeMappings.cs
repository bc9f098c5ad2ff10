/*
 * Maps Kingbase SQL type names to a CLR type and an accessor that reads one column of a
 * KdbndpDataReader. Every accessor returns DBNull.Value for a null column. The static constructor
 * puts nine entries into a dictionary keyed case-insensitively by SQL type name. FindMapping tries
 * an exact name lookup first, then a prefix match against a separate list. Failing both, it
 * returns a generic object mapping backed by GetValue, so the caller always gets a mapping back.
 */
using GrapeCity.Data.DataSource.Common.Abstraction;
using Kdbndp;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Internal
{
    internal class KingbaseDataTypeMappings
    {
        static Dictionary<String, DbDataMap<KdbndpDataReader>> _mappings;
        /// <summary>
        /// A single boxed DBNull shared by every accessor, so null columns all yield the same
        /// sentinel.
        /// </summary>
        static object _null;
        static List<DbDataMap<KdbndpDataReader>> _fuzzyMatchList;
        static DataAccessor<KdbndpDataReader> _objectReader;

        static KingbaseDataTypeMappings()
        {
            _null = DBNull.Value;
            // The untyped reader used by the fallback mapping for names with no dedicated
            // accessor.
            _objectReader = new DataAccessor<KdbndpDataReader>((reader, index) => reader.GetValue(index));

            // Each accessor checks IsDBNull before calling its typed getter, so typed getters run
            // only on non-null columns. The timestamp entry converts the provider's timestamp
            // value with ToDateTime.
            var list = new List<DbDataMap<KdbndpDataReader>>()
            {
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "int2",
                    ClrType = typeof(Int16),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetInt16(i))
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "int4",
                    ClrType = typeof(Int32),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetInt32(i))
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "int8",
                    ClrType = typeof(Int64),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetInt64(i))
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "numeric",
                    ClrType = typeof(Decimal),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetDecimal(i))
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "real",
                    ClrType = typeof(float),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetFloat(i))
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "float8",
                    ClrType = typeof(double),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetDouble(i))
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "text",
                    ClrType = typeof(String),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetString(i))
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "timestamp",
                    ClrType = typeof(DateTime),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetTimeStamp(i).ToDateTime())
                },
                new DbDataMap<KdbndpDataReader>()
                {
                    SqlType = "boolean",
                    ClrType = typeof(Boolean),
                    Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : r.GetBoolean(i))
                }
            };
            // Case-insensitive keys let "INT4" and "int4" find the same entry. ToDictionary throws
            // if two entries share a name ignoring case.
            _mappings = list.ToDictionary(m => m.SqlType, StringComparer.InvariantCultureIgnoreCase);
            // The list starts empty, so the prefix step in FindMapping matches nothing until
            // entries are added to it.
            _fuzzyMatchList = new List<DbDataMap<KdbndpDataReader>>();
        }

        public static DbDataMap<KdbndpDataReader> FindMapping(String sqlDataType)
        {
            if (_mappings.TryGetValue(sqlDataType, out var m))
            {
                return m;
            }
            // Both sides are lowered, so an entry "timestamp" would match a requested
            // "TIMESTAMP(6)". The first matching entry wins, so a longer prefix has to be listed
            // before a shorter one that it starts with.
            var match = _fuzzyMatchList.FirstOrDefault(m => sqlDataType.ToLower().StartsWith(m.SqlType.ToLower()));

            if (match != null) return match;

            // Any other name, for example "uuid", gets a new object mapping on each call. Its
            // accessor returns DBNull.Value for nulls and the reader's GetValue result otherwise.
            return new DbDataMap<KdbndpDataReader>()
            {
                SqlType = "object",
                ClrType = typeof(Object),
                Accessor = new DataAccessor<KdbndpDataReader>((r,i) => r.IsDBNull(i) ? _null : _objectReader(r,i))
            };
        }
    }
}
