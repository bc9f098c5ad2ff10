/*
 * Sets which Operations value the execute session configuration records as its alternative read
 * permission; StorageExecuteSessionConfigurator checks this value and stores it.
 */
using GrapeCity.Enterprise.Storage.Databases;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.EntityFrameworkCore.Storage;

namespace GrapeCity.Enterprise.Storage.Configuration
{
    public interface IStorageExecuteSessionConfigurator
    {
        void UseAlternativeReadPermission(Operations operation);
    }
}
