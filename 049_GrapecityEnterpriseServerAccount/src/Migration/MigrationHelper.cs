/*
 * Schema and data migration steps for the account store. One step adds a column if it is missing
 * on Postgres, SQL Server, MySQL, Oracle/DM or Firebird. Another backfills existing rows with a
 * false value. Others re-protect stored integration tokens and seed or rename role document column
 * records. Column work picks a dialect from the dbType string and maps the CLR type through
 * per-database tables. It then runs one idempotent statement, or queries the catalog and alters
 * only when nothing is found. SetDefaultValueForExistingRecrods writes the column, so it must run
 * after the column exists. The data steps open a session as the local admin and commit once at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Account.Model;
using Grapecity.Enterprise.Server.Utils;
using Microsoft.AspNetCore.DataProtection;
using Npgsql;
using Serilog;

namespace Grapecity.Enterprise.Server.Account.Migration
{
    static class MigrationHelper
    {
        /// <summary>
        /// Only string and bool are mapped in each table. Any other type makes the lookup in
        /// GetDatabaseColumnType throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, string> _postgresTypeMapping
            = new Dictionary<Type, string>
            {
                { typeof(string), "text" },
                { typeof(bool), "boolean" },
            };
        private static readonly Dictionary<Type, string> _sqlserverTypeMapping
           = new Dictionary<Type, string>
           {
                { typeof(string), "nvarchar(max)" },
                { typeof(bool), "bit" }
           };
        private static readonly Dictionary<Type, string> _mysqlTypeMapping
        = new Dictionary<Type, string>
        {
                { typeof(string), "longtext" },
                { typeof(bool), "bit(1)" }
        };
        private static readonly Dictionary<Type, string> _oracleTypeMapping
        = new Dictionary<Type, string>
        {
                { typeof(string), "NVARCHAR2(2000)" },
                { typeof(bool), "NUMBER(1)" }
        };
        /// <summary>
        /// Firebird maps only bool, so adding a string column on Firebird throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, string> _firebirdTypeMapping
        = new Dictionary<Type, string>
        {
                { typeof(bool), "bit" }
        };

        /// <summary>
        /// dbType must match one of the case labels exactly. Oracle and DM share the Oracle path
        /// and type table.
        /// </summary>
        internal static void AddColumnIfNotExist(DbConnection con, string dbType, string tableName, string columnName, Type columnType)
        {
            string sqlTxt;
            // Postgres, SQL Server and MySQL build one self-guarding statement, which runs below.
            // Oracle/DM and Firebird query first, then alter, and return early.
            switch (dbType)
            {
                case "Postgres":
                    sqlTxt = GetStringPostgres(tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    break;
                case "SqlServer":
                    sqlTxt = GetAddIfNotExistsStringSqlServer(tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    break;

                case "MySql":
                    sqlTxt = GetAddIfNotExistsStringMysql(tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    break;
                case "Oracle":
                case "DM":
                    AddIfNotExistsOracle(con, tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    return;
                case "Firebird":
                    AddIfNotExistsFirebird(con, tableName, columnName, GetDatabaseColumnType(dbType, columnType));
                    return;
                default:
                    // An unknown dbType throws here, before any SQL is sent.
                    throw new NotSupportedException($"Model migration of '{dbType}' database is not supported.");
            }

            try
            {
                // Unlike AddIfNotExistsInternal, this path never opens the connection, so it
                // relies on the caller having opened it.
                using var migrateCommand = con.CreateCommand();
                migrateCommand.CommandText = sqlTxt;
                migrateCommand.ExecuteNonQuery();
            }
            catch (PostgresException ex) when (ex.SqlState == "42701" /*Duplicate column error*/)
            {
                // ignore: 数据库对应列已存在
            }
        }

        /// <summary>
        /// Sets the column to false (or 0) on every row. There is no WHERE clause, so running it
        /// again overwrites any values written since.
        /// </summary>
        internal static void SetDefaultValueForExistingRecrods(DbConnection con, string dbType, string tableName, string columnName)
        {
            // Quotes identifiers per dialect with double quotes, brackets or backticks. The
            // closing quote character inside a name is doubled by EscapeQuoted.
            Func<string, string> getQuotedName;
            switch (dbType)
            {
                case "Postgres":
                case "Oracle":
                case "DM":
                case "Firebird":
                    getQuotedName = val => $"\"{EscapeQuoted(val, '"')}\"";
                    break;
                case "SqlServer":
                    getQuotedName = val => $"[{EscapeQuoted(val, ']')}]";
                    break;
                case "MySql":
                    getQuotedName = val => $"`{EscapeQuoted(val, '`')}`";
                    break;
                default:
                    throw new NotSupportedException($"Model migration of '{dbType}' database is not supported.");
            }

            // Postgres booleans take the literal false. The other dialects store bool as bit,
            // bit(1) or NUMBER(1), so they get 0.
            var value = dbType == "Postgres" ? "false" : "0";
            // Example: table Users and column Enabled on SqlServer give Update [Users] Set
            // [Enabled] = 0.
            var commandText = $"Update {getQuotedName(tableName)} Set {getQuotedName(columnName)} = {value}";
            using var migrateCommand = con.CreateCommand();
            migrateCommand.CommandText = commandText;
            migrateCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Doubles every occurrence of quote so the value can sit between that quote pair. For
        /// example, a"b with '"' becomes a""b. A null value returns null.
        /// </summary>
        private static string EscapeQuoted(string value, char quote)
        {
            return value?.Replace(quote.ToString(), new string(quote, 2));
        }

        /// <summary>
        /// Returns null for an unknown databaseType. Callers reach this only after their own switch
        /// has accepted the name.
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

        /// <summary>
        /// Looks for the table/column pair in Firebird's RDB$RELATION_FIELDS catalog, with the
        /// names bound as @ parameters. The quoted ALTER TABLE ADD runs only when that lookup
        /// returns no row.
        /// </summary>
        private static void AddIfNotExistsFirebird(DbConnection con, string tableName, string columnName, string dbType)
        {
            var queryExistsString = "select 1 from RDB$RELATION_FIELDS rf where rf.RDB$RELATION_NAME = @tableName and rf.RDB$FIELD_NAME = @columnName";
            var parameters = new Dictionary<string, object>
            {
                ["@tableName"] = tableName,
                ["@columnName"] = columnName
            };
            var alterString = $"ALTER TABLE \"{EscapeQuoted(tableName, '"')}\" ADD \"{EscapeQuoted(columnName, '"')}\" {dbType};";
            AddIfNotExistsInternal(con, queryExistsString, parameters, alterString);
        }
        /// <summary>
        /// Same pattern for Oracle and DM. user_tab_cols covers only the current user's tables, and
        /// the parameters use the colon prefix.
        /// </summary>
        private static void AddIfNotExistsOracle(DbConnection con, string tableName, string columnName, string dbType)
        {
            var queryExistsString = "Select 1 from user_tab_cols where column_name = :columnName and table_name = :tableName";
            var parameters = new Dictionary<string, object>
            {
                [":columnName"] = columnName,
                [":tableName"] = tableName,
            };
            var alterString = $"alter table \"{EscapeQuoted(tableName, '"')}\" add (\"{EscapeQuoted(columnName, '"')}\" {dbType})";
            AddIfNotExistsInternal(con, queryExistsString, parameters, alterString);
        }

        /// <summary>
        /// Opens the connection if it is closed. The alter statement reuses the same command object
        /// after its parameters are cleared, because the DDL takes none.
        /// </summary>
        private static void AddIfNotExistsInternal(DbConnection con, string queryExistsString, Dictionary<string, object> parameters, string alterString)
        {
            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
            }

            using var existsCommand = con.CreateCommand();
            existsCommand.CommandText = queryExistsString;
            if (parameters != null)
            {
                foreach (var pair in parameters)
                {
                    var p = existsCommand.CreateParameter();
                    p.ParameterName = pair.Key;
                    p.Value = pair.Value;
                    existsCommand.Parameters.Add(p);
                }
            }

            // ExecuteScalar gives null when the query yields no rows, which means the column is
            // absent. Any row means it already exists.
            var result = existsCommand.ExecuteScalar();
            if (result == null)
            {
                existsCommand.Parameters.Clear();
                existsCommand.CommandText = alterString;
                existsCommand.ExecuteNonQuery();
            }
            else
            {
                // Logs the lookup values as key=value pairs, such as "@tableName=T,
                // @columnName=C".
                var parameterString = string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"));
                Log.Logger?.Warning($"Records already exist when executing scalar in function 'AddIfNotExistsInternal', params: {parameterString}");
            }
        }

        /// <summary>
        /// Postgres supports IF EXISTS and IF NOT EXISTS natively. The statement does nothing when
        /// the table is missing or the column is already there.
        /// </summary>
        private static string GetStringPostgres(string tableName, string columnName, string dbType)
        {
            return $"ALTER TABLE IF EXISTS \"{EscapeQuoted(tableName, '"')}\" ADD COLUMN IF NOT EXISTS \"{EscapeQuoted(columnName, '"')}\" {dbType};";
        }

        /// <summary>
        /// The literal copies escape single quotes for the string comparisons against
        /// INFORMATION_SCHEMA. The identifier copies escape ] for bracket quoting. The check covers
        /// only the current schema, through SCHEMA_NAME().
        /// </summary>
        private static string GetAddIfNotExistsStringSqlServer(string tableName, string columnName, string dbType)
        {
            var tableLiteral = EscapeQuoted(tableName, '\'');
            var columnLiteral = EscapeQuoted(columnName, '\'');
            var tableIdentifier = EscapeQuoted(tableName, ']');
            var columnIdentifier = EscapeQuoted(columnName, ']');
            return $@"IF NOT EXISTS (SELECT * 
		FROM INFORMATION_SCHEMA.COLUMNS
        WHERE TABLE_SCHEMA = SCHEMA_NAME()
		AND TABLE_NAME = '{tableLiteral}'
        AND COLUMN_NAME = '{columnLiteral}')
