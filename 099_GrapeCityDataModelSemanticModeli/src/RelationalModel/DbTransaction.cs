/*
 * Wraps an ADO.NET DbTransaction for the library's transaction interface. It forwards Commit,
 * Rollback and Dispose, and exposes the native object through UnderlayingTransaction, which
 * DbCommand copies onto its native command.
 */
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticModeling.RelationalModel
{
    public sealed class DbTransaction : IRelationalDbTransaction
    {
        private readonly System.Data.Common.DbTransaction _transaction;

        public DbTransaction(System.Data.Common.DbTransaction transaction)
        {
            _transaction = transaction;
        }
        
        public System.Data.Common.DbTransaction UnderlayingTransaction
        {
            get
            {
                return _transaction;
            }
        }

        public void Commit()
        {
            _transaction.Commit();
        }

        public void Rollback()
        {
            _transaction.Rollback();
        }

        public void Dispose()
        {
            _transaction.Dispose();
        }
    }
}
