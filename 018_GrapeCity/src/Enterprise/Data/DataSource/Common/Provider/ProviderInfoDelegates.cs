/*
 * Declares the delegate shapes through which a data provider describes its SQL dialect and
 * connection details. Callers plug in provider-specific functions for quoting names and
 * parameters, building preview queries, joining strings and reading data source parameters from a
 * connection string.
 */
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Provider
{
    public static class ProviderInfoDelegates
    {
        /// <summary>
        /// The connection defaults to null, so callers may quote names without passing one.
        /// </summary>
        public delegate string GetQuoteName(string schemaName, string tableName, DbConnection dbconnection = null);

        /// <summary>
        /// Returns the parameter as written in the SQL text and the name given to the driver's parameter.
        /// </summary>
        public delegate (string parameterName, string quotedParameter) GetQuoteParameter(string parameterName);

        public delegate string GetStrConcate(string[] items);

        /// <summary>
        /// The string array lets one preview yield more than one SQL text.
        /// </summary>
        public delegate string[] GetPreviewSql(string primitiveSql, int rowLimit);

        public delegate string[] GetTablePreviewSql(string schemaName, string tableName, int rowLimit, DbConnection dbconnection = null);

        public delegate string GetUnderlyingProviderName();

        public delegate bool IndexedParametersRequired();

        public delegate IReadOnlyList<DataSourceParameterDefinition> GetDataSourceParameters(string connectionString);

        public delegate IReadOnlyList<(string name, string srcName, string serverFilterRequest)>
            CheckUsedDataSourceParameters(string connectionString, string sql);

        public delegate bool HasDataSourceParameters(string connectionString);

        public delegate bool CanImportToLocalDb(string connectionString);
    }
}
