/*
 * Registers the model-editor and model-draft services in a dependency-injection container, mostly
 * as scoped services with some singletons, each method returning the collection so calls can be
 * chained. AddModelEditor chains the handler-level registrations but registers neither
 * IModelDraftStorage nor IStorageSession, both of which AddModelEditorApi's factory requires. The
 * host must therefore also call AddModelDraftStorage and register a storage session, plus the
 * session factory and configuration that draft storage needs. Factories run lazily on first
 * resolution, so a missing registration surfaces then as an exception from GetRequiredService, not
 * at registration time.
 */
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticProvider;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Data;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Handlers;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Claims;
using GrapeCity.Enterprise.Server.Semantic.RestApi.ModelEditor;
using GrapeCity.Enterprise.Storage.Facade;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Server.Semantic.Core.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddModelDraftStorage(this IServiceCollection services, int modelEditorAutoSaveInterval,
               int modelEditorHashClearInterval)
        {
            // Singleton: one draft storage is shared by all requests and built from the session
            // factory rather than a per-request session. Both interval arguments are read as
            // minutes, so 5 becomes a five-minute TimeSpan.
            services.AddSingleton<IModelDraftStorage>((serviceProvider) =>
            {
                var sessionFactory = serviceProvider.GetRequiredService<IStorageSessionFactory>();
                var configuration = serviceProvider.GetRequiredService<IConfiguration>();
                var modelDraftStorage = new ModelDraftStorage(sessionFactory, configuration,
                    TimeSpan.FromMinutes(modelEditorAutoSaveInterval),
                    TimeSpan.FromMinutes(modelEditorHashClearInterval));
                return modelDraftStorage;
            });
            return services;
        }

        public static IServiceCollection AddModelDraftApi(this IServiceCollection services)
        {
            // Scoped, so each request's drafts API gets that scope's storage session together with
            // the shared draft storage.
            return services.AddScoped<IModelDraftsApi>((serviceProvider) =>
            {
                var modelDraftStorage = serviceProvider.GetRequiredService<IModelDraftStorage>();
                var session = serviceProvider.GetRequiredService<IStorageSession>();
                var modelDraftsApi = new ModelDraftsApi(modelDraftStorage, session);
                return modelDraftsApi;
            });
        }

        internal static IServiceCollection AddUserClaimsProvider(this IServiceCollection services, Func<IServiceProvider, ClaimsPrincipal> funcGetUserClaims)
        {
            // The delegate is captured as given and handed to each scoped provider; it is not
            // invoked here.
            return services.AddScoped<IUserClaimsProvider>(svcProvider => new UserClaimsProvider(funcGetUserClaims));
        }

        internal static IServiceCollection AddUserContextProvider(this IServiceCollection services)
        {
            return services.AddScoped<IUserContextProvider, UserContextProvider>();
        }
        internal static IServiceCollection AddEvaluationService(this IServiceCollection services)
        {
            return services.AddScoped<IEvaluationService, EvaluationService>();
        }

        internal static IServiceCollection AddGeneratorFactory(this IServiceCollection services)
        {
            return services.AddSingleton<IGeneratorFactory, GeneratorFactory>();
        }

        internal static IServiceCollection AddRelationsDataSource(this IServiceCollection services)
        {
            return services.AddScoped<IRelationsDataSource, RelationsDataSource>();
        }

        /// <summary>
        /// Singleton like the generator factory, so one instance serves every scope, unlike the
        /// scoped registrations around it.
        /// </summary>
        internal static IServiceCollection AddSemanticModelDataSource(this IServiceCollection services)
        {
            return services.AddSingleton<ISemanticModelDataSource, SemanticModelDataSource>();
        }

        internal static IServiceCollection AddModelEditorServiceProvider(this IServiceCollection services)
        {
            return services.AddScoped<IModelEditorServiceProvider, ModelEditorServiceProvider>();
        }

        internal static IServiceCollection AddModelEditorApi(this IServiceCollection services)
        {
            return services.AddScoped<IModelEditorApi>((serviceProvider) =>
            {
                var modelDraftStorage = serviceProvider.GetRequiredService<IModelDraftStorage>();
                var modelEditorServiceProvider = serviceProvider.GetRequiredService<IModelEditorServiceProvider>();
                var session = serviceProvider.GetRequiredService<IStorageSession>();
                // The scoped provider itself is passed to the API, giving it the services of the
                // current scope.
                var modelEditorApi = new ModelEditorApi(serviceProvider, modelDraftStorage, modelEditorServiceProvider, session);
                return modelEditorApi;
            });
        }

        public static IServiceCollection AddModelEditor(this IServiceCollection services, Func<IServiceProvider, ClaimsPrincipal> funcGetUserClaims)
        {
            // The order of these calls does not affect resolution; registering an interface again
            // later makes the later registration the one a single resolve returns.
            return services
                .AddUserClaimsProvider(funcGetUserClaims)
                .AddUserContextProvider()
                .AddEvaluationService()
                .AddGeneratorFactory()
                .AddRelationsDataSource()
                .AddSemanticModelDataSource()
                .AddModelEditorServiceProvider()
                .AddModelEditorApi();
        }
    }
}
