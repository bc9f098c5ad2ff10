/*
 * Reads the "portal:auditlog" configuration section, picks a database provider and builds its
 * connection string, either from a raw value or from separate per-provider keys.
 * InitAuditLogConfig is the entry point. It returns null when auditing is off or the settings are
 * incomplete. DeleteExpiredLog relies on that null to skip work; otherwise it opens an
 * AuditLogContext and removes rows older than the configured number of days from three tables. The
 * cutoff is held in a static field that each cleanup call sets before its queries are built.
 * CovertDocumentTypeFriendly and TryGetPort are small helpers: one maps document type codes to
 * display names, the other supplies default ports.
 */
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Services.AuditLogService
{
    internal class AuditLogUtil
    {
        /// <summary>
        /// Prefix of every configuration key read here; nested keys are joined with ':' as
        /// IConfiguration section paths expect.
        /// </summary>
        private const string _configPath = "portal:auditlog";
        /// <summary>
        /// Cutoff read by the cleanup queries' lambdas; DeleteExpiredLog sets it before building
        /// them, so it holds whatever the latest call stored.
        /// </summary>
        private static DateTime _expireDataTime;
        /// <summary>
        /// Returns null instead of throwing when a setting is missing or invalid, so callers treat
        /// null as "no usable audit database".
        /// </summary>
        public static AuditLogConfig InitAuditLogConfig(IConfiguration configuration)

        {
            var turnOnAuditing = configuration[$"{_configPath}:turnOnAuditing"];
            // An absent key counts as auditing off.
            if (turnOnAuditing == null)
            {
                return null;
            }

            // The comparison ignores case, so "False" also turns auditing off here; any other
            // value goes on to the provider checks.
            if (string.Equals(turnOnAuditing, "false", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            // GetDatabaseType lower-cases the text before matching, and a missing or unrecognised
            // provider yields Unknown.
            var auditLogDatabaseType = GetDatabaseType(configuration[$"{_configPath}:provider"]);
            var openAdvancedOption = configuration[$"{_configPath}:openAdvancedOption"];
            var connectionStringBase = configuration[$"{_configPath}:connectionString"];
            // All three are required: an Unknown provider, a null or empty openAdvancedOption, or
            // a null connectionString returns null; connectionString must exist even when
            // per-provider keys are used, though an empty value passes.
            if (auditLogDatabaseType == AuditLogDatabaseType.Unknown || string.IsNullOrEmpty(openAdvancedOption) ||
                connectionStringBase == null)
            {
                return null;
            }

            // Only "true", in any case, uses the raw connection string; any other non-empty value builds
            // one from the per-provider keys, which may yield an empty string if a required key is
            // missing.
            return new AuditLogConfig
            {
                AuditLogDatabaseType = auditLogDatabaseType,
                ConnectionString = string.Equals(openAdvancedOption, "true", StringComparison.OrdinalIgnoreCase)
                    ? connectionStringBase
                    : GenerateConnectionString(configuration, auditLogDatabaseType)
            };
        }

        /// <summary>
        /// Never throws: any exception, including one from the database, is caught below and
        /// reported as a warning when a logger is given.
        /// </summary>
        public static void DeleteExpiredLog(IConfiguration configuration, ILogger logger)
        {
            try
            {
                if (configuration == null)
                {
                    return;
                }

                var storeDaysStr = configuration[$"{_configPath}:storeDays"];
                if (storeDaysStr == null)
                {
                    return;
                }

                // A non-numeric storeDays skips cleanup without a warning.
                if (!int.TryParse(storeDaysStr, out var storeDays))
                {
                    return;
                }
                // Example: storeDays "30" puts the cutoff 30 days before now in UTC, and "0" puts
                // it at now; a negative value moves it into the future, and a value too large for
                // AddDays throws and is caught below.
                _expireDataTime = DateTime.UtcNow.AddDays(-1 * storeDays);
                // Checked after the cutoff is set, so a disabled or incomplete audit configuration
                // still leaves the database untouched.
                var auditLogConfig = InitAuditLogConfig(configuration);
                if (auditLogConfig == null)
                {
                    return;
                }

                // The using declaration disposes the context when the try block ends, including
                // when an exception leaves it.
                using var context = new AuditLogContext(auditLogConfig.AuditLogDatabaseType,
                    auditLogConfig.ConnectionString);
                // Each table is filtered on its own UTCTime column against the same cutoff; rows
                // stamped exactly at the cutoff are kept.
                var removeRequestInfos = context.RequestInfos.Where(a => a.UTCTime < _expireDataTime);
                context.RequestInfos.RemoveRange(removeRequestInfos);
                var removeSemanticAttributeInfos = context.SemanticAttributeInfos.Where(
                    s => s.UTCTime < _expireDataTime);
                context.SemanticAttributeInfos.RemoveRange(removeSemanticAttributeInfos);
                var removeServiceInfos = context.ServiceInfos.Where(s => s.UTCTime < _expireDataTime);
                context.ServiceInfos.RemoveRange(removeServiceInfos);
                // The removals from all three tables are persisted by this single call.
                context.SaveChanges();
            }
            catch
            {
                // Only a fixed message is logged; the exception details are dropped.
                if (logger != null)
                {
                    logger.LogWarning("delete audit log expired data fail.");
                }
            }
        }

        /// <summary>
        /// Rebuilds the lookup on every call, and keys match case-sensitively, so "DSC" comes back
        /// unchanged. Example: "rdl" gives "Report", "xyz" gives "xyz"; a null documentType makes
        /// ContainsKey throw.
        /// </summary>
        public static string CovertDocumentTypeFriendly(string documentType)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>()
            {
                { "dsc", "Data source" },
                { "smdsc", "Data Model" },
                { "dataset", "Dataset" },
                { "theme", "Theme" },
                { "lr", "Language Resource" },
                { "image/jpeg", "Jpeg" },
                { "image/bmp", "Bmp" },
                { "image/gif", "Gif" },
                { "image/png", "Png" },
                { "image/svg", "Svg" },
                { "dbd", "Dashboard" },
                { "rdl", "Report" },
                { "rdlx-template", "Report Template" },
                { "rdlx-master", "Master Report" },
                { "geoJson", "Map Data" },
                { "visual", "Custom Visualization" },
                { "floorPlan", "Floor Plan" },
                { "font/ttf", "TTF" },
                { "font/otf", "OTF" },
                { "font/woff", "WOFF" },
                { "font/woff2", "WOFF2" },
                { "font/svg", "SVG" },
                { "font/eot", "EOT" },
                { "font/webfont", "WEBFONT" }
            };

            if (!dictionary.ContainsKey(documentType))
            {
                return documentType;
            }

            return dictionary[documentType];
        }
        /// <summary>
        /// Both null and empty fall back to the default; whitespace is returned as given.
        /// </summary>
        public static string TryGetPort(string port, string defaultValue)
        {
            if (string.IsNullOrEmpty(port))
            {
                return defaultValue;
            }

            return port;
        }

        private static AuditLogDatabaseType GetDatabaseType(string databaseType)
        {
            // ToLower uses the current culture, so "MySQL" maps to MySql; a null input falls to
            // default through the null-conditional and gives Unknown.
            switch (databaseType?.ToLower())
            {
                case "ms sql server":
                    return AuditLogDatabaseType.SqlServer;
                case "mysql":
                    return AuditLogDatabaseType.MySql;
                case "postgressql":
                    return AuditLogDatabaseType.Postgres;
                case "oracle":
                    return AuditLogDatabaseType.Oracle;
                default:
                    return AuditLogDatabaseType.Unknown;
            }
        }

        /// <summary>
        /// Returns an empty string when any required key is missing; only the port keys are
        /// optional and fall back to the provider's standard port.
        /// </summary>
        private static string GenerateConnectionString(IConfiguration configuration,
            AuditLogDatabaseType auditLogDatabaseType)
        {
            switch (auditLogDatabaseType)
            {
                case AuditLogDatabaseType.SqlServer:
                {
                    var sqlServerServerName = configuration[$"{_configPath}:sqlServerServerName"];
                    var port = configuration[$"{_configPath}:sqlServerPort"];
                    var sqlServerDatabaseName = configuration[$"{_configPath}:sqlServerDatabaseName"];
                    var sqlServerAuthenticationMethod = configuration[$"{_configPath}:sqlServerAuthenticationMethod"];
                    var sqlServerUserName = configuration[$"{_configPath}:sqlServerUserName"];
                    var sqlServerPassword = configuration[$"{_configPath}:sqlServerPassword"];
                    // The user name and password must be present even for integrated security,
                    // where they are not put into the string.
                    if (sqlServerServerName == null || sqlServerDatabaseName == null ||
                        sqlServerAuthenticationMethod == null || sqlServerUserName == null ||
                        sqlServerPassword == null)
                    {
                        return string.Empty;
                    }

                    // Exact, case-sensitive match. Example: server "db", empty port and database
                    // "audit" give "Server=db,1433;Database=audit;Integrated Security=true"; any
                    // other method value uses the SQL login form below.
                    if (sqlServerAuthenticationMethod == "integration")
                    {
                        return
                            $"Server={sqlServerServerName},{TryGetPort(port, "1433")};Database={sqlServerDatabaseName};Integrated Security=true";
                    }

                    return
                        $"Server={sqlServerServerName},{TryGetPort(port, "1433")};Database={sqlServerDatabaseName};User Id={sqlServerUserName};Pwd={sqlServerPassword}";
                }
                case AuditLogDatabaseType.MySql:
                {
                    var mySqlServerName = configuration[$"{_configPath}:mySqlServerName"];
                    var port = configuration[$"{_configPath}:mySqlPort"];
                    var mySqlDatabaseName = configuration[$"{_configPath}:mySqlDatabaseName"];
                    var mySqlUserName = configuration[$"{_configPath}:mySqlUserName"];
                    var mySqlPassword = configuration[$"{_configPath}:mySqlPassword"];
                    if (mySqlServerName == null || mySqlDatabaseName == null || mySqlUserName == null ||
                        mySqlPassword == null)
                    {
                        return string.Empty;
                    }

                    // Example: with mySqlPort absent, the string carries Port=3306.
                    return
                        $"Server={mySqlServerName};Port={TryGetPort(port, "3306")};Database={mySqlDatabaseName};Uid={mySqlUserName};Pwd={mySqlPassword}";
                }
                case AuditLogDatabaseType.Oracle:
                {

                    var oracleServerName = configuration[$"{_configPath}:oracleServerName"];
                    var port = configuration[$"{_configPath}:oraclePort"];
                    var oracleServiceName = configuration[$"{_configPath}:oracleServiceName"];
                    var oracleUserName = configuration[$"{_configPath}:oracleUserName"];
                    var oraclePassword = configuration[$"{_configPath}:oraclePassword"];
                    if (oracleServerName == null || oracleServiceName == null || oracleUserName == null ||
                        oraclePassword == null)
                    {
                        return string.Empty;
                    }

                    // The port default is inlined with the same null-or-empty rule as TryGetPort,
                    // and the data source is a quoted descriptor that names a service rather than
                    // a SID.
                    return
                        $"USER ID={oracleUserName};PASSWORD={oraclePassword};DATA SOURCE='(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={oracleServerName})(PORT={(string.IsNullOrEmpty(port) ? "1521" : port)}))(CONNECT_DATA=(SERVICE_NAME={oracleServiceName})))'";
                }
                case AuditLogDatabaseType.Postgres:
                {
                    var postgresHost = configuration[$"{_configPath}:postgresHost"];
                    var port = configuration[$"{_configPath}:postgresPort"];
                    var postgresDatabaseName = configuration[$"{_configPath}:postgresDatabaseName"];
                    var postgresUserName = configuration[$"{_configPath}:postgresUserName"];
                    var postgresPassword = configuration[$"{_configPath}:postgresPassword"];
                    if (postgresHost == null || postgresDatabaseName == null || postgresUserName == null ||
                        postgresPassword == null)
                    {
                        return string.Empty;
                    }

                    // Example: host "pg", no port and database "audit" give
                    // "...;Host=pg;Port=5432;Database=audit", with the user fields first.
                    return
                        $"User ID={postgresUserName};Password={postgresPassword};Host={postgresHost};Port={TryGetPort(port, "5432")};Database={postgresDatabaseName}";
                }
                // Not reached from InitAuditLogConfig, which returns before calling this when the
                // provider is Unknown.
                default:
                    return string.Empty;
            }
        }
    }
}
