/*
 * Reads visible types outside pg_catalog and information_schema, excluding array types and types
 * of non-composite relations, and returns a dictionary from formatted type name to category.
 * GetColumns uses this dictionary to resolve column data types. Any failure is swallowed, and the
 * entries collected so far are returned, possibly none.
 */
using System.Data.Common;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Postgres.Internal
{
    internal class UDTHelper
    {
        private const string _sql =
@"SELECT n.nspname AS schema,
        pg_catalog.format_type ( t.oid, NULL ) AS name,
        t.typname AS internal_name,
		t.typtype AS category
    FROM pg_catalog.pg_type t
    LEFT JOIN pg_catalog.pg_namespace n
        ON n.oid = t.typnamespace
    WHERE ( t.typrelid = 0
            OR ( SELECT c.relkind = 'c'
                    FROM pg_catalog.pg_class c
                    WHERE c.oid = t.typrelid
                )
        )
        AND NOT EXISTS
            ( SELECT 1
                FROM pg_catalog.pg_type el
                WHERE el.oid = t.typelem
                    AND el.typarray = t.oid
            )
        AND n.nspname <> 'pg_catalog'
        AND n.nspname <> 'information_schema'
        AND pg_catalog.pg_type_is_visible ( t.oid )
    ORDER BY 1, 2;";

        /// <summary>
        /// The caller must pass a connection that is already open; the helper only creates commands
        /// on it.
        /// </summary>
        private DbConnection _con;

        public UDTHelper(DbConnection con)
        {
            _con = con;
        }

        public Dictionary<string, UDTCategory> GetUDTs()
        {
            var result = new Dictionary<string, UDTCategory>();
            try
            {
                var cmd = _con.CreateCommand();
                cmd.CommandText = _sql;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Keys are format_type names (column 1), and the category comes from the
                        // single-character typtype (column 3). A duplicate name makes Add throw,
                        // which ends reading with a partial dictionary.
                        result.Add(reader.GetFieldValue<string>(1), CharToCategory(reader.GetFieldValue<char>(3)));
                    }
                    return result;
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Maps typtype codes: 'e' is Enum, 'c' is Composite, 'r' is Range, and any other code is
        /// Other.
        /// </summary>
        private static UDTCategory CharToCategory(char ch)
        {
            switch (ch)
            {
                case 'e':
                    return UDTCategory.Enum;
                case 'c':
                    return UDTCategory.Composite;
                case 'r':
                    return UDTCategory.Range;
                default:
                    return UDTCategory.Other;
            }
        }
    }
}
