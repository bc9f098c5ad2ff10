/*
 * A storage session that takes its alternative read-permission setting from the execute-session
 * config and gets everything else from StorageSession, built from the given services, user and
 * optional factory.
 */
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using System;

namespace GrapeCity.Enterprise.Storage;

internal class ExecuteSession : StorageSession, IExecuteSession
{
    public ExecuteSession(StorageExecuteSessionConfig executeSessionConfig, IServiceProvider storageServices, IUser user,
            IStorageSessionFactory sessionFactory = default)
        : base(storageServices, user, sessionFactory)
    {
        UseAlternativeReadPermission = executeSessionConfig.UseAlternativeReadPermission;
    }
}
