using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    /// <summary>
    /// Result for an entity that loaded successfully. Only the row count and refresh policy carry
    /// data; the exception and middleware are null.
    /// </summary>
    internal class SuccessEntityResult : IEntityResult
    {
        /// <summary>
        /// rowCount and refreshPolicy may be null. Both can be replaced later through the internal
        /// setters.
        /// </summary>
        public SuccessEntityResult(IEntity entity, long? rowCount, RefreshPolicy? refreshPolicy)
        {
            this.Entity = entity;
            this._rowCount = rowCount;
            this._refreshPolicy = refreshPolicy;
        }

        public IEntity Entity { get; }

        public bool IsCompletedSuccessfully => true;

        /// <summary>
        /// There is no failure on a success result, so this is always null.
        /// </summary>
        public Exception Exception { get => null; }

        public Type FailedMiddleware { get => null; }


        private long? _rowCount;
        public long? RowCount
        {
            get => this._rowCount;
            internal set => this._rowCount = value;
        }

        private RefreshPolicy? _refreshPolicy;
        public RefreshPolicy? RefreshPolicy
        {
            get => this._refreshPolicy;
            internal set => this._refreshPolicy = value;
        }
    }

    /// <summary>
    /// Result for an entity whose pipeline failed. It records the exception and the middleware type
    /// that raised it.
    /// </summary>
    internal class FailEntityResult : IEntityResult
    {
        public FailEntityResult(IEntity entity, Exception exception, Type middleware)
        {
            this.Entity = entity;
            this.Exception = exception;
            this.FailedMiddleware = middleware;
        }

        public IEntity Entity { get; }

        public bool IsCompletedSuccessfully => false;

        public Exception Exception { get; }

        public Type FailedMiddleware { get; }

        /// <summary>
        /// There is no row count or policy on a failed result, so reading either always throws.
        /// </summary>
        public long? RowCount => throw new NotSupportedException();

        public RefreshPolicy? RefreshPolicy => throw new NotSupportedException();
    }
}
