/*
 * Three cache expiration modes, numbered 0, 1 and 2 by declaration order.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Cache
{
    public enum CacheExpirationMode
    {
        Sliding,

        AbsoluteRelativeToNow,

        Absolute,
    }
}
