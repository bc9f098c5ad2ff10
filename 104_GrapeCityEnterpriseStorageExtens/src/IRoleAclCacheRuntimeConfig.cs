/*
 * Turns a setting on or off per entity type or for all types; each method returns the config so
 * calls can chain.
 */
namespace GrapeCity.Enterprise.Storage.Extension
{
    public interface IRoleAclCacheRuntimeConfig
    {
        IRoleAclCacheRuntimeConfig Enable<TEntity>();
        IRoleAclCacheRuntimeConfig Disable<TEntity>();

        IRoleAclCacheRuntimeConfig EnableAll();
        IRoleAclCacheRuntimeConfig DisableAll();
    }
}
