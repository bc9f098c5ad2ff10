/*
 * Seeds the mappings from claim names to user fields. All three environment properties of the
 * factory return a new DefaultClaimMappingProducer, so every environment gets the same seven
 * mappings, each with its third argument set to true.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class ClaimMappingStorageFactory : BaseStorageFactory<ClaimMappingModel>
    {
        public ClaimMappingStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<ClaimMappingModel> DevelopmentProducer =>
            new DefaultClaimMappingProducer();

        protected override IStorageProducer<ClaimMappingModel> AzureDevProducer => new DefaultClaimMappingProducer();

        protected override IStorageProducer<ClaimMappingModel> ProductionProducer => new DefaultClaimMappingProducer();
    }

    public class DefaultClaimMappingProducer : IStorageProducer<ClaimMappingModel>
    {
        public IEnumerable<ClaimMappingModel> Produce()
        {
            // The full_name entry is the same one ClaimMappingReviser adds when it is absent.
            // Because that check matches by name, a store seeded from this list makes the reviser
            // do nothing.
            return new[]
            {
                new ClaimMappingModel("name", "Username", true),
                new ClaimMappingModel("email", "Email", true),
                new ClaimMappingModel("phone_number", "Mobile", true),
                new ClaimMappingModel("given_name", "FirstName", true),
                new ClaimMappingModel("family_name", "LastName", true),
                new ClaimMappingModel("full_name", "FullName", true),
                new ClaimMappingModel("role", "Roles", true),
            };
        }
    }
}
