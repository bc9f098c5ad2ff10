/*
 * Read-only view of a user's context: its keys and, for each key, one value or several.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.ExternalIdentityProvider
{
    public interface IExternalUserContext
    {
        IEnumerable<string> Keys { get; }
        Task<string> GetValueAsync(string key);
        Task<IEnumerable<string>> GetValuesAsync(string key);
    }
}
