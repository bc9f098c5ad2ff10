using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Services;
using Microsoft.Extensions.Hosting;

namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    /// <summary>
    /// The clients every install has, and the test clients of development ("client_id_" + name).
    /// </summary>
    public static class ClientStorageConsts
    {
        /// <summary>
        /// Names of the development test clients; the n-th one gets the n-th set of
        /// <see cref="ClientGrantTypeConsts.TestClientGrantTypes"/>.
        /// </summary>
        public static string[] TestClients =
        {
            "code",
            "implicit",
            "password",
            "client_credentials",
            "hybrid",
            "code_client_credentials",
            "implicit_client_credentials",
            "password_client_credentials",
            "hybrid_client_credentials"
        };

        public static ClientModel HttpPortal => new ClientModel("http-portal", "Portal")
        {
            AllowOfflineAccess = true,
            AccessTokenLifetime = 3600,
        };

        public static ClientModel Worker => new ClientModel("worker", "Worker");

        public static ClientModel Delegation => new ClientModel("delegation", "Delegation")
        {
            AllowOfflineAccess = true,
            AccessTokenLifetime = 3600,
        };

        public static ClientModel Integration => new ClientModel("integration", "Integration")
        {
            AllowOfflineAccess = true,
        };

        public static IEnumerable<ClientModel> DefaultClients => new[] { HttpPortal, Worker, Delegation, Integration };
    }

    public class ClientStorageFactory : BaseStorageFactory<ClientModel>
    {
        public ClientStorageFactory(IHostEnvironment environment) : base(environment)
        {
        }

        protected override IStorageProducer<ClientModel> DevelopmentProducer => new DevelopmentClientProducer();

        protected override IStorageProducer<ClientModel> AzureDevProducer => new DefaultClientProducer();

        protected override IStorageProducer<ClientModel> ProductionProducer => new DefaultClientProducer();
    }

    public class DefaultClientProducer : IStorageProducer<ClientModel>
    {
        public IEnumerable<ClientModel> Produce()
        {
            return ClientStorageConsts.DefaultClients.ToList();
        }
    }

    public class DevelopmentClientProducer : IStorageProducer<ClientModel>
    {
        public IEnumerable<ClientModel> Produce()
        {
            var testClients = ClientStorageConsts.TestClients.Select(name => new ClientModel("client_id_" + name, name));
            return ClientStorageConsts.DefaultClients.Concat(testClients).ToList();
        }
    }

    /// <summary>
    /// Development also gives the test clients their scopes.
    /// </summary>
    public class DevelopmentClientScopeProducer : IStorageProducer<ClientScopeModel>
    {
        public IEnumerable<ClientScopeModel> Produce()
        {
            var testScopes = ClientStorageConsts.TestClients.SelectMany(name =>
                ClientScopeConsts.TestClientScopes.Select(s => new ClientScopeModel("client_id_" + name, s)));
            return new NonDevelopmentClientScopeProducer().Produce().Concat(testScopes).ToList();
        }
    }

    /// <summary>
    /// Each default client gets the default scopes.
    /// </summary>
    public class NonDevelopmentClientScopeProducer : IStorageProducer<ClientScopeModel>
    {
        public IEnumerable<ClientScopeModel> Produce()
        {
            return ClientStorageConsts.DefaultClients.SelectMany(c =>
                ClientScopeConsts.DefaultClientScopes.Select(s => new ClientScopeModel(c.ClientId, s))).ToList();
        }
    }

    /// <summary>
    /// Production sets no addresses; they come from the "ClientSettings" configuration (ClientReviser).
    /// </summary>
    public class ProductionClientRedirectUriProducer : IStorageProducer<ClientRedirectUriModel>
    {
        public IEnumerable<ClientRedirectUriModel> Produce() => Enumerable.Empty<ClientRedirectUriModel>();
    }

    /// <summary>
    /// Production sets no addresses; they come from the "ClientSettings" configuration (ClientReviser).
    /// </summary>
    public class ProductionClientPostLogoutRedirectUriProducer : IStorageProducer<ClientPostLogoutRedirectUriModel>
    {
        public IEnumerable<ClientPostLogoutRedirectUriModel> Produce() => Enumerable.Empty<ClientPostLogoutRedirectUriModel>();
    }

    /// <summary>
    /// Production sets no origins; they come from the "ClientSettings" configuration (ClientReviser).
    /// </summary>
    public class ProductionClientCorsOriginProducer : IStorageProducer<ClientCorsOriginModel>
    {
        public IEnumerable<ClientCorsOriginModel> Produce() => Enumerable.Empty<ClientCorsOriginModel>();
    }
}
