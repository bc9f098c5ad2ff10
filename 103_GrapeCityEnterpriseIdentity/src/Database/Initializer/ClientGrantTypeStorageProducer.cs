/*
 * Seeds the grant types each client may use, per host environment. The factory gives development
 * its own producer and shares one producer between Azure dev and production. Both producers build
 * lazy record sequences for http-portal, worker, delegation and integration, join them with
 * Concat, and run them once through ToList. The development producer also appends one set of grant
 * types per test client.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;
using IdentityServer4.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class ClientGrantTypeConsts
    {
        /// <summary>
        /// Entries are read by index: the client at position i in ClientStorageConsts.TestClients
        /// gets entry i. That list may hold at most nine ids or the lookup throws
        /// IndexOutOfRangeException, and reordering either list changes which client gets which
        /// grants.
        /// </summary>
        public static ICollection<string>[] TestClientGrantTypes = {
            GrantTypes.Code,
            GrantTypes.Implicit,
            GrantTypes.ResourceOwnerPassword,
            GrantTypes.ClientCredentials,
            GrantTypes.Hybrid,
            GrantTypes.CodeAndClientCredentials,
            GrantTypes.ImplicitAndClientCredentials,
            GrantTypes.ResourceOwnerPasswordAndClientCredentials,
            GrantTypes.HybridAndClientCredentials
        };

        /// <summary>
        /// A custom grant type name, not one of the GrantTypes sets, granted only to the client
        /// whose id is delegation.
        /// </summary>
        public const string Delegation = "delegation";
    }
    
    public class ClientGrantTypeStorageFactory : BaseStorageFactory<ClientGrantTypeModel>
    {
        public ClientGrantTypeStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<ClientGrantTypeModel> DevelopmentProducer =>
            new DevelopmentClientGrantTypeProducer();

        protected override IStorageProducer<ClientGrantTypeModel> AzureDevProducer =>
            new NonDevelopmentClientGrantTypeProducer();

        protected override IStorageProducer<ClientGrantTypeModel> ProductionProducer =>
            new NonDevelopmentClientGrantTypeProducer();
    }

    public class DevelopmentClientGrantTypeProducer : IStorageProducer<ClientGrantTypeModel>
    {
        public IEnumerable<ClientGrantTypeModel> Produce()
        {
            // Distinct stops a grant type that appears in both collections from being seeded twice
            // for http-portal.
            var themeEditorRecords = GrantTypes.HybridAndClientCredentials.Concat(GrantTypes.ResourceOwnerPassword)
                .Distinct()
                .Select(gt => new ClientGrantTypeModel("http-portal", gt));

            var workerRecords =
                GrantTypes.ClientCredentials.Select(gt => new ClientGrantTypeModel("worker", gt));

            var delegationRecords = new List<ClientGrantTypeModel>()
            {
                new("delegation", ClientGrantTypeConsts.Delegation)
            };
            
            var integrationRecords =
                GrantTypes.ResourceOwnerPassword.Select(gt => new ClientGrantTypeModel("integration", gt));
            
            // The index overload of SelectMany pairs each test id with its grant-type collection.
            // For example, a first id x yields one record per grant type in GrantTypes.Code, each
            // for client_id_x.
            var testRecords = ClientStorageConsts.TestClients.SelectMany((id, idx) =>
                ClientGrantTypeConsts.TestClientGrantTypes[idx].Select(gt => new ClientGrantTypeModel("client_id_" + id, gt)));

            return themeEditorRecords.Concat(workerRecords).Concat(delegationRecords).Concat(integrationRecords).Concat(testRecords).ToList();
        }
    }

    public class NonDevelopmentClientGrantTypeProducer : IStorageProducer<ClientGrantTypeModel>
    {
        public IEnumerable<ClientGrantTypeModel> Produce()
        {
            // The same four client sets as development, without the test clients.
            var themeEditorRecords = GrantTypes.HybridAndClientCredentials.Concat(GrantTypes.ResourceOwnerPassword)
                .Distinct()
                .Select(gt => new ClientGrantTypeModel("http-portal", gt));

            var workerRecords =
                GrantTypes.ClientCredentials.Select(gt => new ClientGrantTypeModel("worker", gt));

            var delegationRecords = new List<ClientGrantTypeModel>()
            {
                new("delegation", ClientGrantTypeConsts.Delegation)
            };

            var integrationRecords =
                GrantTypes.ResourceOwnerPassword.Select(gt => new ClientGrantTypeModel("integration", gt));

            return themeEditorRecords.Concat(workerRecords).Concat(delegationRecords).Concat(integrationRecords).ToList();
        }
    }
}
