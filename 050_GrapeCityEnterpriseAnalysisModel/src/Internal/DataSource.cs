/*
 * Wraps a typed data source behind an id and source type, and hands it back cast to a requested
 * interface.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Internal
{
    internal sealed class DataSource : IDataSource
    {
        public string Id { get; set; }
        public DataSourceType Type { get; set; }

        public T Read<T>() where T : class, ITypedDataSource
        {
            // T passes when it is IReferencedDatasource or an interface it inherits; the as cast
            // still yields null if the stored source does not implement T.
            if (typeof(T).IsAssignableFrom(typeof(IReferencedDatasource)))
            {
                return UnderlyingDataSource as T;
            }
            else if (typeof(T).IsAssignableFrom(typeof(IEmbeddedDataSource)))
            {
                return UnderlyingDataSource as T;
            }

            // Any other T gets null without the stored source being examined.
            return null;
        }

        public ITypedDataSource UnderlyingDataSource { get; set;}
    }
}
