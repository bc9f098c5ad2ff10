/*
 * Stores binary resources and the links from documents to them. AddResource writes a ResourceModel
 * plus one ResourceReference per owner in the caller's session. Reference links are soft-deleted
 * by setting Deleted and can later be revived, while DeleteResources removes resources and all
 * their references outright. GetResource opens its own session as LocalAdmin, and every other
 * method works in the session it is given. Apart from the constructor, each method logs any
 * exception and returns null or false instead of throwing, and the constructor also starts a daily
 * timer that runs CleanUpResource.
 */
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services
{
    public partial class ResourceService : IResourceService
    {
        /// <summary>
        /// Static, so every instance shares these, and each new construction replaces the values
        /// for all instances.
        /// </summary>
        private static ILogger _logger;
        private static IStorageSessionFactory _storageSessionFactory;

        /// <summary>
        /// Each construction starts another daily timer as well as storing the shared dependencies.
        /// </summary>
        public ResourceService(IStorageSessionFactory storageSessionFactory, ILogger<ResourceService> logger)
        {
            _storageSessionFactory = storageSessionFactory;
            _logger = logger;
            // clean up resource info per day
            SetCleanUpResourceTimer();
        }

        /// <summary>
        /// A null owner becomes a null array, so the resource is stored with no reference linking
        /// it to any document.
        /// </summary>
        public string AddResource(ResourceType resourceType, string module, byte[] data, string ownerEntityId, IStorageSession storageSession)
        {
            string[] ownerEntityIds = null;
            if (ownerEntityId != null)
            {
                ownerEntityIds = new[] { ownerEntityId };
            }
            return AddResource(resourceType, module, data, ownerEntityIds, storageSession);
        }

        /// <summary>
        /// The resource is added first because its storage-assigned Id is needed for the
        /// references. Any exception gives null instead of an id.
        /// </summary>
        public string AddResource(ResourceType resourceType, string module, byte[] data, string[] ownerEntityIds, IStorageSession storageSession)
        {
            try
            {
                _logger.LogInformation($"Begin add resource. ResourceType:{resourceType}, Module:{module}");
                //add resource 
                var resourceModel = storageSession.Add(new ResourceModel
                {
                    ResourceType = resourceType,
                    Module = module,
                    Data = data
                });

                //Add resource reference
                if (ownerEntityIds != null && ownerEntityIds.Any())
                {
                    // Each owner id gets its own live reference (Deleted = false) pointing at the
                    // new resource's Id.
                    foreach (var ownerEntityId in ownerEntityIds)
                    {
                        storageSession.Add(new ResourceReference
                        {
                            DocumentId = ownerEntityId,
                            ResourceId = resourceModel.Id,
                            Deleted = false
                        });
                    }
                }

                _logger.LogDebug("Add resource successful. ResourceId:" + resourceModel.Id);
                // This id is the key that GetResource, UpdateResourceData and DeleteResources
                // later take.
                return resourceModel.Id;
            }
            catch (Exception ex)
            {
                _logger.LogError("Add resource failed:" + ex.Message);
                return null;
            }
        }

        public bool DeleteResources(string[] resourceIds, IStorageSession storageSession)
        {
            try
            {
                _logger.LogInformation("Begin delete resources.");
                // An empty or null list counts as success, with nothing deleted.
                if (resourceIds == null || resourceIds.Length == 0)
                {
                    _logger.LogDebug("Resource ids is null or empty");
                    return true;
                }

                //Delete resources
                foreach (var resourceId in resourceIds)
                {
                    storageSession.Delete<ResourceModel>(resourceId);
                }

                //remove resource reference
                var referenceIds = storageSession.Query<ResourceReference>().Where(r => resourceIds.Contains(r.Value.ResourceId)).Select(r => r.Id).ToList();
                // The query has no Deleted filter, so live and soft-deleted references to the
                // removed resources are all deleted, and no link outlives its resource.
                foreach (var referenceId in referenceIds)
                {
                    storageSession.Delete<ResourceReference>(referenceId);
                }

                _logger.LogDebug($"Delete resource successful. ResourceIds:{string.Join(",", resourceIds)}");
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Delete resource file failed:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Needs no caller session: it opens and disposes its own, reading as Users.LocalAdmin.
        /// </summary>
        public ResourceViewModel GetResource(string resourceId)
        {
            try
            {
                _logger.LogInformation("Begin get resource. ResourceId:" + resourceId);
                using (var session = _storageSessionFactory.OpenSession(Users.LocalAdmin))
                {
                    // Any exception during the lookup or the mapping below is caught and turned
                    // into a null result.
                    var resourceModel = session.Get<ResourceModel>(resourceId);
                    var resourceViewModel = new ResourceViewModel
                    {
                        ResourceId = resourceModel.Id,
                        Module = resourceModel.Value.Module,
                        ResourceType = resourceModel.Value.ResourceType,
                        Data = resourceModel.Value.Data,
                    };

                    _logger.LogDebug("Get resource successful. ResourceId:" + resourceId);
                    return resourceViewModel;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Get resource file failed:" + ex.Message);
                return null;
            }
        }

        public bool UpdateResourceData(string resourceId, byte[] data, IStorageSession storageSession)
        {
            try
            {
                _logger.LogInformation("Begin update resource data. ResourceId:" + resourceId);
                // Only Data is replaced; the type and module of the stored resource stay as they
                // were.
                var resourceModel = storageSession.Get<ResourceModel>(resourceId);
                resourceModel.Value.Data = data;
                // The envelope Version is a concurrency token, so a concurrent change fails the save; the exception is
                // caught and reported as false.
                storageSession.Update(resourceModel);

                _logger.LogDebug("Update resource data successful. ResourceId:" + resourceId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Update resource file failed:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Links are added only for resources that exist. A link for the same resource and entity
        /// that is marked deleted is revived; in every other case a new ResourceReference is added.
        /// </summary>
        public bool AddResourceReferences(ResourceReferenceViewModel[] resourceReferenceViewModels, IStorageSession storageSession)
        {
            bool result;
            try
            {
                _logger.LogInformation("Begin add resource references.");
                if (resourceReferenceViewModels == null || resourceReferenceViewModels.Length == 0)
                {
                    _logger.LogDebug("Resource reference view models is null or empty");
                    return true;
                }
                foreach (ResourceReferenceViewModel resourceReferenceViewModel in resourceReferenceViewModels)
                {
                    _logger.LogDebug("Begin add resource reference. Resource id:" + resourceReferenceViewModel.ResourceId + ". Entity id:" + resourceReferenceViewModel.EntityId);
                    // A missing resource is skipped with a warning and does not fail the call, so
                    // the method can return true with nothing added.
                    if (!storageSession.Query<ResourceModel>().Any(r => r.Id == resourceReferenceViewModel.ResourceId))
                    {
                        _logger.LogWarning("Add resource reference failed. Because specified resource Id not existed");
                        continue;
                    }
                    // Finds a soft-deleted link for this exact resource and entity pair, so it can
                    // be reused.
                    var deletedReference = storageSession.Query<ResourceReference>()
                                                         .Where(r => r.Value.ResourceId == resourceReferenceViewModel.ResourceId
                                                                     && r.Value.DocumentId == resourceReferenceViewModel.EntityId
                                                                     && r.Value.Deleted == true)
                                                         .ToList()
                                                         .FirstOrDefault();
                    if (deletedReference != null)
                    {
                        // Reviving means setting the flag back to false on the existing record
                        // instead of adding a second record.
                        deletedReference.Value.Deleted = false;
                        storageSession.Update(deletedReference);
                        continue;
                    }
                    storageSession.Add(new ResourceReference
                    {
                        DocumentId = resourceReferenceViewModel.EntityId,
                        ResourceId = resourceReferenceViewModel.ResourceId,
                        Deleted = false
                    });
                }
                _logger.LogDebug("Add resource references successful.");
                result = true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Add resource references failed:" + ex.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// A null ResourceId or EntityId acts as a wildcard. For example, {ResourceId = "r1",
        /// EntityId = null} marks every live link to r1 as deleted, and {null, "d1"} does the same
        /// for every link from d1.
        /// </summary>
        public bool DeleteResourceReferences(ResourceReferenceViewModel[] resourceReferenceViewModels, IStorageSession storageSession)
        {
            bool result;
            try
            {
                _logger.LogInformation("Begin delete resource references.");
                if (resourceReferenceViewModels == null || resourceReferenceViewModels.Length == 0)
                {
                    _logger.LogDebug("Resource reference view models is null or empty");
                    return true;
                }
                foreach (ResourceReferenceViewModel resourceReferenceViewModel in resourceReferenceViewModels)
                {
                    _logger.LogDebug("Begin delete resource reference. Resource id:" + resourceReferenceViewModel.ResourceId + ". Entity id:" + resourceReferenceViewModel.EntityId);
                    // With both fields null the wildcard would match every live link, so such an
                    // entry is skipped.
                    if (resourceReferenceViewModel.EntityId == null && resourceReferenceViewModel.ResourceId == null)
                    {
                        continue;
                    }
                    // A link counts as live when Deleted is null or false; links already marked
                    // true are left out and not updated again.
                    var resourceReferenceModels = storageSession.Query<ResourceReference>()
                                                                .Where(r => (resourceReferenceViewModel.ResourceId == null || r.Value.ResourceId == resourceReferenceViewModel.ResourceId)
                                                                            && (resourceReferenceViewModel.EntityId == null || r.Value.DocumentId == resourceReferenceViewModel.EntityId)
                                                                            && (r.Value.Deleted == null || r.Value.Deleted == false))
                                                                .ToList();
                    // Finding no matching link only logs a warning, and the call can still return
                    // true.
                    if (resourceReferenceModels.Count == 0)
                    {
                        _logger.LogWarning("Delete resource reference failed. Because specified resource reference not existed");
                        continue;
                    }
                    _logger.LogDebug($"Related resource reference count is {resourceReferenceModels.Count}");
                    foreach (var referenceResFromStore in resourceReferenceModels)
                    {
                        // This is a soft delete: the record stays with Deleted = true, which lets
                        // AddResourceReferences revive it later.
                        referenceResFromStore.Value.Deleted = true;
                        storageSession.Update(referenceResFromStore);
                    }
                }
                _logger.LogDebug("Delete resource references successful.");
                result = true;
            }
            catch (Exception ex)
            {
                _logger.LogError("Delete resource references failed:" + ex.Message);
                result = false;
            }
            return result;
        }

        //Do once per day
        private void SetCleanUpResourceTimer()
        {
            // 24 × 3600 × 1000 = 86,400,000 ms, which is one day. The first run therefore comes
            // one day after construction, not at startup.
            System.Timers.Timer aTimer = new System.Timers.Timer(24 * 3600 * 1000);
            aTimer.Elapsed += CleanUpResource;
            // AutoReset makes the timer fire every day instead of once, and setting Enabled starts
            // it.
            aTimer.AutoReset = true;
            aTimer.Enabled = true;
        }

    }
}
