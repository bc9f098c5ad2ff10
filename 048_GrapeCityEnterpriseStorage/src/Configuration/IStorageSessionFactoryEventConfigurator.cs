/*
 * Subscribes callbacks, which receive the IStorageSessionFactory, to a session factory lifecycle
 * event; calls chain.
 */
using System;
using GrapeCity.Enterprise.Storage.Facade;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageSessionFactoryEventConfigurator
    {
        IStorageSessionFactoryEventConfigurator Subscribe(StorageSessionFactoryEvent @event, Action<IStorageSessionFactory> action);
    }
}
