/*
 * Attempts to begin a transaction on an EF Core DatabaseFacade and returns an
 * IDbContextTransaction.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage;

namespace GrapeCity.Enterprise.Storage.Databases
{
    public interface ITransactionController
    {
        IDbContextTransaction TryBeginTransaction(DatabaseFacade databaseFacade);
    }
}
