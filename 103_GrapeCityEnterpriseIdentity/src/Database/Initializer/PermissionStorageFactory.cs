/*
 * Supplies the full default permission list to the base storage factory, using the same producer
 * for the development, Azure dev and production environments. BaseStorageFactory receives the host
 * environment through the constructor and works with these overridden producer properties.
 */
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class PermissionStorageFactory : BaseStorageFactory<PermissionModel>
    {
        public PermissionStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        /// <summary>
        /// Each property access builds a new producer, so no state carries over between uses.
        /// </summary>
        protected override IStorageProducer<PermissionModel> DevelopmentProducer => new DefaultPermissionProducer();

        protected override IStorageProducer<PermissionModel> AzureDevProducer => new DefaultPermissionProducer();

        protected override IStorageProducer<PermissionModel> ProductionProducer => new DefaultPermissionProducer();
    }

    public class DefaultPermissionProducer : IStorageProducer<PermissionModel>
    {
        /// <summary>
        /// Returns a new list on each call, but its elements are the shared static PermissionModel
        /// instances. There are eighteen of them, in ascending order value, from create-data-source
        /// at 100 to view-data-monitoring at 9000.
        /// </summary>
        public IEnumerable<PermissionModel> Produce()
        {
            // The list order follows the order constants.
            return new List<PermissionModel>
            {
                PermissionStorageConsts.CreateDataSource,
                PermissionStorageConsts.CreateSemanticModel,
                PermissionStorageConsts.CreateDataSet,
                PermissionStorageConsts.CreateDashboard,
                PermissionStorageConsts.ViewDashboard,
                PermissionStorageConsts.CreateReport,
                PermissionStorageConsts.ViewReport,
                PermissionStorageConsts.CreateSchedule,
                PermissionStorageConsts.ViewResourcePortal,
                PermissionStorageConsts.CreateInputForm,
                PermissionStorageConsts.ViewRevision,
                PermissionStorageConsts.ViewDocumentInformation,
                PermissionStorageConsts.AllowSharing,
                PermissionStorageConsts.CreateWebpage,
                PermissionStorageConsts.AssignManageUser,
                PermissionStorageConsts.ManageUser,
                PermissionStorageConsts.CreateDataMonitoring,
                PermissionStorageConsts.ViewDataMonitoring};
        }
    }
}
