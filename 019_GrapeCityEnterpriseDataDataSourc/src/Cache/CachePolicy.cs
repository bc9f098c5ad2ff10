/*
 * Cache policy values occupy separate bits, 0x1 and 0x2; no member has value zero.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Cache
{
    public enum CachePolicy
    {
        CacheConnection = 0x0001,
        CacheQueryResult = 0x0002,
    }
}
