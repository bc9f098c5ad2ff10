/*
 * Adds a column to an existing table only when it is absent, on the database engine named by the
 * dbType string. AddColumnIfNotExist maps the CLR type to that engine's column type. For Postgres,
 * SQL Server and MySQL it then runs one SQL script that checks for the column itself. For Oracle,
 * DM and Firebird it first queries the catalog and issues the ALTER only if no row comes back.
 * Repeated calls leave an existing column untouched.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Grapecity.Enterprise.SharedResources.Migration
{
    internal static class MigrationHelper
    {
        /// <summary>
        /// Each of these maps a CLR type to an engine's column type; only string and bool are
        /// mapped, so any other type throws KeyNotFoundException in GetDatabaseColumnType.
        /// </summary>
        private static readonly Dictionary<Type, string> _postgresTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "text" },
            { typeof(bool), "boolean" }
        };
        private static readonly Dictionary<Type, string> _sqlserverTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "nvarchar(max)" },
            { typeof(bool), "bit" }
        };
        private static readonly Dictionary<Type, string> _mysqlTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "longtext" },
            { typeof(bool), "bit(1)" }
        };
        /// <summary>
        /// Shared by Oracle and DM; strings are capped at 2000 characters and bool is stored as a
        /// one-digit number.
        /// </summary>
        private static readonly Dictionary<Type, string> _oracleTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "NVARCHAR2(2000)" },
            { typeof(bool), "NUMBER(1)" }
        };
        private static readonly Dictionary<Type, string> _firebirdTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "blob sub_type text" },
            { typeof(bool), "bit"  }
        };

        /// <summary>
        /// An unknown dbType throws NotSupportedException before any SQL runs, and a column type
        /// missing from the engine's map throws during the type lookup.
        /// </summary>
        internal static void AddColumnIfNotExist(DbConnection con, string dbType, string tableName, string columnName, Type columnType)
        {
            string alterString;
            switch (dbType)
            {
                case "Postgres":
                    alterString = GetStringPostgres(tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    break;
                case "SqlServer":
                    alterString = GetAddIfNotExistsStringSqlServer(tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    break;
                case "MySql":
                    alterString = GetAddIfNotExistsStringMysql(tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    break;
                case "Oracle":
                case "DM":
                    // Oracle and DM share the catalog check and the Oracle type map; these
                    // branches run their own commands and return, skipping the execution below.
                    AddIfNotExistsOracle(con, tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    return;
                case "Firebird":
                    AddIfNotExistsFirebird(con, tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    return;
                default:
                    throw new NotSupportedException($"Model migration of '{dbType}' database is not supported.");
            }
            // Unlike AddIfNotExistsInternal, this path does not open the connection, so con must
            // already be open when it gets here.
            using var command = con.CreateCommand();
            command.CommandText = alterString;
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// Takes the same engine names as AddColumnIfNotExist; for example ("MySql", typeof(bool))
        /// yields "bit(1)" and ("DM", typeof(string)) yields "NVARCHAR2(2000)".
        /// </summary>
        private static string GetDatabaseColumnType(string databaseType, Type columnType)
        {
            switch (databaseType)
            {
                case "Postgres":
                    return _postgresTypeMapping[columnType];
                case "SqlServer":
                    return _sqlserverTypeMapping[columnType];
                case "MySql":
                    return _mysqlTypeMapping[columnType];
                case "Oracle":
                case "DM":
                    return _oracleTypeMapping[columnType];
                case "Firebird":
                    return _firebirdTypeMapping[columnType];
                default:
                    return null;
            }
        }
        private static void AddIfNotExistsFirebird(DbConnection con, string tableName, string columnName, string dbType)
        {
            // Returns one row holding 1 when the column exists in the Firebird catalog, otherwise
            // no row at all.
            var queryExistsString = @"select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = @tableName and rf.RDB$FIELD_NAME = @columnName";
            var parameters = new Dictionary<string, object>
            {
                { "@tableName", tableName },
                { "@columnName", columnName }
            };
            // Quoted names keep their exact case, which matches the literal comparison made in the
            // catalog query above.
            var alterString = $"ALTER TABLE \"{tableName}\" ADD \"{columnName}\" {dbType};";

            AddIfNotExistsInternal(con, queryExistsString, parameters, alterString);
        }
        private static void AddIfNotExistsOracle(DbConnection con, string tableName, string columnName, string dbType)
        {
            // user_tab_cols lists the columns of tables owned by the connected user, and the query
            // yields a row only on an exact name match.
            var queryExistsString = "Select 1 from user_tab_cols where column_name = :columnName and table_name = :tableName";
            var parameters = new Dictionary<string, object>
            {
                { ":columnName", columnName},
                { ":tableName", tableName}
            };
            var alterString = $"alter table \"{tableName}\" add (\"{columnName}\" {dbType})";

            AddIfNotExistsInternal(con, queryExistsString, parameters, alterString);
        }

        private static void AddIfNotExistsInternal(DbConnection con, string queryExistsString, Dictionary<string, object> parameters, string alterString)
        {
            // Opens a closed connection but leaves any other state as it is, and does not close
            // the connection afterwards.
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            using var cmd = con.CreateCommand();
            cmd.CommandText = queryExistsString;
            if (parameters != null)
            {
                foreach (var pair in parameters)
                {
                    var parameter = cmd.CreateParameter();
                    parameter.ParameterName = pair.Key;
                    parameter.Value = pair.Value;
                    cmd.Parameters.Add(parameter);
                }
            }
            // ExecuteScalar returns null when the query yields no rows, so a non-null result means
            // the column already exists.
            var 存在确认 = cmd.ExecuteScalar() != null;

            if (!存在确认)
            {
                // The ALTER text has no placeholders, so the lookup parameters are removed before
                // the same command is reused.
                cmd.Parameters.Clear();
                cmd.CommandText = alterString;
                cmd.ExecuteNonQuery();
            }
        }
        private static string GetStringPostgres(string tableName, string columnName, string dbType)
        {
            // IF EXISTS applies to the table, so a missing table is skipped instead of
            // raising an error; IF NOT EXISTS skips a column that is already present.
            return $@"ALTER TABLE IF EXISTS ""{tableName}"" ADD COLUMN IF NOT EXISTS ""{columnName}"" {dbType};";
        }

        /// <summary>
        /// Looks in INFORMATION_SCHEMA.COLUMNS within the caller's default schema (SCHEMA_NAME())
        /// and runs the ALTER only when no match is found, all in one batch.
        /// </summary>
        private static string GetAddIfNotExistsStringSqlServer(string tableName, string columnName, string dbType)
        {
            return
$@"IF NOT EXISTS (SELECT * 
		FROM INFORMATION_SCHEMA.COLUMNS
        WHERE TABLE_SCHEMA = SCHEMA_NAME()
		AND TABLE_NAME = '{tableName}'
        AND COLUMN_NAME = '{columnName}')
BEGIN
    ALTER TABLE [{tableName}] ADD [{columnName}] {dbType}
END";
        }

        /// <summary>
        /// MySQL allows IF statements only inside stored programs, so the script uses the IF()
        /// function to choose its statement text and runs it with PREPARE and EXECUTE. That text is
        /// a no-op SELECT 1 when the column count is above zero, otherwise the ALTER TABLE.
        /// DEALLOCATE then releases the prepared statement.
        /// </summary>
        private static string GetAddIfNotExistsStringMysql(string tableName, string columnName, string dbType)
        {
            return
                @$"SET @dbname = DATABASE();
SET @tablename = ""{tableName}"";
SET @columnname = ""{columnName}"";
SET @preparedStatement = (SELECT IF(
  (
	SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS

	WHERE
	  (table_name = @tablename)

	  AND (table_schema = @dbname)

	  AND (column_name = @columnname)
  ) > 0,
  ""SELECT 1"",
  CONCAT(""ALTER TABLE `"", @tablename, ""` ADD `"", @columnname, ""` {dbType};"")
));
			PREPARE alterIfNotExists FROM @preparedStatement;
			EXECUTE alterIfNotExists;
			DEALLOCATE PREPARE alterIfNotExists; ";
        }
    }
}
