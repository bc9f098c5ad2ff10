/*
 * Database setup with no connection string or timeout parameters: it configures an EF Core options
 * builder, creates native connections, generates ALTER TABLE statements, and exposes the
 * transaction starter as a delegate.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Logging;
using System;
using System.Data;

namespace GrapeCity.Enterprise.Storage.Servicing
{
    internal interface IDatabaseOptionsBuilder
    {
        Func<DatabaseFacade, Microsoft.EntityFrameworkCore.Storage.IDbContextTransaction> TryBeginTransaction { get; }
        void UseDatabase(DbContextOptionsBuilder builder);
        string RemappPluginInfoModelBytesColumnType { get; }
        IDbConnection CreateNativeConnection();
        GrapeCity.Enterprise.Storage.Databases.INativeSQLGenerator NativeSQLGenerator { get; }
    }
}
