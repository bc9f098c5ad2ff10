/*
 * Supplies organization and user context values to security filters from a claim list captured at
 * construction. The claims come either from the current HTTP request's user or from a list passed
 * in. Both lookups match claim types case-insensitively, and organization names get a "tenant$"
 * prefix. When nothing matches, they throw ContextNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using Microsoft.AspNetCore.Http;

namespace Grapecity.Enterprise.Server.Dataset.COT;

internal class ContextValueProvider : IContextValueProvider
{
    private readonly List<Claim> _userClaims;

    public ContextValueProvider(IHttpContextAccessor httpContextAccessor)
    {
        // Claims are copied once here. A missing HttpContext or user leaves the list null, and
        // later lookups treat that as no match.
        _userClaims = httpContextAccessor.HttpContext?.User?.Claims?.ToList();
    }

    internal ContextValueProvider(IEnumerable<Claim> claims)
    {
        _userClaims = claims?.ToList();
    }

    public string[] GetOrganizationContextValues(string organizationContextPropertyName)
    {
        // For the name "region", a claim of type "TENANT$Region" matches. Every matching value is
        // returned, so several claims give several entries.
        var contextValues = _userClaims?.Where(claim =>
            claim.Type.Equals(
                "tenant$" + organizationContextPropertyName,
                StringComparison.OrdinalIgnoreCase))
            .Select(claim => claim.Value)
            .ToArray();

        if (contextValues == null || contextValues.Length == 0)
        {
            throw new ContextNotFoundException
            {
                ContextName = organizationContextPropertyName,
                ContextType = SecurityFilterContextType.Organization
            };
        }

        return contextValues;
    }

    public string[] GetUserContextValues(string userContextPropertyName)
    {
        var contextValues = _userClaims?.Where(claim =>
                claim.Type.Equals(userContextPropertyName, StringComparison.OrdinalIgnoreCase))
            .Select(claim => claim.Value)
            .ToArray();

        if (contextValues == null || contextValues.Length == 0)
        {
            throw new ContextNotFoundException
            {
                ContextName = userContextPropertyName,
                ContextType = SecurityFilterContextType.User
            };
        }

        return contextValues;
    }
}
