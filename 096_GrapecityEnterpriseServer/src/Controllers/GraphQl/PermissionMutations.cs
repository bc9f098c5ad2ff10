/*
 * Defines GraphQL mutation fields that change the access permissions of stored documents: one
 * document at a time, a batch of documents in three modes, and giving Execute rights on documents
 * that a main document references. Each resolver reads its arguments, checks the caller's roles
 * and access, and then passes the real permission work to the document permission services taken
 * from the request's service provider. Reads use the caller's own storage session, so its access
 * rules apply. Writes go through a session impersonating the local administrator and are committed
 * with ApplyChanges before follow-up work such as reference refreshes and audit logging runs
 * against the committed state.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using GrapeCity.Enterprise.Identity.Database.Interfaces;
using GrapeCity.Enterprise.Identity.Database.Models;
using static GrapeCity.Enterprise.Identity.Database.Models.Consts;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Hosting;
using System.Net.Http;
using GrapeCity.Enterprise.Identity.Database;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
  /// <summary>
  /// Permission mutation class
  /// </summary>
  public class PermissionMutations : ObjectGraphType
  {
    /// <summary>
    /// Constant for the role that grants allowing sharing.
    /// </summary>
    public const string PERMISSION_ALLOW_SHARING = "ALLOW-SHARING";

    /// <summary>
    /// Initializes a new instance of the <see cref="PermissionMutations"/> class.
    /// </summary>
    public PermissionMutations()
    {
      #region UpdatedPermissions

      // Single-document mutation that grants and revokes both standard and custom permissions on
      // one document and returns its id, or null after adding an execution error.
      Field<StringGraphType>(
        name: "updatePermissions",
        description: "Change the permissions of the specified document.",
        arguments: new QueryArguments(
          new QueryArgument<NonNullGraphType<StringGraphType>>
          {
            Name = "documentId",
            Description = "Document id."
          },
          new QueryArgument<ListGraphType<AccessDocEntryInputType>>
          {
            Name = "grant",
            Description = "The collection of permissions to be granted."
          },
          new QueryArgument<ListGraphType<AccessDocEntryInputType>>
          {
            Name = "revoke",
            Description = "The collection of permissions to be revoked."
          }
        ),
        resolve: context =>
        {
          // The schema makes the argument non-null, but an empty or whitespace string still gets
          // through, so it is rejected here with error 20001.
          string documentId = context.GetArgument<string>("documentId");
          if (string.IsNullOrWhiteSpace(documentId))
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20001,
                    "{parameter} is a required parameter.", new Dictionary<string, object>() { { "parameter", "DocumentId" } }));
            return null;
          }
          // The context is cast to QueryContext so that its Logger is available for the success
          // log entry written later.
          var queryContext = context.GetQueryContext() as QueryContext;

          var config = queryContext.Services.GetService<IConfiguration>();
          var sp = queryContext.Services;
          var documentCustomPermissionsCRUDService = sp.GetService<IDocumentCustomPermissionsCRUDService>();
          var licensedPlugins = queryContext.Services.GetRequiredService<ILicensedPlugins>();

          var user = queryContext.StorageSession.CurrentUser;
          // Roles are compared in upper case, so a role named "allow-sharing" or "Allow-Sharing"
          // also passes this check.
          if (!user.Roles.Any(r => r.ToUpper() == PERMISSION_ALLOW_SHARING))
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20301,
                    "You do not have sufficient permissions to do this operation."));
            return null;
          }

          var sessionMgr = queryContext.StorageSession;
          // A session acting as the caller, so the document lookup and the ACL read below apply
          // the caller's own access rights.
          var mySession = sessionMgr.Impersonate(queryContext.StorageSession.CurrentUser);
          Envelope<Storage.Document> document = null;
          try
          {
            // A missing permission on the entity or its collection is reported as 20301; any other
            // failure is treated the same as a missing document and falls through to the 20006
            // error.
            document = mySession.Get<Storage.Document>(documentId);
          }
          catch (Exception e) when (e is NoEntityPermissionException || e is NoCollectionPermissionException)
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20301,
                    "You do not have sufficient permissions to do this operation.", new Dictionary<string, object>() { { "documentProperty", documentId } }));
            return null;
          }
          catch (Exception)
          {
            document = null;
          }
          if (document == null)
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20006,
                    "Document not found.", new Dictionary<string, object>() { { "documentProperty", documentId } }));
            return null;
          }

          // Current ACL of the document as role-to-Operations flags, read before any change; it
          // feeds both the authority check and the permission change.
          var currentPermissions = mySession.GetAclEntries(document);
          // The caller may change permissions if any rule holds, checked in this order: they
          // created the document, they are a super user, one of their roles already has every
          // ChangePermissions bit on this document, or they hold the org admin role of any
          // organization on the document's organization path.
          bool CheckChangePermissionAuthority()
          {
            if (document.CreatedBy.Equals(user.Key))
              return true;
            if (user.IsSuperUser())
              return true;
            foreach (var role in user.Roles)
            {
              if (currentPermissions.Keys.Contains(role))
              {
                // A bitwise AND compared with the full flag means every bit of ChangePermissions
                // must be present; a role that has only some of its bits does not qualify.
                if ((currentPermissions[role] & Operations.ChangePermissions) == Operations.ChangePermissions)
                {
                  return true;
                }
              }
            }
            // A document with no organization path, or one that is only whitespace, cannot be
            // reached through the org admin rule, so the check ends here.
            if (document.Value.OrganizationIdPath == null || string.IsNullOrEmpty(document.Value.OrganizationIdPath.Trim()))
            {
              return false;
            }
            // Each organization id on the path becomes a role name; for example the path "/a/b/"
            // splits into "a" and "b", giving "a$orgadmin" and "b$orgadmin". These are matched
            // against the caller's roles with case-sensitive equality.
            var ids = document.Value.OrganizationIdPath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var orgAdminPaths = ids.Select(id => $"{id}$orgadmin").ToList();
            return user.Roles.Any(r => orgAdminPaths.Contains(r));
          }

          if (!CheckChangePermissionAuthority())
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20301,
                    "You do not have sufficient permissions to do this operation."));
            return null;
          }

          // Stops if any error is already recorded in the execution context, even one that the
          // checks above did not add.
          if (context.Errors.Any())
          {
            return null;
          }
          var docPermissionService = sp.GetRequiredService<IDocumentPermissionService>();
          // Missing grant or revoke arguments default to empty lists. SplitPermissions separates
          // each list into standard ACL entries and custom permission entries for this document.
          var grantsWithString = context.GetArgument<IList<AccessEntryStringDto>>("grant", new List<AccessEntryStringDto>());
          var (grantsDto, grantsCustomDto) = docPermissionService.SplitPermissions(grantsWithString, document.Id);
          var revokesWithString = context.GetArgument<IList<AccessEntryStringDto>>("revoke", new List<AccessEntryStringDto>());
          var (revokesDto, revokesCustomDto) = docPermissionService.SplitPermissions(revokesWithString, document.Id);

          // Writes run as the local administrator so that the changes are made whatever storage
          // rights the caller has; the session is disposed in the finally block whether or not the
          // work succeeds.
          var giveAccess = mySession.Impersonate(Users.LocalAdmin);
          try
          {
            (var resultGrants, var resultRevokes, var refAffectedList) = docPermissionService.ChangePermissionAsync(giveAccess, document, currentPermissions, grantsDto, revokesDto, sp).Result;

            // Custom grants are filtered by the licensed plugins and the document type before they
            // are stored.
            grantsCustomDto = docPermissionService.CheckCustomPermissions(licensedPlugins, document.Value.DocumentType, grantsCustomDto);
            // A document with no stored custom permissions is treated as having an empty list, so
            // ChangeCustomPermission always receives a list.
            var oldCustomPermissions = documentCustomPermissionsCRUDService.GetByDocumentId(mySession, documentId) ?? new List<DocumentCustomPermission>();
            docPermissionService.ChangeCustomPermission(giveAccess, documentCustomPermissionsCRUDService, document.Id, oldCustomPermissions, grantsCustomDto, revokesCustomDto);
            // Commits the ACL and custom permission changes together; the reference refresh and
            // the audit log below run only after this succeeds.
            giveAccess.ApplyChanges();

            // Only documents whose file extension ends with "cdst" have their references
            // refreshed.
            if (document.Value.FileExt.EndsWith("cdst"))
            {
              var loopback = sp.GetRequiredService<IHttpLoopback2>();
              var refDocIDs = new HashSet<Guid>();
              foreach (var refAffected in refAffectedList)
              {
                var referenceKey = refAffected.Key;
                // A reference key is used only if its first 36 characters parse as a GUID, which
                // is the length of the hyphenated GUID text form. Shorter or unparseable keys are
                // skipped, and the HashSet removes repeated ids.
                if (!string.IsNullOrEmpty(referenceKey) && referenceKey.Length >= 36 && Guid.TryParse(referenceKey.Substring(0, 36), out var refDocId))
                {
                  refDocIDs.Add(refDocId);
                }
              }
              foreach (var refDocId in refDocIDs)
              {
                // One loopback POST per referenced document id, with the main document id and the
                // referenced id in the route.
                var request = new HttpRequestMessage(HttpMethod.Post, $"/api/datasetmanagement/refreshCot/{documentId}/{refDocId}");
                // The returned task is discarded without being awaited, so the mutation returns
                // without waiting for the refresh requests or seeing their results.
                _ = loopback.SendAsync(request, HttpCompletionOption.ResponseContentRead);
              }
            }

            queryContext.Logger.LogInformation("update permissions {@Grant} {@Revoke} successfully", resultGrants, resultRevokes);

            // The audit log takes role-to-Operations dictionaries; ToDictionary throws if the
            // results contain the same role twice.
            var perGrants = resultGrants.ToDictionary(p => p.Role, p => p.Operations);
            var perRevokes = resultRevokes.ToDictionary(p => p.Role, p => p.Operations);

            docPermissionService.AddAuditLog(mySession, sp, perGrants, perRevokes, document);

            // Success returns the id that was passed in, not the stored document's key.
            return documentId;
          }
          finally
          {
            giveAccess?.Dispose();
          }
        }
      );

      #endregion
      #region batch changePermission
      // Batch mutation that applies one set of grants to many documents in the mode named by
      // operationType and returns the requested document ids.
      Field<ListGraphType<StringGraphType>>(
        name: "changePermissions",
        description: "Change the permissions of a batch of documents.",
        arguments: new QueryArguments(
          new QueryArgument<NonNullGraphType<ListGraphType<StringGraphType>>>
          {
            Name = "documentIds",
            Description = "Document ids of change permission.",
          },
          new QueryArgument<NonNullGraphType<StringGraphType>>
          {
            Name = "operationType",
            Description = "Operation type(AddNew\r\n RemoveExisting\r\n RemoveExistingAndAddNew)."
          },
          new QueryArgument<NonNullGraphType<ListGraphType<AccessDocEntryInputType>>>
          {
            Name = "grant",
            Description = "The collection of permissions to be granted."
          }
        ),
        resolve: context =>
        {
          var documentIds = context.GetArgument<List<string>>("documentIds");
          // An empty id list is rejected with 20001; the schema already rules out a null list.
          if (!documentIds.Any())
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20001,
                    "{parameter} is a required parameter.", new Dictionary<string, object>() { { "parameter", "DocumentIds" } }));
            return null;
          }
          var queryContext = context.GetQueryContext();

          var user = queryContext.StorageSession.CurrentUser;
          if (!user.Roles.Any(r => r.ToUpper() == PERMISSION_ALLOW_SHARING))
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20301,
                    "You do not have sufficient permissions to do this operation."));
            return null;
          }

          // Besides the sharing role, batch changes require an administrator role or any role
          // ending with "$ORGADMIN", compared case-insensitively. Unlike the single-document
          // mutation, no per-document ownership or ACL check is made.
          var hasRolePermission = user.Roles != null && user.Roles.Any(r => r.ToUpper() == "ADMINISTRATOR" || r.ToUpper().EndsWith("$ORGADMIN"));
          if (!hasRolePermission)
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20301,
                    "You do not have sufficient permissions to do this operation."));
            return null;
          }

          var storageSession = queryContext.StorageSession;
          var documentCustomPermissionsCRUDService = queryContext.Services.GetService<IDocumentCustomPermissionsCRUDService>();
          var tenantManagementService = queryContext.Services.GetService<ITenantManagementService>();
          var licensedPlugins = queryContext.Services.GetRequiredService<ILicensedPlugins>();
          var config = queryContext.Services.GetService<IConfiguration>();
          // Loads every requested document in one query; the ids that were not found are collected
          // so that all of them can be reported in a single 20006 error.
          var allDocuments = storageSession.Query<Storage.Document>().Where(d => documentIds.Contains(d.Id)).ToList();
          var existsIds = allDocuments.Select(d => d.Id).ToList();
          var notFindDocIds = documentIds.Where(id => !existsIds.Contains(id)).ToList();
          // The missing-document and missing-operationType errors are both collected before the
          // single early return below, so the caller sees every input problem at once.
          if (notFindDocIds.Any())
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20006,
                    "Document not found.", new Dictionary<string, object>() { { "documentProperty", string.Join(",", notFindDocIds) } }));
          }
          var operationType = context.GetArgument<string>("operationType");
          if (string.IsNullOrWhiteSpace(operationType))
          {
            context.Errors.Add(new CustomGraphQLExecutionError(20001,
                    "{parameter} is a required parameter.", new Dictionary<string, object>() { { "parameter", "operationType" } }));
          }

          if (context.Errors.Any())
          {
            return null;
          }
          var sp = queryContext.Services;
          var docPermissionService = sp.GetRequiredService<IDocumentPermissionService>();
          var grantsWithString = context.GetArgument<IList<AccessEntryStringDto>>("grant", new List<AccessEntryStringDto>());
          // No document id is passed, because the same grants are applied to every document in the
          // batch.
          var (grantsDto, grantsCustomDto) = docPermissionService.SplitPermissions(grantsWithString, "");
          // Each standard grant is turned into one AccessControlEntry whose Operations field is
          // the OR of all its operations.
          var grantAccess = grantsDto.Select(PermissionMutations.ConvertToDto).ToList();

          // Current ACLs and stored custom permissions of all documents are read once, before the
          // loop, and looked up by document id inside it.
          var docsCurrentPermissions = storageSession.GetAclEntriesTable<Storage.Document>(doc => documentIds.Contains(doc.Id));
          var docsOldCustomPermissions = documentCustomPermissionsCRUDService.GetByDocumentIds(storageSession, allDocuments.Select(m => m.Id).ToList())
            .GroupBy(p => p.DocumentId, p => p).ToDictionary(dp => dp.Key, dp => dp.ToList());

          // Returns a new dictionary for each document built from the preloaded table, so each
          // document works on its own copy; a document with no ACL entries gives an empty
          // dictionary.
          Dictionary<string, Operations> GetCurrentPermissions(string documentId)
          {
            var currentPermissions = new Dictionary<string, Operations>();
            if (docsCurrentPermissions.Keys.Contains(documentId))
            {
              var docPermissions = docsCurrentPermissions[documentId];
              docPermissions.Keys.ToList().ForEach(k =>
              {
                currentPermissions.Add(k, docPermissions[k]);
              });
            }
            return currentPermissions;
          }

          // Any operationType other than the three cases below does nothing and still returns the
          // requested ids.
          switch (operationType)
          {                                                            // add permission to role for every document
            case "AddNew":
              {
                // One local administrator session is shared by all documents in this mode, and its
                // changes are committed once per document.
                using var addNewSession = storageSession.Impersonate(Users.LocalAdmin);
                foreach (var document in allDocuments)
                {
                  var currentPermissions = GetCurrentPermissions(document.Id);
                  foreach (var grant in grantAccess)
                  {
                    // Only grants that hold both the ReadRun and the AccessData bits also pass the
                    // role on to the documents that this document references; the call blocks
                    // until that work completes.
                    if (((grant.Operations & Operations.ReadRun) == Operations.ReadRun)
                        && ((grant.Operations & Operations.AccessData) == Operations.AccessData))
                    {
                      //apply permission to references
                      docPermissionService.ApplyReferencedDocumentPermissionAsync<Document>(addNewSession, sp, grant.Role, document.Id).Wait();
                    }
                  }
                  (var resultGrants, var refAffectedList) = docPermissionService.AddNewPermissionToDocument(addNewSession, document, grantAccess, currentPermissions);

                  // Custom grants are filtered against the licensed plugins for this document's
                  // type before they are merged with the document's existing custom permissions.
                  grantsCustomDto = docPermissionService.CheckCustomPermissions(licensedPlugins, document.Value.DocumentType, grantsCustomDto);
                  var oldCustomPermissions = docsOldCustomPermissions.ContainsKey(document.Id) ? docsOldCustomPermissions[document.Id] : new List<DocumentCustomPermission>();
                  docPermissionService.ChangeCustomPermission(addNewSession, documentCustomPermissionsCRUDService, document.Id, oldCustomPermissions, grantsCustomDto);

                  addNewSession.ApplyChanges();

                  // Follow-up work and the audit log use the caller's session and run only after
                  // this document's changes are committed; an AddNew audit entry records grants
                  // only.
                  docPermissionService.AfterAddNewPermissionToDocument(storageSession, document, sp, refAffectedList, resultGrants);

                  docPermissionService.AddAuditLog(storageSession, sp, resultGrants, new Dictionary<string, Operations>(), document);
                }

                break;
              }
            case "RemoveExistingAndAddNew":
              {                                                        //   remove all permissons for role
                var userOrganizationId = storageSession.CurrentUser.GetOrganizationId();
                // With no organization id, or with the global tenant, the tenant list is empty;
                // otherwise all sub-tenants of the caller's organization are loaded, blocking on
                // the result. The list is passed to RemovePermissionsOfDocument.
                var tenants = string.IsNullOrEmpty(userOrganizationId) || userOrganizationId == GlobalTenant.Id ? Enumerable.Empty<GrapeCity.Enterprise.Identity.Database.Models.TenantBizModel>() : tenantManagementService.GetAllSubTenantsAsync(userOrganizationId, true).Result;

                using var removeAddNewSession = storageSession.Impersonate(Users.LocalAdmin);
                foreach (var document in allDocuments)
                {
                  var dicOldAcls = new Dictionary<string, Operations>();
                  //apply permission to references
                  foreach (var grant in grantAccess)
                  {
                    if (((grant.Operations & Operations.ReadRun) == Operations.ReadRun)
                        && ((grant.Operations & Operations.AccessData) == Operations.AccessData))
                    {
                      docPermissionService.ApplyReferencedDocumentPermissionAsync<Document>(removeAddNewSession, sp, grant.Role, document.Id).Wait();
                    }
                  }

                  var currentPermissions = GetCurrentPermissions(document.Id);
                  // The permissions are copied before removal, so the audit log can record what
                  // existed before as the revoked set.
                  var copyCurrentPers = new Dictionary<string, Operations>(currentPermissions);
                  // The existing ACL is removed first, and the new grants are then added starting
                  // from the same currentPermissions dictionary.
                  docPermissionService.RemovePermissionsOfDocument(removeAddNewSession, document, currentPermissions, tenants);

                  (var resultGrants, var refAffectedList) = docPermissionService.AddNewPermissionToDocument(removeAddNewSession, document, grantAccess, currentPermissions);

                  // All stored custom permissions are deleted, so ChangeCustomPermission is given
                  // null as the old list and only writes the new grants.
                  documentCustomPermissionsCRUDService.RemoveByDocumentId(removeAddNewSession, document.Id);

                  grantsCustomDto = docPermissionService.CheckCustomPermissions(licensedPlugins, document.Value.DocumentType, grantsCustomDto);
                  docPermissionService.ChangeCustomPermission(removeAddNewSession, documentCustomPermissionsCRUDService, document.Id, null, grantsCustomDto);

                  removeAddNewSession.ApplyChanges();

                  docPermissionService.AfterAddNewPermissionToDocument(storageSession, document, sp, refAffectedList, resultGrants);

                  // The audit entry records the new grants together with the whole former ACL as
                  // revokes.
                  docPermissionService.AddAuditLog(storageSession, sp, resultGrants, copyCurrentPers, document);
                }
                break;
              }

            // Removes every existing ACL entry and custom permission from each document; the grant
            // argument has no effect in this mode.
            case "RemoveExisting":
              {                                                         // remove all permissons for role
                var userOrganizationId = storageSession.CurrentUser.GetOrganizationId();
                var tenants = string.IsNullOrEmpty(userOrganizationId) || userOrganizationId == GlobalTenant.Id ? Enumerable.Empty<GrapeCity.Enterprise.Identity.Database.Models.TenantBizModel>() : tenantManagementService.GetAllSubTenantsAsync(userOrganizationId, true).Result;

                using var removeSession = storageSession.Impersonate(Users.LocalAdmin);
                foreach (var document in allDocuments)
                {
                  var currentPermissions = GetCurrentPermissions(document.Id);
                  var copyCurrentPers = new Dictionary<string, Operations>(currentPermissions);
                  docPermissionService.RemovePermissionsOfDocument(removeSession, document, currentPermissions, tenants);
                  documentCustomPermissionsCRUDService.RemoveByDocumentId(removeSession, document.Id);
                  removeSession.ApplyChanges();
                  // The audit entry has no grants, and the permissions held before removal count
                  // as revokes.
                  docPermissionService.AddAuditLog(storageSession, sp, new Dictionary<string, Operations>(), copyCurrentPers, document);
                }
                break;
              }

            default: break;
          }

          return documentIds;
        }
      );
      #endregion

      #region ApplyMinNeededPermissions
      // Gives the named role Execute permission on the documents that the given document
      // references and returns the service's list result; no role checks are made here.
      Field<ListGraphType<StringGraphType>>(
        name: "applyMinNeededPermission",
        description: "Assign the Execute permission to the referenced documents.",
        arguments: new QueryArguments(
          new QueryArgument<NonNullGraphType<StringGraphType>>
          {
            Name = "documentId",
            Description = "Main document id.",
          },
          new QueryArgument<NonNullGraphType<StringGraphType>>
          {
            Name = "role",
            Description = "Role name of you will grant.",
          }
        ),
        resolve: context =>
        {
          string documentId = context.GetArgument<string>("documentId");
          string roleName = context.GetArgument<string>("role");
          var sp = context.GetQueryContext().Services;
          var docPermissionService = sp.GetRequiredService<IDocumentPermissionService>();
          // Blocks on the asynchronous service call and uses the caller's session.
          return docPermissionService.ApplyMinNeededPermissionAsync<Storage.Document>(context.GetQueryContext().StorageSession, sp, documentId, roleName, Operations.Execute).Result;
        }
      );

      // For every role and every referenced document of the given documents, adds Execute
      // permission where the referenced document has no entry yet for that role or for Everyone.
      // Returns the ids of the referenced documents that received grants.
      Field<ListGraphType<StringGraphType>>(
        name: "batchApplyMinNeededPermission",
        description: "Apply Execute permission to the roles for a batch of referenced documents.",
        arguments: new QueryArguments(
          new QueryArgument<ListGraphType<StringGraphType>>
          {
            Name = "documentIds",
            Description = "Main document ids",
          },
          new QueryArgument<ListGraphType<StringGraphType>>
          {
            Name = "roleNames",
            Description = "Role name list of you will grant.",
          }
        ),
        resolve: context =>
        {
          var documentIds = context.GetArgument<List<string>>("documentIds");
          var roleNames = context.GetArgument<List<string>>("roleNames");
          var giveAccess = context.GetQueryContext().StorageSession;
          var sp = context.GetQueryContext().Services;
          var docPermissionService = sp.GetRequiredService<IDocumentPermissionService>();
          var docRefResolver = sp.GetRequiredService<IDocumentRefResolver>();
          var docs = giveAccess.Query<Storage.Document>().Where(d => documentIds.Contains(d.Id)).ToList();
          var rolesExecutePermission = new Dictionary<string, List<AccessControlEntry>>();
          var dicGrants = new Dictionary<string, List<AccessControlEntry>>();
          var lstRefDocumentIds = new List<string>();
          foreach (var roleName in roleNames)
          {
            // Builds the Execute grant entries for each role once, so the same entries can be
            // reused for every referenced document.
            rolesExecutePermission.Add(roleName, docPermissionService.GetGrantPermissionsWithRole(new List<string> { roleName }, Operations.Execute));
          }
          #region 获取对应文档垂直关系（获取的是被引用的文档）
          // References are resolved per document id and version pair, and results are looked up by
          // that same pair.
          var Idversions = docs.Select(d => (d.Id, d.Version)).ToList();
          var allref = docRefResolver.Resolve(Idversions).ToDictionary(k => k.Key, v => v.ToList());
          foreach (var doc in docs)
          {
            if (allref.Keys.Contains((doc.Id, doc.Version)))
            {
              var refs = allref[(doc.Id, doc.Version)];
              var verticalRefs = new List<DocumentRefDescriptionExt>();
              // For documents of type "DBD", direct references of type "DSC" are dropped, and
              // instead the "DSC" documents reached through referenced "SMDSC" documents are
              // added. For example, a DBD that references a DSC and an SMDSC which itself
              // references a DSC ends up with the SMDSC and the second DSC.
              if (doc.Value.DocumentType.ToUpper() == "DBD")
              {

                verticalRefs = refs
                  .Where(v => v.Description.DocumentType.ToUpper() != "DSC").ToList();

                var sm = refs.Where(v => v.Description.DocumentType.ToUpper() == "SMDSC")
                  .Select(v => (v.Description.DocumentId, v.Description.DocumentRev)).ToList();

                if (sm.Count > 0)
                {
                  var result = new List<DocumentRefDescriptionExt>();
                  var resourceDocs = docRefResolver.Resolve(sm).ToDictionary(k => k.Key, v => v.ToList()).Values;

                  if (resourceDocs.Count > 0)
                  {
                    // The list named result is the aggregation seed and is filled in place, so
                    // after Aggregate it holds every DSC reference from all the resolved SMDSC
                    // documents.
                    var filter = resourceDocs.Aggregate(result, (result, next) =>
                    {
                      var filterNext = next.Where(v => v.Description.DocumentType.ToUpper() == "DSC").ToList();
                      if (filterNext.Count > 0)
                      {
                        result.AddRange(filterNext);
                      }
                      return result;
                    });

                    if (result.Count > 0) verticalRefs.AddRange(result);
                  }
                }
              }
              else
              {
                verticalRefs = refs;
              }
              // Ids are made distinct per main document only; the same referenced id can still
              // appear more than once in the combined list, which only feeds a Contains filter.
              var referenced = verticalRefs.Select(ext => ext.Description.DocumentId).Distinct().ToList();
              lstRefDocumentIds.AddRange(referenced);
            }
          }
          #endregion
          // ACLs of the referenced documents are read and written as the local administrator,
          // because the caller may have no access to them.
          using (var giveRefAccess = giveAccess.Impersonate(Users.LocalAdmin))
          {
            var referencedDocs = giveRefAccess.GetAclEntriesTable<Storage.Document>(d => lstRefDocumentIds.Contains(d.Id));
            foreach (var doc in referencedDocs.Keys)
            {
              var permissionRoles = referencedDocs[doc].Select(p => p.Key).ToList();
              foreach (var roleName in rolesExecutePermission.Keys)
              {
                // Role names are compared case-insensitively; an existing entry for the same role
                // or for Everyone means the role already has some access, so no Execute grant is
                // added.
                if (!permissionRoles.Any(r => roleName.ToUpper() == r.ToUpper() || r.ToUpper() == "Everyone".ToUpper()))
                {
                  if (!dicGrants.Keys.Contains(doc))
                  {
                    dicGrants.Add(doc, new List<AccessControlEntry>());
                  }
                  dicGrants[doc].AddRange(rolesExecutePermission[roleName]);
                }
              }
            }
            // Returns an empty list, and writes nothing, when every role already has an entry on
            // every referenced document.
            if (!dicGrants.Any())
            {
              return new List<string>();
            }
            docPermissionService.GrantExecutePermission(giveRefAccess, dicGrants, sp, referencedDocs);
          }
          // The ids returned are referenced documents, not the main documents that were passed in.
          return dicGrants.Keys.ToList();
        }
      );
      #endregion
    }

    private class TenantBizModel
    {
      public string Id { get; set; }
      public string Name { get; set; }
      public string Path { get; set; }
    }

    /// <summary>
    /// do change custom permission audit log
    /// </summary>
    /// <param name="sp">service provider</param>
    /// <param name="config">configuration</param>
    /// <param name="session">storage session</param>
    /// <param name="queryContext">query context</param>
    /// <param name="document">document</param>
    /// <param name="grants">access entry</param>
    /// <param name="revokes">access entry</param>
    /// <param name="docPermissionService">document permission service</param>
    private static void AddChangePermissionAuditLog(IServiceProvider sp, IConfiguration config, IStorageSession session, QueryContext queryContext, Envelope<Storage.Document> document,
      IList<AccessEntryDto> grants, IList<AccessEntryDto> revokes, IDocumentPermissionService docPermissionService)
    {
      var turnOnAuditing = config["portal:auditlog:turnOnAuditing"];
      if (turnOnAuditing == null || turnOnAuditing == "false")
      {
        return;
      }
      try
      {
        Action<AccessEntryDto, Dictionary<string, Operations>> merageOperations = (accDto, dicRoleOpers) =>
        {
          Operations opt = dicRoleOpers.ContainsKey(accDto.Role) ? dicRoleOpers[accDto.Role] : default;
          accDto.Ops.ForEach(op => { opt = opt | op; });
          dicRoleOpers[accDto.Role] = opt;
        };
        var perGrants = new Dictionary<string, Operations>();
        var perRevokes = new Dictionary<string, Operations>();
        grants.ToList().ForEach(grant =>
        {
          merageOperations(grant, perGrants);
        });
        revokes.ToList().ForEach(revoke =>
        {
          merageOperations(revoke, perRevokes);
        });
        docPermissionService.AddAuditLog(session, sp, perGrants, perRevokes, document);
      }
      catch (Exception ex)
      {
        queryContext.Logger.LogWarning("Add change permission audit log failed. Exception " + ex.Message);
      }
    }

    /// <summary>
    /// Combines all of an entry's operations into one flags value; for example, the operations
    /// ReadRun and AccessData become ReadRun | AccessData. Aggregate without a seed throws on an
    /// empty Ops list.
    /// </summary>
    internal static AccessControlEntry ConvertToDto(AccessEntryDto dto)
    {
      return new AccessControlEntry()
      {
        Role = dto.Role,
        Operations = dto.Ops.Aggregate((oo, o) => oo | o)
      };
    }
  }
}
