/*
 * Declares the aggregation categories and the resolver contract. A resolver turns an aggregation
 * container's info plus its returned IAggregate into an ITable for bucket or metric results, and
 * reports which category it handles.
 */
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Impl;
using Nest;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    enum AggregationType
    {
        Metric,
        MetricBucket,
        Bucket,
        SingleBucket,
        Pipeline,
    }

    interface IExactResolver
    {
        ITable ResolveBucket(AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate);
        ITable ResolveMetric(AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate);
        AggregationType AggregationType { get; }
    }
}
