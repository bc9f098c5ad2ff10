using System.Linq;

namespace GrapeCity.Enterprise.Data.DataSource.ProviderManager
{
    /// <summary>
    /// The current user's claims, looked up by claim type; connection strings are filled from it.
    /// </summary>
    public interface IUserContextProvider : ILookup<string, string>
    {
    }
}
