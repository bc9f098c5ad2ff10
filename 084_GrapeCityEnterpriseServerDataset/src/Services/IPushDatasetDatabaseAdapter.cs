using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset.Model;

namespace Grapecity.Enterprise.Server.Dataset.Services
{

    /// <summary>
    /// Step order matters: the data file is written before the directory file is switched to it, so
    /// readers never see a directory pointing at incomplete data.
    /// </summary>
    public interface IPushDatasetDatabaseAdapter
    {
        /// <summary>
        /// create table;
        /// 1. create new column fragment in analysis host
        /// 2. prepare write stream of directory file, data backing file, and metadata file, with placeholder size in data file, to be overwritten later.
        /// 3. finalize column fragment
        /// </summary>
        /// <param name="datasetId">
        /// push dataset document id
        /// </param>
        /// <param name="columns">
        /// column names and types in order
        /// </param>
        Task CreateTableAsync(string datasetId, IEnumerable<Column> columns);

        /// <summary>
        /// drop table;
        /// 1. drop column fragment in analysis host
        /// 2. delete data file and metadata file
        /// 3. change directory file to empty except version
        /// </summary>
        Task DropTableAsync(string datasetId);

        /// <summary>
        /// update table;
        /// 1. drop column fragment in analysis host
        /// 2. rewrite data file
        /// 3. create new column fragment in analysis host
        /// 4. change directory file
        /// 5. finalize column fragment
        /// </summary>
        Task UpdateTableAsync(string datasetId, IEnumerable<Column> columns);

        /// <summary>
        /// add data, split and append data;
        /// append data cache for analysis
        /// if queryData not called immediately after AddData, there will be one data version difference
        /// 1. change directory file
        /// 2. split and append data file and metadata file
        /// 3. append data cache
        /// </summary>
        Task AddDataAsync(string datasetId, IEnumerable<Column> columns, IEnumerable<IEnumerable<object>> rows, bool overwrite);
        
        /// <summary>
        /// A rowLimit of -1 returns every row; results may lag one data version behind a preceding
        /// AddDataAsync.
        /// </summary>
        Task<(IEnumerable<IEnumerable<object>> Data, IReadOnlyList<(string Name, Type Type)> Columns)> QueryDataAsync(
            string datasetId,
            PushDatasetModel pushDatasetModel,
            int rowLimit = -1);

        /// <summary>
        /// clear data by where clause
        /// 1. update column fragment's version in analysis host
        /// 2. change directory file
        /// </summary>
        Task ClearDataAsync(string datasetId, string whereClause);

        /// <summary>
        /// for custom sql
        /// </summary>
        /// <returns>
        /// the data reader to read output
        /// </returns>
        Task<(IDbConnection DbConnection, IDataReader DataReader)> ExecuteQuerySqlAsync (
            string datasetId,
            string sql,
            IEnumerable<(string ParameterName, object Value, bool IsCotParameter)> sqlParameters);


    }
}
