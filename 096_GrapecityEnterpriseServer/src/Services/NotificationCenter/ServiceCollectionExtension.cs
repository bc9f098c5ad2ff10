/*
 * Adds the notification center to a service collection through
 * DefaultNotificationChannelProviderFactory.RegisterServices and returns the same collection for
 * chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Grapecity.Enterprise.Server.Services.NotificationCenter
{
    internal static class ServiceCollectionExtension
    {
        public static IServiceCollection AddNotificationCenter(this IServiceCollection services)
        {
            DefaultNotificationChannelProviderFactory.RegisterServices(services);
            return services;
        }
    }
}
