/*
 * Registers four language-package services as singletons on the service collection: the official
 * package manager, the custom package service, its content service and the identity
 * custom-language service. Each interface is bound to one shared instance for the application's
 * lifetime. The same collection is returned so further registrations can be chained.
 */
using GrapeCity.Enterprise.Identity.Services;
using Grapecity.Enterprise.Server.Services.CustomLanguageService;
using Grapecity.Enterprise.Server.Services.LanguagePackageService;
using Grapecity.Enterprise.Server.Services.LanguagePackageService.Interfaces;
using Microsoft.Extensions.DependencyInjection;
namespace Grapecity.Enterprise.Server.Services.LanguagePackageService
{
    internal static class LanguagePackageManagementServiceExtensions
    {
        public static IServiceCollection AddLanguagePackageManagementService(this IServiceCollection services)
        {
            services.AddSingleton<IOfficialLanguagePackageManagementService, OfficialLanguagePackageManagementService>();
            services.AddSingleton<ICustomLanguagePackageService, CustomLanguagePackageService>();
            services.AddSingleton<ICustomLanguagePackageContentService, CustomLanguagePackageContentService>();
            services.AddSingleton<IIdentityCustomLanguageService, Grapecity.Enterprise.Server.Services.CustomLanguageService.IdentityCustomLanguageService>();

            return services;
        }
    }
}