BEGIN
    ALTER TABLE [{tableIdentifier}] ADD [{columnIdentifier}] {dbType}
END";
        }

        /// <summary>
        /// Stores the names in session variables and counts matching columns in the current
        /// database. It then prepares and executes either SELECT 1 or the ALTER. Backslashes are
        /// doubled before double quotes because the names sit in double-quoted string literals.
        /// Backticks are doubled inside the SQL by REPLACE.
        /// </summary>
        private static string GetAddIfNotExistsStringMysql(string tableName, string columnName, string dbType)
        {
            var tableLiteral = EscapeQuoted(tableName?.Replace("\\", "\\\\"), '"');
            var columnLiteral = EscapeQuoted(columnName?.Replace("\\", "\\\\"), '"');
            return $@"SET @dbname = DATABASE();
SET @tablename = ""{tableLiteral}"";
SET @columnname = ""{columnLiteral}"";
SET @preparedStatement = (SELECT IF(
  (
	SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS

	WHERE
	  (table_name = @tablename)

	  AND (table_schema = @dbname)

	  AND (column_name = @columnname)
  ) > 0,
  ""SELECT 1"",
  CONCAT(""ALTER TABLE `"", REPLACE(@tablename, '`', '``'), ""` ADD `"", REPLACE(@columnname, '`', '``'), ""` {dbType};"")
));
			PREPARE alterIfNotExists FROM @preparedStatement;
			EXECUTE alterIfNotExists;
			DEALLOCATE PREPARE alterIfNotExists; ";
        }

        /// <summary>
        /// Must equal the purpose the tokens were originally protected with, or Unprotect throws.
        /// </summary>
        const string purpose = "IntergartionToken";

        /// <summary>
        /// Unprotects each stored integration token with the purpose-bound protector and protects
        /// it again with DataProtector.Protect. It then updates the token's record in the session.
        /// </summary>
        internal static void TokenGenerateMigrated(IStorageSessionFactory sessionFactory, IDataProtectionProvider dataProtectionProvider)
        {
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);
            var tokens = session.Query<IntegrationToken>().ToList();
            foreach (var token in tokens)
            {
                var t = token.Value.Token;

                string newT;
                try
                {
                    // Creating the protector inside the try means a failure here also counts as a
                    // failure for that token. The token is logged and left unchanged.
                    var protector = dataProtectionProvider.CreateProtector(purpose);
                    newT = protector.Unprotect(t);
                }
                catch (Exception ex)
                {
                    Log.Logger?.Error(ex, $"migration integration token {token.Id} failed.");
                    continue;
                }
                var crypt = DataProtector.Protect(newT);
                token.Value.Token = crypt;
                session.Update(token.Id, token.Value);
            }

            // All token updates are committed together after the loop.
            session.ApplyChanges();
        }

        /// <summary>
        /// Adds three RoleDocumentColumn rows for global$Everyone, for the columns type, updateBy
        /// and updated. It does not check for existing rows first, so each run adds three more.
        /// </summary>
        public static void RoleControlColumnMigrated(IStorageSessionFactory sessionFactory)
        {
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);
            var tokens = new List<string>() { "type", "updateBy", "updated" };
            foreach (var token in tokens)
            {
                session.Add(new RoleDocumentColumn()
                {
                    Role = "global$Everyone",
                    Column = token
                });
            }
            session.ApplyChanges();
        }

        /// <summary>
        /// Moves legacy rows from role "Everyone" to "global$Everyone". With only old rows, each is
        /// renamed: 3 old and 0 new give 3 updates. With both old and new rows, the old ones are
        /// deleted. With no old rows, nothing changes.
        /// </summary>
        public static void RoleControlColumnMigrated_v60(IStorageSessionFactory sessionFactory)
        {
            using var session = sessionFactory.OpenSession(Users.LocalAdmin);

            // Everyone
            var oldRoleEnvelopes = session.Query<RoleDocumentColumn>().Where(item => item.Value.Role == "Everyone").ToList();
            // The count is taken before any rename, so the two if blocks below are mutually
            // exclusive.
            var newRoleCount = session.Query<RoleDocumentColumn>().Where(item => item.Value.Role == "global$Everyone").Count();
            // 无 新，有 旧
            // 修改 旧 为 新
            if (oldRoleEnvelopes.Any() && newRoleCount == 0)
            {
                foreach (var envelop in oldRoleEnvelopes)
                {
                    envelop.Value.Role = "global$Everyone";
                    session.Update(envelop);
                }
            }

            // 有 新，有 旧（存在前版本共存问题）
            // 删除 旧
            if (oldRoleEnvelopes.Any() && newRoleCount > 0)
            {
                foreach (var envelop in oldRoleEnvelopes)
                {
                    session.Delete(envelop);
                }
            }

            // Renames or deletes are committed in one call.
            session.ApplyChanges();
        }
    }
}
