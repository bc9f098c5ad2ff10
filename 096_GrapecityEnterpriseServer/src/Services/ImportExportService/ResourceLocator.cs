using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Server.Services.ImportExportService
{
    /// <summary>
    /// Finds the setting resource service of a type ("sys-…"). Holds one instance of every
    /// ResourceService of the server, made once from the service provider.
    /// </summary>
    public class ResourceLocator
    {
        private readonly IReadOnlyList<ResourceService> _services;

        public ResourceLocator(IServiceProvider serviceProvider)
        {
            _services = typeof(ResourceService).Assembly.GetTypes()
                .Where(t => typeof(ResourceService).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (ResourceService)ActivatorUtilities.CreateInstance(serviceProvider, t))
                .ToList();
        }

        public IEnumerable<ResourceService> GetResourceServices()
        {
            return _services;
        }

        /// <summary>
        /// Null when no service has the type.
        /// </summary>
        public ResourceService GetResourceService(string type)
        {
            return _services.FirstOrDefault(s => string.Equals(s.Type, type, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class ImportExportServiceExtensions
    {
        public static IServiceCollection AddImportExportService(this IServiceCollection services)
        {
            services.AddSingleton<ResourceLocator>();
            services.AddTransient<IExportService, ExportService>();
            services.AddTransient<IImportService, ImportService>();
            return services;
        }
    }
}
