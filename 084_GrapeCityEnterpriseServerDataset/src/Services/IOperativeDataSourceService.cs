/*
 * Declares data source operations, mostly run against a storage session: add a data source
 * document, delete one, read table schemas through a provider manager, get a file id from a
 * connection string, build generated parameter values, and create a data extraction task through
 * the dataset task manager.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Data.DataSource.ProviderManager;
using GrapeCity.Enterprise.Data.DatasetManager;
using Grapecity.Enterprise.Server.Dataset.Model;
using Grapecity.Enterprise.Server.Dataset.Tasks;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    public interface IOperativeDataSourceService
    {
        /// <summary>
        /// extractData is required. fileName is optional and defaults to null.
        /// </summary>
        Task<Envelope<Grapecity.Enterprise.Server.Storage.Document>> AddDataSourceAsync(
             IStorageSession session,
             string title,
             GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument content,
             bool extractData,
             string fileName = null
              );

        /// <summary>
        /// force has no default, so every caller must choose it explicitly.
        /// </summary>
        Task DeleteDataSourceAsync(
          IStorageSession session,
          string docId,
          bool force
        );

        string GetDataSourceFileIdFromConnectionString(string connectionString);

        /// <summary>
        /// schema, tablename and type are plain strings. The result is a sequence of
        /// ColumnViewModel.
        /// </summary>
        Task<IEnumerable<ColumnViewModel>> GetTableSchemasAsync(IStorageSession session, IProviderManager providerMgr, string datasourceId, string schema, string tablename, string type);

        /// <summary>
        /// Each tuple carries a name, a value, a CLR type and a group. The method name marks these
        /// values as generated rather than entered by a user.
        /// </summary>
        List<(string name, object value, Type type, string group)> GenerateFakeParameterValue(List<QueryParameterViewModel> Parameters);

         /// <summary>
         /// Returns IDatasetTaskInfo, so the caller can follow the task through its TaskId and
         /// Status.
         /// </summary>
         IDatasetTaskInfo CreateDataExtractionTask(
            IUser currentUser,
            GrapeCity.Enterprise.Storage.Facade.IStorageSessionFactory docEngine,
            IDatasetManager datasetManager,
            GrapeCity.Enterprise.Data.Abstraction.DataSourceDocument datasourceDoc,
            IDatasetTaskManager taskMgr
        );
    }
}
