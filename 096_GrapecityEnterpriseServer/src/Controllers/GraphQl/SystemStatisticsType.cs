/*
 * Resolves the SystemStatistics GraphQL object, where each field returns one or more key and count
 * pairs. Document counts come from the storage session, grouped by document type and then folded
 * into a fixed list of known keys. Tag and schedule counts come from local storage and a
 * scheduling service. User, role, export template and organization counts come from GET calls to
 * the configured identity server URL, which forward the caller's bearer token through the loopback
 * HTTP service. A response body that doesn't parse as an integer becomes 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Identity.Database.Models;
using GraphQL;
using GraphQL.Types;
using Grapecity.Enterprise.Server.GraphQL;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Scheduler.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Identity;

namespace Grapecity.Enterprise.Server.Controllers.GraphQl
{
    /// <summary>
    /// Has no source object, so every field pulls its data from the QueryContext attached to the
    /// request.
    /// </summary>
    class SystemStatisticsType : ObjectGraphType
    {
        public SystemStatisticsType()
        {
            Name = "SystemStatistics";

            // Only the default docType "DocumentType" is handled, and any other value makes this
            // field resolve to null. An empty key list, the default, means no filtering by key.
            Field<ListGraphType<StatisticResultType>>(
                "documents",
                "The total count of the documents in the system.",
                new QueryArguments(
                    new QueryArgument<StringGraphType> { Name = "docType", DefaultValue = "DocumentType" },
                    new QueryArgument<ListGraphType<StringGraphType>> { Name = "key", DefaultValue = new List<string>() }),
                ctx =>
                {
                    var context = ctx.GetQueryContext() as QueryContext;
                    var isMobile = context.IsMobileRequest;

                    var docType = ctx.GetArgument<string>("docType");
                    var key = ctx.GetArgument<List<string>>("key");

                    if ("DocumentType" == docType)
                    {
                        // Skips "hierarchy" documents, and skips documents flagged HideOnMobile
                        // when the request is mobile. When keys are given, it keeps only those
                        // document types. All of this stays part of the storage query.
                        var documents = context.StorageSession.Query<Document>()
                            .Where(doc => "hierarchy" != doc.Value.DocumentType && (isMobile == false || doc.Value.HideOnMobile != true) && (0 == key.Count ? true : key.Contains(doc.Value.DocumentType)))
                        ;

                        documents = LicenseDocFilter.ApplyExtFilter(documents, context.HttpContext);

                        var query = documents.GroupBy(doc => doc.Value.DocumentType);

                        // Per-type counts are materialized into a list here, so the prefix merging
                        // below runs in memory.
                        var r1 = query.Select(doc => new Statistic { Key = doc.Key, Count = doc.Count() })
                        .ToList();
                        // Folds MIME-style types into one bucket: "image/png" with 3 and
                        // "image/jpeg" with 2 become a single "image" entry with count 5. Every
                        // other type keeps its own key.
                        var r2 = r1.GroupBy(s =>
                        {
                            if (s.Key.StartsWith("image/")) return "image";
                            if (s.Key.StartsWith("font/")) return "font";
                            return s.Key;
                        }).Select(g =>
                        {
                            return new Statistic { Key = g.Key, Count = g.Aggregate(new Statistic { Key = g.Key, Count = 0 }, (res, x) => new Statistic { Key = res.Key, Count = res.Count + x.Count }).Count };
                        });

                        // ToDictionary throws on duplicate keys, but the grouping above yields
                        // each key once.
                        var r3 = r2.ToDictionary(doc => doc.Key, doc => doc);
                        var res = new List<Statistic>();
                        // Sets the order of the output. Counted document types not named here are
                        // left out of the result, and a named key with no documents is still
                        // reported with count 0.
                        var keys = new string[]
                        {
                            "dbd",
                            "rdl",
                            "rdlx-template",
                            "rdlx-master",
                            "smdsc",
                            "dataset",
                            "dsc",
                            "image",
                            "theme",
                            "lr",
                            "geoJson",
                            "visual",
                            "floorPlan",
                            "font",
                            "wbp",
                            "lr"
                        };

                        foreach (var k in keys)
                        {
                            // With key = ["dbd"], only the dbd entry is emitted, as dbd with 0
                            // when no such documents exist.
                            if (key.Count == 0 || key.Contains(k))
                            {
                                var findKeyResult = r3.TryGetValue(k, out var result);
                                if (findKeyResult)
                                {
                                    res.Add(result);
                                }
                                else
                                {
                                    res.Add(new Statistic { Key = k, Count = 0 });
                                }
                            }
                        }

                        return res;
                    }

                    return null;
                });

            FieldAsync<StatisticResultType>(
              "user",
              "The total count of the users in the system.",
              resolve: async ctx =>
              {
                  // The count is whatever integer the identity server's response body holds, and 0
                  // if the body isn't one.
                  var userCount = await SendAsync(ctx, "api/v1/users?Paging=false&SearchType=1");
                  return new Statistic { Key = "account-management-user", Count = userCount };
              });

            FieldAsync<StatisticResultType>(
              "role",
              "The total count of the users in the system.",
              resolve: async ctx =>
              {
                  var roleCount = await SendAsync(ctx, "api/v1/roles?SearchType=1");
                  return new Statistic { Key = "account-management-role", Count = roleCount };
              });

            Field<StatisticResultType>(
              "tag",
              "The total count of the tags in the system.",
              resolve: ctx =>
              {
                  var context = ctx.GetQueryContext() as QueryContext;
                  // The organization id of the current user decides which tags are visible.
                  var organizationId = context.StorageSession.CurrentUser.GetOrganizationId();

                  int count = 0;
                  // In the global tenant, tags with no organization also count, while other
                  // tenants count only their own. Favorites and personal tags are never counted.
                  // Names are loaded into memory first, so the check for empty names and names
                  // starting with "$" runs in C#.
                  if (string.Equals(organizationId, Consts.GlobalTenant.Id))
                  {
                      count = context.StorageSession.Query<Tag>()
                        .Where(t => !t.Value.IsFavorites && !t.Value.IsPersonal && (t.Value.OrganizationId == organizationId || t.Value.OrganizationId == null))
                        .Select(t => t.Value.Name)
                        .ToList()
                        .Count(n => !string.IsNullOrEmpty(n) && !n.StartsWith("$"));
                  }
                  else
                  {
                      count = context.StorageSession.Query<Tag>()
                        .Where(t => !t.Value.IsFavorites && !t.Value.IsPersonal && t.Value.OrganizationId == organizationId)
                        .Select(t => t.Value.Name)
                        .ToList()
                        .Count(n => !string.IsNullOrEmpty(n) && !n.StartsWith("$"));
                  }

                  return new Statistic { Key = "tagsEditor", Count = count };
              });

            Field<StatisticResultType>(
              "schedule",
              "The total count of the schedules in the system.",
              resolve: ctx =>
              {
                  var context = ctx.GetQueryContext() as QueryContext;
                  // GetScheduleTemplates is called with an empty string, and a null result counts
                  // as 0.
                  var scheduleTemplateService = context.Services.GetService(typeof(IScheduleTemplateOperationService)) as IScheduleTemplateOperationService;
                  var templates = scheduleTemplateService.GetScheduleTemplates("");
                  var scheduleCount = templates != null ? templates.Count() : 0;
                  return new Statistic { Key = "schedule", Count = scheduleCount };
              });

            FieldAsync<StatisticResultType>(
                "exportSettingTemplates",
                "The total count of the export templates in the system.",
                resolve: async ctx =>
                {
                    var count = await SendAsync(ctx, "api/reporting/exporttemplates/count");
                    return new Statistic { Key = "exportSettingTemplates", Count = count };
                });

            FieldAsync<StatisticResultType>(
                "organization",
                "The total count of the organizations in the system.",
                resolve: async ctx =>
                {
                    // Organizations are counted from the returned list rather than from a count
                    // endpoint, so the body is parsed as JSON.
                    var organizationCount = await queryOrganizationsCountAsync(ctx, "api/v1/organizations?includeProps=false");
                    return new Statistic { Key = "account-management-organization", Count = organizationCount };
                });
        }

        /// <summary>
        /// Deserializes the organization list and counts every tenant except the one with Id
        /// "global". Any exception is logged and reported as 0, whether it comes from the request,
        /// an unparseable or null body, or a tenant with a null Id.
        /// </summary>
        private async Task<int> queryOrganizationsCountAsync(IResolveFieldContext<object> ctx, string url)
        {
            try
            {
                var organizationListString = await QueryAsync(ctx, url);
                var organizationList = JsonConvert.DeserializeObject<IEnumerable<TenantBizModel>>(organizationListString);
                return organizationList.Where(tenant => !tenant.Id.Equals("global")).Count();
            }
            catch (Exception e)
            {
                var context = ctx.GetQueryContext() as QueryContext;
                context.Logger.LogError(e, "query organizations count failed");
                return 0;
            }
        }

        /// <summary>
        /// Exceptions from the request propagate to the caller here. Only a body that isn't an
        /// integer turns into 0.
        /// </summary>
        private async Task<int> SendAsync(IResolveFieldContext<object> ctx, string url)
        {
            var result = await QueryAsync(ctx, url);
            return int.TryParse(result, out var count) ? count : 0;
        }

        /// <summary>
        /// Builds a GET request against the identity server and returns the raw body. The response
        /// status code is not checked.
        /// </summary>
        private async Task<string> QueryAsync(IResolveFieldContext<object> ctx, string url)
        {
            var context = ctx.GetQueryContext() as QueryContext;
            var configuration = context.Services.GetService(typeof(IConfiguration)) as IConfiguration;
            var httpContext = context.HttpContext;
            string serviceUrl = configuration["IDENTSERVER_URL"] ?? configuration["IdentityServer:Url"];
            // Forwards the caller's first Authorization value that starts with "Bearer ". If there
            // is none, an empty Authorization header is sent.
            var token = httpContext.Request.Headers["Authorization"].FirstOrDefault(h => h.StartsWith("Bearer "));
            var uri = new System.Uri(serviceUrl.EndsWith("/") ? serviceUrl + url : serviceUrl + "/" + url);

            var request = new HttpRequestMessage(HttpMethod.Get, uri)
            {
                Headers = { { "Authorization", token ?? "" } }
            };

            // The request goes through the IHttpLoopback service from the request's services
            // rather than a new HttpClient.
            var httpLoopback = context.Services.GetService(typeof(IHttpLoopback)) as IHttpLoopback;
            var response = await httpLoopback.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            return await response.Content.ReadAsStringAsync();
        }
    }
}
