using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Entry point for running, previewing and extracting dataset data.
    /// </summary>
    public interface IDatasetManager
    {
        /// <summary>
        /// Each query method returns a result together with a ResourceCleanUp that the caller
        /// should invoke once done reading.
        /// </summary>
        IProviderManager ProviderManager { get; }

        (IResultProvider, ResourceCleanUp) QueryData(FennetixQueryParameter parameter, int? rowLimit);

        (IResultProvider, ResourceCleanUp) PreviewTableData(DataSourceInfo dataSource, string schemaName, string tableName, int rowLimit, DataSourceParameter[] datasourceParameters, Dictionary<string, (string, string, List<CustomTableProcedureParameter>)> procedureParametersDic);

        (IResultProvider, ResourceCleanUp) PreviewDataBySql(string providerName, string connectionString, string tableName, string commandText, QueryType queryType, int rowLimit, List<(string, object, Type, string)> parameters, DataSourceParameter[] datasourceParameters, Dictionary<string, (string, string, List<CustomTableProcedureParameter>)> procedureParametersDic);

        /// <summary>
        /// Fills in the SQL command on the given query argument instead of returning it.
        /// </summary>
        void GenerateSqlCommand(FennetixQueryParameter queryArgument);

        bool ClearLocalStorageSchema(string datasourceId);

        /// <summary>
        /// The version number marks which stored copy of the extracted data is written.
        /// </summary>
        void ExtractData(DataSourceInfo dataSourceInfo, int version);

        /// <summary>
        /// Returns a callback that takes a string and an int.
        /// </summary>
        Action<string, int> ExtractData(DataSourceDocument datasourceDoc);

        (IResultProvider, ResourceCleanUp) QueryDataInIndexedMode(FennetixQueryParameter parameter);

        ILoggerFactory LoggerFactory { get; }
    }
}
