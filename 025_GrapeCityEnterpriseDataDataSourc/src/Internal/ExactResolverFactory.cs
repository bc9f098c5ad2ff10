/*
 * Turns one aggregation container and its response aggregate into a small table of named, typed
 * columns. GetResolver tries the bucket lookup, then the metric lookup, then the pipeline lookup,
 * and throws an unsupported-feature GcException carrying a readable aggregation label when none of
 * them matches. Each resolver offers ResolveBucket and ResolveMetric: multi-bucket kinds emit one
 * row per bucket from the first and a one-row "N bucket(s) nested" summary from the second, while
 * most metric kinds throw NotSupportedException from ResolveBucket. Lookups hand out shared static
 * resolver instances, and every resolver builds a fresh nested Table whose column lists can be
 * merged side by side or stacked before ToSourceTable reads rows out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Nest;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    /// <summary>
    /// The concrete resolver factory.
    /// </summary>
    static class ExactResolverFactory
    {
        /// <summary>
        /// Gets the concrete resolver.
        /// </summary>
        public static IExactResolver GetResolver(IAggregationContainer aggregationContainer)
        {
            // The lookups run in a fixed order, and each returns the first kind whose property is
            // non-null. Bucket kinds are checked before metric kinds, so a container with both
            // Terms and Average set gets the terms resolver. The null-coalescing chain only moves
            // to the next lookup when the previous one returned null.
            var resolver = GetBucketResolver(aggregationContainer) ??
                GetMetricResolver(aggregationContainer) ??
                GetPipelineResolver(aggregationContainer);

            // Reaching this branch means no lookup recognised any populated property on the
            // container. The request cannot be turned into a table, so the caller gets an
            // exception instead of a null resolver.
            if (resolver == null)
            {
                // The extra info holds the first unsupported kind the container is found to carry,
                // such as "Bucket aggregations: Nested". It is an empty string when the container
                // matches none of the listed kinds either.
                throw new GcException(
                    GcErrorCode.DataSourceUnsupportedFeatureOrSyntax).
                    AddInfo("UnsupportedResolverName", GetUnsupportedResolverName(aggregationContainer));
            }

            return resolver;
        }

        /// <summary>
        /// Gets the unsupported resolver name.
        /// </summary>
        private static string GetUnsupportedResolverName(
            IAggregationContainer aggregationContainer)
        {
            // Checks geo metric kinds first, then bucket kinds, then pipeline kinds, and returns
            // the label of the first populated property. The result only feeds the error info in
            // GetResolver, so the order decides which label wins if several properties are set.
            // Each label names its group ("Metrics", "Bucket" or "Pipeline aggregations") followed
            // by the kind.
            if (aggregationContainer.GeoBounds != null)
            {
                return "Metrics aggregations: Geo-bounds";
            }

            if (aggregationContainer.GeoCentroid != null)
            {
                return "Metrics aggregations: Geo-centroid";
            }

            if (aggregationContainer.GeoLine != null)
            {
                return "Metrics aggregations: Geo-Line";
            }

            if (aggregationContainer.Children != null)
            {
                return "Bucket aggregations: Children";
            }

            if (aggregationContainer.Composite != null)
            {
                return "Bucket aggregations: Composite";
            }

            if (aggregationContainer.GeoDistance != null)
            {
                return "Bucket aggregations: Geo-distance";
            }

            if (aggregationContainer.GeoHash != null)
            {
                return "Bucket aggregations: Geohash-grid";
            }

            if (aggregationContainer.GeoTile != null)
            {
                return "Bucket aggregations: Geotile-grid";
            }

            if (aggregationContainer.Global != null)
            {
                return "Bucket aggregations: Global";
            }

            if (aggregationContainer.Nested != null)
            {
                return "Bucket aggregations: Nested";
            }

            if (aggregationContainer.Parent != null)
            {
                return "Bucket aggregations: Parent";
            }

            if (aggregationContainer.ReverseNested != null)
            {
                return "Bucket aggregations: Reverse-nested";
            }

            // From here on every check is for a pipeline kind; the label prefix changes to
            // "Pipeline aggregations" so the error text shows which group the rejected kind
            // belongs to.
            if (aggregationContainer.AverageBucket != null)
            {
                return "Pipeline aggregations: Average-bucket";
            }

            if (aggregationContainer.BucketScript != null)
            {
                return "Pipeline aggregations: Bucket-script";
            }

            if (aggregationContainer.BucketSelector != null)
            {
                return "Pipeline aggregations: Bucket-selector";
            }

            if (aggregationContainer.BucketSort != null)
            {
                return "Pipeline aggregations: Bucket-sort";
            }

            if (aggregationContainer.CumulativeCardinality != null)
            {
                return "Pipeline aggregations: Cumulative-cardinality";
            }

            if (aggregationContainer.CumulativeSum != null)
            {
                return "Pipeline aggregations: Cumulative-sum";
            }

            if (aggregationContainer.Derivative != null)
            {
                return "Pipeline aggregations: Derivative";
            }

            if (aggregationContainer.ExtendedStatsBucket != null)
            {
                return "Pipeline aggregations: Extended-stats-bucket";
            }

            if (aggregationContainer.MaxBucket != null)
            {
                return "Pipeline aggregations: Max-bucket";
            }

            if (aggregationContainer.MinBucket != null)
            {
                return "Pipeline aggregations: Min-bucket";
            }

            if (aggregationContainer.MovingAverage != null)
            {
                return "Pipeline aggregations: Moving-average";
            }

            if (aggregationContainer.MovingFunction != null)
            {
                return "Pipeline aggregations: Moving-function";
            }

            if (aggregationContainer.MovingPercentiles != null)
            {
                return "Pipeline aggregations: Moving-percentiles";
            }

            if (aggregationContainer.Normalize != null)
            {
                return "Pipeline aggregations: Normalize";
            }

            if (aggregationContainer.PercentilesBucket != null)
            {
                return "Pipeline aggregations: Percentiles-bucket";
            }

            if (aggregationContainer.SerialDifferencing != null)
            {
                return "Pipeline aggregations: Serial-differencing";
            }

            if (aggregationContainer.StatsBucket != null)
            {
                return "Pipeline aggregations: Stats-bucket";
            }

            if (aggregationContainer.SumBucket != null)
            {
                return "Pipeline aggregations: Sum-bucket";
            }

            // An empty string is returned when the container carries none of the listed kinds, for
            // example a kind that is neither resolvable nor in this list. The error is still
            // raised, only with an empty name.
            return string.Empty;
        }

        /// <summary>
        /// Gets the bucket resolver.
        /// </summary>
        private static IExactResolver GetBucketResolver(
            IAggregationContainer aggregationContainer)
        {
            // Returns the shared bucket resolver for the first populated bucket property in this
            // order, starting with Terms. Only one instance exists per kind, so returning the same
            // object to many callers relies on resolvers keeping no per-call state in fields.
            if (aggregationContainer.Terms != null)
            {
                return __terms;
            }

            if (aggregationContainer.MultiTerms != null)
            {
                return __multiTerms;
            }

            if (aggregationContainer.RareTerms != null)
            {
                return __rareTerms;
            }

            if (aggregationContainer.SignificantTerms != null)
            {
                return __significantTerms;
            }

            if (aggregationContainer.Range != null)
            {
                return __range;
            }

            if (aggregationContainer.DateRange != null)
            {
                return __dateRange;
            }

            if (aggregationContainer.Filter != null)
            {
                return __filter;
            }

            if (aggregationContainer.Filters != null)
            {
                return __filters;
            }

            if (aggregationContainer.Histogram != null)
            {
                return __histogram;
            }

            if (aggregationContainer.IpRange != null)
            {
                return __ipRange;
            }

            if (aggregationContainer.Missing != null)
            {
                return __missing;
            }

            if (aggregationContainer.AdjacencyMatrix != null)
            {
                return __adjacencyMatrix;
            }

            if (aggregationContainer.AutoDateHistogram != null)
            {
                return __autoDateHistogram;
            }

            if (aggregationContainer.DateHistogram != null)
            {
                return __dateHistogram;
            }

            if (aggregationContainer.VariableWidthHistogram != null)
            {
                return __variableWidthHistogram;
            }

            if (aggregationContainer.DiversifiedSampler != null)
            {
                return __diversifiedSampler;
            }

            if (aggregationContainer.Sampler != null)
            {
                return __sampler;
            }

            if (aggregationContainer.SignificantText != null)
            {
                return __significantText;
            }

            // Null here lets GetResolver fall through to the metric lookup instead of failing
            // straight away.
            return null;
        }

        /// <summary>
        /// Gets the metric resolver.
        /// </summary>
        private static IExactResolver GetMetricResolver(
            IAggregationContainer aggregationContainer)
        {
            // Same pattern as the bucket lookup: the first non-null metric property, starting with
            // Average, selects its shared resolver, and null means none matched.
            if (aggregationContainer.Average != null)
            {
                return __average;
            }

            if (aggregationContainer.Boxplot != null)
            {
                return __boxplot;
            }

            if (aggregationContainer.Cardinality != null)
            {
                return __cardinality;
            }

            if (aggregationContainer.Stats != null)
            {
                return __stats;
            }

            if (aggregationContainer.ExtendedStats != null)
            {
                return __extendedStats;
            }

            if (aggregationContainer.MatrixStats != null)
            {
                return __matrixStats;
            }

            if (aggregationContainer.Max != null)
            {
                return __max;
            }

            if (aggregationContainer.MedianAbsoluteDeviation != null)
            {
                return __medianAbsoluteDeviation;
            }

            if (aggregationContainer.Min != null)
            {
                return __min;
            }

            if (aggregationContainer.Percentiles != null)
            {
                return __percentiles;
            }

            if (aggregationContainer.PercentileRanks != null)
            {
                return __percentileRanks;
            }

            if (aggregationContainer.ScriptedMetric != null)
            {
                return __scriptedMetric;
            }

            if (aggregationContainer.StringStats != null)
            {
                return __stringStats;
            }

            if (aggregationContainer.Sum != null)
            {
                return __sum;
            }

            if (aggregationContainer.TTest != null)
            {
                return __tTest;
            }

            if (aggregationContainer.TopHits != null)
            {
                return __topHits;
            }

            if (aggregationContainer.TopMetrics != null)
            {
                return __topMetrics;
            }

            if (aggregationContainer.ValueCount != null)
            {
                return __valueCount;
            }

            if (aggregationContainer.WeightedAverage != null)
            {
                return __weightedAverage;
            }

            if (aggregationContainer.Rate != null)
            {
                return __rate;
            }

            // Null hands control to the pipeline lookup in GetResolver.
            return null;
        }

        /// <summary>
        /// Gets the pipeline resolver.
        /// </summary>
        private static IExactResolver GetPipelineResolver(
            IAggregationContainer aggregationContainer)
        {
            return null;
        }

        /// <summary>
        /// The table.
        /// </summary>
        private class Table : ITable
        {
            /// <summary>
            /// The column data.
            /// </summary>
            private List<List<object>> _columnData;

            /// <summary>
            /// The fields.
            /// </summary>
            private List<(string name, Type type)> _fields;

            /// <summary>
            /// The row count.
            /// </summary>
            private int _rowCount;

            /// <summary>
            /// Initializes a new instance of the <see cref="Table"/> class.
            /// </summary>
            public Table(
                int rowCount,
                IEnumerable<(string name, Type type)> fields)
            {
                // Stores data column by column: _columnData[i] holds every value of field i in row
                // order. The constructor copies the field sequence into a list so it can be
                // renamed, retyped or extended later. It also creates one empty list per field, so
                // the count of column lists always equals the count of fields. _rowCount is the
                // row count the table reports, not the number of values held; resolvers that have
                // no buckets pass 1 here and then add nothing.
                _fields = fields.ToList();
                _rowCount = rowCount;
                _columnData = new List<List<object>>(_fields.Count);
                for (var i = 0; i < _fields.Count; ++i)
                {
                    // Each column list is pre-sized to the expected row count so AddRow does not
                    // have to grow it; the capacity does not add any values.
                    _columnData.Add(new List<object>(_rowCount));
                }
            }

            /// <summary>
            /// Appends the specified table to current horizontally.
            /// </summary>
            public void HorizontalMerge(ITable other)
            {
                // Merging reaches into the other table's private lists, so the argument is
                // expected to be this same nested Table type.
                var otherTable = other as ExactResolverFactory.Table;
                // Side-by-side joining only makes sense when both tables report the same row
                // count; for example a 3-row table cannot absorb a 1-row table. The check compares
                // _rowCount, not the values actually stored.
                if (otherTable._rowCount != _rowCount)
                {
                    throw new InvalidOperationException();
                }

                // The other table's fields are appended after this table's fields, so its columns
                // appear to the right in the same order.
                _fields = _fields.Concat(otherTable._fields).ToList();
                // Concat copies references to the inner column lists, so after the merge this
                // table and the other table share those lists; rows added to either table
                // afterwards show up in both.
                _columnData = _columnData.Concat(otherTable._columnData).ToList();
            }

            /// <summary>
            /// Builds the outgoing table from the current fields and a lazy row sequence. If every
            /// column list is empty, as happens for a bucket result with no buckets that was sized
            /// for one row, the rows are an empty sequence, so YieldRows never indexes past the end
            /// of an empty column. A table with zero fields also counts as empty here, because All
            /// is true on an empty list.
            /// </summary>
            public SourceTable ToSourceTable()
            {
                return new SourceTable()
                {
                    Columns = _fields,
                    Rows = _columnData.All(x => x.Count == 0)
                        ? Enumerable.Empty<object[]>()
                        : YieldRows(),
                };
            }

            /// <summary>
            /// Iterator method: rows are assembled only when the caller enumerates, and they
            /// reflect the field and column lists as they are at that moment, not when
            /// ToSourceTable was called.
            /// </summary>
            private IEnumerable<object[]> YieldRows()
            {
                for (var i = 0; i < _rowCount; ++i)
                {
                    var row = new object[_fields.Count];
                    for (var j = 0; j < _fields.Count; ++j)
                    {
                        // Transposes the column-major store into a row array: cell j of row i
                        // comes from column j at index i. For a 2-field, 3-row table this reads
                        // _columnData[0][i] and _columnData[1][i] for i = 0, 1, 2.
                        row[j] = _columnData[j][i];
                    }

                    yield return row;
                }
            }

            /// <summary>
            /// Appends the specified table to current vertically.
            /// </summary>
            public void VerticalMerge(ITable other)
            {
                // Stacks the other table's rows under this one. Both tables are expected to have
                // the same field layout, because column i here is joined with column i of the
                // other table.
                var otherTable = other as ExactResolverFactory.Table;
                // If the other table holds no values at all, there is nothing to append and this
                // table, including its row count, stays unchanged.
                if (otherTable._columnData.All(x => x.Count == 0))
                {
                    return;
                }

                // A table that holds no values contributes zero rows, even though it may have been
                // created with a row count of 1. Example: an empty 1-row table merged with a 3-row
                // table gives 0 + 3 = 3; a 2-row table with data merged with a 3-row table gives 2
                // + 3 = 5.
                _rowCount = (_columnData.All(x => x.Count == 0) ? 0 : _rowCount) + otherTable._rowCount;
                for (var i = 0; i < _fields.Count; ++i)
                {
                    var columnData = _columnData[i];
                    // Each column is rebuilt into a new list sized for the combined row count,
                    // then filled with this table's values followed by the other table's. The new
                    // list replaces the old one, so the merged column no longer shares its list
                    // with any table it was joined to earlier.
                    _columnData[i] = new List<object>(_rowCount);
                    _columnData[i].AddRange(columnData);
                    _columnData[i].AddRange(otherTable._columnData[i]);
                }
            }

            /// <summary>
            /// Adds the <see cref="object"/> array representing a row.
            /// </summary>
            public void AddRow(object[] row)
            {
                // Appends one value to each column, in field order. The row must have at least as
                // many cells as there are fields; extra cells are ignored. Callers build rows in
                // exactly the order they declared their fields.
                for (var i = 0; i < _fields.Count; ++i)
                {
                    _columnData[i].Add(row[i]);
                }
            }

            /// <summary>
            /// Recomputes the field types.
            /// </summary>
            public void RecomputeFieldType()
            {
                // Only columns declared as object, or with no type, are retyped; columns declared
                // with a concrete type such as long keep it whatever the values are. The new type
                // is the runtime type of the first non-null value in that column, or object if the
                // column has no non-null value. Example: a key column holding null, "red", "blue"
                // becomes typed string.
                for (var i = 0; i < _fields.Count; ++i)
                {
                    if (_fields[i].type == null ||
                        _fields[i].type == typeof(object))
                    {
                        // The tuple is replaced as a whole because list elements of a value tuple
                        // type cannot be changed in place; the name is carried over unchanged.
                        _fields[i] = (
                            _fields[i].name,
                            _columnData[i].Where(c => c != null).FirstOrDefault()?.GetType() ?? typeof(object));
                    }
                }
            }

            /// <summary>
            /// Overwrites the field names.
            /// </summary>
            public void OverwriteFieldNames(Func<string, int, string> overwrite)
            {
                // The callback gets the current name and the column position and returns the new
                // name; types are kept. For example, a callback returning name + "_" + i turns
                // "agg.key" at position 0 into "agg.key_0".
                for (var i = 0; i < _fields.Count; ++i)
                {
                    _fields[i] = (overwrite(_fields[i].name, i), _fields[i].type);
                }
            }
        }

        /// <summary>
        /// The adjacency matrix resolver.
        /// </summary>
        private class AdjacencyMatrixResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Produces one row per adjacency-matrix bucket with its key and document count.
                // Any aggregate that is not a BucketAggregate is treated as a malformed response.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    // The key column starts as object so RecomputeFieldType can later set it from
                    // the real key values.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    // With zero buckets the table still reports one row but receives no values;
                    // ToSourceTable and VerticalMerge both treat such a table as empty. With 5
                    // buckets it reports 5 rows, matching the 5 AddRow calls below.
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Every item is cast directly to a keyed bucket; an item of another bucket
                        // type makes the cast throw InvalidCastException rather than the
                        // GcException used below.
                        var subAggregate = (KeyedBucket<object>)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.DocCount,
                        });
                    }

                    // Sets the key column type from the first non-null key; doc_count was declared
                    // long and keeps that type.
                    table.RecomputeFieldType();
                    return table;
                }

                // Reached when the response aggregate for this container is not a bucket aggregate
                // at all.
                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Collapses the bucket list into one text cell named after the container. For 12
                // buckets the cell reads "12 bucket(s) nested", so the row count is always one
                // regardless of bucket count.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    // The row has a single cell because exactly one field was declared above.
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                // As in ResolveBucket, only a BucketAggregate is accepted here.
                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The auto date histogram resolver.
        /// </summary>
        private class AutoDateHistogramResolver : IExactResolver
        {
            /// <summary>
            /// Maps the auto-chosen interval unit to the short suffix used in the interval column.
            /// Units not listed here fall back to the enum name, so the column can mix forms like
            /// "7d" and a spelled-out name.
            /// </summary>
            private static Dictionary<DateMathTimeUnit, string> _unit = new Dictionary<DateMathTimeUnit, string>
            {
                [DateMathTimeUnit.Year] = "y",
                [DateMathTimeUnit.Month] = "M",
                [DateMathTimeUnit.Week] = "w",
                [DateMathTimeUnit.Day] = "d",
                [DateMathTimeUnit.Hour] = "h",
                [DateMathTimeUnit.Minute] = "m",
                [DateMathTimeUnit.Second] = "s",
            };

            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per auto-date-histogram bucket: key, formatted key, document count and
                // the interval the server chose for the whole histogram.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    // Four columns, in the same order as the cells built for each bucket below.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.key_as_string", typeof(string)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                        new($"{aggregationContainerName}.interval", typeof(string)),
                    };
                    // Zero buckets gives a table that reports one row but holds none, which
                    // ToSourceTable turns into no rows.
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Unlike the keyed-bucket resolvers, this one checks the item type and
                        // reports a malformed response instead of failing on a cast.
                        if (item is DateHistogramBucket subAggregate)
                        {
                            // The unit is looked up for every bucket even though it comes from the
                            // shared AutoInterval; each row therefore repeats the same interval
                            // text. Example: Factor 7 with unit Day yields "7d".
                            var u = _unit.TryGetValue(
                                bucketAggregate.AutoInterval.Interval,
                                out var unit) ?
                                unit:
                                bucketAggregate.AutoInterval.Interval.ToString();

                            // The interval cell joins the factor and the unit suffix with no
                            // separator.
                            table.AddRow(new object[]
                            {
                                subAggregate.Key,
                                subAggregate.KeyAsString,
                                subAggregate.DocCount,
                                $"{bucketAggregate.AutoInterval.Factor}{u}",
                            });
                        }
                        else
                        {
                            // A bucket of any other type inside a date histogram response counts
                            // as malformed.
                            throw new GcException(
                                GcErrorCode.DataSourceMalformedServerResponse);
                        }
                    }

                    table.RecomputeFieldType();
                    return table;
                }

                // The aggregate as a whole must be a BucketAggregate.
                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Same one-row "N bucket(s) nested" summary as the other multi-bucket resolvers.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The date histogram resolver.
        /// </summary>
        private class DateHistogramResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per date-histogram bucket with key, formatted key and document count; no
                // interval column, unlike the auto variant.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.key_as_string", typeof(string)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    // Row count is the bucket count, or 1 with no values when there are no
                    // buckets.
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Each item must be a date histogram bucket; anything else is reported as
                        // a malformed response.
                        if (item is DateHistogramBucket subAggregate)
                        {
                            table.AddRow(new object[]
                            {
                                subAggregate.Key,
                                subAggregate.KeyAsString,
                                subAggregate.DocCount,
                            });
                        }
                        else
                        {
                            // Thrown from inside the loop, so rows already added are discarded
                            // along with the table.
                            throw new GcException(
                                GcErrorCode.DataSourceMalformedServerResponse);
                        }
                    }

                    // Sets the key column type from the first non-null key; the other two columns
                    // keep their declared types.
                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the buckets.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The date range resolver.
        /// </summary>
        private class DateRangeResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per date-range bucket. The column types are declared up front, and
                // because RecomputeFieldType is not called, they stay exactly as declared.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    // Six columns; the row built per bucket lists its values in this same order.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(string)),
                        new($"{aggregationContainerName}.from", typeof(double)),
                        new($"{aggregationContainerName}.from_as_string", typeof(string)),
                        new($"{aggregationContainerName}.to", typeof(double)),
                        new($"{aggregationContainerName}.to_as_string", typeof(string)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Items are cast to range buckets; an item of another type raises
                        // InvalidCastException.
                        var subAggregate = (RangeBucket)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.From ?? null,
                            subAggregate.FromAsString,
                            subAggregate.To ?? null,
                            subAggregate.ToAsString,
                            subAggregate.DocCount,
                        });
                    }

                    // Returned without RecomputeFieldType; every column already has a concrete
                    // declared type, so retyping would change nothing anyway.
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the ranges.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The diversified sampler resolver.
        /// </summary>
        private class DiversifiedSamplerResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.SingleBucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Builds a single row: the sampled document count, plus three more cells when the
                // first sub-aggregate is itself a bucket aggregate. The number of columns
                // therefore depends on the response: 1 without such a sub-aggregate, 4 with one.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate singleBucketAggregate)
                {
                    // Fields and row values grow side by side so each added cell always lines up
                    // with its column.
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();
                    fields.Add(new($"{aggregationContainerName}.doc_count", typeof(long)));
                    row.Add(singleBucketAggregate.DocCount);

                    // Values enumerates the sub-aggregates of the single bucket; a null or empty
                    // collection leaves just the doc_count column.
                    if (singleBucketAggregate.Values?.Any() == true)
                    {
                        // Only the first sub-aggregate is looked at; if it is not a bucket
                        // aggregate, no extra columns are added even when others exist.
                        if (singleBucketAggregate.Values.FirstOrDefault() is BucketAggregate bucketAggregate)
                        {
                            fields.Add(new($"{aggregationContainerName}.keywords.doc_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.bg_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.buckets", typeof(string)));

                            row.Add(bucketAggregate.DocCount);
                            row.Add(bucketAggregate.BgCount);
                            row.Add($"{bucketAggregate.Items.Count} bucket(s) nested");
                        }
                    }

                    // The table is created after the field list is final, because Table copies the
                    // fields when it is constructed.
                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Identical to ResolveBucket: a single bucket has no per-bucket rows to expand, so
                // both paths yield the same one-row table.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate singleBucketAggregate)
                {
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();
                    fields.Add(new($"{aggregationContainerName}.doc_count", typeof(long)));
                    row.Add(singleBucketAggregate.DocCount);

                    if (singleBucketAggregate.Values?.Any() == true)
                    {
                        if (singleBucketAggregate.Values.FirstOrDefault() is BucketAggregate bucketAggregate)
                        {
                            fields.Add(new($"{aggregationContainerName}.keywords.doc_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.bg_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.buckets", typeof(string)));

                            row.Add(bucketAggregate.DocCount);
                            row.Add(bucketAggregate.BgCount);
                            row.Add($"{bucketAggregate.Items.Count} bucket(s) nested");
                        }
                    }

                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The filter resolver.
        /// </summary>
        private class FilterResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.SingleBucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // A filter aggregation has one bucket, so both paths return one row; this path
                // carries only the document count.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    // One declared row with one value; a SingleBucketAggregate is required,
                    // anything else is malformed.
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        bucketAggregate.DocCount,
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Adds one column per metadata entry ahead of the document count. Example: meta
                // {"color": "red"} gives columns name.meta.color (string) and name.doc_count.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();
                    // Metadata is optional; without it this path yields the same single column as
                    // ResolveBucket.
                    if (bucketAggregate.Meta is not null &&
                        bucketAggregate.Meta.Any())
                    {
                        foreach (var kvp in bucketAggregate.Meta)
                        {
                            // The column type is taken from the value's runtime type, so it is
                            // concrete from the start and not retyped later.
                            fields.Add(new($"{aggregationContainerName}.meta.{kvp.Key}", kvp.Value.GetType()));
                            row.Add(kvp.Value);
                        }
                    }

                    // doc_count is always the last column, after any metadata columns.
                    fields.Add(new($"{aggregationContainerName}.doc_count", typeof(long)));
                    row.Add(bucketAggregate.DocCount);

                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The filters resolver.
        /// </summary>
        private class FiltersResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Accepts two response shapes: a named form, where buckets are looked up by filter
                // name, and an anonymous form, which is a plain bucket list.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is
                    FiltersAggregate filtersAggregate) // Named
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.key", typeof(string)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    // Named form: one row per named filter, with 1 reported and no values when
                    // there are none.
                    var table = new Table(
                        filtersAggregate.Count == 0 ? 1 : filtersAggregate.Count,
                        fields);

                    // Rows follow the order in which the dictionary yields its keys; the key
                    // itself becomes the key column.
                    foreach (var key in filtersAggregate.Keys)
                    {
                        // Each named entry is read as a single bucket to get its document count.
                        var value = filtersAggregate[key] as SingleBucketAggregate;
                        table.AddRow(new object[]
                        {
                            key,
                            value.DocCount,
                        });
                    }

                    return table;
                }
                else if (aggregate is
                    BucketAggregate bucketAggregate) // Anonymous
                {
                    // Anonymous form: buckets have no names, so only the document count is kept.
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    // Here the row count is the plain item count with no minimum of 1, so an empty
                    // list gives a zero-row table.
                    var table = new Table(bucketAggregate.Items.Count, fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        var subAggregate = (FiltersBucketItem)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.DocCount,
                        });
                    }

                    // doc_count is declared long, so this call leaves the types unchanged here.
                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                var aggregationContainerName = aggregationContainerInfo.Name;
                // Only the named form is summarised; any other aggregate, including the anonymous
                // bucket list, falls through to the malformed-response exception. The summary
                // counts named entries.
                if (aggregate is FiltersAggregate filtersAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{filtersAggregate.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The histogram resolver.
        /// </summary>
        private class HistogramResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per histogram bucket with key and document count.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Items are cast to keyed buckets; other bucket types raise
                        // InvalidCastException.
                        var subAggregate = (KeyedBucket<object>)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.DocCount,
                        });
                    }

                    // The key column gets the runtime type of the first non-null key.
                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the buckets.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The IP range resolver.
        /// </summary>
        private class IpRangeResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per IP-range bucket; from and to are kept as strings because they hold
                // address text, not numbers.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    // All four columns have concrete types, so no retyping step follows.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(string)),
                        new($"{aggregationContainerName}.from", typeof(string)),
                        new($"{aggregationContainerName}.to", typeof(string)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Items are cast to IP range buckets; another type raises
                        // InvalidCastException.
                        var subAggregate = (IpRangeBucket)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.From,
                            subAggregate.To,
                            subAggregate.DocCount,
                        });
                    }

                    // Returned as built; a response with no ranges reports one row and holds none.
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the ranges.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The missing resolver.
        /// </summary>
        private class MissingResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.SingleBucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // The missing aggregation counts documents without a value in one bucket; this
                // path emits just that count.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        bucketAggregate.DocCount,
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Same single doc_count row as ResolveBucket; both paths require a
                // SingleBucketAggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        bucketAggregate.DocCount,
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The multi terms resolver.
        /// </summary>
        private class MultiTermsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Expands each multi-terms bucket into separate key columns. The column layout is
                // derived from the first bucket only, so later buckets are expected to carry the
                // same number of key parts.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>();

                    // The number of key parts is the length of the first bucket's key list.
                    // Example: a first key ["red", 3] gives 2; an empty response, or a key that is
                    // not a list, gives 0 and no key columns.
                    var itemCountPerKeys = (
                        (bucketAggregate.Items?.FirstOrDefault() as KeyedBucket<object>)?.Key as List<object>)?.Count ??
                        0;

                    // Bring default behavior
                    if (itemCountPerKeys == 1)
                    {
                        // With a single key part, the two columns keep the plain key and
                        // key_as_string names; the key cell holds the one-element key list itself.
                        fields.Add(($"{aggregationContainerName}.key", typeof(object)));
                        fields.Add(($"{aggregationContainerName}.key_as_string", typeof(string)));
                    }
                    else
                    {
                        // All raw key columns come first, numbered from 0 upwards, e.g. key_0 and
                        // key_1 for two parts.
                        for (var i = 0; i < itemCountPerKeys; ++i)
                        {
                            fields.Add(($"{aggregationContainerName}.key_{i}", typeof(object)));
                        }

                        // The formatted key columns follow all raw ones, e.g. key_as_string_0 and
                        // key_as_string_1, matching the order cells are appended below.
                        for (var i = 0; i < itemCountPerKeys; ++i)
                        {
                            fields.Add(($"{aggregationContainerName}.key_as_string_{i}", typeof(string)));
                        }
                    }

                    // doc_count is the last column in both layouts.
                    fields.Add(($"{aggregationContainerName}.doc_count", typeof(long)));

                    // Row count is the bucket count, or 1 with no values for an empty response.
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Items are cast to keyed buckets; the key is then used either whole or as
                        // a list.
                        var subAggregate = (KeyedBucket<object>)item;
                        if (itemCountPerKeys == 1)
                        {
                            table.AddRow(new object[]
                            {
                                subAggregate.Key,
                                subAggregate.KeyAsString,
                                subAggregate.DocCount,
                            });
                        }
                        else
                        {
                            // The multi-part row is the raw key parts, then the formatted parts,
                            // then the count. Example: key ["red", 3], key_as_string "red|3",
                            // doc_count 9 gives ["red", 3, "red", "3", 9].
                            var row = new List<object>();
                            row.AddRange(subAggregate.Key as List<object>);
                            // The formatted key is split on '|' into its parts; Take keeps at most
                            // as many pieces as there are key columns.
                            row.AddRange(subAggregate.KeyAsString.Split('|').Take(itemCountPerKeys));
                            row.Add(subAggregate.DocCount);

                            table.AddRow(row.ToArray());
                        }
                    }

                    // The raw key columns get the type of their first non-null value, e.g. string
                    // for "red" and a numeric type for 3.
                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the buckets.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The range resolver.
        /// </summary>
        private class RangeResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per numeric range bucket; the six columns mirror the date-range
                // resolver's layout.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(string)),
                        new($"{aggregationContainerName}.from", typeof(double)),
                        new($"{aggregationContainerName}.from_as_string", typeof(string)),
                        new($"{aggregationContainerName}.to", typeof(double)),
                        new($"{aggregationContainerName}.to_as_string", typeof(string)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Items are cast to range buckets; missing bounds stay null in the from
                        // and to cells.
                        var subAggregate = (RangeBucket)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.From ?? null,
                            subAggregate.FromAsString,
                            subAggregate.To ?? null,
                            subAggregate.ToAsString,
                            subAggregate.DocCount,
                        });
                    }

                    // No retyping is needed because every column has a declared concrete type.
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the ranges.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The rare terms resolver.
        /// </summary>
        private class RareTermsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per rare-terms bucket with key and document count, like the terms
                // resolver.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        var subAggregate = (KeyedBucket<object>)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.DocCount,
                        });
                    }

                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the buckets.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The sampler resolver.
        /// </summary>
        private class SamplerResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.SingleBucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Same single-row layout as the diversified sampler: doc_count, plus three
                // keywords columns when the first sub-aggregate is a bucket aggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate singleBucketAggregate)
                {
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();
                    fields.Add(new($"{aggregationContainerName}.doc_count", typeof(long)));
                    row.Add(singleBucketAggregate.DocCount);

                    if (singleBucketAggregate.Values?.Any() == true)
                    {
                        if (singleBucketAggregate.Values.FirstOrDefault() is BucketAggregate bucketAggregate)
                        {
                            fields.Add(new($"{aggregationContainerName}.keywords.doc_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.bg_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.buckets", typeof(string)));

                            row.Add(bucketAggregate.DocCount);
                            row.Add(bucketAggregate.BgCount);
                            row.Add($"{bucketAggregate.Items.Count} bucket(s) nested");
                        }
                    }

                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Identical output to ResolveBucket, since a sampler yields only one bucket.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate singleBucketAggregate)
                {
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();
                    fields.Add(new($"{aggregationContainerName}.doc_count", typeof(long)));
                    row.Add(singleBucketAggregate.DocCount);

                    if (singleBucketAggregate.Values?.Any() == true)
                    {
                        if (singleBucketAggregate.Values.FirstOrDefault() is BucketAggregate bucketAggregate)
                        {
                            fields.Add(new($"{aggregationContainerName}.keywords.doc_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.bg_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.buckets", typeof(string)));

                            row.Add(bucketAggregate.DocCount);
                            row.Add(bucketAggregate.BgCount);
                            row.Add($"{bucketAggregate.Items.Count} bucket(s) nested");
                        }
                    }

                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The significant terms resolver.
        /// </summary>
        private class SignificantTermsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per significant-terms bucket with key, document count, score and
                // background count.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    // Key starts as object for later retyping; score and bg_count have fixed
                    // types.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                        new($"{aggregationContainerName}.score", typeof(double)),
                        new($"{aggregationContainerName}.bg_count", typeof(long)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Items are cast to significant-terms buckets with object keys; another
                        // bucket type raises InvalidCastException.
                        var subAggregate = (SignificantTermsBucket<object>)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.DocCount,
                            subAggregate.Score,
                            subAggregate.BgCount,
                        });
                    }

                    // Only the key column is retyped; the others already have concrete types.
                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the buckets.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The significant text resolver.
        /// </summary>
        private class SignificantTextResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.SingleBucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Same single-row layout as the sampler resolvers: doc_count, then three keywords
                // columns if the first sub-aggregate is a bucket aggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate singleBucketAggregate)
                {
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();
                    fields.Add(new($"{aggregationContainerName}.doc_count", typeof(long)));
                    row.Add(singleBucketAggregate.DocCount);

                    if (singleBucketAggregate.Values?.Any() == true)
                    {
                        if (singleBucketAggregate.Values.FirstOrDefault() is BucketAggregate bucketAggregate)
                        {
                            fields.Add(new($"{aggregationContainerName}.keywords.doc_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.bg_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.buckets", typeof(string)));

                            row.Add(bucketAggregate.DocCount);
                            row.Add(bucketAggregate.BgCount);
                            row.Add($"{bucketAggregate.Items.Count} bucket(s) nested");
                        }
                    }

                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Identical output to ResolveBucket for this single-bucket kind.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is SingleBucketAggregate singleBucketAggregate)
                {
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();
                    fields.Add(new($"{aggregationContainerName}.doc_count", typeof(long)));
                    row.Add(singleBucketAggregate.DocCount);

                    if (singleBucketAggregate.Values?.Any() == true)
                    {
                        if (singleBucketAggregate.Values.FirstOrDefault() is BucketAggregate bucketAggregate)
                        {
                            fields.Add(new($"{aggregationContainerName}.keywords.doc_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.bg_count", typeof(long)));
                            fields.Add(new($"{aggregationContainerName}.keywords.buckets", typeof(string)));

                            row.Add(bucketAggregate.DocCount);
                            row.Add(bucketAggregate.BgCount);
                            row.Add($"{bucketAggregate.Items.Count} bucket(s) nested");
                        }
                    }

                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The terms resolver.
        /// </summary>
        private class TermsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per terms bucket with key and document count.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Items are cast to keyed buckets; another bucket type raises
                        // InvalidCastException.
                        var subAggregate = (KeyedBucket<object>)item;
                        table.AddRow(new object[]
                        {
                            subAggregate.Key,
                            subAggregate.DocCount,
                        });
                    }

                    // The key column takes the runtime type of the first non-null key, e.g. string
                    // for text terms.
                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the buckets.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// The variable width histogram resolver.
        /// </summary>
        private class VariableWidthHistogramResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Bucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per variable-width histogram bucket, including the bucket's own minimum
                // and maximum.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    // The max column comes before min, and the row below follows that same order.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerName}.key", typeof(object)),
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                        new($"{aggregationContainerName}.max", typeof(double)),
                        new($"{aggregationContainerName}.min", typeof(double)),
                    };
                    var table = new Table(
                        bucketAggregate.Items.Count == 0 ? 1 : bucketAggregate.Items.Count,
                        fields);

                    foreach (var item in bucketAggregate.Items)
                    {
                        // Each item must be a variable-width histogram bucket; any other type is
                        // reported as a malformed response.
                        if (item is VariableWidthHistogramBucket subAggregate)
                        {
                            table.AddRow(new object[]
                            {
                                subAggregate.Key,
                                subAggregate.DocCount,
                                subAggregate.Maximum,
                                subAggregate.Minimum,
                            });
                        }
                        else
                        {
                            throw new GcException(
                                GcErrorCode.DataSourceMalformedServerResponse);
                        }
                    }

                    // Retypes only the key column; the rest are declared concrete.
                    table.RecomputeFieldType();
                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: one text cell counting the buckets.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is BucketAggregate bucketAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}", typeof(string)),
                    };
                    var table = new Table(1, fields);
                    table.AddRow(new object[]
                    {
                        $"{bucketAggregate.Items.Count} bucket(s) nested",
                    });

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// A resolver for average aggregations.
        /// </summary>
        private class AverageResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value metric: one double column named exactly after the container, with
                // no suffix.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                // The table is created before the type check, so a non-matching aggregate still
                // returns the column with no values.
                var table = new Table(1, fields);

                // Only a value aggregate supplies a row; a null value becomes a null cell.
                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                // When no row was added, the table reports one row but holds none, and
                // ToSourceTable yields no rows for it.
                return table;
            }
        }

        /// <summary>
        /// A resolver for boxplot aggregations.
        /// </summary>
        private class BoxplotResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Seven double columns for the boxplot summary; the row below lists the values in
                // the same order.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new($"{aggregationContainerName}.min", typeof(double)),
                    new($"{aggregationContainerName}.max", typeof(double)),
                    new($"{aggregationContainerName}.q1", typeof(double)),
                    new($"{aggregationContainerName}.q2", typeof(double)),
                    new($"{aggregationContainerName}.q3", typeof(double)),
                    new($"{aggregationContainerName}.lower", typeof(double)),
                    new($"{aggregationContainerName}.upper", typeof(double)),
                };
                var table = new Table(1, fields);

                // A non-boxplot aggregate leaves the table with columns and no values.
                if (aggregate is BoxplotAggregate boxplotAggregate)
                {
                    var row = new object[]
                    {
                        boxplotAggregate.Min,
                        boxplotAggregate.Max,
                        boxplotAggregate.Q1,
                        boxplotAggregate.Q2,
                        boxplotAggregate.Q3,
                        boxplotAggregate.Lower,
                        boxplotAggregate.Upper,
                    };

                    table.AddRow(row);
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for cardinality aggregations.
        /// </summary>
        private class CardinalityResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Same single-value layout as the average resolver; the count is stored in a
                // column declared double.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for extended stats aggregations.
        /// </summary>
        private class ExtendedStatsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Eighteen columns covering the stats values, deviation bounds and variance
                // variants; count is the only long column.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new($"{aggregationContainerName}.avg", typeof(double)),
                    new($"{aggregationContainerName}.count", typeof(long)),
                    new($"{aggregationContainerName}.max", typeof(double)),
                    new($"{aggregationContainerName}.min", typeof(double)),
                    new($"{aggregationContainerName}.sum", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_bounds.lower", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_bounds.upper", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_bounds.lower_population", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_bounds.upper_population", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_bounds.lower_sampling", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_bounds.upper_sampling", typeof(double)),
                    new($"{aggregationContainerName}.sum_of_squares", typeof(double)),
                    new($"{aggregationContainerName}.variance", typeof(double)),
                    new($"{aggregationContainerName}.variance_population", typeof(double)),
                    new($"{aggregationContainerName}.variance_sampling", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_population", typeof(double)),
                    new($"{aggregationContainerName}.std_deviation_sampling", typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ExtendedStatsAggregate extendedStatsAggregate)
                {
                    // Cell order must match the field array above position by position, since
                    // AddRow pairs them by index.
                    var row = new object[]
                    {
                        extendedStatsAggregate.Average ?? null,
                        extendedStatsAggregate.Count,
                        extendedStatsAggregate.Max ?? null,
                        extendedStatsAggregate.Min ?? null,
                        extendedStatsAggregate.Sum,
                        extendedStatsAggregate.StdDeviation ?? null,
                        extendedStatsAggregate.StdDeviationBounds.Lower ?? null,
                        extendedStatsAggregate.StdDeviationBounds.Upper ?? null,
                        extendedStatsAggregate.StdDeviationBounds.LowerPopulation ?? null,
                        extendedStatsAggregate.StdDeviationBounds.UpperPopulation ?? null,
                        extendedStatsAggregate.StdDeviationBounds.LowerSampling ?? null,
                        extendedStatsAggregate.StdDeviationBounds.UpperSampling ?? null,
                        extendedStatsAggregate.SumOfSquares ?? null,
                        extendedStatsAggregate.Variance ?? null,
                        extendedStatsAggregate.VariancePopulation ?? null,
                        extendedStatsAggregate.VarianceSampling ?? null,
                        extendedStatsAggregate.StdDeviationPopulation ?? null,
                        extendedStatsAggregate.StdDeviationSampling ?? null,
                    };

                    table.AddRow(row);
                }

                // Without an extended-stats aggregate the table holds the eighteen columns and no
                // values.
                return table;
            }
        }

        /// <summary>
        /// A resolver for geo bounds aggregations.
        /// </summary>
        private class GeoBoundsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Four double columns for the two corners of the bounding box.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new($"{aggregationContainerName}.top_left.lat", typeof(double)),
                    new($"{aggregationContainerName}.top_left.lon", typeof(double)),
                    new($"{aggregationContainerName}.bottom_right.lat", typeof(double)),
                    new($"{aggregationContainerName}.bottom_right.lon", typeof(double)),
                };
                var table = new Table(1, fields);

                // Values are read from the bounds' top-left and bottom-right points in the column
                // order above.
                if (aggregate is GeoBoundsAggregate geoBoundsAggregate)
                {
                    var row = new object[]
                    {
                        geoBoundsAggregate.Bounds.TopLeft.Lat ?? null,
                        geoBoundsAggregate.Bounds.TopLeft.Lon ?? null,
                        geoBoundsAggregate.Bounds.BottomRight.Lat ?? null,
                        geoBoundsAggregate.Bounds.BottomRight.Lon ?? null,
                    };

                    table.AddRow(row);
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for geo centroid aggregations.
        /// </summary>
        private class GeoCentroidResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Latitude, longitude and the number of points that formed the centroid.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new($"{aggregationContainerName}.location.lat", typeof(double)),
                    new($"{aggregationContainerName}.location.lon", typeof(double)),
                    new($"{aggregationContainerName}.count", typeof(long)),
                };
                var table = new Table(1, fields);

                if (aggregate is GeoCentroidAggregate geoCentroidAggregate)
                {
                    // The row follows the field order: latitude, longitude, count.
                    var row = new object[]
                    {
                        geoCentroidAggregate.Location.Latitude,
                        geoCentroidAggregate.Location.Longitude,
                        geoCentroidAggregate.Count,
                    };

                    table.AddRow(row);
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for geo line aggregations.
        /// </summary>
        private class GeoLineResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Builds one wide row whose width depends on the response: one lat/lon column pair
                // per line coordinate and one column per sort value.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is GeoLineAggregate geoLineAggregate)
                {
                    var fields = new List<(string, Type)>();
                    var row = new List<object>();

                    // Coordinate columns are collected in separate lists first so they can be
                    // placed after the type column.
                    var variantedFields = new List<(string, Type)>();
                    var variantedRow = new List<object>();
                    // Example: two coordinates give name.geometry.coordinates0.lat,
                    // coordinates0.lon, coordinates1.lat and coordinates1.lon; no coordinates give
                    // none.
                    if ((geoLineAggregate.Geometry?.Coordinates?.Any()) == true)
                    {
                        var i = 0;
                        foreach (var position in geoLineAggregate.Geometry.Coordinates)
                        {
                            // The index is appended directly to "coordinates" with no dot, so
                            // names read coordinates0, coordinates1, and so on.
                            variantedFields.Add(
                                new($"{aggregationContainerName}.geometry.coordinates{i}.lat", typeof(double)));
                            variantedRow.Add(position.Latitude);

                            variantedFields.Add(
                                new($"{aggregationContainerName}.geometry.coordinates{i}.lon", typeof(double)));
                            variantedRow.Add(position.Longitude);

                            ++i;
                        }
                    }

                    // Sort values get their own column list so they can follow the complete flag.
                    var variantedProps = new List<(string, Type)>();
                    var variantedPropsValue = new List<object>();
                    // One column per sort value, numbered like the coordinates: sortvalues0,
                    // sortvalues1, and so on.
                    if (geoLineAggregate.Properties?.SortValues?.Any() == true)
                    {
                        var i = 0;
                        foreach (var value in geoLineAggregate.Properties.SortValues)
                        {
                            variantedProps.Add(
                                new($"{aggregationContainerName}.properties.sortvalues{i}", typeof(double)));
                            variantedPropsValue.Add(value);

                            ++i;
                        }
                    }

                    // Final order: type, coordinate pairs, properties.complete, sort values.
                    // Example with one coordinate and one sort value: type, coordinates0.lat,
                    // coordinates0.lon, complete, sortvalues0.
                    fields.Add(new($"{aggregationContainerName}.type", typeof(string)));
                    row.Add(geoLineAggregate.Type);

                    if (variantedFields.Count > 0)
                    {
                        fields.AddRange(variantedFields);
                        row.AddRange(variantedRow);
                    }

                    // The complete flag sits between the coordinate and sort-value columns.
                    fields.Add(new($"{aggregationContainerName}.properties.complete", typeof(bool)));
                    row.Add(geoLineAggregate.Properties.Complete);

                    if (variantedProps.Count > 0)
                    {
                        fields.AddRange(variantedProps);
                        row.AddRange(variantedPropsValue);
                    }

                    // Built after the field list is final, so the table has exactly the columns
                    // gathered above.
                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// A resolver for matrix stats aggregations.
        /// </summary>
        private class MatrixStatsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.MetricBucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Expands the matrix-stats result into one row per analysed field, with one column
                // per correlation and covariance partner.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is MatrixStatsAggregate matrixStatsAggregate)
                {
                    // Partner names come from the first field's correlation keys only; for fields
                    // price and qty that gives correlation.price and correlation.qty.
                    var relations = matrixStatsAggregate.Fields?.FirstOrDefault()?.Correlation?.Keys;
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                    };

                    if (relations != null &&
                        relations.Any())
                    {
                        foreach (var relation in relations)
                        {
                            fields.Add(new($"{aggregationContainerName}.fields.correlation.{relation}", typeof(double)));
                        }
                    }

                    // The count column sits between the correlation and covariance columns,
                    // matching the order values are appended per row.
                    fields.Add(new($"{aggregationContainerName}.fields.count", typeof(int)));

                    // Covariance columns likewise follow the first field's covariance keys.
                    var categories = matrixStatsAggregate.Fields?.FirstOrDefault()?.Covariance?.Keys;
                    if (categories != null &&
                        categories.Any())
                    {
                        foreach (var category in categories)
                        {
                            fields.Add(new($"{aggregationContainerName}.fields.covariance.{category}", typeof(double)));
                        }
                    }

                    fields.Add(new($"{aggregationContainerName}.fields.kurtosis", typeof(double)));
                    fields.Add(new($"{aggregationContainerName}.fields.mean", typeof(double)));
                    fields.Add(new($"{aggregationContainerName}.fields.name", typeof(string)));
                    fields.Add(new($"{aggregationContainerName}.fields.skewness", typeof(double)));
                    fields.Add(new($"{aggregationContainerName}.fields.variance", typeof(double)));

                    // One declared row per analysed field. With two fields and two partners each
                    // the layout is 1 + 2 + 1 + 2 + 5 = 11 columns.
                    var table = new Table(matrixStatsAggregate.Fields.Count, fields);

                    foreach (var item in matrixStatsAggregate.Fields)
                    {
                        // Each row starts with the overall doc_count, so that value is repeated on
                        // every field row.
                        var row = new List<object>
                        {
                            matrixStatsAggregate.DocCount,
                        };

                        // A row's correlation values are appended in its own dictionary order, so
                        // they line up with the columns only when every field has the same keys in
                        // the same order as the first.
                        var correlationVales = item.Correlation.Values;
                        if (correlationVales != null &&
                            correlationVales.Any())
                        {
                            foreach (var value in correlationVales)
                            {
                                row.Add(value);
                            }
                        }

                        row.Add(item.Count);

                        // Covariance values are appended the same way and need the same key order
                        // across fields.
                        var covariances = item.Covariance.Values;
                        if (covariances != null &&
                            covariances.Any())
                        {
                            foreach (var cov in covariances)
                            {
                                row.Add(cov);
                            }
                        }

                        row.Add(item.Kurtosis);
                        row.Add(item.Mean);
                        row.Add(item.Name);
                        row.Add(item.Skewness);
                        row.Add(item.Variance);

                        table.AddRow(row.ToArray());
                    }

                    // Declared columns are all concrete, so this only affects columns typed
                    // object, of which there are none here.
                    table.RecomputeFieldType();
                    return table;
                }

                {
                    // A non-matrix aggregate returns the fixed columns with no values, so
                    // ToSourceTable yields no rows for it.
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                        new($"{aggregationContainerName}.fields.count", typeof(int)),
                        new($"{aggregationContainerName}.fields.kurtosis", typeof(double)),
                        new($"{aggregationContainerName}.fields.mean", typeof(double)),
                        new($"{aggregationContainerName}.fields.name", typeof(string)),
                        new($"{aggregationContainerName}.fields.skewness", typeof(double)),
                        new($"{aggregationContainerName}.fields.variance", typeof(double)),
                    };

                    return new Table(7, fields);
                }
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: document count and a text cell counting analysed fields, e.g. "3
                // Fields(s) nested".
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is MatrixStatsAggregate matrixStatsAggregate)
                {
                    var fields = new(string, Type)[]
                    {
                        new($"{aggregationContainerName}.doc_count", typeof(long)),
                        new($"{aggregationContainerName}.fields", typeof(string)),
                    };
                    // Cells follow the two fields declared just above.
                    var row = new object[]
                    {
                        matrixStatsAggregate.DocCount,
                        $"{matrixStatsAggregate.Fields.Count} Fields(s) nested",
                    };
                    var table = new Table(1, fields);
                    table.AddRow(row);

                    return table;
                }

                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// A resolver for max aggregations.
        /// </summary>
        private class MaxResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Same single-value layout as the average resolver: one double column named after
                // the container.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for median absolute deviation aggregations.
        /// </summary>
        private class MedianAbsoluteDeviationResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: one double column named after the container, filled only
                // from a value aggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for min aggregations.
        /// </summary>
        private class MinResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: one double column named after the container, filled only
                // from a value aggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for percentile ranks aggregations.
        /// </summary>
        private class PercentileRanksResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One column per returned percentile entry, in response order, all in a single
                // row.
                var aggregationContainerKey = aggregationContainerInfo.Name;

                if (aggregate is PercentilesAggregate percentilesAggregate)
                {
                    // Each column name is the container name plus the percentile, formatted with
                    // the current culture; e.g. 95 gives name.95 and 99.9 gives name.99.9.
                    var fields = percentilesAggregate.Items.Select(x => (
                        $"{aggregationContainerKey}.{x.Percentile}", typeof(double)));
                    // Values are boxed so that a missing value becomes a null cell.
                    var row = percentilesAggregate.Items.Select(x => (object)x.Value ?? null).ToArray();

                    var table = new Table(1, fields);
                    table.AddRow(row);

                    return table;
                }
                else
                {
                    // A non-percentile aggregate returns seven fixed percentile columns with no
                    // values.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerKey}.1", typeof(double)),
                        ($"{aggregationContainerKey}.5", typeof(double)),
                        ($"{aggregationContainerKey}.25", typeof(double)),
                        ($"{aggregationContainerKey}.50", typeof(double)),
                        ($"{aggregationContainerKey}.75", typeof(double)),
                        ($"{aggregationContainerKey}.95", typeof(double)),
                        ($"{aggregationContainerKey}.99", typeof(double)),
                    };

                    return new Table(1, fields);
                }
            }
        }

        /// <summary>
        /// A resolver for percentiles aggregations.
        /// </summary>
        private class PercentilesResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Same code as the percentile-ranks resolver: one column per percentile entry in a
                // single row.
                var aggregationContainerKey = aggregationContainerInfo.Name;
                if (aggregate is PercentilesAggregate percentilesAggregate)
                {
                    var fields = percentilesAggregate.Items.Select(x => (
                        $"{aggregationContainerKey}.{x.Percentile}", typeof(double)));
                    var row = percentilesAggregate.Items.Select(x => (object)x.Value ?? null).ToArray();

                    var table = new Table(1, fields);
                    table.AddRow(row);

                    return table;
                }
                else
                {
                    // Fixed 1/5/25/50/75/95/99 columns with no values when the aggregate is not a
                    // percentiles aggregate.
                    var fields = new List<(string, Type)>
                    {
                        ($"{aggregationContainerKey}.1", typeof(double)),
                        ($"{aggregationContainerKey}.5", typeof(double)),
                        ($"{aggregationContainerKey}.25", typeof(double)),
                        ($"{aggregationContainerKey}.50", typeof(double)),
                        ($"{aggregationContainerKey}.75", typeof(double)),
                        ($"{aggregationContainerKey}.95", typeof(double)),
                        ($"{aggregationContainerKey}.99", typeof(double)),
                    };

                    return new Table(1, fields);
                }
            }
        }

        /// <summary>
        /// A resolver for rate aggregations.
        /// </summary>
        private class RateResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: one double column named after the container.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for scripted metric aggregations.
        /// </summary>
        private class ScriptedMetricResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: the scripted result is read only when it arrives as a value
                // aggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for basic stats aggregations.
        /// </summary>
        private class StatsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Five stats columns; count is long and the rest are double.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new($"{aggregationContainerName}.avg", typeof(double)),
                    new($"{aggregationContainerName}.count", typeof(long)),
                    new($"{aggregationContainerName}.max", typeof(double)),
                    new($"{aggregationContainerName}.min", typeof(double)),
                    new($"{aggregationContainerName}.sum", typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is StatsAggregate statsAggregate)
                {
                    // Cell order matches the field array: average, count, max, min, sum.
                    var row = new object[]
                    {
                        statsAggregate.Average ?? null,
                        statsAggregate.Count,
                        statsAggregate.Max ?? null,
                        statsAggregate.Min ?? null,
                        statsAggregate.Sum,
                    };

                    table.AddRow(row);
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for string stats aggregations.
        /// </summary>
        private class StringStatsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Five fixed columns plus one per distribution entry, all in a single row.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is StringStatsAggregate statsAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.avg_length", typeof(double)),
                        new($"{aggregationContainerName}.count", typeof(long)),
                        new($"{aggregationContainerName}.max_length", typeof(int)),
                        new($"{aggregationContainerName}.min_length", typeof(int)),
                        new($"{aggregationContainerName}.entropy", typeof(double)),
                    };
                    var row = new List<object>
                    {
                        statsAggregate.AverageLength,
                        statsAggregate.Count,
                        statsAggregate.MaxLength,
                        statsAggregate.MinLength,
                        statsAggregate.Entropy,
                    };

                    // Example: distribution {"a": 0.6, "b": 0.4} adds name.distribution.a and
                    // name.distribution.b after entropy.
                    if (statsAggregate.Distribution?.Count > 0)
                    {
                        foreach (var kvp in statsAggregate.Distribution)
                        {
                            fields.Add(new($"{aggregationContainerName}.distribution.{kvp.Key}", typeof(double)));
                            row.Add(kvp.Value);
                        }
                    }

                    var table = new Table(1, fields);
                    table.AddRow(row.ToArray());

                    return table;
                }

                {
                    // A non-string-stats aggregate returns the five fixed columns with no values.
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.avg_length", typeof(double)),
                        new($"{aggregationContainerName}.count", typeof(long)),
                        new($"{aggregationContainerName}.max_length", typeof(int)),
                        new($"{aggregationContainerName}.min_length", typeof(int)),
                        new($"{aggregationContainerName}.entropy", typeof(double)),
                    };

                    return new Table(1, fields);
                }
            }
        }

        /// <summary>
        /// A resolver for sum aggregations.
        /// </summary>
        private class SumResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: one double column named after the container.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for t-test aggregations.
        /// </summary>
        private class TTestResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: one double column named after the container.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for top hits aggregations.
        /// </summary>
        private class TopHitsResolver : IExactResolver
        {
            /// <summary>
            /// Maps the total-hits relation to the short text used in the relation column; a
            /// relation not found here falls back to its enum name.
            /// </summary>
            private static Dictionary<TotalHitsRelation?, string> _relation = new Dictionary<TotalHitsRelation?, string>
            {
                [TotalHitsRelation.EqualTo] = "eq",
                [TotalHitsRelation.GreaterThanOrEqualTo] = "gte",
            };

            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.MetricBucket;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // One row per hit; each row repeats the aggregate-level max score and totals, then
                // adds the hit's own fields.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is TopHitsAggregate topHitsAggregate)
                {
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.hits.max_score", typeof(double)),
                        new($"{aggregationContainerName}.hits.total.relation", typeof(string)),
                        new($"{aggregationContainerName}.hits.total.value", typeof(long)),
                    };

                    // Rows are gathered before the table exists because the field list is still
                    // growing while the first hit is processed.
                    var rows = new List<List<object>>();
                    foreach (var item in topHitsAggregate
                        .Hits<LazyDocument>())
                    {
                        var row = new List<object>();
                        row.Add(topHitsAggregate.MaxScore ?? null);
                        // Gives "eq" or "gte" for mapped relations, the enum text for others, and
                        // null when there is no relation.
                        row.Add(
                            topHitsAggregate.Total.Relation.HasValue &&
                            _relation.TryGetValue(topHitsAggregate.Total.Relation, out var v) ?
                            v :
                            (topHitsAggregate.Total.Relation?.ToString() ?? null));
                        row.Add(topHitsAggregate.Total.Value);

                        var hit = row;
                        // Columns are declared only while processing the first hit; later hits
                        // just add values.
                        var first = rows.Count == 0;

                        // The index, type, id and score columns are added once, right after the
                        // three shared columns.
                        if (first)
                        {
                            fields.Add(new($"{aggregationContainerName}.hits.hits._index", typeof(string)));
                            fields.Add(new($"{aggregationContainerName}.hits.hits._type", typeof(string)));
                            fields.Add(new($"{aggregationContainerName}.hits.hits._id", typeof(string)));
                            fields.Add(new($"{aggregationContainerName}.hits.hits._score", typeof(double)));
                        }

                        hit.Add(item.Index);
                        hit.Add(item.Type);
                        hit.Add(item.Id);
                        hit.Add(item.Score ?? null);

                        // Source columns come from the first hit's source keys in its order. Later
                        // hits are expected to have the same keys in the same order, or their
                        // values land under other columns.
                        foreach (var parameter in item.Source.As<Dictionary<string, object>>())
                        {
                            if (first)
                            {
                                fields.Add(new($"{aggregationContainerName}.hits.hits._source.{parameter.Key}",
                                    parameter.Value?.GetType() ?? typeof(object)));
                            }

                            hit.Add(parameter.Value);
                        }

                        // Only the first sort value of a hit is kept, and its column type is taken
                        // from the first hit's sort value.
                        var sort = item.Sorts.GetEnumerator();
                        if (sort.MoveNext())
                        {
                            var s = sort.Current;
                            if (first)
                            {
                                fields.Add(new($"{aggregationContainerName}.hits.hits.sort", s.GetType()));
                            }

                            hit.Add(s);
                        }

                        rows.Add(hit);
                    }

                    // The declared row count is the hit count, matching the rows collected above.
                    var table = new Table(topHitsAggregate.Hits<LazyDocument>().Count, fields);
                    foreach (var item in rows)
                    {
                        table.AddRow(item.ToArray());
                    }

                    // Source columns whose first value was null start as object and are retyped
                    // here from later non-null values.
                    table.RecomputeFieldType();
                    return table;
                }

                {
                    // A non-top-hits aggregate returns eight fixed columns with no values.
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.hits.max_score", typeof(double)),
                        new($"{aggregationContainerName}.hits.total.relation", typeof(string)),
                        new($"{aggregationContainerName}.hits.total.value", typeof(long)),
                        new($"{aggregationContainerName}.hits.hits._index", typeof(string)),
                        new($"{aggregationContainerName}.hits.hits._type", typeof(string)),
                        new($"{aggregationContainerName}.hits.hits._id", typeof(string)),
                        new($"{aggregationContainerName}.hits.hits._score", typeof(double)),
                        new($"{aggregationContainerName}.hits.hits.sort", typeof(object)),
                    };

                    return new Table(1, fields);
                }
            }

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Summary form: max score, total relation, total value and a text cell counting
                // hits, e.g. "3 Hit(s) nested".
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new($"{aggregationContainerName}.max_score", typeof(double)),
                    new($"{aggregationContainerName}.total.relation", typeof(string)),
                    new($"{aggregationContainerName}.total.value", typeof(long)),
                    new($"{aggregationContainerName}.hits", typeof(string)),
                };
                var table = new Table(1, fields);

                if (aggregate is TopHitsAggregate topHitsAggregate)
                {
                    // Uses the same relation mapping as ResolveBucket, and yields no row when the
                    // aggregate is of another type.
                    var row = new object[]
                    {
                        topHitsAggregate.MaxScore ?? null,
                        topHitsAggregate.Total.Relation.HasValue &&
                        _relation.TryGetValue(topHitsAggregate.Total.Relation, out var s) ?
                            s :
                            (topHitsAggregate.Total.Relation?.ToString() ?? null),
                        topHitsAggregate.Total.Value,
                        $"{topHitsAggregate.Hits<LazyDocument>().Count} Hit(s) nested",
                    };

                    table.AddRow(row);
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for top metrics aggregations.
        /// </summary>
        private class TopMetricsResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Builds one row from the first top-metrics entry: its first sort value, then one
                // column per metric.
                var aggregationContainerName = aggregationContainerInfo.Name;
                if (aggregate is TopMetricsAggregate topMetricsAggregate)
                {
                    // The loop returns on its first pass, so only the first entry becomes a row;
                    // an empty list skips the loop and reaches the exception at the end.
                    foreach (var br in topMetricsAggregate.Top)
                    {
                        var fields = new List<(string, Type)>();
                        var row = new List<object>();

                        // The break keeps only the first sort value; its column is typed from that
                        // value's runtime type.
                        foreach (var item in br.Sort)
                        {
                            fields.Add(new($"{aggregationContainerName}.top.sort", item.GetType()));
                            row.Add(item);
                            break;
                        }

                        // Metric columns follow the entry's metric order; a null value gets an
                        // object column.
                        foreach (var item in br.Metrics)
                        {
                            fields.Add(new($"{aggregationContainerName}.top.metrics.{item.Key}", item.Value?.GetType() ?? typeof(object)));
                            row.Add(item.Value);
                        }

                        var table = new Table(1, fields);
                        table.AddRow(row.ToArray());

                        return table;
                    }
                }
                else
                {
                    // A non-top-metrics aggregate returns a single sort column with no values.
                    var fields = new List<(string, Type)>
                    {
                        new($"{aggregationContainerName}.top.sort", typeof(object)),
                    };

                    return new Table(1, fields);
                }

                // Reached only when the aggregate is a top-metrics aggregate with no entries.
                throw new GcException(
                    GcErrorCode.DataSourceMalformedServerResponse);
            }
        }

        /// <summary>
        /// A resolver for value count aggregations.
        /// </summary>
        private class ValueCountResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: the count is stored in a column declared double.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for value aggregations.
        /// </summary>
        private class ValueResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: one double column named after the container, filled only
                // from a value aggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// A resolver for weighted average aggregations.
        /// </summary>
        private class WeightedAverageResolver : IExactResolver
        {
            /// <summary>
            /// Gets the aggregation type.
            /// </summary>
            public AggregationType AggregationType => AggregationType.Metric;

            /// <summary>
            /// Resolves the bucket aggregates.
            /// </summary>
            public ITable ResolveBucket(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate) =>
                throw new NotSupportedException();

            /// <summary>
            /// Resolves the metric aggregates.
            /// </summary>
            public ITable ResolveMetric(
                AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
            {
                // Single-value layout: one double column named after the container, filled only
                // from a value aggregate.
                var aggregationContainerName = aggregationContainerInfo.Name;
                var fields = new(string, Type)[]
                {
                    new(aggregationContainerName, typeof(double)),
                };
                var table = new Table(1, fields);

                if (aggregate is ValueAggregate valueAggregate)
                {
                    table.AddRow(new object[]
                    {
                        valueAggregate.Value ?? null,
                    });
                }

                return table;
            }
        }

        /// <summary>
        /// The resolver for terms aggregations.
        /// </summary>
        private static readonly IExactResolver __terms = new TermsResolver();

        /// <summary>
        /// The resolver for multi-terms aggregations.
        /// </summary>
        private static readonly IExactResolver __multiTerms = new MultiTermsResolver();

        /// <summary>
        /// The resolver for range aggregations.
        /// </summary>
        private static readonly IExactResolver __range = new RangeResolver();

        /// <summary>
        /// The resolver for date range aggregations.
        /// </summary>
        private static readonly IExactResolver __dateRange = new DateRangeResolver();

        /// <summary>
        /// The resolver for filter aggregations.
        /// </summary>
        private static readonly IExactResolver __filter = new FilterResolver();

        /// <summary>
        /// The resolver for filters aggregations.
        /// </summary>
        private static readonly IExactResolver __filters = new FiltersResolver();

        /// <summary>
        /// The resolver for histogram aggregations.
        /// </summary>
        private static readonly IExactResolver __histogram = new HistogramResolver();

        /// <summary>
        /// The resolver for IP range aggregations.
        /// </summary>
        private static readonly IExactResolver __ipRange = new IpRangeResolver();

        /// <summary>
        /// The resolver for rare terms aggregations.
        /// </summary>
        private static readonly IExactResolver __rareTerms = new RareTermsResolver();

        /// <summary>
        /// The resolver for missing aggregations.
        /// </summary>
        private static readonly IExactResolver __missing = new MissingResolver();

        /// <summary>
        /// The resolver for significant terms aggregations.
        /// </summary>
        private static readonly IExactResolver __significantTerms = new SignificantTermsResolver();

        /// <summary>
        /// The resolver for adjacency matrix aggregations.
        /// </summary>
        private static readonly IExactResolver __adjacencyMatrix = new AdjacencyMatrixResolver();

        /// <summary>
        /// The resolver for auto date histogram aggregations.
        /// </summary>
        private static readonly IExactResolver __autoDateHistogram = new AutoDateHistogramResolver();

        /// <summary>
        /// The resolver for date histogram aggregations.
        /// </summary>
        private static readonly IExactResolver __dateHistogram = new DateHistogramResolver();

        /// <summary>
        /// The resolver for variable width histogram aggregations.
        /// </summary>
        private static readonly IExactResolver __variableWidthHistogram = new VariableWidthHistogramResolver();

        /// <summary>
        /// The resolver for diversified sampler aggregations.
        /// </summary>
        private static readonly IExactResolver __diversifiedSampler = new DiversifiedSamplerResolver();

        /// <summary>
        /// The resolver for sampler aggregations.
        /// </summary>
        private static readonly IExactResolver __sampler = new SamplerResolver();

        /// <summary>
        /// The resolver for significant text aggregations.
        /// </summary>
        private static readonly IExactResolver __significantText = new SignificantTextResolver();

        /// <summary>
        /// The resolver for average aggregations.
        /// </summary>
        private static readonly IExactResolver __average = new AverageResolver();

        /// <summary>
        /// The resolver for boxplot aggregations.
        /// </summary>
        private static readonly IExactResolver __boxplot = new BoxplotResolver();

        /// <summary>
        /// The resolver for cardinality aggregations.
        /// </summary>
        private static readonly IExactResolver __cardinality = new CardinalityResolver();

        /// <summary>
        /// The resolver for stats aggregations.
        /// </summary>
        private static readonly IExactResolver __stats = new StatsResolver();

        /// <summary>
        /// The resolver for extended stats aggregations.
        /// </summary>
        private static readonly IExactResolver __extendedStats = new ExtendedStatsResolver();

        /// <summary>
        /// The resolver for max aggregations.
        /// </summary>
        private static readonly IExactResolver __max = new MaxResolver();

        /// <summary>
        /// The resolver for median absolute deviation aggregations.
        /// </summary>
        private static readonly IExactResolver __medianAbsoluteDeviation = new MedianAbsoluteDeviationResolver();

        /// <summary>
        /// The resolver for min aggregations.
        /// </summary>
        private static readonly IExactResolver __min = new MinResolver();

        /// <summary>
        /// The resolver for percentiles aggregations.
        /// </summary>
        private static readonly IExactResolver __percentiles = new PercentilesResolver();

        /// <summary>
        /// The resolver for percentile ranks aggregations.
        /// </summary>
        private static readonly IExactResolver __percentileRanks = new PercentileRanksResolver();

        /// <summary>
        /// The resolver for scripted metric aggregations.
        /// </summary>
        private static readonly IExactResolver __scriptedMetric = new ScriptedMetricResolver();

        /// <summary>
        /// The resolver for string stats aggregations.
        /// </summary>
        private static readonly IExactResolver __stringStats = new StringStatsResolver();

        /// <summary>
        /// The resolver for sum aggregations.
        /// </summary>
        private static readonly IExactResolver __sum = new SumResolver();

        /// <summary>
        /// The resolver for t-test aggregations.
        /// </summary>
        private static readonly IExactResolver __tTest = new TTestResolver();

        /// <summary>
        /// The resolver for top hits aggregations.
        /// </summary>
        private static readonly IExactResolver __topHits = new TopHitsResolver();

        /// <summary>
        /// The resolver for top metrics aggregations.
        /// </summary>
        private static readonly IExactResolver __topMetrics = new TopMetricsResolver();

        /// <summary>
        /// The resolver for value count aggregations.
        /// </summary>
        private static readonly IExactResolver __valueCount = new ValueCountResolver();

        /// <summary>
        /// The resolver for weighted average aggregations.
        /// </summary>
        private static readonly IExactResolver __weightedAverage = new WeightedAverageResolver();

        /// <summary>
        /// The resolver for matrix stats aggregations.
        /// </summary>
        private static readonly IExactResolver __matrixStats = new MatrixStatsResolver();

        /// <summary>
        /// The resolver for rate aggregations.
        /// </summary>
        private static readonly IExactResolver __rate = new RateResolver();
    }
}
