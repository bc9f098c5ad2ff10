/*
 * Contract that produces claims asynchronously and takes no input.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace GrapeCity.Enterprise.Identity.Global
{
    public interface IClaimExtractor
    {
        Task<IEnumerable<Claim>> ExtractClaimsAsync();
    }
}
