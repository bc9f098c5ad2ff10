// The server's own migration helper (each plug-in assembly keeps an internal one of its own).
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Migration
{
    /// <summary>
    /// Builds and runs dialect-specific DDL that adds one column to a table. Table and column names
    /// are interpolated into the SQL text, not passed as parameters.
    /// </summary>
    internal static class MigrationHelper
    {
        /// <summary>
        /// Only string and bool have entries; looking up any other type throws
        /// KeyNotFoundException.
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
        /// Also used for DM, which shares the Oracle code path.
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
        /// dbType must be exactly "Postgres", "SqlServer", "MySql", "Oracle", "DM" or "Firebird",
        /// since the switch is case-sensitive; anything else throws before the connection is
        /// touched. Oracle, DM and Firebird run a separate existence query and return early, while
        /// the others send one self-contained script.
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
                    AddIfNotExistsOracle(con, tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    return;
                case "Firebird":
                    AddIfNotExistsFirebird(con, tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    return;
                default:
                    throw new NotSupportedException($"Model migration of '{dbType}' database is not supported.");
            }
            // On this path the connection is never opened here, so it must already be open.
            using var command = con.CreateCommand();
            command.CommandText = alterString;
            command.ExecuteNonQuery();
        }
        /// <summary>
        /// The null default is never reached from AddColumnIfNotExist, which rejects unknown
        /// dialects first.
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
            var queryExistsString = @"select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = @tableName and rf.RDB$FIELD_NAME = @columnName";
            var parameters = new Dictionary<string, object>
            {
                { "@tableName", tableName },
                { "@columnName", columnName }
            };
            // Quoted names keep their exact case, matching the exact-string comparison in the
            // catalog query above.
            var alterString = $"ALTER TABLE \"{tableName}\" ADD \"{columnName}\" {dbType};";

            AddIfNotExistsInternal(con, queryExistsString, parameters, alterString);
        }
        private static void AddIfNotExistsOracle(DbConnection con, string tableName, string columnName, string dbType)
        {
            // user_tab_cols lists only tables in the connecting user's own schema.
            var queryExistsString = "Select 1 from user_tab_cols where column_name = :columnName and table_name = :tableName";
            var parameters = new Dictionary<string, object>
            {
                { ":columnName", columnName},
                { ":tableName", tableName}
            };
            // Oracle wraps the added column in parentheses; quoting preserves case so the lookup
            // above matches.
            var alterString = $"alter table \"{tableName}\" add (\"{columnName}\" {dbType})";

            AddIfNotExistsInternal(con, queryExistsString, parameters, alterString);
        }

        /// <summary>
        /// The existence query signals a present column by returning any row, since ExecuteScalar
        /// yields null only when there are no rows. The connection is opened if closed and left
        /// open for the caller.
        /// </summary>
        private static void AddIfNotExistsInternal(DbConnection con, string queryExistsString, Dictionary<string, object> parameters, string alterString)
        {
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
            var 存在确认 = cmd.ExecuteScalar() != null;

            if (!存在确认)
            {
                // The ALTER text has no placeholders, so the lookup parameters are removed before
                // the command is reused.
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

        private static string GetAddIfNotExistsStringSqlServer(string tableName, string columnName, string dbType)
        {
            // SCHEMA_NAME() limits the check to the caller's default schema.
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

        private static string GetAddIfNotExistsStringMysql(string tableName, string columnName, string dbType)
        {
            // DDL cannot sit inside IF, so the statement is picked as text and run with
            // PREPARE/EXECUTE. When the column exists, a harmless SELECT 1 runs instead.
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

        /// <summary>
        /// Drops every foreign key constraint that the column takes part in, if there is one. The
        /// constraint names are read from the catalog with parameters and then dropped by name.
        /// dbType is one of "Postgres", "SqlServer", "MySql", "Oracle", "DM"; Firebird has no
        /// such keys here and is left alone.
        /// </summary>
        internal static void RemoveForeignKeyIfExist(DbConnection con, string dbType, string tableName, string columnName)
        {
            string query;
            Func<string, string> dropStatement;
            switch (dbType)
            {
                case "Postgres":
                    query = "SELECT tc.constraint_name FROM information_schema.table_constraints tc " +
                            "JOIN information_schema.key_column_usage kcu ON tc.constraint_name = kcu.constraint_name AND tc.table_schema = kcu.table_schema " +
                            "WHERE tc.constraint_type = 'FOREIGN KEY' AND tc.table_name = @tableName AND kcu.column_name = @columnName";
                    dropStatement = name => $"ALTER TABLE \"{tableName}\" DROP CONSTRAINT \"{name}\"";
                    break;
                case "SqlServer":
                    query = "SELECT fk.name FROM sys.foreign_keys fk " +
                            "JOIN sys.foreign_key_columns fkc ON fk.object_id = fkc.constraint_object_id " +
                            "JOIN sys.columns c ON c.object_id = fkc.parent_object_id AND c.column_id = fkc.parent_column_id " +
                            "WHERE OBJECT_NAME(fk.parent_object_id) = @tableName AND c.name = @columnName";
                    dropStatement = name => $"ALTER TABLE [{tableName}] DROP CONSTRAINT [{name}]";
                    break;
                case "MySql":
                    query = "SELECT CONSTRAINT_NAME FROM information_schema.KEY_COLUMN_USAGE " +
                            "WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName AND COLUMN_NAME = @columnName AND REFERENCED_TABLE_NAME IS NOT NULL";
                    dropStatement = name => $"ALTER TABLE `{tableName}` DROP FOREIGN KEY `{name}`";
                    break;
                case "Oracle":
                case "DM":
                    query = "SELECT c.CONSTRAINT_NAME FROM USER_CONSTRAINTS c JOIN USER_CONS_COLUMNS cc ON c.CONSTRAINT_NAME = cc.CONSTRAINT_NAME " +
                            "WHERE c.CONSTRAINT_TYPE = 'R' AND c.TABLE_NAME = :tableName AND cc.COLUMN_NAME = :columnName";
                    dropStatement = name => $"ALTER TABLE \"{tableName}\" DROP CONSTRAINT \"{name}\"";
                    break;
                case "Firebird":
                    return;
                default:
                    throw new NotSupportedException($"Database type '{dbType}' is not supported.");
            }

            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            var names = new List<string>();
            using (var command = con.CreateCommand())
            {
                command.CommandText = query;
                foreach (var (name, value) in new[] { ("tableName", tableName), ("columnName", columnName) })
                {
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = name;
                    parameter.Value = value;
                    command.Parameters.Add(parameter);
                }
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        names.Add(reader.GetString(0));
                    }
                }
            }
            foreach (var name in names)
            {
                using (var command = con.CreateCommand())
                {
                    command.CommandText = dropStatement(name);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
