/*
 * Handles tenant deletion by removing the deleted tenants' tags and the document links to those
 * tags. OnTenantDeleted reads the tenant ids from the JSON payload and passes them to
 * DeleteTagsByTenantIds. That method deletes tags from leaves up to roots, removes matching
 * DocumentTag rows, and applies all changes in one session.
 */
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services
{
    internal class TenantEventProcess : ITenantEventProcess
    {
        private class TenantModels
        {
            public List<TenantModel> Models { get; set; }
        }

        private class TenantModel
        {
            public string Id { get; set; }
        }

        private readonly ILogger _logger;
        private readonly IStorageSessionFactory _sessionFactory;

        public TenantEventProcess([FromServices] ILogger<TenantEventProcess> logger, [FromServices] IStorageSessionFactory sessionFactory)
        {
            _logger = logger;
            _sessionFactory = sessionFactory;
        }

        public void OnTenantDeleted(object arg)
        {
            // The payload must be a JObject with a Models array of objects carrying Id; any other
            // type throws here, outside the try block below.
            var tenantModels = ((JObject)arg).ToObject<TenantModels>();

            DeleteTagsByTenantIds(tenantModels.Models.Select(t => t.Id).ToList());
        }

        /// <summary>
        /// 删除租户的标签
        /// </summary>
        private void DeleteTagsByTenantIds(List<string> tenantIds)
        {
            try
            {
                using (var session = _sessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Only Id and ParentId are loaded, which is enough to order the deletions.
                    var hierarchy = session.Query<Server.Storage.Tag>()
                        .Where(t => tenantIds.Contains(t.Value.OrganizationId))
                        .Select(t => new { ParentId = t.Value.ParentId, Id = t.Id })
                        .ToList();
                    if (hierarchy == null || !hierarchy.Any())
                    {
                        return;
                    }
                    var lstDeleted = new List<string>();
                    // Each pass deletes the tags that no remaining tag names as parent, so
                    // children go before parents. For a chain A->B->C, pass one deletes C, pass
                    // two B and pass three A; pass four finds nothing left and exits.
                    while (true)
                    {
                        var lstLeaf = hierarchy.Where(t => !lstDeleted.Contains(t.Id)).ToList();
                        if (!lstLeaf.Any())
                        {
                            break;
                        }
                        else
                        {
                            foreach (var tag in lstLeaf)
                            {
                                // The test uses the list fixed at the start of the pass, so a
                                // parent whose child was deleted earlier in the same pass waits
                                // for the next pass.
                                if (!lstLeaf.Any(t => t.ParentId == tag.Id))
                                {
                                    session.Delete<Server.Storage.Tag>(tag.Id);
                                    lstDeleted.Add(tag.Id);
                                }
                            }
                        }
                    }
                    //delete documenttag
                    var documenttagidlist = session.Query<Server.Storage.DocumentTag>()
                        .Where(dt => lstDeleted.Contains(dt.Value.TagId)).Select(t => t.Id).ToList();
                    // Document links are removed only for tags actually deleted above.
                    foreach (var item in documenttagidlist)
                    {
                        session.Delete<Server.Storage.DocumentTag>(item);
                    }
                    // All deletions are submitted together once both steps finish.
                    session.ApplyChanges();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the tenant ids and not rethrown, so the caller
                // continues.
                _logger.LogInformation(ex, $"DeleteTagsByTenantIds: {string.Join(", ", tenantIds ?? new List<string>())}");
            }
        }
    }
}
