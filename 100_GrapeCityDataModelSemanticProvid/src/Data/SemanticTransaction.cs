using System;
using GrapeCity.DataModel.SemanticModeling.Data;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    /// <summary>
    /// Thin wrapper that forwards every call to the underlying transaction of the data source.
    /// </summary>
    public sealed class SemanticTransaction : IDbTransaction
    {
        #region Fields
        /// <summary>
        /// Represents the underlying <see cref="IDbTransaction"/> instance.
        /// </summary>
        private readonly IDbTransaction _transaction;

        #endregion

        #region Constructors

        internal SemanticTransaction( IDbTransaction transaction )
        {
            this._transaction = transaction;
        }

        #endregion

        #region Internal Properties
/// <summary>
        /// Gets the underlying <see cref="IDbTransaction"/> instance.
        /// </summary>
        /// <value>The underlying <see cref="IDbTransaction"/> instance.</value>
        internal IDbTransaction TransactionInternal
        {
            get
            {
                return this._transaction;
            }
        }

        #endregion

        #region IDbTransaction Members

        /// <summary>
        /// Commits the database transaction.
        /// </summary>
        public void Commit()
        {
            this._transaction.Commit();
        }

        /// <summary>
        /// Rolls back a transaction from a pending state.
        /// </summary>
        public void Rollback()
        {
            this._transaction.Rollback();
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this._transaction.Dispose();
        }

        #endregion
    }
}
