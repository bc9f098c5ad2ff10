/*
 * Checks that the datasource a semantic model references can still be used by the caller.
 * ValidateRefDatasourceAsync reads the reference records through a local-admin session. It raises
 * StreamDataHostException carrying a 400 result, with code 1402 when the datasource is gone and
 * 1401 when the caller lacks execute permission.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;

namespace Grapecity.Enterprise.Server.Dataset
{
    public partial class DatasetController : NoCacheControllerBase<DatasetController>
    {
        private async Task ValidateRefDatasourceAsync(Revision<Document> semanticModelRevision, IExecuteSession executeSession)
        {
            // The lookups run as local admin, so the reference and document rows are readable
            // whatever the caller's rights. The caller's own rights are checked separately through
            // executeSession at the end.
            using var docSession = executeSession.SessionFactory.OpenSession(Users.LocalAdmin);

            //Get The Datasource applied to the semantic model
            var possibleDatasourceReference = await (from dr in docSession.Query<DocumentReference>()
                                                     where dr.Value.DocumentId == semanticModelRevision.RefId
                                                                  && dr.Value.DocumentVersion == semanticModelRevision.Version
                                                     where dr.Value.ResourceType == "dsc"
                                                     select new
                                                     {
                                                         // Only the first reference of resource type "dsc"
                                                         // from this exact model id and version is taken.
                                                         DsId = dr.Value.RefId,
                                                         DsVersion = dr.Value.RefVersion,
                                                         Removed = dr.Value.RefHasBeenRemoved
                                                     }).AsAsync(docSession).FirstOrDefaultAsync();

            //No datasource is referenced by the semantic model
            if (possibleDatasourceReference == null)
            {
                return;
            }

            // A reference flagged as removed fails with the same 1402 error as a missing document,
            // so callers cannot tell the two apart.
            if (possibleDatasourceReference.Removed == true)
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new { ErrorCode = 1402, DsId = possibleDatasourceReference.DsId, Message = "The datasource referenced by the semantic model was not found." }));
            }

            //The Datasource does not exist
            bool datasourceExists = await docSession.Query<Document>()
                .Where(d => d.Id == possibleDatasourceReference.DsId && d.Version == possibleDatasourceReference.DsVersion)
                .AsAsync(docSession).AnyAsync();
            // Existence is checked at the referenced version, so a datasource that exists only at
            // another version also fails here.
            if (!datasourceExists)
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new { ErrorCode = 1402, DsId = possibleDatasourceReference.DsId, Message = "The datasource referenced by the semantic model was not found." }));
            }

            //The Datasource exists but execute user has no enough permission to access
            bool selectPermission = await executeSession.HasPermissionsAsync<Document>(possibleDatasourceReference.DsId, Operations.Execute);
            // Permission is checked by id only and after existence, so a missing datasource
            // reports 1402 rather than 1401.
            if (!selectPermission)
            {
                throw new StreamDataHostException(new BadRequestObjectResult(new { ErrorCode = 1401, DsId = possibleDatasourceReference.DsId, Message = "You have not enough permission to access the datasource document referenced by the semantic model." }));
            }

        }
    }

    class BadRequstResult
    {
        public string ErrorCode { get; set; }

        public InnerError InnerError { get; set; }

        /// <summary>
        /// Starts as an empty dictionary, so entries can be added without a null check.
        /// </summary>
        public Dictionary<string, string> ErrorDataDict { get; set; } = new Dictionary<string, string>();
    }
}
