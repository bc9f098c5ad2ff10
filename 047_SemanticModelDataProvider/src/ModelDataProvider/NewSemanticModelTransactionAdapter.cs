/*
 * Wraps a semantic model transaction as an extensibility IDbTransaction, forwarding Commit,
 * Rollback and Dispose unchanged and exposing the wrapped transaction to code in the same
 * assembly.
 */
using System;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;

namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// 适配器类，用于将 GrapeCity.DataModel.SemanticModeling.Data.IDbTransaction
    /// 适配到 GrapeCity.SemanticModelDataProvider.Extensibility.Data.IDbTransaction
    /// </summary>
    public sealed class NewSemanticModelTransactionAdapter : IDbTransaction
    {
        /// <summary>
        /// Never null after construction, so the forwarding members need no checks. Every call,
        /// including a repeated Dispose, reaches the wrapped transaction.
        /// </summary>
        private readonly GrapeCity.DataModel.SemanticModeling.Data.IDbTransaction _transaction;

        public NewSemanticModelTransactionAdapter(GrapeCity.DataModel.SemanticModeling.Data.IDbTransaction transaction)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException(nameof(transaction));
            }

            _transaction = transaction;
        }

        /// <summary>
        /// 获取原始事务
        /// </summary>
        internal GrapeCity.DataModel.SemanticModeling.Data.IDbTransaction Transaction => _transaction;

        /// <summary>
        /// 提交事务
        /// </summary>
        public void Commit()
        {
            // Any exception from the wrapped commit propagates unchanged to the caller.
            _transaction.Commit();
        }

        /// <summary>
        /// 回滚事务
        /// </summary>
        public void Rollback()
        {
            _transaction.Rollback();
        }

        /// <summary>
        /// 释放事务资源
        /// </summary>
        public void Dispose()
        {
            _transaction.Dispose();
        }
    }
}
