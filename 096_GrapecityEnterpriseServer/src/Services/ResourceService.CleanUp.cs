using System;
using System.Linq;
using System.Timers;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services
{
    public partial class ResourceService
    {
        /// <summary>
        /// The daily cleanup (SetCleanUpResourceTimer): reference rows flagged Deleted are removed,
        /// then every resource no live reference points to is deleted, unless it was written within
        /// the last day (a resource is uploaded before the document that uses it is saved; the
        /// envelope's Modified time replaced the old IsNew flag for this). Failures are logged; the
        /// next run tries again. Written for the build from the timer registration.
        /// </summary>
        private static void CleanUpResource(object sender, ElapsedEventArgs e)
        {
            var sessionFactory = _storageSessionFactory;
            if (sessionFactory == null)
            {
                return;
            }
            try
            {
                using var session = sessionFactory.OpenSession(Users.LocalAdmin);

                var deletedReferenceIds = session.Query<ResourceReference>()
                    .Where(r => r.Value.Deleted == true)
                    .Select(r => r.Id)
                    .ToList();
                foreach (var id in deletedReferenceIds)
                {
                    session.Delete<ResourceReference>(id);
                }

                var referencedIds = session.Query<ResourceReference>()
                    .Where(r => r.Value.Deleted == null || r.Value.Deleted == false)
                    .Select(r => r.Value.ResourceId)
                    .ToList()
                    .ToHashSet();
                var cutoff = DateTime.UtcNow.AddDays(-1);
                var orphanIds = session.Query<ResourceModel>()
                    .Select(r => new { r.Id, r.Modified })
                    .ToList()
                    .Where(r => !referencedIds.Contains(r.Id)
                                && (r.Modified.Kind == DateTimeKind.Local ? r.Modified.ToUniversalTime() : r.Modified) < cutoff)
                    .Select(r => r.Id)
                    .ToList();
                foreach (var id in orphanIds)
                {
                    session.Delete<ResourceModel>(id);
                }

                session.ApplyChanges();
                _logger?.LogInformation("Resource cleanup: {References} deleted references and {Resources} unreferenced resources removed.",
                    deletedReferenceIds.Count, orphanIds.Count);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Resource cleanup failed.");
            }
        }
    }
}
