/*
 * A factory builds a language settings service from a user's claims, and that service resolves the
 * current language, optionally from a query value.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services
{
    public interface ILanguageSettingsFactory
    {
        ILanguageSettingsService Create(IEnumerable<Claim> claims);
    }

    public interface ILanguageSettingsService
    {
        Task<string> GetCurrrentLanguageAsync(string lngQuery = "");
    }
}
