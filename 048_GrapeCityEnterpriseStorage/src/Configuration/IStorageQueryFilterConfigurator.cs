/*
 * Hands an IQueryFilterRegister to a callback that adds filters; the call is chainable.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageQueryFilterConfigurator
    {
        IStorageQueryFilterConfigurator AddFilter(Action<IQueryFilterRegister> filter);
    }
}
