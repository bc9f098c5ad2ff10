using System.Collections.Concurrent;
using GrapeCity.Enterprise.Storage.Extension;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    /// <summary>
    /// Which entity types use the cached per-record role ACL entries (kept with the envelope cache)
    /// when row permissions are checked. All types use it until told otherwise; a setting for one
    /// type outranks EnableAll/DisableAll made before it.
    /// </summary>
    internal class RoleAclCacheRuntimeConfig : IRoleAclCacheRuntimeConfig
    {
        private readonly ConcurrentDictionary<Type, bool> _types = new ConcurrentDictionary<Type, bool>();
        private volatile bool _all = true;

        public IRoleAclCacheRuntimeConfig Enable<TEntity>()
        {
            _types[typeof(TEntity)] = true;
            return this;
        }

        public IRoleAclCacheRuntimeConfig Disable<TEntity>()
        {
            _types[typeof(TEntity)] = false;
            return this;
        }

        public IRoleAclCacheRuntimeConfig EnableAll()
        {
            _types.Clear();
            _all = true;
            return this;
        }

        public IRoleAclCacheRuntimeConfig DisableAll()
        {
            _types.Clear();
            _all = false;
            return this;
        }

        public bool IsEnabled<TEntity>() => _types.TryGetValue(typeof(TEntity), out var enabled) ? enabled : _all;
    }
}
