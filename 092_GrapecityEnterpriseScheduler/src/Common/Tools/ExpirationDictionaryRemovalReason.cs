/*
 * Why an entry left an expiration dictionary: it was removed manually or it expired.
 */
namespace Grapecity.Enterprise.Scheduler.Common.Tools;

internal enum ExpirationDictionaryRemovalReason
{
    Manual,
    Expired
}
