/*
 * Entry points for querying datasets, previewing tables and SQL text, generating SQL, clearing a
 * data source's local schema, and extracting data from data sources. Each query and preview method
 * returns a result provider paired with a ResourceCleanUp value.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public interface IDatasetManager
    {
        /// <summary>
        /// rowLimit is nullable for QueryData, unlike the plain int the preview methods take.
        /// </summary>
        IProviderManager ProviderManager { get; }

        (IResultProvider Result, ResourceCleanUp ResourceCleanUp) QueryData(FennetixQueryParameter parameter, int? rowLimit);

        (IResultProvider Result, ResourceCleanUp ResourceCleanUp) PreviewTableData(DataSourceInfo dataSource, string schemaName, string tableName, int rowLimit, DataSourceParameter[] datasourceParameters, Dictionary<string, (string, string, List<CustomTableProcedureParameter>)> procedureParametersDic);

        (IResultProvider Result, ResourceCleanUp ResourceCleanUp) PreviewDataBySql(string providerName, string connectionString, string tableName, string commandText, QueryType queryType, int rowLimit, List<(string ColumnName, object value, Type type, string targeType)> parameters, DataSourceParameter[] datasourceParameters, Dictionary<string, (string, string, List<CustomTableProcedureParameter>)> procedureParametersDic);

        void GenerateSqlCommand(FennetixQueryParameter queryArgument);

        bool ClearLocalStorageSchema(string datasourceId);

        void ExtractData(DataSourceInfo dataSourceInfo, int version);

        /// <summary>
        /// Unlike the overload above, this one takes a data source document and returns an action
        /// taking a string and an int.
        /// </summary>
        Action<string, int> ExtractData(DataSourceDocument datasourceDoc);

        (IResultProvider Result, ResourceCleanUp ResourceCleanUp) QueryDataInIndexedMode(FennetixQueryParameter parameter);

        ILoggerFactory LoggerFactory { get; }
    }
}
