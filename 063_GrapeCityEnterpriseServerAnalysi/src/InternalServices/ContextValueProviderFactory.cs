/*
 * Builds a claim-backed context value provider from an explicit claim set, without going through
 * the HTTP context.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

using System.Security.Claims;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
    internal class ContextValueProviderFactory
    {
        public IContextValueProvider CreateProvider(IEnumerable<Claim> claims)
        {
            return new ContextValueProvider(claims);
        }
    }
}
