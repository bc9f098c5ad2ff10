/*
 * Sets the function that produces an IUser from an IServiceProvider.
 */
using System;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageUserProviderConfigurator
    {
        void SetUserProvider(Func<IServiceProvider, IUser> userProvider);
    }
}
