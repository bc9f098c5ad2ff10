/*
 * Declares dataset document operations. It covers add, update and extension delete through a
 * storage session, and reading a dataset document by id. It also revises runtime parameter values
 * against the document's declared parameters and the user's claims. Records come back as
 * FileContent, either from a cache-or-direct path or from an export path.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Claims;
using Grapecity.Enterprise.Server.Dataset.Model;
using Microsoft.AspNetCore.Http;
using GrapeCity.Enterprise.Data.DatasetManager;
using GrapeCity.Enterprise.Data.Abstraction;
using Grapecity.Enterprise.Server.Dataset.FileWriter;
using GrapeCity.Enterprise.Storage.Facade;
using System;
using Grapecity.Enterprise.Server.Storage;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    public interface IOperativeDatasetService
    {
        /// <summary>
        /// comment is required, while description is optional and defaults to null.
        /// </summary>
        Task<Envelope<Document>> AddDatasetAsync(
            IStorageSession session,
            DataSetDocument document,
            IReadOnlyList<string> tags,
            string comment,
            string description = null);

        Task DeleteDatasetExtensionAsync(
            IStorageSession session,
            string docId);

        /// <summary>
        /// Takes the runtime values, the document's declared parameters and the names that allow
        /// multiple values, and returns a revised list. ignoreUserContext defaults to true.
        /// </summary>
        IReadOnlyList<DatasetParameterValue> ReviseParameterValues(ClaimsPrincipal user, IReadOnlyList<DatasetParameterValue> runtimeParameters, IReadOnlyList<DataSetQueryParameter> dsDocParameters, IReadOnlyList<string> multiValueParameters, bool ignoreUserContext = true);

        /// <summary>
        /// Takes both the existing envelope and the new document content, and returns an envelope.
        /// </summary>
        Task<Envelope<Document>> UpdateDatasetAsync(
            IStorageSession session,
            Envelope<Document> docEnv,
            DataSetDocument document,
            IReadOnlyList<DataSourceInfo> dataSourceInfos,
            string comment);

        /// <summary>
        /// None of these parameters has a default. cancelToken comes before rowCount, so both must
        /// be passed in this order.
        /// </summary>
        Task<FileContent> GetCacheOrDirectDatasetRecordAsync(string id, DataSetDocument dataModel, IReadOnlyList<DatasetParameterValue> parameterValues, IExecuteSession documentSession, IDatasetManager datasetManager, IHttpContextAccessor httpContextAccessor, IDatasetModelValidatorFactory modelValidatorFactory, ClaimsPrincipal user, bool usePreviewFormatter, CancellationToken cancelToken, int rowCount);

        /// <summary>
        /// Reports the outcome in a tuple: a success flag, the dataset as object, its envelope and
        /// an error message.
        /// </summary>
        Task<(bool success, object dataset, Envelope<Document> envelope, string errorMsg)> GetDataSetDocumentByDocIdAsync(string documentId, IStorageSession documentSession);

        /// <summary>
        /// dataModel is typed as object and comes with a file extension string, unlike the
        /// DataSetDocument taken by the cache-or-direct method.
        /// </summary>
        Task<FileContent> GetDatasetRecordAsync(string id, object dataModel, string dataModelFileExtension, System.Threading.CancellationToken cancelToken, DatasetExportModel model, ClaimsPrincipal User, IServiceProvider scopedServiceProvider);
    }
}
