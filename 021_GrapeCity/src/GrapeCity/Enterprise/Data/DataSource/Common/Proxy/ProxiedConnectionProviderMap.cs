using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Reflection;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Provider;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Proxy
{
    /// <summary>
    /// The provider info of each proxied connection type, read once from its [ProviderInfoAttribute].
    /// </summary>
    internal static class ProxiedConnectionProviderMap
    {
        private static readonly ConcurrentDictionary<Type, ProviderInfoBase> _map = new ConcurrentDictionary<Type, ProviderInfoBase>();

        public static ProviderInfoBase GetOrAddProviderInfo(DbConnection connection)
        {
            return _map.GetOrAdd(connection.GetType(), type =>
                type.GetCustomAttribute<ProviderInfoAttributeAttribute>()?.ProviderInfo
                ?? throw new GcException(GcErrorCode.UnknownProvider).AddInfo("ConnectionType", type.FullName));
        }
    }
}
