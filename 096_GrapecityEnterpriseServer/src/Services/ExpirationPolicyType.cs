/*
 * Internal expiration policy: Forever (0) or expiry at a set date (1).
 */
namespace Grapecity.Enterprise.Server.Services
{
    internal enum ExpirationPolicyType
    {
        Forever, ExpireAtDate
    }
}
