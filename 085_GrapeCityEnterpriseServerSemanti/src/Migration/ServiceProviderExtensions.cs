/*
 * Shorthand for GetService<T>: it returns the registered service, or null when T is not
 * registered, without throwing.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

namespace GrapeCity.Enterprise.Server.Semantic.Migration
{
    public static class ServiceProviderExtensions
    {
        public static T GetSvc<T>(this IServiceProvider serviceProvider) where T : class
        {
            return serviceProvider.GetService<T>();
        }
    }
}
