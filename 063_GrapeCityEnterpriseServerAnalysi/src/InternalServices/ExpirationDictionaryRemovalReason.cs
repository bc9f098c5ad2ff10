/*
 * Reason an entry left an expiring dictionary: manual removal or expiry.
 */
using System.Collections.Concurrent;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    enum ExpirationDictionaryRemovalReason
    {
        Manual,
        Expired
    }
}
