/*
 * Maps CLR field types to the MySQL column types that BuildCreateTableSql uses: bool becomes
 * tinyint(1), DateTime becomes datetime(6) to keep microseconds, and char, string and DBNull
 * become text.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlTypes;

namespace GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Extract
{
    internal class MySqlTypeMapping
    {
        /// <summary>
        /// Any type not listed here throws KeyNotFoundException when a table is created.
        /// </summary>
        internal static Dictionary<Type, string> _typemapping = new Dictionary<Type, string>
        {
            { typeof(Int16), "smallint" },
            { typeof(UInt16), "smallint unsigned" },
            { typeof(Int32), "int" },
            { typeof(UInt32), "int unsigned" },
            { typeof(Int64), "bigint" },
            { typeof(UInt64), "bigint unsigned" },
            { typeof(float), "float" },
            { typeof(decimal), "decimal"},
            { typeof(double), "double" },
            { typeof(char), "text" },
            { typeof(string), "text" },
            { typeof(DateTime), "datetime(6)" },
            { typeof(bool), "tinyint(1)" },
            { typeof(DBNull), "text" }
        };
    }
}
