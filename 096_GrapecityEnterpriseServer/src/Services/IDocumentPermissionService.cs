/*
 * Internal contract for changing document permissions: granting and revoking ACL entries and
 * custom permissions, passing execute rights on to documents that a document refers to, and
 * writing audit log entries for these changes. Most methods take an IStorageSession, some
 * explicitly an admin session, and several take an IServiceProvider for resolving further
 * services. Permission sets appear as maps from a role string to Operations values, or as lists of
 * AccessControlEntry.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Grapecity.Enterprise.Server.Services.WorkerExecution;
using Microsoft.Extensions.DependencyInjection;
using GrapeCity.Enterprise.Identity;
using GrapeCity.Enterprise.Storage.Facade;
using System.Linq;
using System;
using Grapecity.Enterprise.Server.Controllers.GraphQl;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services
{
    internal interface IDocumentPermissionService
    {
        /// <summary>
        /// revokes is optional and defaults to null, and the caller passes in the current custom
        /// permissions.
        /// </summary>
        void ChangeCustomPermission(IStorageSession session, IDocumentCustomPermissionsCRUDService customPermissionService, string documentId,
            List<Storage.DocumentCustomPermission> currentCustomPermission, List<Storage.DocumentCustomPermission> grants, List<Storage.DocumentCustomPermission> revokes = null);
    
        /// <summary>
        /// Returns the granted and revoked entries plus NonExistPermissions, which are Operations
        /// grouped by a string key, the same shape that AfterAddNewPermissionToDocument takes as
        /// nonExistPermissions.
        /// </summary>
        Task<(List<AccessControlEntry> GrantPermission, List<AccessControlEntry> RevokePermissions, IEnumerable<System.Linq.IGrouping<string, GrapeCity.Enterprise.Storage.Facade.Operations>> NonExistPermissions)>
            ChangePermissionAsync(IStorageSession adminSession, Envelope<Storage.Document> document, IReadOnlyDictionary<string, Operations> currentPermissions,
                List<AccessEntryDto> grants, List<AccessEntryDto> revokes, IServiceProvider serviceProvider);
    
        Task<List<string>> ApplyReferencedDocumentPermissionAsync<T>(IStorageSession adminSession, IServiceProvider serviceProvider, 
            string role, string docId);
        /// <summary>
        /// T must derive from Storage.Document; operation defaults to ExecuteRead and isDraft to
        /// false.
        /// </summary>
        Task<List<string>> ApplyMinNeededPermissionAsync<T>(IStorageSession session, IServiceProvider serviceProvider, string documentId, string roleName, Operations operation = Operations.ExecuteRead, bool isDraft = false) where T : Grapecity.Enterprise.Server.Storage.Document;

        /// <summary>
        /// One overload takes a map from a string key to entry lists, with optional current
        /// permissions. The other applies a single entry list to a list of referenced document ids.
        /// </summary>
        void GrantExecutePermission(IStorageSession adminSession, Dictionary<string, List<AccessControlEntry>> dicDocsPermissions, IServiceProvider serviceProvider,
            IReadOnlyDictionary<string, IReadOnlyDictionary<string, Operations>> docsCurrentPermissions = null);
        
        void GrantExecutePermission(IStorageSession adminSession, IServiceProvider serviceProvider, List<string> refDocIds, List<AccessControlEntry> grantPermissions);

        List<AccessControlEntry> GrantExecuteReadPermissionForDatasource(Envelope<Storage.Document> document, List<AccessControlEntry> grantPermissions);
        
        (Dictionary<string, Operations> DicAcl, IEnumerable<System.Linq.IGrouping<string, GrapeCity.Enterprise.Storage.Facade.Operations>> NonExistPermissions) AddNewPermissionToDocument<T>(IStorageSession session, Envelope<T> document,
            List<AccessControlEntry> grantPermissions, IReadOnlyDictionary<string, Operations> currentPermissions) where T : Grapecity.Enterprise.Server.Storage.Document;
        
        /// <summary>
        /// Builds entries for the given roles, with ExecuteRead as the default operation.
        /// </summary>
        List<AccessControlEntry> GetGrantPermissionsWithRole(List<string> roleNames, Operations operation = Operations.ExecuteRead);

        /// <summary>
        /// allSubOrgs is optional and defaults to null.
        /// </summary>
        void RemovePermissionsOfDocument(IStorageSession adminSession, Envelope<Storage.Document> document, Dictionary<string, Operations> currentPermissions, IEnumerable<TenantBizModel> allSubOrgs = null);

        /// <summary>
        /// Takes the licensed plugins and a document type, and returns a list of custom permissions
        /// drawn from the given list.
        /// </summary>
        List<global::Grapecity.Enterprise.Server.Storage.DocumentCustomPermission> CheckCustomPermissions(Server.ILicensedPlugins plugins, string documentType, List<global::Grapecity.Enterprise.Server.Storage.DocumentCustomPermission> lstCustomPermissions);

        (List<AccessEntryDto> lstPermissions, List<Storage.DocumentCustomPermission> lstCustomPermissions) SplitPermissions(IList<AccessEntryStringDto> lstPermissions, string documentId = "");

        void AfterAddNewPermissionToDocument(IStorageSession session, Envelope<Storage.Document> document, IServiceProvider serviceProvider, IEnumerable<System.Linq.IGrouping<string, Operations>> nonExistPermissions, Dictionary<string, Operations> changeList);

        /// <summary>
        /// One overload takes the document envelope. The other takes its id, title, type and
        /// version as separate values, with isDraft defaulting to false.
        /// </summary>
        void AddAuditLog(IStorageSession session, IServiceProvider serviceProvider, IReadOnlyDictionary<string, Operations> grants, IReadOnlyDictionary<string, Operations> revokes, Envelope<Storage.Document> document);
        void AddAuditLog(IStorageSession session, IServiceProvider serviceProvider, IReadOnlyDictionary<string, Operations> grants, IReadOnlyDictionary<string, Operations> revokes, string documentId,string documentTitle,string documentType, int documentVersion,bool isDraft=false);
    }
}
