/*
 * Builds the root GraphQL mutation type. The constructor copies in every field of six other
 * mutation graph types, then declares document mutations for delete, restore, rename, font name,
 * meta, description, mobile and portal visibility, copy and batch portal hiding. Single-document
 * resolvers share one shape: read arguments, collect CustomGraphQLExecutionError entries in
 * context.Errors, return null once any error exists, otherwise change the document envelope, queue
 * it with session.Update and commit with session.ApplyChanges. All storage work goes through the
 * request's session from GetQueryContext, and nothing is persisted until ApplyChanges or
 * ApplyChangesAsync runs, so helpers that only queue changes, such as RenameDocumentDraft and
 * UpdateHideInDocumentPortalWithoutSave, must run before that commit. Delete and restore are
 * handed to MutationsAboutDeleteDocument, while rename, copy and batch hiding use the private
 * helpers and nested result types further down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Fluent = GraphQL.Types;
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server.Services;
using Microsoft.Extensions.DependencyInjection;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Plugins;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Options;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Services.AuditLogService;
using GrapeCity.Enterprise.Storage.Extension;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Root mutation object exposed to clients under the name Mutation; both its own fields and the
    /// merged ones are set up once in the constructor.
    /// </summary>
    public class Mutations : Fluent.ObjectGraphType
    {
        public Mutations()
        {
            Name = "Mutation";
            // Three graph types are listed in the initializer and three more are appended with
            // AddRange, giving six sources whose fields are merged below.
            var objectGraphTypes = new List<Fluent.ObjectGraphType>
            {
                new DocumentTagsMutations(),
                new PermissionMutations(),
                new UserHomeMutations()
            };
            objectGraphTypes.AddRange(new Fluent.ObjectGraphType[]
            {
                new UserInfoMutations(),
                new PublishRequestMutations(),
                new DocumentDraftMutations()
            });
            // Copies each field definition of the six sub-types onto this type, so clients call
            // them as top-level mutations beside the ones declared here; the sub-type instances
            // are not kept after the loop.
            foreach (var objectGraphType in objectGraphTypes)
            {
                foreach (var field in objectGraphType.Fields)
                {
                    AddField(field);
                }
            }

            // Deletes one document, choosing between hard and soft delete from configuration and
            // the permanent argument.
            Field<DeletedReplyType>(
                "deleteDocument",
                "Delete a document by specified id.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Document id."
                    },
                    new QueryArgument<BooleanGraphType>
                    {
                        Name = "force",
                        Description = "Force delete document.",
                        DefaultValue=false
                    },
                        new QueryArgument<BooleanGraphType>
                    {
                        Name = "permanent",
                        Description = "Delete document permanent.",
                        DefaultValue =false
                    }
                    ),
                context =>
                {
                    // permanent falls back to false through its DefaultValue, so an omitted
                    // argument takes the soft path whenever soft delete is enabled.
                    var permanent = context.GetArgument<bool>("permanent");
                    var documentId = context.GetArgument<string>("documentId");
                    var config = context.GetQueryContext().Services.GetService<IConfiguration>();
                    var enableSoftDelete = config[ConfigurationKeys.SoftDelete_Enable];
                    // bool.TryParse leaves enable false when the setting is missing or is not a
                    // boolean string, so a value such as "yes", or no value at all, turns soft
                    // delete off; "true" in any letter case turns it on.
                    bool.TryParse(enableSoftDelete, out var enable);
                    // Hard delete runs when soft delete is off or the caller asks for permanent;
                    // only with soft delete on and permanent false does the document go down the
                    // soft-delete path.
                    if (!enable || permanent)
                    {
                        return MutationsAboutDeleteDocument.HardDeleteDocument(context);
                    }
                    else
                    {
                        return MutationsAboutDeleteDocument.SoftDeleteDocument(context);
                    }
                });

            // Batch version of deleteDocument with the same switch between hard and soft delete.
            Field<BatchDeletedReplyType>(
                "deleteDocuments",
                "Delete a batch of documents by specified a list of document id.",
                new QueryArguments(
                    new QueryArgument<ListGraphType<StringGraphType>>
                    {
                        Name = "documentIds",
                        Description = "A batch of document id."
                    },
                    new QueryArgument<BooleanGraphType>
                    {
                        Name = "force",
                        Description = "Force delete document.",
                        DefaultValue=false
                    },
                        new QueryArgument<BooleanGraphType>
                    {
                        Name = "permanent",
                        Description = "Delete document permanent.",
                        DefaultValue =false
                    }
                    ),
                context =>
                {
                    // The soft-delete decision is made once for the whole batch; the id list
                    // itself is left for the called method to read from context.
                    var permanent = context.GetArgument<bool>("permanent");
                    var config = context.GetQueryContext().Services.GetService<IConfiguration>();
                    var enableSoftDelete = config[ConfigurationKeys.SoftDelete_Enable];
                    bool.TryParse(enableSoftDelete, out var enable);
                    if (!enable || permanent)
                    {
                        return MutationsAboutDeleteDocument.HardDeleteDocuments(context);
                    }
                    else
                    {
                        return MutationsAboutDeleteDocument.SoftDeleteDocuments(context);
                    }
                });

            // Restores a soft-deleted document; there is no configuration switch here, the call
            // always goes to the restore method.
            Field<RestoredReplyType>(
                "restoreDocument",
                "Restore a document by specified id.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Document id."
                    }
                    ),
                context =>
                {
                    return MutationsAboutDeleteDocument.RestoreSoftDeletedDocument(context);
                });

            // Batch restore; the list of ids is read by the called method from context.
            Field<BatchRestoredReplyType>(
                "restoreDocuments",
                "Restore a batch of documents by specified a list of document id.",
                new QueryArguments(
                    new QueryArgument<ListGraphType<StringGraphType>>
                    {
                        Name = "documentIds",
                        Description = "A batch of document id."
                    }
                    ),
                context =>
                {
                    return MutationsAboutDeleteDocument.RestoreSoftDeletedDocuments(context);
                });

            // Renames a document after checking the name, its uniqueness within the document type
            // and that a licensed plugin handles the type; a version may be created, and the
            // document's draft and publish requests are renamed with it.
            Field<RenamedReplyType>(
                "renameDocument",
                "Rename a specified document.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Document id."
                    },
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "newName",
                        Description = "New document name."
                    }
                    ),
                context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    var newName = context.GetArgument<string>("newName");

                    // Both argument checks run before anything returns, so a caller missing both
                    // values gets two 20001 errors; the resolver does not stop here and carries on
                    // to the lookup.
                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentId" } }));
                    }
                    if (string.IsNullOrWhiteSpace(newName))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "newName" } }));
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    // The lookup goes through the caller's session, so a document that this
                    // session does not return is reported as not found with code 20006.
                    var document = session.Query<Storage.Document>()
                    .FirstOrDefault(d => d.Id == documentId);

                    if (document == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20006,
                            "Document not found.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                        // Returns at once because every later check reads document.Value.
                        return null;
                    }
                    else
                    {
                        // An invalid name is recorded but does not stop the duplicate and plugin
                        // checks, so one response can list several problems together.
                        if (!Utils.IsValidDocumentName(newName))
                        {
                            context.Errors.Add(new CustomGraphQLExecutionError(
                                20014,
                                "Invalid document name. Document name can not be empty and please do not use restricted symbols < > \\ : ? * / | \" and do not use . (dot) as the first symbol in the document name.",
                                null));
                        }
                        // Uniqueness is checked case-insensitively by upper-casing both sides,
                        // only among documents of the same type and excluding the document itself;
                        // renaming to "Sales" fails with 20002 when another document of the same
                        // type is titled "SALES", while a document of a different type with that
                        // title does not block it.
                        bool IsNameExisted =
                        session.Query<Storage.Document>()
                            .Where(d => d.Id != documentId)
                            .Where(d => d.Value.DocumentType == document.Value.DocumentType)
                            .Where(d => d.Value.Title.ToUpper() == newName.ToUpper())
                        .Any();
                        if (IsNameExisted)
                        {
                            context.Errors.Add(new CustomGraphQLExecutionError(
                                20002,
                                "Document name exists.",
                                new Dictionary<string, object> { { "newName", newName } }));
                        }
                    }

                    var plugins = queryContext.Services.GetService<ILicensedPlugins>();
                    // Picks the first licensed plugin whose DocumentTypes keys include this
                    // document's type, compared with ordinal, case-sensitive string.Equals; that
                    // plugin decides below whether the rename creates a new version.
                    var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, document.Value.DocumentType)));
                    if (plugin == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                        20007,
                        "unknown/unregistered document Type.",
                        new Dictionary<string, object> { { "documentTitle", document.Value.Title }, { "documentType", document.Value.DocumentType } }));
                    }

                    // Every validation error gathered above ends the resolver here, before
                    // anything is changed or written.
                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    // Becomes the revision comment, serialized by Newtonsoft with the property
                    // names as written, for example
                    // {"actionType":"rename","content":{"originName":"Old","newName":"New"}}.
                    var updateComment = new OperationComment()
                    {
                        actionType = "rename",
                        content = new Dictionary<string, string>
                            {
                                { "originName", document.Value.Title },
                                { "newName", newName }
                            }
                    };
                    var updateCommentJsonString = JsonConvert.SerializeObject(updateComment);
                    try
                    {
                        // The previous title is saved before it is overwritten so the audit
                        // message can name both old and new titles.
                        var olddocumentTitle = document.Value.Title;
                        document.Value.Title = newName;
                        // .Result waits synchronously for the plugin's answer; the plugin receives
                        // the envelope that already carries the new title.
                        var increaseVersion = plugin.AutoIncreaseVersion(session, document).Result;
                        // Update queues the renamed document with the rename comment and returns
                        // the resulting envelope res, whose id and version are used for the cloned
                        // references and for the draft rename.
                        var res = session.Update(document, comment: updateCommentJsonString, increaseVersion: increaseVersion);
                        //renameReference
                        if (increaseVersion)
                        {
                            // When a new version is made, references recorded for the document's
                            // id and version are cloned onto res's id and version so the new
                            // version keeps them; without a version increase the references are
                            // left as they are.
                            var references = session.Query<DocumentReference>().Where(dr =>
                            dr.Value.DocumentId == document.Id && dr.Value.DocumentVersion == document.Version).ToList();
                            foreach (var reference in references)
                            {
                                var cloneDocRef = reference.Value.Clone();
                                cloneDocRef.DocumentId = res.Id;
                                cloneDocRef.DocumentVersion = res.Version;
                                session.Add(cloneDocRef);
                            }
                        }
                        // Draft and publish request changes are queued before ApplyChanges so they
                        // are committed in the same call as the renamed document.
                        RenameDocumentDraft(session, queryContext, res, updateCommentJsonString, increaseVersion);
                        session.ApplyChanges();

                        // The audit entry is written only after a successful commit, with the
                        // version string taken from the envelope read at the start.
                        session.AddDocumentAuditLog(queryContext.Services, "Rename", documentId, newName, document.Value.DocumentType, document.Version.ToString(), "Document name is changed from " + olddocumentTitle + " to " + newName, false);

                        // Returns the id from the arguments; RenamedReplyType exposes it to the
                        // client as renamed_id.
                        return documentId;
                    }
                    catch (NoEntityPermissionException)
                    {
                        // A NoEntityPermissionException thrown by the session calls in the try
                        // block becomes error 20009 and the resolver falls through to return null;
                        // other exception types are not caught here.
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20009,
                            "No permission to rename the document.",
                            null));
                    }

                    return null;
                }
                );

            // Records a font's original name in the document's Meta field.
            Field<SetFontOriginalNameType>(
                "setFontOriginalName",
                "Set Font Original Name.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Document id."
                    },
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "fontOriginalName",
                        Description = "New document name."
                    }
                    ),
                context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    var fontOriginalName = context.GetArgument<string>("fontOriginalName");

                    // As in rename, the two argument checks both run and the lookup still follows
                    // before errors are examined.
                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentId" } }));
                    }
                    if (string.IsNullOrWhiteSpace(fontOriginalName))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "fontOriginalName" } }));
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var document = session.Query<Storage.Document>()
                    .FirstOrDefault(d => d.Id == documentId);

                    if (document == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20006,
                            "Document not found.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                    }

                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    // Meta is replaced as a whole by the single pair ORIGINAL_NAME=value, for
                    // example "ORIGINAL_NAME=Arial Bold", so any earlier meta text is lost; there
                    // is no permission catch here, so a NoEntityPermissionException is not turned
                    // into a custom error.
                    document.Value.Meta = $"ORIGINAL_NAME={fontOriginalName}";
                    // Update is called without a comment or version flag, leaving both to the
                    // session's defaults.
                    session.Update(document);
                    session.ApplyChanges();

                    return documentId;
                }
                );

            // Replaces a document's Meta with the given text while keeping the existing revision
            // comment.
            Field<UpdateMetaReplyType>(
                "updateDocumentMeta",
                "Update a document meta.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Document id."
                    },
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "meta",
                        Description = "New document meta."
                    }
                    ),
                context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    // Only documentId is checked for blanks; meta is stored exactly as received,
                    // including an empty string.
                    var meta = context.GetArgument<string>("meta");

                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentId" } }));
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var document = session.Query<Storage.Document>()
                    .FirstOrDefault(d => d.Id == documentId);

                    if (document == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20006,
                            "Document not found.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                    }

                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    try
                    {
                        document.Value.Meta = meta;

                        // Get with a null second argument loads a revision of the same document,
                        // and its Comment is passed to Update so the save carries that comment
                        // instead of recording a new action.
                        var revision = session.Get<Document>(documentId, null);

                        session.Update(document, comment: revision.Comment);
                        session.ApplyChanges();

                        return documentId;
                    }
                    catch (NoEntityPermissionException)
                    {
                        // A permission failure maps to 20013; the same code and the
                        // description-related text are shared by the meta, description and both
                        // hide-flag updates.
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20013,
                            "Update document description failed. You do not have sufficient permissions on this document to perform the action. Please contact your administrator in case you feel this is incorrect.",
                            null));
                    }

                    return null;
                }
                );

            // Same flow as updateDocumentMeta, but writes the Description field.
            Field<UpdateDescriptionReplyType>(
                "updateDocumentDescription",
                "Update a document description.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Document id."
                    },
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "description",
                        Description = "New document description."
                    }
                    ),
                context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    var description = context.GetArgument<string>("description");

                    // Only the id is checked; an empty description passes and clears the field.
                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentId" } }));
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var document = session.Query<Storage.Document>()
                    .FirstOrDefault(d => d.Id == documentId);

                    if (document == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20006,
                            "Document not found.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                    }

                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    try
                    {
                        document.Value.Description = description;

                        // Reuses the current revision comment in the same way as the meta update.
                        var revision = session.Get<Document>(documentId, null);

                        session.Update(document, comment: revision.Comment);
                        session.ApplyChanges();

                        return documentId;
                    }
                    catch (NoEntityPermissionException)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20013,
                            "Update document description failed. You do not have sufficient permissions on this document to perform the action. Please contact your administrator in case you feel this is incorrect.",
                            null));
                    }

                    return null;
                }
                );

            // Duplicates a document under a new unique name, optionally as a template resource,
            // copying its file content, references, one tag and thumbnail resource link, and
            // letting the plugin store its own data.
            Field<CopiedReplyType>(
                "copyDocument",
                "Copy a new document from a existing document.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Current document id."
                    },
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "newDocName",
                        Description = "New document name."
                    },
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "currentTagId",
                        Description = "The tag id of the current document."
                    },
                    new QueryArgument<BooleanGraphType>
                    {
                        Name = "copyAsTemplate",
                        DefaultValue = false,
                        Description = "'True' means the action is 'as template' from the report. The report will be duplicated as a template."
                    }),
                context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    var newDocName = context.GetArgument<string>("newDocName");
                    var currentTagId = context.GetArgument<string>("currentTagId");
                    // copyAsTemplate falls back to false when the argument is omitted.
                    var copyAsTemplate = context.GetArgument<bool>("copyAsTemplate", false);
                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentId" } }));
                    }

                    if (string.IsNullOrWhiteSpace(newDocName))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "newDocName" } }));
                    }
                    // Name validity is checked regardless of the blank check above, so all
                    // argument problems are reported together.
                    if (!Utils.IsValidDocumentName(newDocName))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20014,
                            "Invalid document name. Document name can not be empty and please do not use restricted symbols < > \\ : ? * / | \" and do not use . (dot) as the first symbol in the document name.",
                            null));
                    }

                    // Argument errors stop the copy before the storage session is touched.
                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var document = session.Query<Storage.Document>()
                    .FirstOrDefault(d => d.Id == documentId);
                    if (document == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20006,
                            "Document not found.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                        if (context.Errors.Any())
                        {
                            return null;
                        }
                    }

                    var documentType = document.Value.DocumentType;
                    var plugins = queryContext.Services.GetService<ILicensedPlugins>();
                    var licenseService = queryContext.Services.GetService<ILicenseService>();
                    // Finds the licensed plugin for the source type with the same ordinal key
                    // match used by rename.
                    var plugin = plugins.FirstOrDefault(x => x.DocumentTypes.Any(y => string.Equals(y.Key, documentType)));
                    if (plugin == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                        20007,
                        "unknown/unregistered document Type.",
                        new Dictionary<string, object> { { "documentTitle", document.Value.Title }, { "documentType", documentType } }));
                    }
                    else
                    {
                        var config = queryContext.Services.GetService<IConfiguration>();

                        // The license count check runs only when the ProductEdition setting is not
                        // "EN" when compared ignoring case; with "EN" or "en" it is skipped
                        // entirely.
                        var isInternational = StringComparer.InvariantCultureIgnoreCase.Equals(config["ProductEdition"], "EN");
                        if (!isInternational)
                        {
                            // Exceeding the licensed document count for the plugin's key adds
                            // 20005, with plugin.Key in the error data so the response names the
                            // plugin that hit its limit.
                            if (licenseService.DocumentsExceedLicensedCount(plugin.Key))
                            {
                                context.Errors.Add(new CustomGraphQLExecutionError(20005,
                                    "Document exceed license limit.",
                                    new Dictionary<string, object> { { "pluginKey", plugin.Key } }));
                            }
                        }
                    }

                    // Lists the documents referenced by the source document's current version,
                    // gathered by GetDetailDocInfos through an impersonated session.
                    var oldDocParentRefs = GetDetailDocInfos(session, documentId, document.Version);
                    var noPermissionDocRefs = new List<RelatedDocInfo>();
                    // Each referenced document is looked up again with the caller's own session;
                    // any this session does not return is collected, and the copy is refused with
                    // 20026 listing their titles joined by commas, for example "Sub A, Sub B".
                    oldDocParentRefs.ForEach((docRef) =>
                    {
                        if (!session.Query<Storage.Document>().Where(d => docRef.Id == d.Id).ToList().Any())
                        {
                            noPermissionDocRefs.Add(docRef);
                        }
                    });
                    if (noPermissionDocRefs.Count > 0)
                    {
                        var noPermissionDocRefNames = string.Join(", ", noPermissionDocRefs.Select(d => d.Title));
                        context.Errors.Add(new CustomGraphQLExecutionError(
                        20026,
                        "The document can not be duplicated.",
                        new Dictionary<string, object> { { "noPermissionDocRefNames", noPermissionDocRefNames } }));

                    }
                    // Plugin, license and reference errors are all reported together here before
                    // any data is written.
                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    // Titles of every other document the session returns, of any type, form the
                    // set the new name must avoid; unlike rename this check is not limited to one
                    // document type.
                    var keys = session.Query<Storage.Document>()
                    .Where(d => d.Id != documentId).Select(s => s.Value.Title).ToList();
                    int count = 1;
                    string name = newDocName;
                    // Appends an increasing counter until the name is free, ignoring case: with
                    // newDocName "Sales" and existing titles "sales" and "Sales(1)", the loop
                    // tries "Sales(1)" and then settles on "Sales(2)".
                    while (keys.Contains(name, StringComparer.InvariantCultureIgnoreCase))
                    {
                        name = $"{newDocName}({count++})";
                    }

                    try
                    {
                        string attachmentId;
                        // The source file content is streamed into a fresh attachment so the copy
                        // gets its own attachment id; the stream is disposed as soon as the upload
                        // returns.
                        using (var steam = session.GetAttachmentContent(document))
                        {
                            attachmentId = session.UploadAttachment<Document>(steam);
                        }
                        // Serialized below as the new document's comment, for example
                        // {"actionType":"duplicate","content":{"originName":"Sales","version":"3"}}.
                        var copyComment = new Dictionary<string, string>();
                        copyComment.Add("originName", document.Value.Title);
                        copyComment.Add("version", document.Version.ToString());
                        var copyOperationComment = new OperationComment()
                        {
                            actionType = "duplicate",
                            content = copyComment
                        };
                        var copyCommentJsonString = JsonConvert.SerializeObject(copyOperationComment);

                        // In template mode the copy gets the template type and extension and
                        // IsResource true; otherwise type and extension come from the source.
                        // Thumbnail, Meta and SchemaVersion are always carried over, while
                        // Description and the hide flags are not set here.
                        var reportInfo = session.Add(new Document
                        {
                            Title = name,
                            DocumentType = copyAsTemplate ? "rdlx-template" : document.Value.DocumentType,
                            FileExt = copyAsTemplate ? ".rdlx-template" : document.Value.FileExt,
                            IsResource = copyAsTemplate,
                            Thumbnail = document.Value.Thumbnail,
                            Meta = document.Value.Meta,
                            SchemaVersion = document.Value.SchemaVersion
                        }, attachmentId, copyCommentJsonString);

                        // References of the source version are cloned onto the new document's id
                        // and version, so the copy points at the same referenced documents.
                        var docParentRefs = session.Query<DocumentReference>().Where(dr =>
                        dr.Value.DocumentId == document.Id && dr.Value.DocumentVersion == document.Version).ToList();
                        foreach (var parentRef in docParentRefs)
                        {
                            var cloneDocRef = parentRef.Value.Clone();
                            cloneDocRef.DocumentId = reportInfo.Id;
                            cloneDocRef.DocumentVersion = reportInfo.Version;
                            session.Add(cloneDocRef);
                        }

                        // The tag named by currentTagId is copied only when the source document
                        // actually carries it; an id it does not carry is ignored without an
                        // error.
                        var currentTag = session.Query<Storage.DocumentTag>().FirstOrDefault((dt) => dt.Value.DocumentId == document.Id && dt.Value.TagId == currentTagId);
                        if (currentTag != null)
                        {
                            session.Add(new Storage.DocumentTag() { DocumentId = reportInfo.Id, TagId = currentTag.Value.TagId });
                        }

                        // The thumbnail's last path segment is taken as the resource id: a
                        // thumbnail of "res/img/abc" registers resource "abc" as referenced by the
                        // new document.
                        if (!string.IsNullOrEmpty(reportInfo.Value.Thumbnail))
                        {
                            var items = reportInfo.Value.Thumbnail.Split("/");
                            var resourceService = queryContext.Services.GetService<IResourceService>();
                            resourceService.AddResourceReferences(new[] { new ResourceReferenceViewModel()
                            {
                                EntityId = reportInfo.Id,
                                ResourceId = items[items.Length - 1]
                            } }, session);
                        }

                        // The plugin stores its own data for the new id before ApplyChanges
                        // commits everything queued above; OnUploaded runs after the commit, with
                        // an empty string as its last argument.
                        plugin.StoreDocument(session, reportInfo.Id, "duplicate-from-" + document.Id);
                        session.ApplyChanges();
                        plugin.OnUploaded(session, session.Services,
                          reportInfo.Id, string.Empty);

                        // Audit is recorded only after the commit and plugin callback succeed,
                        // under the new id and final name.
                        session.AddDocumentAuditLog(queryContext.Services, "Copy", reportInfo.Id, name, documentType, reportInfo.Version.ToString(), "Document is duplicated from " + document.Value.Title + ", duplicated document name is " + name, false);

                        // The new document's id, not the source id, is returned and exposed as
                        // copied_id.
                        return reportInfo.Id;
                    }
                    catch (NoEntityPermissionException)
                    {
                        // Permission failures inside the try block map to 20003 and missing
                        // entities to 20004; other exceptions are not caught here.
                        context.Errors.Add(new CustomGraphQLExecutionError(
                           20003,
                           "Access denied, the document can not be duplicated.",
                           null));
                    }
                    catch (EntityNotFoundException)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20004,
                            "Entity not found.",
                            null));
                    }

                    return null;
                });

            // Sets whether a document is hidden on mobile devices, keeping the current revision
            // comment.
            Field<UpdateHideOnMobileReplyType>(
                "updateDocumentHideOnMobile",
                "Set whether to hide the specified document on the mobile devices.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId",
                        Description = "Document id."
                    },
                    new QueryArgument<NonNullGraphType<BooleanGraphType>>
                    {
                        Name = "hideOnMobile",
                        Description = "Whether to hide the document. if the parameter is 'true', the document will be hidden on the mobile devices."
                    }
                    ),
                context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    var hideOnMobile = context.GetArgument<bool>("hideOnMobile");

                    // Only the id is checked; hideOnMobile is a non-null boolean in the schema.
                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentId" } }));
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var document = session.Query<Storage.Document>()
                        .FirstOrDefault(d => d.Id == documentId);

                    if (document == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20006,
                            "Document not found.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                    }

                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    try
                    {
                        // The flag is set on the loaded envelope and saved with the comment of the
                        // current revision, as in the meta update.
                        document.Value.HideOnMobile = hideOnMobile;

                        var revision = session.Get<Document>(documentId, null);

                        session.Update(document, comment: revision.Comment);
                        session.ApplyChanges();

                        return documentId;
                    }
                    catch (NoEntityPermissionException)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20013,
                            "Update document description failed. You do not have sufficient permissions on this document to perform the action. Please contact your administrator in case you feel this is incorrect.",
                            null));
                    }

                    return null;
                }
                );

            // Sets whether one document is hidden in the document portal, with an explicit
            // permission check and a refusal for resource documents.
            Field<UpdateHideInDocumentPortalReplyType>(
                "updateHideInDocumentPortal",
                "Modify whether the specified document is hidden in the document portal and the default is true.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>>
                    {
                        Name = "documentId"
                    },
                    new QueryArgument<NonNullGraphType<BooleanGraphType>>
                    {
                        Name = "hideInDocumentPortal",
                        DefaultValue=true
                    }
                    ),
                context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    var hideInDocumentPortal = context.GetArgument<bool>("hideInDocumentPortal");

                    if (string.IsNullOrWhiteSpace(documentId))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentId" } }));
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    var document = session.Query<Storage.Document>()
                        .FirstOrDefault(d => d.Id == documentId);

                    if (document == null)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20006,
                            "Document not found.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                    }

                    // An explicit Update permission check runs here, unlike the meta and mobile
                    // resolvers that rely on the exception from the save; it runs even after a
                    // not-found error, and all errors are returned together.
                    if (!session.HasPermissions<Document>(documentId, Operations.Update))
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20301,
                            "You do not have sufficient permissions to do this operation.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                    }

                    // Resource documents, such as those created by copyAsTemplate, cannot have
                    // this flag changed; here they get the same 20301 code as a permission
                    // failure, whereas the batch path reports them with 20027.
                    if (document != null && document.Value.IsResource)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20301,
                            "You do not have sufficient permissions to do this operation.",
                            new Dictionary<string, object> { { "documentProperty", documentId } }));
                    }

                    if (context.Errors.Any())
                    {
                        return null;
                    }

                    try
                    {
                        // Saved with the current revision comment, like the other flag updates.
                        document.Value.HideInDocumentPortal = hideInDocumentPortal;

                        var revision = session.Get<Document>(documentId, null);

                        session.Update(document, comment: revision.Comment);
                        session.ApplyChanges();

                        return documentId;
                    }
                    catch (NoEntityPermissionException)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20013,
                            "Update document description failed. You do not have sufficient permissions on this document to perform the action. Please contact your administrator in case you feel this is incorrect.",
                            null));
                    }

                    return null;
                }
                );

            // Batch form of updateHideInDocumentPortal; it returns the ids that were updated and
            // the failures grouped by error code instead of failing as a whole.
            Field<BatchUpdateHideInDocumentPortalGraphType>(
                "batchUpdateHideInDocumentPortal",
                "Modify whether the specified documents is hidden in the document portal and the default is true.",
                new QueryArguments(
                    new QueryArgument<ListGraphType<StringGraphType>>
                    {
                        Name = "documentIds"
                    },
                    new QueryArgument<NonNullGraphType<BooleanGraphType>>
                    {
                        Name = "hideInDocumentPortal",
                        DefaultValue=true
                    }
                    ),
                context =>
                {
                    // A missing or null list becomes empty, which adds 20001; the resolver does
                    // not return early on that error.
                    var documentIds = context.GetArgument("documentIds", new List<string>()) ?? new List<string>();
                    var hideInDocumentPortal = context.GetArgument<bool>("hideInDocumentPortal");

                    if (documentIds.Count == 0)
                    {
                        context.Errors.Add(new CustomGraphQLExecutionError(
                            20001,
                            "{parameter} is a required parameter.",
                            new Dictionary<string, object> { { "parameter", "DocumentIds" } }));
                    }

                    var queryContext = context.GetQueryContext();
                    var session = queryContext.StorageSession;
                    // Documents are fetched through an impersonated session, while the
                    // per-document checks and saves below use the caller's session, so permission
                    // is judged for each document during the update.
                    using (var storageSession = session.Impersonate(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
                    {
                        var documentReferences = storageSession.Fetch<Document>(documentIds);
                        // .Result blocks until every batch finishes; the impersonated session is
                        // disposed only after that.
                        return BatchUpdateHideInDocumentPortalAsync(documentReferences, hideInDocumentPortal, session).Result;
                    }
                }
                );

        }

        /// <summary>
        /// Splits the fetched documents into batches of batchSize, 100 by default, and processes
        /// them one after another into one shared result; 250 documents give Ceiling(2.5) = 3
        /// batches covering indexes 0-99, 100-199 and 200-249. Ids that the fetch did not return
        /// never appear in the result.
        /// </summary>
        private async Task<BatchUpdateHideInDocumentPortalType> BatchUpdateHideInDocumentPortalAsync(IReadOnlyList<Envelope<Grapecity.Enterprise.Server.Storage.Document>> documents, bool hideInDocumentPortal, IStorageSession session,int batchSize=100)
        {
            var res = new BatchUpdateHideInDocumentPortalType();
            var batchNum = Math.Ceiling((double)documents.Count / batchSize);
            for (var i = 0; i < batchNum; i++)
            {
                var tasks = documents.Skip(i * batchSize).Take(batchSize).ToList();
                await BatchHideInDocumentPortalInnerAsync(tasks, hideInDocumentPortal, session, res);
            }

            return res;
        }

        /// <summary>
        /// Queues the flag change for each document of one batch, records rejected ones through
        /// AddFailedDocument, then tries a single ApplyChangesAsync for all accepted ones. If that
        /// commit throws NoEntityPermissionException, it redoes and saves each accepted document
        /// separately, so one document that cannot be saved does not block the rest.
        /// </summary>
        private async Task BatchHideInDocumentPortalInnerAsync(List<Envelope<Document>> documents, bool hideInDocumentPortal, IStorageSession session, BatchUpdateHideInDocumentPortalType res)
        {
            var updateSuccessDocumentsWithoutSave = new List<Envelope<Document>>();
            var saveSuccess = true;
            foreach (var document in documents)
            {
                // Nothing is saved here; the change is only queued on the session.
                var innerTask = await UpdateHideInDocumentPortalWithoutSave(document.Id, hideInDocumentPortal, session);
                if (!innerTask.Success)
                {
                    res.AddFailedDocument(document.Id, innerTask.Error);
                    continue;
                }
                updateSuccessDocumentsWithoutSave.Add(document);
            }

            try
            {
                // On success every queued document of the batch is reported as updated at once.
                await session.ApplyChangesAsync();
                res.UpdatedSuccessDocumentIds
                    .AddRange(updateSuccessDocumentsWithoutSave.Select(d => d.Id));
            }
            catch (NoEntityPermissionException)
            {
                // Only a permission failure leads to the per-document retry; any other exception
                // from the commit propagates out of the whole batch.
                saveSuccess = false;
            }

            if (!saveSuccess)
            {
                foreach (var document in updateSuccessDocumentsWithoutSave)
                {
                    // Each retry re-queues the flag change for one document and commits it alone;
                    // whether that commit throws a permission exception decides if the id goes to
                    // the success list or to the 20013 group.
                    var innerTask = await UpdateHideInDocumentPortalWithoutSave(document.Id, hideInDocumentPortal, session);
                    try
                    {
                        await session.ApplyChangesAsync();
                        res.UpdatedSuccessDocumentIds
                             .Add(document.Id);
                    }
                    catch (NoEntityPermissionException)
                    {
                        res.AddFailedDocument(document.Id, new CustomGraphQLExecutionError(
                            20013,
                            "Update document description failed. You do not have sufficient permissions on this document to perform the action. Please contact your administrator in case you feel this is incorrect.",
                            null));
                    }
                }
            }
        }

        /// <summary>
        /// Validates one document and, when every check passes, sets HideInDocumentPortal and
        /// queues an update without committing. Checks accumulate on one result and a later failing
        /// check overwrites Error, so a resource document the caller also cannot update is reported
        /// with 20027. A missing document returns at once with 20006 because the checks after it
        /// read the document's value.
        /// </summary>
        private async Task<UpdateHideInDocumentPortalResult> UpdateHideInDocumentPortalWithoutSave(string documentId, bool hideInDocumentPortal, IStorageSession session)
        {
            var result = new UpdateHideInDocumentPortalResult() { Success = true, Error = null };
            if (string.IsNullOrWhiteSpace(documentId))
            {
                result.Success = false;
                result.Error = new CustomGraphQLExecutionError(
                    20001,
                    "{parameter} is a required parameter.",
                    null);
            }

            // StorageSessionExtensions10282021.FetchAsync loads the document by id through the
            // caller's session.
            var document = await StorageSessionExtensions10282021.FetchAsync<Document>(session, documentId);
            if (document == null)
            {
                result.Success = false;
                result.Error = new CustomGraphQLExecutionError(
                    20006,
                    "Document not found.",
                    null);
                return result;
            }

            if (!await session.HasPermissionsAsync<Document>(documentId, Operations.Update))
            {
                result.Success = false;
                result.Error = new CustomGraphQLExecutionError(
                    20301,
                    "You do not have sufficient permissions to do this operation.",
                    null);
            }

            // Resource documents are refused in the batch path with code 20027.
            if (document.Value.IsResource)
            {
                result.Success = false;
                result.Error = new CustomGraphQLExecutionError(
                    20027,
                    "Invalid document type.",
                    null);
            }

            if (!result.Success)
            {
                return result;
            }

            document.Value.HideInDocumentPortal = hideInDocumentPortal;
            // The change is only queued; the caller's ApplyChangesAsync persists it.
            await session.UpdateAsync(document, null, null, false);
            return result;
        }

        /// <summary>
        /// Wraps the id string returned by renameDocument as the single non-null field renamed_id.
        /// </summary>
        internal class RenamedReplyType : Fluent.ObjectGraphType<string>
        {
            public RenamedReplyType()
            {
                Field<NonNullGraphType<StringGraphType>>("renamed_id", resolve: x => x.Source);
            }
        }

        /// <summary>
        /// Exposes the id returned by updateDocumentMeta as updated_document_id.
        /// </summary>
        internal class UpdateMetaReplyType : Fluent.ObjectGraphType<string>
        {
            public UpdateMetaReplyType()
            {
                Field<NonNullGraphType<StringGraphType>>("updated_document_id", resolve: x => x.Source);
            }
        }

        /// <summary>
        /// Exposes the id returned by updateDocumentDescription as updated_document_id.
        /// </summary>
        internal class UpdateDescriptionReplyType : Fluent.ObjectGraphType<string>
        {
            public UpdateDescriptionReplyType()
            {
                Field<NonNullGraphType<StringGraphType>>("updated_document_id", resolve: x => x.Source);
            }
        }

        /// <summary>
        /// Exposes the new document's id returned by copyDocument as copied_id.
        /// </summary>
        internal class CopiedReplyType : Fluent.ObjectGraphType<string>
        {
            public CopiedReplyType()
            {
                Field<NonNullGraphType<StringGraphType>>("copied_id", resolve: x => x.Source);
            }
        }
        /// <summary>
        /// Exposes the id returned by updateDocumentHideOnMobile as updated_document_id.
        /// </summary>
        internal class UpdateHideOnMobileReplyType : Fluent.ObjectGraphType<string>
        {
            public UpdateHideOnMobileReplyType()
            {
                Field<NonNullGraphType<StringGraphType>>("updated_document_id", resolve: x => x.Source);
            }
        }
        /// <summary>
        /// Exposes the id returned by updateHideInDocumentPortal as updated_document_id.
        /// </summary>
        internal class UpdateHideInDocumentPortalReplyType : Fluent.ObjectGraphType<string>
        {
            public UpdateHideInDocumentPortalReplyType()
            {
                Field<NonNullGraphType<StringGraphType>>("updated_document_id", resolve: x => x.Source);
            }
        }
        /// <summary>
        /// Maps the batch result object to its success id list and its failure groups.
        /// </summary>
        internal  class BatchUpdateHideInDocumentPortalGraphType : Fluent.ObjectGraphType<BatchUpdateHideInDocumentPortalType>
        {
            public BatchUpdateHideInDocumentPortalGraphType()
            {
                Field<ListGraphType<StringGraphType>>("updated_document_ids", resolve: x => x.Source.UpdatedSuccessDocumentIds);
                Field<ListGraphType<UpdateFailedResultGraphType>>("updated_failed_documents", resolve: x => x.Source.UpdatedFailedDocuments);
            }
        }
        /// <summary>
        /// error_code and error_message read Error, so every group needs a non-null error; the
        /// callers in this file always pass one.
        /// </summary>
        internal  class UpdateFailedResultGraphType : Fluent.ObjectGraphType<UpdateFailedResult>
        {
            public UpdateFailedResultGraphType()
            {
                Field<ListGraphType<StringGraphType>>("document_ids", resolve: x => x.Source.DocumentIds);
                Field<NonNullGraphType<IntGraphType>>("error_code", resolve: x => x.Source.Error.Code);
                Field<NonNullGraphType<StringGraphType>>("error_message", resolve: x => x.Source.Error.Message);
            }

        }

        /// <summary>
        /// One group of failed document ids that share an error code.
        /// </summary>
        internal  class UpdateFailedResult
        {
            public List<string> DocumentIds { get; set; } = new List<string>();
            public CustomGraphQLExecutionError Error { get; set; }
        }

        /// <summary>
        /// Accumulates results across all batches of one batchUpdateHideInDocumentPortal call.
        /// </summary>
        internal  class BatchUpdateHideInDocumentPortalType
        {
            public List<string> UpdatedSuccessDocumentIds { get; set; } = new List<string>();
            public List<UpdateFailedResult> UpdatedFailedDocuments { get; set; } = new List<UpdateFailedResult>();

            public void AddFailedDocument(string documentId,CustomGraphQLExecutionError error)
            {
                // Failures are grouped by error code, not message: not-found failures for ids "a"
                // and "b" produce one entry with DocumentIds ["a","b"] and the error object from
                // the first.
                var errorIndex = UpdatedFailedDocuments.FindIndex((f) => f.Error.Code == error.Code);
                if (errorIndex != -1)
                {
                    UpdatedFailedDocuments[errorIndex].DocumentIds.Add(documentId);
                }
                else
                {
                    UpdatedFailedDocuments.Add(new UpdateFailedResult() { DocumentIds = new List<string>() { documentId }, Error = error });
                }
            }

            public void AddFailedDocuments(List<string> documentIds, CustomGraphQLExecutionError error)
            {
                // Same grouping by code as AddFailedDocument, for several ids at once.
                var errorIndex = UpdatedFailedDocuments.FindIndex((f) => f.Error.Code == error.Code);
                if (errorIndex != -1)
                {
                    UpdatedFailedDocuments[errorIndex].DocumentIds.AddRange(documentIds);
                }
                else
                {
                    // A new group takes the given list object itself, so later additions to that
                    // group also appear in the caller's list.
                    UpdatedFailedDocuments.Add(new UpdateFailedResult() { DocumentIds = documentIds, Error = error });
                }
            }
        }

        /// <summary>
        /// Serialized with Newtonsoft as a revision comment; the lower-case property names become
        /// the JSON keys actionType and content.
        /// </summary>
        internal class OperationComment
        {
            public string actionType { get; set; }
            public Dictionary<string, string> content { get; set; }
        }

        /// <summary>
        /// Title, id and type of a referenced document, as collected by GetDetailDocInfos for the
        /// copy permission check.
        /// </summary>
        internal class RelatedDocInfo
        {
            public string Title { get; set; }
            public string Id { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Outcome of one document's check in the batch path; Error holds the last failing check.
        /// </summary>
        private class UpdateHideInDocumentPortalResult
        {
            public bool Success { get; set; }
            public CustomGraphQLExecutionError Error { get; set; }
        }


        /// <summary>
        /// Get the detail document information list by master document Id and version.
        /// </summary>
        /// <param name="masterDocumentId">Document id.</param>
        /// <param name="version">Document version.</param>
        /// <returns>Related document infomation list.</returns>
        private List<RelatedDocInfo> GetDetailDocInfos(IStorageSession session, string masterDocumentId, int version)
        {
            // Joins each reference's RefId and RefVersion to a document's Id and Version, so only
            // references whose exact target version is returned by the impersonated session
            // appear; the session is disposed after ToList has materialized the list.
            using (var storageSession = session.Impersonate(GrapeCity.Enterprise.Storage.Facade.Users.LocalAdmin))
            {
                var docRefes = storageSession.Query<DocumentReference>();
                var docs = storageSession.Query<Storage.Document>();

                var r = from dr in docRefes
                        join ds in docs on new { Id = dr.Value.RefId, Version = dr.Value.RefVersion } equals new { Id = ds.Id, ds.Version }
                        where dr.Value.DocumentId == masterDocumentId && dr.Value.DocumentVersion == version
                        select new RelatedDocInfo()
                        {
                            Id = ds.Id,
                            Title = ds.Value.Title,
                            Type = ds.Value.DocumentType
                        };

                return r.ToList();
            }
        }

        /// <summary>
        /// Renames the document's draft, if there is one, and retitles the draft's publish
        /// requests, queuing everything on the session without committing so the caller's
        /// ApplyChanges saves it with the document. The draft follows the document's versioning:
        /// with increaseVersion a new draft version is made and its references are copied onto it.
        /// </summary>
        private void RenameDocumentDraft(IStorageSession session, IQueryContext queryContext, Envelope<Storage.Document> document, string updateCommentJsonString, bool increaseVersion)
        {
            var documentDraftService = queryContext.Services.GetService<IDocumentDraftService>();
            // No draft means there is nothing else to rename, including publish requests.
            var draftEntity = documentDraftService.GetDraftEntityByDocumentId(document.Id);
            if (draftEntity == null)
            {
                return;
            }

            var oldDraftTitle = draftEntity.Value.Title;
            // The draft takes the new title from the updated document envelope; the old title is
            // kept for the replacement in publish request titles below.
            draftEntity.Value.Title = document.Value.Title;

            var newDocDraft = session.Update(draftEntity, comment: updateCommentJsonString, increaseVersion: increaseVersion);
            if (increaseVersion)
            {
                // When a new draft version is created, draft references found by draftEntity's id
                // and version are cloned with newDocDraft's id and version.
                var references = session.Query<DocumentDraftReference>().Where(d =>
                d.Value.DocumentId == draftEntity.Id && d.Value.DocumentVersion == draftEntity.Version).ToList();
                foreach (var reference in references)
                {
                    // The draft reference is rebuilt field by field onto the new draft id and
                    // version, keeping its target and resource details.
                    var cloneDocRef = new DocumentDraftReference
                    {
                        DocumentId = newDocDraft.Id,
                        DocumentVersion = newDocDraft.Version,
                        RefId = reference.Value.RefId,
                        RefVersion = reference.Value.RefVersion,
                        ResourceName = reference.Value.ResourceName,
                        ResourceType = reference.Value.ResourceType
                    };
                    session.Add(cloneDocRef);
                }
            }

            // Publish requests are matched against the id of the envelope returned by the draft
            // update.
            var relatedPublishRequests = session.Query<Storage.PublishRequest>()
                .Where(pr => pr.Value.DraftId == newDocDraft.Id).ToList();
            foreach (var pr in relatedPublishRequests)
            {
                if (pr.Value.Status == Storage.PublishRequestStatus.None || pr.Value.Status == Storage.PublishRequestStatus.Todo)
                {
                    pr.Value.Title = $"{newDocDraft.Value.Title}-[Ver:{newDocDraft.Version}]";
                }
                else
                {
                    pr.Value.Title = pr.Value.Title.Replace(oldDraftTitle, newDocDraft.Value.Title);
                }
                // Each publish request is saved with a version increase, regardless of the
                // increaseVersion passed in for the draft.
                session.Update(pr, increaseVersion: true);
            }
        }
    }
}
