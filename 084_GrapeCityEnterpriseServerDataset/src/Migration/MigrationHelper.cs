// The dataset plug-in's own migration helper (each plug-in assembly keeps an internal one of its own).
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Grapecity.Enterprise.Server.Dataset.Migration
{
    /// <summary>
    /// Builds and runs dialect-specific DDL that adds one column to a table. Table and column names
    /// are interpolated into the SQL text, not passed as parameters.
    /// </summary>
    internal static class MigrationHelper
    {
        /// <summary>
        /// Looking up a type without an entry throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, string> _postgresTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "text" },
            { typeof(bool), "boolean" },
            { typeof(long), "bigint" },
            { typeof(byte[]), "bytea" },
            { typeof(DateTime), "timestamp" },
            { typeof(DateTimeOffset), "timestamp with time zone" }
        };
        private static readonly Dictionary<Type, string> _sqlserverTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "nvarchar(max)" },
            { typeof(bool), "bit" },
            { typeof(long), "bigint" },
            { typeof(byte[]), "varbinary(max)" },
            { typeof(DateTime), "datetime2" },
            { typeof(DateTimeOffset), "datetimeoffset" }
        };
        private static readonly Dictionary<Type, string> _mysqlTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "longtext" },
            { typeof(bool), "bit(1)" },
            { typeof(long), "bigint" },
            { typeof(byte[]), "longblob" },
            { typeof(DateTime), "datetime(6)" },
            { typeof(DateTimeOffset), "datetime(6)" }
        };
        /// <summary>
        /// Also used for DM, which shares the Oracle code path.
        /// </summary>
        private static readonly Dictionary<Type, string> _oracleTypeMapping = new Dictionary<Type, string>
        {
            { typeof(string), "NVARCHAR2(2000)" },
            { typeof(bool), "NUMBER(1)" },
            { typeof(long), "NUMBER(19)" },
            { typeof(byte[]), "BLOB" },
            { typeof(DateTime), "TIMESTAMP" },
            { typeof(DateTimeOffset), "TIMESTAMP WITH TIME ZONE" }
        };
        private static readonly Dictionary<Type, string> _firebirdTypeMapping = new Dictionary<Type, string>
        {
            { typeof(bool), "bit"  },
            { typeof(string), "blob sub_type text" },
            { typeof(long), "bigint" },
            { typeof(byte[]), "blob" },
            { typeof(DateTime), "timestamp" },
            { typeof(DateTimeOffset), "timestamp" }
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
        /// Fills the newly added bool column with false for every existing row.
        /// </summary>
        internal static void SetDefaultValueForExistingRecrods(DbConnection con, string dbType, string tableName, string columnName)
        {
            var value = dbType == "Postgres" ? "false" : "0";
            ExecuteNonQuery(con, $"UPDATE {QuoteName(dbType, tableName)} SET {QuoteName(dbType, columnName)} = {value}");
        }

        internal static bool CheckColumnExists(DbConnection con, string dbType, string tableName, string columnName)
        {
            string query;
            string prefix = "@";
            switch (dbType)
            {
                case "Postgres":
                    query = "SELECT 1 FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @tableName AND column_name = @columnName";
                    break;
                case "SqlServer":
                    query = "SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = SCHEMA_NAME() AND TABLE_NAME = @tableName AND COLUMN_NAME = @columnName";
                    break;
                case "MySql":
                    query = "SELECT 1 FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @tableName AND COLUMN_NAME = @columnName";
                    break;
                case "Oracle":
                case "DM":
                    query = "SELECT 1 FROM user_tab_cols WHERE table_name = :tableName AND column_name = :columnName";
                    prefix = ":";
                    break;
                case "Firebird":
                    query = "SELECT 1 FROM RDB$RELATION_FIELDS rf WHERE rf.RDB$RELATION_NAME = @tableName AND rf.RDB$FIELD_NAME = @columnName";
                    break;
                default:
                    throw new NotSupportedException($"Model migration of '{dbType}' database is not supported.");
            }

            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            using var command = con.CreateCommand();
            command.CommandText = query;
            foreach (var (name, value) in new[] { ("tableName", tableName), ("columnName", columnName) })
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = prefix + name;
                parameter.Value = value;
                command.Parameters.Add(parameter);
            }
            var result = command.ExecuteScalar();
            return result != null && result != DBNull.Value;
        }

        /// <summary>
        /// Copies every row's value of sourceColumn into targetColumn.
        /// </summary>
        internal static void UpdateCreatedColumnValues(DbConnection con, string dbType, string tableName, string targetColumn, string sourceColumn)
        {
            ExecuteNonQuery(con, $"UPDATE {QuoteName(dbType, tableName)} SET {QuoteName(dbType, targetColumn)} = {QuoteName(dbType, sourceColumn)}");
        }

        /// <summary>
        /// Adds targetColumn and, when a source column is named, fills it from that column.
        /// </summary>
        internal static void AddColumnAndUpdateCreatedColumnValues(DbConnection con, string dbType, string tableName, string targetColumn, string sourceColumn, Type columnType)
        {
            AddColumnIfNotExist(con, dbType, tableName, targetColumn, columnType);
            if (sourceColumn != null)
            {
                UpdateCreatedColumnValues(con, dbType, tableName, targetColumn, sourceColumn);
            }
        }

        internal static void RemoveColumn(DbConnection con, string dbType, string tableName, string columnName)
        {
            ExecuteNonQuery(con, $"ALTER TABLE {QuoteName(dbType, tableName)} DROP COLUMN {QuoteName(dbType, columnName)}");
        }

        private static string QuoteName(string dbType, string name)
        {
            switch (dbType)
            {
                case "Postgres":
                case "Oracle":
                case "DM":
                case "Firebird":
                    return $"\"{EscapeQuoted(name, '"')}\"";
                case "SqlServer":
                    return $"[{EscapeQuoted(name, ']')}]";
                case "MySql":
                    return $"`{EscapeQuoted(name, '`')}`";
                default:
                    throw new NotSupportedException($"Model migration of '{dbType}' database is not supported.");
            }
        }

        private static string EscapeQuoted(string value, char quote)
        {
            return value?.Replace(quote.ToString(), new string(quote, 2));
        }

        private static void ExecuteNonQuery(DbConnection con, string commandText)
        {
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }
            using var command = con.CreateCommand();
            command.CommandText = commandText;
            command.ExecuteNonQuery();
        }
    }
}
