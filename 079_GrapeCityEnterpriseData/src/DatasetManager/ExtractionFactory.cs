/*
 * Maps a storage type name to an extractor, and to the name of the adapter provider used for the
 * local extraction store. Both lookups lower-case the name first, so matching ignores case. Both
 * accept the same six types, and null or any other value throws NotSupportedException.
 * DataProviderManager uses the returned provider name to find the adapter among its loaded
 * providers. ExtractionDataAccessProviderTypes lists the adapter connection types for those six
 * stores.
 */
#nullable enable
using System;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle.Extract;
using GrapeCity.Enterprise.Data.DataExtraction.Abstraction;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase.Extract;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM.Extract;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.DM;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql.Extract;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.MySql;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Oracle;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Postgres.Extract;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.Kingbase;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer.Extract;
using GrapeCity.Enterprise.Data.DataExtraction.Adapter.SqlServer;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    internal static class ExtractionFactory
    {
        /// <summary>
        /// Builds a new extractor on each call and hands it the logger factory. For example,
        /// "PostgreS" lowers to "postgres" and yields a PostgresExtractor.
        /// </summary>
        public static IDataExtractor GetExtractor(string? storageType, ILoggerFactory loggerFactory)
        {
            switch (storageType?.ToLower())
            {
                case "postgres":
                    return new PostgresExtractor(loggerFactory);
                case "sqlserver":
                    return new SqlServerExtractor(loggerFactory);
                case "oracle":
                    return new OracleExtractor(loggerFactory);
                case "mysql":
                    return new MySqlExtractor(loggerFactory);
                case "kingbase":
                    return new KingbaseExtractor(loggerFactory);
                case "dm":
                    return new DMExtractor(loggerFactory);
                default:
                    throw new NotSupportedException("Specific Storage type is not supported.");
            }
        }

        /// <summary>
        /// The returned name is looked up in the loaded provider table; a name with no loaded
        /// provider makes GetProviderInfo return null.
        /// </summary>
        public static string GetExtractedProviderName(string? storageType)
        {
            switch (storageType?.ToLower())
            {
                case "postgres":
                    return "PostgresAdapter";
                case "sqlserver":
                    return "SqlServerAdapter";
                case "oracle":
                    return "OracleAdapter";
                case "mysql":
                    return "MySqlAdapter";
                case "kingbase":
                    return "KingbaseAdapter";
                case "dm":
                    return "DMAdapter";
                default:
                    throw new NotSupportedException("Specific Storage type is not supported.");
            }
        }

        /// <summary>
        /// Lists the adapter connection types in the same order as the switch cases. The setter is
        /// private, so only this class can replace the array.
        /// </summary>
        internal static Type[] ExtractionDataAccessProviderTypes { get; private set; } = new Type[] {
                typeof(GcPostgresAdapterConnection),
                typeof(GcSqlServerAdapterConnection),
                typeof(GcOracleAdapterConnection),
                typeof(GcMySqlAdapterConnection),
                typeof(GcKingbaseAdapterConnection),
                typeof(GcDMAdapterConnection)
            };
    }
}
