/*
 * Registers the root GraphQL query fields of the portal schema inside the constructor of a partial
 * ObjectGraphType. Each resolver pulls per-request state from the query context: the storage
 * session, the service provider, the HTTP context and the user claims. It then answers from
 * storage, from registered services such as licensed plugins, or from an identity-server call.
 * Single-document lookups drop documents whose type is not offered by a licensed plugin, and most
 * of them turn lookup failures into null. Several fields delegate to GraphqlImpl helpers or to
 * this class's own UserRequests, Collect, IsTrialUser and GetSpecifiedDocRefedDscs members.
 */
#nullable enable

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Security.Claims;
    using Grapecity.Enterprise.Server.GraphQL;
    using Grapecity.Enterprise.Server.Plugins;
    using Grapecity.Enterprise.Server.Services;
    using Grapecity.Enterprise.Server.Storage;
    using GrapeCity.Enterprise.Identity.Utility;
    using GrapeCity.Enterprise.Storage.Extension;
    using GrapeCity.Enterprise.Storage.Facade;
    using global::GraphQL;
    using global::GraphQL.Types;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Belrovan.Server.License;

    public partial class PortalQuery : ObjectGraphType
    {
        /// <summary>
        /// Fields are registered once, when the schema type is built. The resolvers keep no
        /// instance state; each one reads everything it needs from its resolve context on every
        /// request.
        /// </summary>
        public PortalQuery()
        {
            // Resolves the signed-in user by combining the session's current user with the extra
            // info loaded through UserType.
            Field<UserType>(
                "me",
                "Get current user information.",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var getUserInfo = UserType.GetUserInfoAsync(queryContext.StorageSession);
                    // The resolver is synchronous, so it blocks on Result until the user info task
                    // completes before it builds the DbUser.
                    var userInfo = getUserInfo.Result;
                    return new DbUser(queryContext.StorageSession.CurrentUser, userInfo);
                });

            // Lists the plugins known to the PluginRepository service, whether or not they are
            // licensed.
            Field<ListGraphType<PluginType>>(
                "plugins",
                "Get current plugins",
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var pluginRepository = queryContext.Services.GetService<PluginRepository>();
                    // ToArray returns a new array holding the repository's current plugins.
                    return pluginRepository.Plugins.Select(plugin => plugin).ToArray();
                });

            // All argument parsing and filtering happen in GraphqlImpl.GetDocuments. Deleted
            // defaults to false, so soft-deleted documents are listed only when a caller asks for
            // them.
            Field<ListGraphType<DocumentInterface>>(
                "documents",
                "Gets documents according to the specified parameters.",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "types" },
                    new QueryArgument<StringGraphType> { Name = "orderby" },
                    new QueryArgument<StringGraphType> { Name = "lng" },
                    new QueryArgument<IntGraphType> { Name = "limit" },
                    new QueryArgument<IntGraphType> { Name = "offset" },
                    new QueryArgument<BooleanGraphType> { Name = "deleted", Description = "Deleted document.", DefaultValue = false }),
                resolve: context => GraphqlImpl.GetDocuments(context));

            Field<IntGraphType>(
                "documentsCount",
                "Gets documents count according to the specified parameters.",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "types" },
                    new QueryArgument<BooleanGraphType> { Name = "deleted", Description = "Delete document.", DefaultValue = false }),
                resolve: context =>
                {
                    // Types arrive as one comma-separated string rather than as a list argument.
                    string typesStr = context.GetArgument<string>("types");
                    bool deleted = context.GetArgument<bool>("deleted", false);
                    // A null or empty argument yields an empty array, and RemoveEmptyEntries drops
                    // blanks: "rdl,,dbd" becomes ["rdl", "dbd"].
                    string[] types = string.IsNullOrEmpty(typesStr) ? Array.Empty<string>() : typesStr.Split(",", StringSplitOptions.RemoveEmptyEntries).ToArray();
                    var queryContext = context.GetQueryContext() as QueryContext;
                    // Mobile requests exclude documents marked HideOnMobile.
                    bool isMobile = queryContext.IsMobileRequest;
                    IStorageSession env = queryContext.StorageSession;
                    // The deleted flag selects between the soft-deleted set and the live set. The
                    // two are never combined.
                    var docsQuery = deleted ? env.QuerySoftDeleted<Document>() : env.Query<Document>();
                    // A document counts only if its type is listed. With no types argument the
                    // array is empty and the count is 0. HideOnMobile values of false or null
                    // still pass on mobile, because the check is != true.
                    var res = docsQuery.Where(doc => (isMobile == false || doc.Value.HideOnMobile != true) && types.Contains(doc.Value.DocumentType));
                    // The license extension filter is applied to the query after the base filter,
                    // using the current HTTP context, so the count reflects what the license
                    // allows.
                    res = LicenseDocFilter.ApplyExtFilter(res, queryContext.HttpContext); 
                    // The count runs on the composed query, so the document bodies are never
                    // materialized here.
                    return res.Count();
                });

            // Resolves one document by id. The id may name a draft, a specific revision, or a
            // soft-deleted document when deleted is true.
            Field<DocumentInterface>(
                "document",
                "Gets document according to the specified document id.",
                arguments: new QueryArguments(
                new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Document id." },
                new QueryArgument<BooleanGraphType> { Name = "deleted", Description = "get delete document.", DefaultValue = false }),
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext() as QueryContext;
                    var env = queryContext.StorageSession;
                    var id = context.GetArgument<string>("id");
                    bool deleted = context.GetArgument<bool>("deleted", false);
                    // IsDraft reports whether the id carries the draft marker and writes the id
                    // back without it. The parse below therefore always sees a plain storage id.
                    var isDraft = DocumentDraft.IsDraft(id, out id);
                    // An id that cannot be parsed resolves to null instead of raising a GraphQL
                    // error.
                    if (!StorageDocumentId.TryParse(id, out var documentRef))
                    {
                        return null;
                    }

                    // This set holds the document type keys from every licensed plugin. Any
                    // document whose type is outside it is hidden by returning null. The set is
                    // rebuilt on each call.
                    var supportedDocTypes = queryContext.Services.GetRequiredService<ILicensedPlugins>()
                        .SelectMany(m => m.DocumentTypes).Select(t => t.Key).ToHashSet();

                    // Any exception from the storage calls or the copying below makes the field
                    // resolve to null, with no execution error reported.
                    try
                    {
                        if (isDraft)
                        {
                            // Draft lookups always go through the storage session at the revision
                            // parsed from the id.
                            var res = env.Get<DocumentDraft>(documentRef.DocId, documentRef.Revision);
                            var result = new Revision<Document>();
                            // The draft revision is turned into a Revision<Document> by matching
                            // property names. The two types must therefore keep a same-named
                            // property for every property of Revision<Document>.
                            var properties = res.GetType().GetProperties().ToList();
                            var classProperties = result.GetType().GetProperties();
                            foreach (var prop in classProperties)
                            {
                                var value = properties.FirstOrDefault(m => m.Name == prop.Name).GetValue(res);
                                // The copied RefId has the draft prefix added, so the returned
                                // document still identifies itself as a draft. All other values
                                // are copied unchanged.
                                value = prop.Name == nameof(Revision<Document>.RefId) ? DocumentDraft.AddPrefix(value.ToString()) : value;
                                prop.SetValue(result, value);
                            }

                            // The draft is returned as an envelope only when its document type is
                            // licensed.
                            return supportedDocTypes.Contains(result.Value.DocumentType) ? result?.CastToEnvelope() : null;
                        }
                        else
                        {
                            Envelope<Document> doc = null;
                            if (deleted)
                            {
                                // Soft-deleted documents are matched on DocId alone, so any
                                // revision part of the id is ignored in this branch.
                                var softDeletedDoc = env.QuerySoftDeleted<Document>().FirstOrDefault(d => d.Id == documentRef.DocId);
                                if (softDeletedDoc is null)
                                {
                                    // No soft-deleted document with that id resolves to null.
                                    return null;
                                }

                                doc = softDeletedDoc;
                            }
                            else
                            {
                                // Live documents are read at the parsed revision and converted to
                                // an envelope so both branches return the same shape.
                                doc = env.Get<Document>(documentRef.DocId, documentRef.Revision).CastToEnvelope();
                            }

                            // The licensed-type filter is applied last, after a successful lookup
                            // in either branch.
                            return supportedDocTypes.Contains(doc.Value.DocumentType) ? doc : null;
                        }
                    }
                    catch
                    {
                        return null;
                    }
                });

            // Resolves a draft by id. Unlike the document field, it reads through the context's
            // ExecuteSession rather than StorageSession.
            Field<DocumentDraftType>(
               "documentdraft",
               "Gets document draft according to the specified document draft id.",
               arguments: new QueryArguments(
               new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "id", Description = "Document draft id." }),
               resolve: context =>
               {
                   var queryContext = context.GetQueryContext() as QueryContext;
                   var env = queryContext.ExecuteSession;
                   var id = context.GetArgument<string>("id");
                   // ParseId converts the draft id into storage id form before parsing. An
                   // unparseable result gives null.
                   id = DocumentDraft.ParseId(id);
                   if (!StorageDocumentId.TryParse(id, out var documentRef))
                   {
                       return null;
                   }

                   var supportedDocTypes = queryContext.Services.GetRequiredService<ILicensedPlugins>()
                       .SelectMany(m => m.DocumentTypes).Select(t => t.Key).ToHashSet();

                   try
                   {
                       Revision<DocumentDraft> res;
                       // An id with a revision reads that revision. Without one, the draft is
                       // fetched by DocId and converted to a revision.
                       if (documentRef.Revision.HasValue)
                       {
                           res = env.Get<DocumentDraft>(documentRef.DocId, documentRef.Revision);
                       }
                       else
                       {
                           res = env.Get<DocumentDraft>(documentRef.DocId).CastToRevision();
                       }
                       // Drafts of unlicensed document types resolve to null, just as lookup
                       // exceptions do through the catch.
                       return supportedDocTypes.Contains(res.Value.DocumentType) ? res : null;
                   }
                   catch
                   {
                       return null;
                   }
               });

            // Listing and filtering drafts is handled entirely by GraphqlImpl.GetDocumentdrafts.
            Field<ListGraphType<DocumentDraftType>>(
                "documentdrafts",
                "Gets documents draft according to the specified parameters.",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "types" }),
                resolve: context => GraphqlImpl.GetDocumentdrafts(context));

            // The count is computed by GraphqlImpl.GetDocumentdraftCount from the same types
            // argument.
            Field<IntGraphType>(
                "documentdraftsCount",
                "Gets documentdrafts count according to the specified parameters.",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "types" }),
                resolve: context => GraphqlImpl.GetDocumentdraftCount(context));

            // Title search over live documents in the storage session.
            Field<ListGraphType<DocumentInterface>>(
               "searchDocuments",
               "Gets documents according to the specified parameters.",
               arguments: new QueryArguments(
                   new QueryArgument<StringGraphType> { Name = "name" }),
               resolve: context =>
               {
                   var name = context.GetArgument<string>("name");
                   var queryContext = context.GetQueryContext();
                   var env = queryContext.StorageSession;
                   // Matching is case-insensitive because both the title and the search text are
                   // upper-cased. For example, "sales" matches the title "Q1 Sales Report".
                   var docs = env.Query<Document>().Where(doc => doc.Value.Title.ToUpper().Contains(name.ToUpper()));
                   // ToArray runs the query before returning.
                   return docs.ToArray();
               });

            // Lists the registered document types, optionally narrowed by key.
            Field<ListGraphType<DocumentTypeType>>(
                "documenttypes",
                "Gets the list of the specified registered document types.",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "key", Description = "Document type key. If the parameter is null, all document types will be obtained. If you want to specify multiple document types, please use commas or semicolons to separate them." }),
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    // GraphqlImpl.GetKnownDocumentTypes supplies the full set from the service
                    // provider. A null key returns it unchanged.
                    var documentTypes = GraphqlImpl.GetKnownDocumentTypes(queryContext.Services);
                    var specifiedDocumentTypes = context.GetArgument<string>("key");
                    if (specifiedDocumentTypes != null)
                    {
                        // Both ',' and ';' separate keys, and keys are compared exactly as split:
                        // "rdl;dbd" yields "rdl" and "dbd", matched by exact, case-sensitive
                        // equality.
                        string[] keys = specifiedDocumentTypes.Split(new[] { ',', ';' });
                        documentTypes = documentTypes.Where(docType => keys.Contains(docType.Key)).ToArray();
                    }

                    return documentTypes;
                });

            // Lists resource collections contributed by licensed plugins.
            Field<ListGraphType<ResourceType>>(
                "resources",
                "Gets the resource collections by the specified name. If name is null, all resource collections will be obtained.",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "name", Description = "Resource name." }),
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var licensedPlugins = queryContext.Services.GetService<ILicensedPlugins>();
                    var name = context.GetArgument<string?>("name");
                    // Collections from every plugin are flattened into one sequence. Two plugins
                    // offering the same name both appear.
                    var descriptions = licensedPlugins.SelectMany(p => p.ResourceCollections);
                    // A null name returns every collection. Otherwise only exact, case-sensitive
                    // name matches are returned.
                    if (name == null)
                    {
                        return descriptions;
                    }

                    return descriptions.Where(r => r.Name == name);
                });

            // Lists tags, filtered by one identifying argument and then by a type filter that
            // depends on the current user and organization.
            Field<ListGraphType<TagType>>(
                "tags",
                "Gets a batch of tags according to the specified parameters.",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType>() { Name = "name", Description = "Tag name" },
                    new QueryArgument<StringGraphType>() { Name = "tagId", Description = "Tag id" },
                    new QueryArgument<ListGraphType<StringGraphType>>() { Name = "names", Description = "Get the tag according to the specified a batch of names" },
                    new QueryArgument<StringGraphType> { Name = "type", DefaultValue = "all", Description = "Get the tag according to the specified tag type" }),
                resolve: context =>
                {
                    var queryContext = context.GetQueryContext();
                    var env = queryContext.StorageSession;
                    // The organization of the current user drives the organization comparisons
                    // below.
                    string? organizationId = UserExtensions.GetOrganizationId(env.CurrentUser);
                    // For the global tenant the organization becomes null. The organization checks
                    // below then match tags that have no organization.
                    if (Util.IsGlobalTenant(organizationId))
                    {
                        organizationId = null;
                    }

                    var tags = env.Query<Tag>();
                    var type = context.GetArgument<string>("type");
                    var name = context.GetArgument<string>("name");
                    // Only one identifying filter applies, in this order: name, then tagId, then
                    // names. For example, when name is given, tagId and names are ignored.
                    if (name != null)
                    {
                        tags = tags.Where(tag => tag.Value.Name == name);
                    }
                    else
                    {
                        var tagId = context.GetArgument<string>("tagId");
                        if (tagId != null)
                        {
                            // An empty tagId applies no id filter, so every tag passes this step.
                            if (tagId.Length > 0)
                            {
                                tags = tags.Where(tag => tag.Id == tagId);
                            }
                        }
                        else
                        {
                            var names = context.GetArgument<IEnumerable<string>>("names");
                            // A null or empty names list also leaves the query unfiltered.
                            if (names != null && names.Any())
                            {
                                tags = tags.Where(tag => names.Contains(tag.Value.Name));
                            }
                        }
                    }

                    // The user key is compared with CreatedBy for personal and favorite tags.
                    string userKey = queryContext.StorageSession.CurrentUser.Key;
                    Expression<Func<Envelope<Tag>, bool>> typeFilter = t => true;
                    // An unknown type string is filtered as "all".
                    switch (type)
                    {
                        // Only shared tags owned by exactly the caller's organization. For the
                        // global tenant this means shared tags with no organization.
                        case "systemwithorganization":
                            typeFilter = tag => !tag.Value.IsFavorites && !tag.Value.IsPersonal && tag.Value.OrganizationId == organizationId;
                            break;
                        // Shared tags with no organization or with the caller's organization, plus
                        // favorite tags the caller created.
                        case "system":
                            typeFilter = tag => (!tag.Value.IsFavorites && !tag.Value.IsPersonal && (tag.Value.OrganizationId == null || tag.Value.OrganizationId == organizationId))
                                || (tag.Value.IsFavorites && tag.CreatedBy == userKey);
                            break;
                        // Personal tags the caller created within the caller's organization.
                        case "personal":
                            typeFilter = tag => tag.Value.IsPersonal && tag.CreatedBy == userKey && tag.Value.OrganizationId == organizationId;
                            break;
                        case "all":
                        default:
                            // The union of the "system" and "personal" sets: shared tags, the
                            // caller's personal tags and the caller's favorites.
                            typeFilter = tag => (!tag.Value.IsFavorites && !tag.Value.IsPersonal && (tag.Value.OrganizationId == null || tag.Value.OrganizationId == organizationId))
                                || (tag.Value.IsPersonal && tag.CreatedBy == userKey && tag.Value.OrganizationId == organizationId)
                                || (tag.Value.IsFavorites && tag.CreatedBy == userKey);
                            break;
                    }

                    // ToList runs the filtered query first, so the grouping below happens in
                    // memory. Groups keep their order of first appearance.
                    var result = tags.Where(typeFilter).ToList()
                        .GroupBy(t => t.Value.IsFavorites)
                        .Select(g =>
                        {
                            // Only the favorites tag with the lowest Id survives. For example,
                            // favorites with ids "b" and "a" leave just "a". Non-favorite tags
                            // pass through unchanged.
                            if (g.Key)
                            {
                                return g.OrderBy(a => a.Id).Take(1);
                            }

                            return g;
                        })
                        .SelectMany(g => g)
                        .ToList();
                    // Returns the combined tags as an array.
                    return result.ToArray();
                });

            // Fetches role names from the identity server's non-tenant roles endpoint, sending the
            // caller's own bearer token.
            FieldAsync<ListGraphType<RoleType>>(
                "roles",
                "Gets the specified role. If the parameter is all, get all roles.",
                arguments: new QueryArguments(
                    new QueryArgument<BooleanGraphType> { Name = "all", Description = "Role name." }),
                resolve: async context =>
                {
                    var queryContext = context.GetQueryContext() as QueryContext;
                    // Trial users get an empty list without any call to the identity server.
                    if (IsTrialUser(queryContext))
                    {
                        return Array.Empty<RoleInfo>();
                    }

                    var roles = new List<RoleInfo>();
                    // A missing or null all argument counts as false.
                    var all = context.GetArgument<bool?>("all") ?? false;

                    var configuration = queryContext.Services.GetService(typeof(IConfiguration)) as IConfiguration;
                    var httpContext = queryContext.HttpContext;
                    // The IDENTSERVER_URL setting wins. The IdentityServer:Url section is used
                    // only when that setting is absent.
                    var identityServerUrl = configuration["IDENTSERVER_URL"] ?? configuration["IdentityServer:Url"];
                    // Only a header value starting with "Bearer " is forwarded. The prefix check
                    // is case-sensitive.
                    var authHeader = httpContext.Request.Headers["Authorization"].Where(h => h.StartsWith("Bearer ")).FirstOrDefault();

                    // bool.ToString gives "True" or "False", so it is lower-cased to "true" or
                    // "false" for the query string.
                    var rolePath = $"api/v1/roles/me/non-tenant-roles?all=" + all.ToString().ToLower();
                    // A base URL ending in '/' is joined directly. Otherwise a '/' is inserted, so
                    // the result never has a doubled or missing separator.
                    var url = identityServerUrl.EndsWith("/") ? $"{identityServerUrl}{rolePath}" : $"{identityServerUrl}/{rolePath}";
                    var uri = new Uri(url);

                    // The request goes through the IHttpLoopback service rather than an HttpClient
                    // created here.
                    var httpLoopback = queryContext.Services.GetService(typeof(IHttpLoopback)) as IHttpLoopback;
                    using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
                    {
                        // Without a bearer header, the request carries an empty Authorization
                        // value.
                        request.Headers.Add("Authorization", authHeader ?? "");

                        // Both the request and the response are disposed when their using blocks
                        // end.
                        using (var responseMsg = await httpLoopback.SendAsync(request, HttpCompletionOption.ResponseContentRead))
                        {
                            var responseString = await responseMsg.Content.ReadAsStringAsync();

                            // An empty body leaves the list empty. A non-empty body must be a JSON
                            // array.
                            if (!string.IsNullOrEmpty(responseString))
                            {
                                // Each array element supplies id and name. Every entry is labelled
                                // with Type "Role".
                                var roleArr = JsonConvert.DeserializeObject<JArray>(responseString);
                                foreach (var item in roleArr)
                                {
                                    roles.Add(new RoleInfo
                                    {
                                        Id = item.Value<string>("id"),
                                        Name = item.Value<string>("name"),
                                        Type = "Role",
                                    });
                                }
                            }
                        }
                    }

                    // Returns the collected roles, which may be empty.
                    return roles;
                });

            // Statistics are available only to super users.
            Field<SystemStatisticsType>(
                "systemStatistics",
                "Documents Statistics.",
                resolve: ctx =>
                {
                    var queryContext = ctx.GetQueryContext();
                    var env = queryContext.StorageSession;
                    if (!env.CurrentUser.IsSuperUser())
                    {
                        // Other callers get an execution error added to the response, and the
                        // field resolves to null.
                        ctx.Errors.Add(new ExecutionError("You have no permission."));
                        return null;
                    }
                    // A fresh SystemStatisticsType instance serves as the source object for the
                    // statistics sub-fields.
                    return new SystemStatisticsType();
                });

            // Returns documents referenced by the given document that the named role could not
            // read. This is used to check access before the role is granted on the document.
            Field<ListGraphType<DocumentInfoType>>(
                "validatePermission",
                "Validate the permission of the referenced documents.",
                new QueryArguments(
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "documentId", Description = "DocumentId of validate referenced document permission." },
                    new QueryArgument<NonNullGraphType<StringGraphType>> { Name = "role", Description = "Role of you will grant." }),
                resolve: context =>
                {
                    var documentId = context.GetArgument<string>("documentId");
                    var roleName = context.GetArgument<string>("role");
                    var queryContext = context.GetQueryContext() as QueryContext;
                    var session = queryContext.StorageSession;
                    var docRefResolver = queryContext.Services.GetRequiredService<IDocumentRefResolver>();
                    // The source document is fetched through the caller's own session, so the
                    // caller must be able to reach it.
                    var doc = session.Fetch<Document>(documentId);
                    var documentType = doc.Value.DocumentType;
                    List<DocumentInfo> docInfos = new List<DocumentInfo>();
                    // Reference and ACL reads below go through a local-admin impersonation, so
                    // they include documents the caller cannot see. The impersonated session is
                    // disposed when the using block ends.
                    using (var adminSession = session.Impersonate(Users.LocalAdmin))
                    {
                        // These two names are passed to GetSpecifiedDocRefedDscs for the RDL and
                        // RDLX dataset lookup.
                        string versionName = "dataset";
                        string dependVersionName = "cdst";

                        // References are resolved for the one (id, version) pair of the source
                        // document.
                        var desDocuments = docRefResolver.Resolve(new List<(string, int)> { (doc.Id, doc.Version) }, true, false);
                        var desDocs = desDocuments.ToDictionary(k => k.Key, v => v.ToList());
                        // A document with no references returns an empty list.
                        if (desDocs.Count() > 0)
                        {
                            List<DocumentRefDescriptionExt> ext = new List<DocumentRefDescriptionExt>();
                            // For DBD documents, every DSC reference is replaced by the ones that
                            // GetSpecifiedDocRefedDscs finds under "smdsc". All non-DSC references
                            // are kept.
                            if (documentType.ToUpper() == "DBD")
                            {
                                ext = desDocs.Values.FirstOrDefault().Where(v => v.Description.DocumentType.ToUpper() != "DSC").ToList();
                                var smDsc = GetSpecifiedDocRefedDscs(adminSession, docRefResolver, desDocs, "smdsc", null);
                                if (smDsc.Any())
                                {
                                    ext.AddRange(smDsc);
                                }
                            }
                            else if (documentType.ToUpper() == "RDL" || documentType.ToUpper() == "RDLX")
                            {
                                // For RDL and RDLX documents, DSC references are kept only when
                                // they are direct children. The "smdsc" and dataset-based DSC
                                // references are then appended.
                                ext = desDocs.Values.FirstOrDefault().Where(v => v.Description.DocumentType.ToUpper() != "DSC" || v.IsDirectChild).ToList();
                                var smDsc = GetSpecifiedDocRefedDscs(adminSession, docRefResolver, desDocs, "smdsc", null);
                                if (smDsc.Any())
                                {
                                    ext.AddRange(smDsc);
                                }

                                var datasetDsc = GetSpecifiedDocRefedDscs(adminSession, docRefResolver, desDocs, versionName, dependVersionName);
                                if (datasetDsc.Any())
                                {
                                    ext.AddRange(datasetDsc);
                                }
                            }
                            else
                            {
                                // Any other document type keeps its first reference list as is.
                                ext = desDocs.Values.FirstOrDefault();
                            }

                            // 过滤被依赖的文档，一样的只需要展示一次
                            var filterRefs = new List<(string, string, string)>();
                            // When the same DocumentId appears more than once, the name and type
                            // of its first occurrence are kept.
                            foreach (var item in ext)
                            {
                                if (!filterRefs.Any(i => i.Item1 == item.Description.DocumentId))
                                {
                                    filterRefs.Add((item.Description.DocumentId, item.Description.DocumentName, item.Description.DocumentType));
                                }
                            }

                            foreach (var reference in filterRefs)
                            {
                                // The keys of the ACL entries are treated as role names.
                                var acl = adminSession.GetAclEntries<Document>(reference.Item1);
                                var roles = acl.Select(p => p.Key).ToList();
                                // A reference is reported only when its ACL lacks both the
                                // requested role and Everyone. The comparison ignores case, so an
                                // entry "everyone" counts as Everyone.
                                if (!roles.Any(r => r.Equals(roleName, StringComparison.OrdinalIgnoreCase) || r.Equals("Everyone", StringComparison.OrdinalIgnoreCase)))
                                {
                                    docInfos.Add(new DocumentInfo
                                    {
                                        DocumentId = reference.Item1,
                                        DocumentName = reference.Item2,
                                        DocumentType = reference.Item3,
                                    });
                                }
                            }
                        }
                    }

                    // An empty list means every referenced document is already readable by the
                    // role.
                    return docInfos;
                });

            // Returns information about documents that reference the given one. The lookup itself
            // is done by GraphqlImpl.GetReferenceInfo on the caller's session.
            Field<DocumentBeReferencedInfoType>(
            "documentBeReferencedInfo",
            "Get document references info that references this document.",
            new QueryArguments(
                new QueryArgument<StringGraphType> { Name = "documentId" }),
            resolve: context =>
            {
                var id = context.GetArgument<string>("documentId");
                var queryContext = context.GetQueryContext();
                var env = queryContext.StorageSession;
                return GraphqlImpl.GetReferenceInfo(env, id);
            });

            // Lists the built-in language packages, plus custom ones when the license allows them.
            Field<ListGraphType<LanguageType>>(
                "languages",
                "Get the supported languages.",
                resolve: (ctx) =>
                {
                    // These five built-in packages are always returned, and always first.
                    var buildInLanguagePackages = new List<LanguagePackageGraphModel>()
                    {
                        new LanguagePackageGraphModel("English(US)", "en-US", "All"),
                        new LanguagePackageGraphModel("English(UK)", "en-GB", "All"),
                        new LanguagePackageGraphModel("Simplified Chinese", "zh-CN", "All"),
                        new LanguagePackageGraphModel("Traditional Chinese", "zh-TW", "All"),
                        new LanguagePackageGraphModel("Polish", "pl-PL", "All")
                    };
                    // Extended features are read from the user's claims. Without
                    // CustomLanguagepackage, stored custom packages are not queried at all.
                    var features = LicenseHelper.GetExtendedFeatures(ctx.GetQueryContext().User.Claims);
                    if (!features.HasFlag(ExtendedFeature.CustomLanguagepackage))
                    {
                        return buildInLanguagePackages;
                    }

                    var env = ctx.GetQueryContext().StorageSession;
                    // ToArray runs the storage query before projection. Each custom package keeps
                    // its stored id and metadata and is marked IsBuiltin false.
                    var customLanguagePackages = env.Query<CustomLanguagePackage>().ToArray()
                        .Select(cl =>
                        new LanguagePackageGraphModel(cl.Value.Name, cl.Value.LanguageCode, "All")
                        {
                            Id = cl.Id,
                            DisplayName = cl.Value.DisplayName,
                            Author = cl.Value.Author,
                            Version = cl.Value.Version,
                            ProductVersion = cl.Value.CyravexVersion,
                            IsBuiltin = false
                        });

                    // Custom packages follow the built-ins. A custom package with a built-in
                    // language code appears as a separate entry.
                    var returnResult = buildInLanguagePackages.Concat(customLanguagePackages);
                    return returnResult;
                });
            // Fetches one publish request by id from the storage session.
            Field<PublishRequestType>(
                "publishRequestType",
                "Get publish request type by id",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "publishRequestId" }),
                resolve: (ctx) =>
                {
                    var queryContext = ctx.GetQueryContext();
                    // A missing publishRequestId becomes an empty string, which is passed straight
                    // to Get.
                    var prId = ctx.GetArgument("publishRequestId", "");
                    var result = queryContext.StorageSession.Get<PublishRequest>(prId);
                    return result;
                });
            // UserRequests resolves the list from the types and prType arguments.
            Field<ListGraphType<PublishRequestType>>(
                "publishRequestTypes",
                "Publish request type list",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "types" },
                    new QueryArgument<StringGraphType> { Name = "prType" }),
                resolve: UserRequests);
            // Collect resolves the count from the same two arguments that the list field takes.
            Field<IntGraphType>(
                "publishRequestTypesCount",
                "The count of publish request type list",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "types" },
                    new QueryArgument<StringGraphType> { Name = "prType" }),
                resolve: Collect);
        }
    }
}
