/*
 * Maps the column type names that the database reports to a CLR type and an accessor that reads
 * one column from a MySqlDataReader as a boxed object, giving DBNull.Value for null columns. The
 * static constructor builds the lookup table once, and FindMapping serves every later lookup from
 * it. Type names not in the table fall back to a generic object entry. Callers pass a reader and a
 * column ordinal to the returned Accessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction;
using MySqlConnector;

namespace GrapeCity.Enterprise.Data.DataSource.ALIAnalyticDBMySql
{
    /// <summary>
    /// ALIAnalyticDB数据库类型映射,参考:
    /// https://help.aliyun.com/document_detail/138079.html?spm=a2c4g.11186623.6.1158.48336feahr74m4
    /// </summary>
    public static class ALIAnalyticDBMySqlDataTypeMappings
    {
        /// <summary>
        /// Keyed by SqlType with an invariant-culture, case-insensitive comparer, so "INT" and
        /// "int" find the same entry. It is assigned only in the static constructor and read only
        /// by FindMapping.
        /// </summary>
        private static Dictionary<string, DbDataMap<MySqlDataReader>> _mapping;

        static ALIAnalyticDBMySqlDataTypeMappings()
        {
            // ToDictionary throws on a repeated SqlType, so each entry's name must be unique or
            // the type fails to initialize. The tinyint entry converts GetValue with
            // Convert.ToSByte, so a value outside -128..127 would throw OverflowException.
            _mapping = new List<DbDataMap<MySqlDataReader>>()
            {
                new DbDataMap<MySqlDataReader>()
                {
                    // Every accessor tests IsDBNull before calling a typed getter, so a null
                    // column returns DBNull.Value instead of reaching a getter that cannot read
                    // null.
                    SqlType = "boolean",
                    ClrType = typeof(bool),
                    Accessor = (r, i) => r.IsDBNull(i) ? DBNull.Value : r.GetBoolean(i)
                },
                //Integer
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "tinyint",
                    ClrType = typeof(sbyte),
                    Accessor = (r, i) => r.IsDBNull(i) ? DBNull.Value : Convert.ToSByte(r.GetValue(i))
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "smallint",
                    ClrType = typeof(short),
                    Accessor = (r, i) => r.IsDBNull(i) ? DBNull.Value : r.GetInt16(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "int",
                    ClrType = typeof(int),
                    Accessor = (r, i) => r.IsDBNull(i) ? DBNull.Value : r.GetInt32(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "integer",
                    ClrType = typeof(int),
                    Accessor = (r, i) => r.IsDBNull(i) ? DBNull.Value : r.GetInt32(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "bigint",
                    ClrType = typeof(long),
                    Accessor = (r, i) => r.IsDBNull(i) ? DBNull.Value : r.GetInt64(i)
                },

                //Float
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "float",
                    ClrType = typeof(double),
                    Accessor = (r, i) => r.IsDBNull(i) ? DBNull.Value : r.GetDouble(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "double",
                    ClrType = typeof(double),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetDouble(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "decimal",
                    ClrType = typeof(decimal),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetDecimal(i)
                },

                //String
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "varchar",
                    ClrType = typeof(string),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetString(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "json",
                    ClrType = typeof(string),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetString(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "multivalue",
                    ClrType = typeof(string),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetString(i)
                },

                //Date
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "date",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetDateTime(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "time",
                    ClrType = typeof(TimeSpan),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetTimeSpan(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "datetime",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetDateTime(i)
                },
                new DbDataMap<MySqlDataReader>()
                {
                    SqlType = "timestamp",
                    ClrType = typeof(DateTime),
                    Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetDateTime(i)
                }
            }.ToDictionary(k => k.SqlType, StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// A null sqlType makes TryGetValue throw ArgumentNullException.
        /// </summary>
        public static DbDataMap<MySqlDataReader> FindMapping(string sqlType)
        {
            if (_mapping.TryGetValue(sqlType, out var dbDataMap))
            {
                // Known types return the shared table instance, so changing its properties changes
                // the mapping for every later caller.
                return dbDataMap;
            }
            // Unknown types get a new instance on each call, which returns whatever GetValue
            // yields with no conversion and reports object as the CLR type.
            return new DbDataMap<MySqlDataReader>()
            {
                SqlType = "object",
                ClrType = typeof(object),
                Accessor = (r, i)=> r.IsDBNull(i) ? DBNull.Value : r.GetValue(i)
            };
        }
    }
}
