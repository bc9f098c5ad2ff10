/*
 * Builds the root GraphQL query type by registering its fields in the constructor, each with its
 * own arguments and resolver. Every resolver reads the per-request query context from its argument
 * and mostly queries or loads through that context's storage session. The dashboards field hands
 * all of its work to ImplmentViewSiteId on a background task. The tags field and DocumentRefer
 * compose LINQ filters over storage queries, and roleInfos forwards the caller's bearer token to
 * the identity server through the loopback HTTP service. The other fields gate on super-user
 * status or license features, or load a single stored record by id.
 */
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Storage;
using System;
using Grapecity.Enterprise.Server.Services;
using System.Net.Http;
using Belrovan.Server.License;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Storage.Facade;
using System.Data;
using GrapeCity.Enterprise.Identity.Utility;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    public partial class PortalQuery : ObjectGraphType
    {
        /// <summary>
        /// Fields are registered once, when this type is constructed; each resolver runs per
        /// request and gets request state only through its context argument, apart from the
        /// ImplmentViewSiteId and IsTrialUser calls.
        /// </summary>
        public PortalQuery()
        {
            // Sets the GraphQL type name that clients see for this object type.
            this.Name = "Query";

            // The defaults (mode "all", page 1, 120 per page, alphabetical sort) apply when a
            // client omits those arguments; none of the arguments is read here, only by
            // ImplmentViewSiteId.
            FieldAsync<ListGraphType<DashboardGraphType>>(
                "dashboards",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "searchMode" },
                    new QueryArgument<StringGraphType> { Name = "searchParam" },
                    new QueryArgument<StringGraphType> { Name = "tag" },
                    new QueryArgument<ListGraphType<StringGraphType>> { Name = "tags" },
                    new QueryArgument<StringGraphType> { Name = "category" },
                    new QueryArgument<ListGraphType<StringGraphType>> { Name = "ids" },
                    new QueryArgument<BooleanGraphType> { Name = "includingHidden" },
                    new QueryArgument<StringGraphType> { Name = "siteId" },
                    new QueryArgument<StringGraphType> { Name = "userId" },
                    new QueryArgument<StringGraphType> { Name = "mode", DefaultValue = "all" },
                    new QueryArgument<IntGraphType> { Name = "pageNo", DefaultValue = 1 },
                    new QueryArgument<IntGraphType> { Name = "pageSize", DefaultValue = 120 },
                    new QueryArgument<StringGraphType> { Name = "sqlLike" },
                    new QueryArgument<DashboardSortByGraphType> { Name = "sortBy", DefaultValue = DashboardSortType.Alphabetical },
                    new QueryArgument<IntGraphType> { Name = "orgId" }
                    ),
                 resolve: async context =>
                 {
                     // The query context and session are taken on the resolver thread before
                     // Task.Run, so the background work uses this request's session.
                     IQueryContext queryContext = context.GetQueryContext();
                     var storageSession = queryContext.StorageSession;

                     // Awaiting the task means an exception thrown inside ImplmentViewSiteId
                     // surfaces as this field's error.
                     return await Task.Run(() =>
                     {
                         var list = ImplmentViewSiteId(context, storageSession, queryContext);

                         return list;
                     });
                 }
                );

            Field<ListGraphType<TagGraphType>>(
                "tags",
                arguments: new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "tagId" },
                    new QueryArgument<ListGraphType<StringGraphType>> { Name = "names" },
                    new QueryArgument<StringGraphType> { Name = "type" },
                    new QueryArgument<DashboardGraphType> { Name = "dashboard" },
                    new QueryArgument<StringGraphType> { Name = "name" }),
                resolve: context =>
                {
                    IQueryContext queryContext = context.GetQueryContext();
                    var storageSession = queryContext.StorageSession;
                    // For a global-tenant user the organization id becomes null, so the equality
                    // tests below then match tags with no organization; for example,
                    // "systemwithorganization" returns only tags whose OrganizationId is null.
                    var currentOriganizationId = storageSession.CurrentUser.GetOrganizationId();
                    if (GrapeCity.Enterprise.Identity.Utility.Util.IsGlobalTenant(currentOriganizationId))
                    {
                        currentOriganizationId = null;
                    }

                    var tags = storageSession.Query<Storage.Tag>();

                    #region filter by name
                    // Only one of name, tagId and names is applied, in that order of precedence. A
                    // non-null but empty tagId takes the tagId branch without filtering, so names
                    // is then ignored and no id or name filter is applied.
                    var nameFilter = context.GetArgument<string>("name");
                    if (nameFilter != null)
                    {
                        tags = tags.Where(tag => tag.Value.Name == nameFilter);
                    }
                    #endregion
                    else
                    {
                        #region filter by tag id
                        var tagId = context.GetArgument<string>("tagId");
                        if (tagId != null)
                        {
                            if (tagId.Length > 0)
                            {
                                tags = tags.Where(tag => tag.Id == tagId);
                            }
                        }
                        #endregion
                        else
                        {
                            #region filter by tag name
                            var names = context.GetArgument<IEnumerable<string>>("names");
                            // A null or empty names list adds no filter.
                            if (names?.Any() ?? false)
                            {
                                tags = tags.Where(tag => names.Contains(tag.Value.Name));
                            }
                            #endregion
                        }
                    }

                    // The current user's key is compared with CreatedBy to pick that user's
                    // personal and favorites tags.
                    var userKey = queryContext.StorageSession.CurrentUser.Key;

                    #region filter by type
                    // Any other or missing "type" uses the same filter as "all", so only tags
                    // visible to the current user and organization are returned.
                    Expression<Func<Envelope<Storage.Tag>, bool>> filter = t => true;

                    var type = context.GetArgument<string>("type");
                    switch (type)
                    {
                        case "systemwithorganization":
                            // Requires an exact organization match, so tags with a null
                            // organization are excluded unless the current organization id was
                            // nulled above.
                            filter = tag => tag.Value.OrganizationId == currentOriganizationId
                                && tag.Value.IsFavorites == false && tag.Value.IsPersonal == false;
                            break;

                        case "system":
                            // Because && binds tighter than ||, the user's own favorites tags are
                            // included whatever their organization.
                            filter = tag => (tag.Value.OrganizationId == null || tag.Value.OrganizationId == currentOriganizationId)
                                && tag.Value.IsFavorites == false && tag.Value.IsPersonal == false
                                || tag.Value.IsFavorites == true && tag.CreatedBy == userKey;
                            break;

                        case "personal":
                            filter = tag => tag.Value.IsPersonal == true && tag.CreatedBy == userKey && tag.Value.OrganizationId == currentOriganizationId;
                            break;

                        case "all":
                        default:
                            // The union of the "system" and "personal" conditions, so it returns
                            // shared, personal and favorites tags together.
                            filter = tag =>
                            (tag.Value.OrganizationId == null || tag.Value.OrganizationId == currentOriganizationId)
                            && tag.Value.IsFavorites == false && tag.Value.IsPersonal == false
                            || (tag.Value.IsPersonal == true && tag.CreatedBy == userKey && tag.Value.OrganizationId == currentOriganizationId)
                            || tag.Value.IsFavorites == true && tag.CreatedBy == userKey
                            ;
                            break;
                    }
                    #endregion

                    // ToList runs the query first, so grouping happens in memory. The favorites
                    // group is cut to the tag with the lowest Id; for example, favorites tags with
                    // ids "b" and "a" yield only "a". Non-favorite tags are all kept.
                    var result = tags.Where(filter).ToList()
                    .GroupBy(t => t.Value.IsFavorites)
                    .Select(g =>
                    {
                        if (g.Key == true)
                        {
                            return g.OrderBy(a => a.Id).Take(1);
                        }
                        return g;
                    })
                    .SelectMany(g => g);

                    return result.ToArray();
                });
            FieldAsync<RoleInfoType>(
                "roleInfos",
                arguments: new QueryArguments(new QueryArgument<BooleanGraphType> { Name = "all", DefaultValue = true }),
                resolve: async context =>
                {
                    var queryContext = context.GetQueryContext() as QueryContext;
                    // Trial users get an empty list, and the identity server is not called.
                    if (IsTrialUser(queryContext))
                    {
                        return new RoleInfo[0] { };
                    }

                    List<RoleInfo> roles = new List<RoleInfo>();
                    var all = context.GetArgument<bool>("all");
                    var config = queryContext.Services.GetService(typeof(IConfiguration)) as IConfiguration;
                    var httpContext = queryContext.HttpContext;
                    // The IDENTSERVER_URL setting wins over IdentityServer:Url when both are
                    // present.
                    string identityServerUrl = config["IDENTSERVER_URL"] ?? config["IdentityServer:Url"];
                    // Takes the first Authorization header value that starts with "Bearer " and
                    // forwards it unchanged; with none, an empty header value is sent.
                    string token = httpContext.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
                    // bool.ToString gives "True" or "False", so it is lowercased for the query
                    // string.
                    string url = "api/v1/roles/me/non-tenant-roles?all=" + all.ToString().ToLower();
                    Uri newUri = new Uri(identityServerUrl.EndsWith("/") ? identityServerUrl + url : identityServerUrl + "/" + url);

                    var httpLoopbackService = queryContext.Services.GetService(typeof(IHttpLoopback)) as IHttpLoopback;

                    using (var request = new HttpRequestMessage(HttpMethod.Get, newUri))
                    {
                        request.Headers.Add("Authorization", token ?? "");
                        // The body is read whatever the status code. An empty body yields an empty
                        // list; otherwise it is parsed as a JSON array of objects carrying "id"
                        // and "name".
                        using (var responseMsg = await httpLoopbackService.SendAsync(request, HttpCompletionOption.ResponseContentRead))
                        {
                            var result = await responseMsg.Content.ReadAsStringAsync();
                            if (!string.IsNullOrEmpty(result))
                            {
                                var array = JsonConvert.DeserializeObject<JArray>(result);
                                foreach (var item in array)
                                {
                                    // Every entry from this source is labelled "Role".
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

                    return roles;
                });

            Field<SystemInfoGraphType>(
              "SystemInfo",
              resolve: context =>
            {
                IQueryContext queryContext = context.GetQueryContext();
                var storageSession = queryContext.StorageSession;
                // A non-super-user gets a permission error and null data for the field.
                if (!storageSession.CurrentUser.IsSuperUser())
                {
                    context.Errors.Add(new ExecutionError("You have no permission."));
                    return null;
                }
                // The returned object gets no data set here.
                return new SystemStatisticsType();
            });

            Field<DocumentReferInfoType>(
                "DocumentRefer",
                arguments: new QueryArguments(new QueryArgument<StringGraphType> { Name = "documentId" }),
                resolve: context =>
                {
                    // This default (not referenced, no titles) is returned for an empty id and for
                    // document types that are not checked.
                    var result = new DocumentReferInfo
                    {
                        BeReferenced = false,
                        DocumentTitles = new List<string>()
                    };
                    var storageSession = context.GetQueryContext().StorageSession;
                    var documentId = context.GetArgument<string>("documentId", "");
                    if (string.IsNullOrEmpty(documentId))
                    {
                        return result;
                    }

                    var docType = "";
                    // Any exception while loading the document or reading its extension is
                    // reported as error 20006, "Document not found."
                    try
                    {
                        var doc = storageSession.Get<Document>(documentId);
                        docType = doc.Value.FileExt.TrimStart('.');
                        // Leading dots are stripped, so ".dst" becomes "dst"; the comparison is
                        // case-sensitive and covers four extensions.
                        if (!"smdsc".Equals(docType) && !"dst".Equals(docType) && !"sdst".Equals(docType) && !"pdst".Equals(docType))
                        {
                            return result;
                        }
                    }
                    catch (System.Exception)
                    {
                        context.Errors.Add(
                            new CustomGraphQLExecutionError(20006, "Document not found.", null));
                        return result;
                    }

                    var docs = storageSession.Query<Grapecity.Enterprise.Server.Storage.Document>();
                    var docRefs = storageSession.Query<Grapecity.Enterprise.Server.Storage.DocumentReference>();

                    // Finds rdl, rdlx-template and rdlx-master documents whose reference to this
                    // document was recorded at their current version; references held by older
                    // versions are ignored.
                    var preview_id = (from doc in docs
                                      join reference in docRefs
                                             on doc.Id equals reference.Value.DocumentId
                                      where doc.Version == reference.Value.DocumentVersion && reference.Value.RefId == documentId && (doc.Value.DocumentType == "rdl" || doc.Value.DocumentType == "rdlx-template" || doc.Value.DocumentType == "rdlx-master")
                                      select new { Id = doc.Id, Title = doc.Value.Title }).ToList();

                    var idList = preview_id.Select(d => d.Id).ToList();
                    // Loads the current user's effective operations for each referencing document
                    // as a string keyed by document id.
                    var opsDict = storageSession.GetEffectiveOperationsTable<Document>(env => idList.Contains(env.Id)).ToDictionary(
                         p => p.Key,
                         p => p.Value.ToStringValue());
                    // A referencing document counts only if the user's operations include Update;
                    // the titles that remain are sorted.
                    var titles = preview_id.Where(doc =>
                    {
                        return opsDict[doc.Id].Contains(nameof(Operations.Update));
                    }).Select(doc => doc.Title).OrderBy(doc => doc).ToList();

                    // BeReferenced is true exactly when at least one title survives the Update
                    // check.
                    result.BeReferenced = titles.Count != 0;
                    result.DocumentTitles = titles;
                    return result;
                }
                );
            Field<ListGraphType<LanguagePackageGraphType>>(
                 "languagePackages",
                 resolve: context =>
                 {
                     // The five built-in packages are always returned, first in the list.
                     List<LanguagePackageGraphModel> list = new List<LanguagePackageGraphModel> {
                         new LanguagePackageGraphModel("English(US)", "en-US", "All"),
                         new LanguagePackageGraphModel("English(UK)", "en-GB", "All"),
                         new LanguagePackageGraphModel("Simplified Chinese", "zh-CN", "All"),
                         new LanguagePackageGraphModel("Traditional Chinese", "zh-TW", "All"),
                         new LanguagePackageGraphModel("Polish", "pl-PL", "All")
                     };
                     var features = LicenseHelper.GetExtendedFeatures(context.GetQueryContext().User.Claims);
                     // Custom packages are added only when the license claims include the
                     // CustomLanguagepackage feature.
                     if (!features.HasFlag(ExtendedFeature.CustomLanguagepackage))
                     {
                         return list;
                     }

                     var storageSession = context.GetQueryContext().StorageSession;
                     // ToArray loads the custom packages once; the Select below runs lazily over
                     // that array when the result is enumerated.
                     var customs = storageSession.Query<CustomLanguagePackage>().ToArray();
                     var list1 = customs.Select(cl =>
                     {
                         // Custom packages keep their storage id, are marked not built-in and take
                         // ProductVersion from CyravexVersion.
                         return new LanguagePackageGraphModel(cl.Value.Name, cl.Value.LanguageCode, "All")
                         {
                             Id = cl.Id,
                             DisplayName = cl.Value.DisplayName,
                             Author = cl.Value.Author,
                             Version = cl.Value.Version,
                             ProductVersion = cl.Value.CyravexVersion,
                             IsBuiltin = false
                         };
                     });
                     var result = list.Concat(list1);
                     return result;
                 });

            Field<PublishRequestGraphType>(
                "publishRequest",
                arguments: new QueryArguments(new QueryArgument<StringGraphType> { Name = "publishRequestId" }),
                resolve: ctx =>
                {
                    var context = ctx.GetQueryContext();
                    // A missing publishRequestId defaults to "" and is passed to Get as is; the
                    // stored record is returned without further checks.
                    var idStr = ctx.GetArgument<string>("publishRequestId", "");
                    var publishRequest = context.StorageSession.Get<PublishRequest>(idStr);
                    return publishRequest;
                });
        }
    }
}
