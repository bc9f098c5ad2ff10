/*
 * Reason an entry left an expiring dictionary: Manual removal or Expired.
 */
namespace Grapecity.Enterprise.Server.Services
{
    public enum ExpirationDictionaryRemovalReason
    {
        Manual, Expired
    }
}
