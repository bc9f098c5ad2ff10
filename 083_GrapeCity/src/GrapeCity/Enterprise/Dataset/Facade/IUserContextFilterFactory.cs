/*
 * Turns a user's claims into a function from a ColumnOrientedTable to a uint array.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System;
using System.Security.Claims;

namespace GrapeCity.Enterprise.Dataset.Facade
{
    public interface IUserContextFilterFactory
    {
        Func<ColumnOrientedTable, uint[]> CreateFilter(ClaimsPrincipal userContext);
    }
}
