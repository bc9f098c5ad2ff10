/*
 * Builds the seed list of allowed CORS origins per client and environment. Origin strings sit in
 * static arrays, and each producer turns them into records keyed by client id, then calls ToList
 * so the lazy queries run once. The development producer also pairs every test origin with every
 * test client from ClientStorageConsts, while the Azure producer covers only http-portal.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    public class ClientCorsOriginStorageConsts
    {
        public static string[] LocalCorsOrigins = new[]
        {
            "http://localhost:5000",
            "http://localhost:42002"
        };

        public static string[] TestCorsOrigins = new[]
        {
            "http://localhost:5000",
            "http://localhost:5001",
            "http://localhost:5002",
            "http://localhost:5003",
        };

        public static string[] AzureCorsOrigins = new[]
        {
            "http://localhost:5000",
            "http://localhost:42002",
            "https://docportal-dev.example",
            "http://docportal-dev.example",
        };
    }

    public class ClientCorsOriginStorageFactory : BaseStorageFactory<ClientCorsOriginModel>
    {
        public ClientCorsOriginStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<ClientCorsOriginModel> DevelopmentProducer =>
            new DevelopmentClientCorsOriginProducer();

        protected override IStorageProducer<ClientCorsOriginModel> AzureDevProducer =>
            new AzureClientCorsOriginProducer();

        protected override IStorageProducer<ClientCorsOriginModel> ProductionProducer =>
            new ProductionClientCorsOriginProducer();
    }

    public class DevelopmentClientCorsOriginProducer : IStorageProducer<ClientCorsOriginModel>
    {
        public IEnumerable<ClientCorsOriginModel> Produce()
        {
            // Two records, one per local origin, all for the http-portal client.
            var localCorsOriginRecords =
                ClientCorsOriginStorageConsts.LocalCorsOrigins.Select(o => new ClientCorsOriginModel("http-portal", o));

            // This is a cross product grouped by origin: the outer loop runs over the four test
            // origins and the inner loop over the test clients, so n clients give 4 × n records. A
            // client id x becomes client_id_x.
            var testCorsOriginRecords = ClientCorsOriginStorageConsts.TestCorsOrigins.SelectMany(o =>
                ClientStorageConsts.TestClients.Select(id => new ClientCorsOriginModel("client_id_" + id, o)));

            return localCorsOriginRecords.Concat(testCorsOriginRecords).ToList();
        }
    }

    public class AzureClientCorsOriginProducer : IStorageProducer<ClientCorsOriginModel>
    {
        public IEnumerable<ClientCorsOriginModel> Produce()
        {
            // Four records, all for http-portal.
            return ClientCorsOriginStorageConsts.AzureCorsOrigins
                .Select(o => new ClientCorsOriginModel("http-portal", o))
                .ToList();
        }
    }
}
