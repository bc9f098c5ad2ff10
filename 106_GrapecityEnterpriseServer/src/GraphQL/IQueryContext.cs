/*
 * Defines the per-query context a GraphQL resolver reads: storage session, signed-in user and
 * service provider.
 */
using GrapeCity.Enterprise.Storage.Facade;
using System;
using System.Security.Claims;

namespace Grapecity.Enterprise.Server.GraphQL
{
    public interface IQueryContext
    {
        IStorageSession StorageSession { get; }
        ClaimsPrincipal User { get; }
        IServiceProvider Services { get; }
    }
}
