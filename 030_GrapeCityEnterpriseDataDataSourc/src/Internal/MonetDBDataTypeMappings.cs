/*
 * Translates MonetDB column type names into a DbDataMap that pairs each name with a CLR type and a
 * delegate that reads that column from a MonetResultSet. A static constructor builds the whole
 * table once, before the class is first used, and stores it in a dictionary keyed by SQL type name
 * that ignores case. FindMapping is the only lookup path: a caller passes a type name and gets
 * back either the matching table entry or a generic object mapping. Every accessor checks IsDBNull
 * first and returns the shared DBNull.Value instead of calling a typed getter on a null column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrapeCity.Enterprise.Data.DataSource.MonetDB.Client;
using GrapeCity.Data.DataSource.Common.Abstraction;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Internal
{
    /// <summary>
    /// Holds only static state, so every caller shares one mapping table for the life of the
    /// process.
    /// </summary>
    internal class MonetDBDataTypeMappings
    {
        /// <summary>
        /// Runs once, before the first access to FindMapping. If anything in it throws, for example
        /// a duplicate key, the runtime wraps the error in a TypeInitializationException, and every
        /// later use of the class fails the same way.
        /// </summary>
        static MonetDBDataTypeMappings()
        {
            // Assigned before the accessors are built. The lambdas read this field each time they
            // run, so a NULL column comes back as DBNull.Value rather than a CLR null. Callers
            // therefore have to test for DBNull, not null.
            _null = DBNull.Value;
            // Each entry's Accessor takes the result set and a zero-based column ordinal and
            // returns the value boxed as object. Several names, such as CHAR, VARCHAR and TEXT,
            // are listed separately so that each spelling a server may report finds its own entry.
            var mappings = new List<DbDataMap<MonetResultSet>>
            {
                new DbDataMap<MonetResultSet>
                {
                    // String-like types read the column through GetString. Their accessors put the
                    // null test the other way round (!IsDBNull ? value : _null), which gives the
                    // same result as the numeric entries.
                    SqlType = "CHAR",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "CHARACTER",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "VARCHAR",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "STRING",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "CLOB",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "TEXT",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "JSON",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "INET",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "URL",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "UUID",
                    ClrType = typeof(string),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "BLOB",
                    ClrType = typeof(string),
                    Accessor = (r,i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "BOOLEAN",
                    ClrType = typeof(bool),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "BOOL",
                    ClrType = typeof(bool),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetBoolean(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "TINYINT",
                    ClrType = typeof(sbyte),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "SMALLINT",
                    ClrType = typeof(short),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "INT",
                    ClrType = typeof(int),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "INTEGER",
                    ClrType = typeof(int),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt32(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "BIGINT",
                    ClrType = typeof(long),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetInt64(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "HUGEINT",
                    ClrType = typeof(long),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "DECIMAL",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "DEC",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "NUMERIC",
                    ClrType = typeof(float),
                    Accessor = (r, i) => !r.IsDBNull(i) ? r.GetString(i) : _null
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "REAL",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "FLOAT",
                    ClrType = typeof(float),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "DOUBLE",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "PRECISION",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDouble(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "DATE",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "TIME",
                    ClrType = typeof(TimeSpan),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i).TimeOfDay
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "TIMESTAMP",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "TIMESTAMPTZ",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i)
                },
                new DbDataMap<MonetResultSet>
                {
                    SqlType = "TIMETZ",
                    ClrType = typeof(TimeSpan),
                    Accessor = (r, i) => r.IsDBNull(i) ? _null : r.GetDateTime(i).TimeOfDay
                }
            };
            // ToDictionary throws ArgumentException if two entries share a SqlType. Because the
            // comparer ignores case, "INT" and "int" would also count as duplicates. Any new entry
            // must use a name not already present in any casing.
            _mappings = mappings.ToDictionary(m => m.SqlType, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the table entry for a type name reported by the server, or a catch-all mapping
        /// when the name is unknown. The argument must not be null, because ToUpper is called on it
        /// directly and a null name throws NullReferenceException.
        /// </summary>
        public static DbDataMap<MonetResultSet> FindMapping(string sqlDataType)
        {
            // The dictionary already ignores case, so "varchar", "VarChar" and "VARCHAR" all reach
            // the same entry. ToUpper does not decide whether a match is found. The lookup is
            // exact on the whole string, so a name that carries extra text, such as "VARCHAR(10)",
            // does not match and falls through to the catch-all.
            if (_mappings.TryGetValue(sqlDataType.ToUpper(), out var map))
            {
                // The table entry returned here is the same shared instance on every call.
                // Changing its properties would change them for all other callers.
                return map;
            }

            // Any unlisted name, for example "INTERVAL", gets this mapping. It reads the column
            // untyped through GetValue and reports object as its CLR type. A new instance is built
            // on every miss, so callers never share or alter a fallback.
            return new DbDataMap<MonetResultSet>
            {
                SqlType = "OBJECT",
                ClrType = typeof(object),
                Accessor = (r, i) => !r.IsDBNull(i) ? r.GetValue(i) : _null
             };
        }

        /// <summary>
        /// Filled only by the static constructor and only read afterwards. Lookups are
        /// case-insensitive through InvariantCultureIgnoreCase.
        /// </summary>
        private static Dictionary<string, DbDataMap<MonetResultSet>> _mappings;
        /// <summary>
        /// Holds DBNull.Value as an object, so each conditional accessor can return it alongside a
        /// boxed typed value.
        /// </summary>
        private static object _null;
    }
}
