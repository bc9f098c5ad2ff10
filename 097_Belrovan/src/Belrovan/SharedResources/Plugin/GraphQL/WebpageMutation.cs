/*
 * Exposes GraphQL mutations that create and update web page documents. Each returns the document
 * id, or adds a numbered execution error and returns null. Both validate the URL through
 * WebPageHelper and serialize it into a WebpageAttachment uploaded through the storage session.
 * They then write the document and call ApplyChanges, and only after that record an audit log
 * entry. addWebPage also checks the name, the create-web-page role and name uniqueness, and links
 * tags. updateWebPage only requires an existing web page document with the given id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using GraphQL;
using GraphQL.Types;
using GrapeCity.Enterprise.Storage.Facade;
using CorrelationId.Abstractions;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Belrovan.SharedResources.Plugin.Controllers;
using Microsoft.Extensions.DependencyInjection;

namespace Belrovan.SharedResources.Plugin.GraphQL
{
    public class WebPageMutation : ObjectGraphType
    {
        public WebPageMutation()
        {
            Name = "WebPageMutation";

            Field<StringGraphType>(
                   "addWebPage",
                   "Create a new web page document.",
                   new QueryArguments(
                       new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "name", Description = "Webpage name" },
                       new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "url", Description = "Webpage url, e.g.: https://github.com..." },
                       new QueryArgument<ListGraphType<StringGraphType>> { Name = "tagIds", Description = "Webpage tag ids on creating" },
                       new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "comments", Description = "Webpage update comments" }
                   ),
                   context =>
                   {
                       // The name is trimmed before the empty check and is stored trimmed. So "  "
                       // counts as empty and " Home " is saved as "Home", while url and comments
                       // are used as given.
                       var name = context.GetArgument<string>("name")?.Trim();
                       var url = context.GetArgument<string>("url");
                       var tagIds = context.GetArgument<List<string>>("tagIds");
                       var comments = context.GetArgument<string>("comments");

                       // Checks run in a fixed order: name, role, URL, duplicate name. The first
                       // failing one ends the resolver, so a request with an empty name and no
                       // role reports only 300007.
                       if (string.IsNullOrEmpty(name))
                       {
                           context.Errors.Add(new CustomGraphQLExecutionError(300007, "Empty Document Name."));
                           return null;
                       }

                       var queryContext = context.GetQueryContext();
                       if (!queryContext.User.IsInRole("create-web-page"))
                       {
                           context.Errors.Add(new CustomGraphQLExecutionError(300008, "No Permission."));
                           return null;
                       }
                       var config = queryContext.Services.GetService<IConfiguration>();
                       if (WebPageHelper.IsInvalidUrl(config, url))
                       {
                           context.Errors.Add(new CustomGraphQLExecutionError(300010, "Relative path not allowed."));
                           return null;
                       }

                       var storageSession = queryContext.StorageSession;
                       var documentType = SharedResourcesPlugin.WebPageDocType.Key;
                       // Titles are compared upper-cased, so "News" and "NEWS" clash. Only web
                       // page documents are compared, so a document of another type with the same
                       // title does not block creation.
                       if (storageSession.Query<Document>().Any(s => s.Value.DocumentType == documentType && s.Value.Title.ToUpper() == name.ToUpper()))
                       {
                           context.Errors.Add(new CustomGraphQLExecutionError(300009, "name exists."));
                           return null;
                       }

                       // FileExt reuses the document type key rather than an extension taken from
                       // the URL.
                       var model = new Document
                       {
                           Title = name,
                           DocumentType = documentType,
                           FileExt = documentType
                       };
                       var attachments = new WebpageAttachment
                       {
                           Url = url
                       };

                       // The attachment is uploaded first, and the identifier it returns is passed
                       // to Add. This links the serialized URL to the new document version.
                       var attachment = string.Empty;
                       using (var stream = ModelSerializer<WebpageAttachment>.Serialize(attachments))
                       {
                           attachment = storageSession.UploadAttachment<Document>(stream);
                       }

                       // Add returns a version object. Its Id serves as the document id for the
                       // tags, the audit entry and the result, and its Version number is written
                       // into the audit entry.
                       var version = storageSession.Add(model, attachment, comments);
                       var id = version.Id;
                       // A null or empty tagIds list skips tagging. Each tag id becomes a
                       // DocumentTag added with no attachment or comment, and repeated ids in the
                       // list are added as separate records.
                       if (tagIds != null && tagIds.Any())
                       {
                           foreach (var tagId in tagIds)
                           {
                               var documentTag = new DocumentTag
                               {
                                   TagId = tagId,
                                   DocumentId = id
                               };
                               storageSession.Add(documentTag, null, null);
                           }
                       }

                       // ApplyChanges runs after the document and all its tags are added, so they
                       // are applied in one call. The audit log is written only after this call
                       // returns.
                       storageSession.ApplyChanges();

                       var auditLogService = queryContext.Services.GetService<IAuditLogService>();
                       var httpContextAccessor = queryContext.Services.GetService<IHttpContextAccessor>();
                       // The correlation id of the current request is recorded with the audit
                       // entry, tying the entry to that request.
                       var correlationContextAccessor = queryContext.Services.GetService<ICorrelationContextAccessor>();
                       ControllerInfoHelper.AddDocumentAuditLog(auditLogService, httpContextAccessor.HttpContext,
                           correlationContextAccessor.CorrelationContext.CorrelationId,
                           "Create", id, name, documentType, version.Version.ToString(), null,
                           "Document created successfully");

                       return id;
                   });

            Field<StringGraphType>(
                   "updateWebPage",
                   "Update an existing web page document.",
                   new QueryArguments(
                       new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Webpage id" },
                       new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "comments", Description = "Webpage update comments" },
                       new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "url", Description = "Webpage url, e.g.: https://github.com..." }
                   ),
                   context =>
                   {
                       var id = context.GetArgument<string>("id");
                       var comments = context.GetArgument<string>("comments");
                       var url = context.GetArgument<string>("url");

                       var queryContext = context.GetQueryContext();
                       var config = queryContext.Services.GetService<IConfiguration>();
                       // The URL is validated before the document lookup, so an invalid URL
                       // reports 300010 even when the id does not exist.
                       if (WebPageHelper.IsInvalidUrl(config, url))
                       {
                           context.Errors.Add(new CustomGraphQLExecutionError(300010, "Relative path not allowed."));
                           return null;
                       }

                       var storageSession = queryContext.StorageSession;
                       var documentType = SharedResourcesPlugin.WebPageDocType.Key;
                       // The id must belong to a web page document. An id of another document type
                       // is treated as missing and reports 300006.
                       var entity = storageSession.Query<Document>().FirstOrDefault(s => s.Id == id && s.Value.DocumentType == documentType);
                       if (entity == null)
                       {
                           context.Errors.Add(new CustomGraphQLExecutionError(300006, "Document did not exist."));
                           return null;
                       }

                       var attachments = new WebpageAttachment
                       {
                           Url = url
                       };

                       var attachment = string.Empty;
                       using (var stream = ModelSerializer<WebpageAttachment>.Serialize(attachments))
                       {
                           attachment = storageSession.UploadAttachment<Document>(stream);
                       }

                       // Update receives the newly uploaded attachment. Because this mutation
                       // takes no name, the title for the audit entry is read from the returned
                       // document.
                       var newDocument = storageSession.Update(entity, attachment, comments, true);
                       storageSession.ApplyChanges();

                       var auditLogService = queryContext.Services.GetService<IAuditLogService>();
                       var httpContextAccessor = queryContext.Services.GetService<IHttpContextAccessor>();
                       var correlationContextAccessor = queryContext.Services.GetService<ICorrelationContextAccessor>();
                       ControllerInfoHelper.AddDocumentAuditLog(auditLogService, httpContextAccessor.HttpContext,
                           correlationContextAccessor.CorrelationContext.CorrelationId,
                           "Update", id, newDocument.Value.Title, documentType, newDocument.Version.ToString(), null,
                           "Document updated successfully");

                       return id;
                   });
        }
    }

    internal static class WebPageHelper
    {
        internal static bool IsInvalidUrl(IConfiguration configuration, string url)
        {
            var configValue = configuration["Webpage:AllowRelativeUrl"];
            // A missing, empty or unparsable setting counts as false, so absolute URLs are
            // required by default. For example, "TRUE" parses as true and allows "/docs", while
            // "yes" does not parse and leaves the check on.
            var configBoolean = bool.TryParse(configValue, out var fValue) && fValue;
            return !configBoolean &&
                   (!url.Trim().StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) &&
                    !url.Trim().StartsWith("https://", StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
