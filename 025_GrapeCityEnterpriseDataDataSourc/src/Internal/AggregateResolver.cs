using System;
using System.Collections.Generic;
using System.Linq;
using Elasticsearch.Net;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor;
using Nest;

namespace GrapeCity.Enterprise.Data.DataSource.Native.ElasticSearchDSL.Internal
{
    internal class AggregateResolver
    {
        private readonly ElasticClient _esClient;
        public AggregateResolver() { }
        public AggregateResolver(ElasticClient esClient)
        {
            _esClient = esClient;
        }

        public SourceTable ResolveResponse(ISearchRequest request, ISearchResponse<Dictionary<string, object>> response, ElasticClient client = null)
        {
            if (!HasValues(request, response))
            {
                return ResolveEmptyResponse(request, response);
            }
            return ResolveHasValuesResponse(request, response);
        }
        bool HasValues(ISearchRequest request, ISearchResponse<Dictionary<string, object>> response)
        {
            // Any aggregation in the request counts as having values even when nothing was hit.
            // Such a request always goes through the aggregation path, and its columns come from
            // the aggregation definitions.
            if ((response.Documents?.Any(x => x != null)).GetValueOrDefault()
                || (response.Fields?.Any(x => x != null)).GetValueOrDefault()
                || (request.Aggregations?.Any()).GetValueOrDefault())
            {
                return true;
            }
            return false;
        }

        SourceTable ResolveHasValuesResponse(ISearchRequest request, ISearchResponse<Dictionary<string, object>> response)
        {
            // Documents win over Fields, and Fields win over aggregations. Only one of the three
            // sources shapes the table, even if the response carries several.
            if (response.Documents?.Any(x => x != null) == true)
            {
                return ProcessHitsForDocuments(request, response.Documents);
            }
            else if (response.Fields?.Any(x => x != null) == true)
            {
                return ProcessHitsForFields(request, response.Fields);
            }
            else if ((request.Aggregations?.Any()).GetValueOrDefault())
            {
                return ResolveAggregateDictionary(request.Aggregations, response.Aggregations, false).ToSourceTable();
            }
            // This is reached only if HasValues and the checks here disagree. Each check repeats
            // the condition from HasValues in the same order.
            throw new GcException(GcErrorCode.EsQueryResponseError);
        }

        SourceTable ProcessHitsForFields(ISearchRequest request, IReadOnlyCollection<FieldValues> rows)
        {
            var rowCount = rows.Count;
            var columnData = new Dictionary<string, object[]>();
            var rowIndex = 0;

            // When a column set is known from the mapping and the requested fields, every such
            // column appears in each row in that order. A column with no value for a hit stays
            // null. Fields outside the set are dropped.
            var columnsFromMappingAndFields = GetColumnsFromMappingAndFields(request, true);
            if (columnsFromMappingAndFields != null && columnsFromMappingAndFields.Any())
            {
                foreach (var row in rows)
                {
                    foreach (var column in columnsFromMappingAndFields)
                    {
                        if (!columnData.TryGetValue(column.Item1, out var store))
                        {
                            store = new object[rowCount];
                            columnData.Add(column.Item1, store);
                        }
                        foreach (var field in row)
                        {
                            // Names are compared case-insensitively here, unlike the ordinal match
                            // used when building the columns. If two returned fields match one
                            // column, the later one wins.
                            if (field.Key.Equals(column.Item1, StringComparison.OrdinalIgnoreCase))
                            {
                                // Each field value arrives as a list. Only its first element is
                                // kept, so a multi-valued field shows just one value, and an empty
                                // list gives null.
                                store[rowIndex] = field.Value.As<List<object>>().FirstOrDefault();
                            }
                        }
                    }
                    rowIndex++;
                }
            }
            else
            {
                // With no known column set, columns appear in first-seen order across the hits. A
                // hit that lacks a field leaves null in that row's cell.
                foreach (var row in rows)
                {
                    foreach (var field in row)
                    {
                        
                        if (!columnData.TryGetValue(field.Key, out var store))
                        {
                            store = new object[rowCount];
                            columnData.Add(field.Key, store);
                        }
                        store[rowIndex] = field.Value.As<List<object>>().FirstOrDefault();
                    }
                    rowIndex++;
                }
            }

            var result = new SourceTable();
            result.Columns = (from store in columnData
                              select (store.Key, GetColumnDataType(store.Value)))
                              .ToArray();

            result.Rows = GetDataRows(result.Columns, columnData, rowCount);
            return result;
        }

        SourceTable ProcessHitsForDocuments(ISearchRequest request, IReadOnlyCollection<Dictionary<string, object>> rows)
        {
            var rowCount = rows.Count;
            var columnData = new Dictionary<string, object[]>();
            var rowIndex = 0;

            // For source documents the column set comes from the mapping filtered by _source
            // includes and excludes. When the table name is empty it is empty, and the code falls
            // back to the keys of the documents.
            var columnsFromMappingAndIncludesAndExcludes = GetColumnsFromMappingAndIncludesAndExcludes(request, true);
            if (columnsFromMappingAndIncludesAndExcludes != null && columnsFromMappingAndIncludesAndExcludes.Any())
            {
                foreach (var row in rows)
                {
                    foreach (var column in columnsFromMappingAndIncludesAndExcludes)
                    {
                        if (!columnData.TryGetValue(column.Item1, out var store))
                        {
                            store = new object[rowCount];
                            columnData.Add(column.Item1, store);
                        }
                        if (row.TryGetValue(column.Item1, out var value))
                        {
                            store[rowIndex] = value;
                        }
                    }
                    rowIndex++;
                }
            }
            else
            {
                foreach (var row in rows)
                {
                    foreach (var column in row)
                    {
                        if (!columnData.TryGetValue(column.Key, out var store))
                        {
                            store = new object[rowCount];
                            columnData.Add(column.Key, store);
                        }
                        store[rowIndex] = column.Value;
                    }
                    rowIndex++;
                }
            }

            var result = new SourceTable();
            result.Columns = (from store in columnData
                              select (store.Key, GetColumnDataType(store.Value)))
                              .ToArray();

            result.Rows = GetDataRows(result.Columns, columnData, rowCount);
            return result;
        }

        private IEnumerable<object[]> GetDataRows(IEnumerable<(string, Type)> columns, Dictionary<string, object[]> columnData, int maxRow)
        {
            var needConvert = columns.Count();
            // Row cells are read by position: column j takes the j-th array in columnData.Values.
            // This only lines up because Columns was built from the same dictionary, in the same
            // enumeration order, with nothing added in between.
            var columnDatas = columnData.Values.ToArray();
            for (int i = 0; i < maxRow; i++)
            {
                var row = new object[needConvert];
                for (int j = 0; j < needConvert; j++)
                {
                    // ElementAtOrDefault walks the column sequence from the start for every cell.
                    // A deferred or large sequence is enumerated rows × columns times.
                    var columnType = columns.ElementAtOrDefault(j).Item2;
                    row[j] = ConvertCell(columnType, columnDatas[j][i]);
                }
                yield return row;
            }
        }

        private object ConvertCell(Type currentType, object cell)
        {
            // A nested object or array is not flattened. For example, an object with 3 keys
            // becomes "3 field(s) nested".
            if (cell is Dictionary<string, object> dictionary)
            {
                return $"{dictionary.Keys.Count} field(s) nested";
            }
            if (cell is List<object> list)
            {
                return $"{list.Count} field(s) nested";
            }
            return FieldTypeMapping.ConvertSpecialValue(cell?.GetType(), currentType, cell);
        }

        private Type GetColumnDataType(object[] columnData)
        {
            // A column with no non-null values is typed DBNull.
            var nonNullData = columnData.Where(d => d != null);
            if (nonNullData == null || !nonNullData.Any())
            {
                return typeof(DBNull);
            }
            var columnTypes = nonNullData.Select(x => x.GetType()).Distinct();
            // A column holding mixed numeric types becomes double only if one of them is already
            // double. For example, long and int values with no double fall through, and the column
            // takes whichever type was seen first.
            if (columnTypes.Count() > 1 && columnTypes.All(DataTypeHelper.IsNumericType))
            {
                if (columnTypes.Any(x => x == typeof(double)))
                {
                    return typeof(double);
                }
            }

            Type GetFirstType(IEnumerable<Type> types)
            {
                var type = types.FirstOrDefault();
                // Nested objects and arrays are typed as string, matching ConvertCell, which turns
                // them into an "N field(s) nested" text.
                type = type == typeof(Dictionary<string, object>) || type == typeof(List<object>) ? typeof(string) : type;
                return type;
            }
            return GetFirstType(columnTypes);
        }

        private ITable ResolveAggregateDictionary(Nest.AggregationDictionary aggregationDictionary, Nest.AggregateDictionary aggregateDictionary, bool parentIsProducingBucket)
        {
            var aggregationContainerInfoList = (from d in aggregationDictionary
                                                select new AggregationContainerInfo { Name = d.Key, AggregationContainer = d.Value })
                                                .ToList();

            // The flag is true only when the caller is resolving the contents of a bucket. Each
            // sub-aggregate then yields a single row, merged side by side.
            if (parentIsProducingBucket)
            {
                // Assume this aggregate dictionary is the sub-bucket aggregates of bucket aggregate, so we don't need to check whether it contains bucket aggregate
                // e.g. In this query, "avgCTR" is within sub-bucket of "MonthlyStat," they can simply join together without checking whether they contain bucket.
                //  {
                //      "aggs" : {
                //          "MonthlyStat" : {
                //              "date_histogram" : {
                //                  "field" : "date",
                //                  "calendar_interval": "month",
                //                  "format": "yyyy-MM-dd"
                //              },
                //              "aggs" : {
                //                  "avgCTR" : { "avg" : { "field" : "ctr" } }
                //              }
                //          }
                //      }
                //  }
                return ResolveAggregatesToSingleRow(aggregationContainerInfoList, aggregateDictionary);
            }

            AggregationContainerInfo firstBucketAggregationOrNull = null;
            foreach (var info in aggregationContainerInfoList)
            {
                var container = info.AggregationContainer;
                // GetAggregationType looks up a resolver, and it is called twice here for the same
                // container. Later bucket aggregations at the same level are ignored, along with
                // every sibling metric, such as avgBounceRate in the example below.
                if (GetAggregationType(container) == AggregationType.Bucket || GetAggregationType(container) == AggregationType.MetricBucket)
                {
                    if (firstBucketAggregationOrNull == null)
                    {
                        // We only handle the first bucket aggregation
                        firstBucketAggregationOrNull = info;
                        break;
                    }
                }
            }

            if (firstBucketAggregationOrNull != null)
            {
                // Assume there are some bucket aggregates

                var info = firstBucketAggregationOrNull;
                // Indexing throws if the response has no aggregate under the requested name.
                var aggregate = aggregateDictionary[firstBucketAggregationOrNull.Name];

                // Since the first bucket aggregation may contain some sub-bucket aggregates or sub-metric aggregates we need to use different handler to handle that.
                // e.g. Assume the first bucket is "MonthlyStat", it will loop through metrics defined in the "aggs" of "MonthlyStat" and merge all of metrics into the returned table(ResolveBucketAggregateToTable).
                // {
                //    "aggs" : {
                //        "MonthlyStat" : {
                //            "date_histogram" : {
                //                "field" : "date",
                //                "calendar_interval": "month",
                //                "format": "yyyy-MM-dd"
                //            },
                //            "aggs" : {
                //                "avgCTR" : { "avg" : { "field" : "ctr" } }
                //            }
                //        },
                //        "avgBounceRate" : { "avg" : { "field" : "bounceRate" } }
                //    }
                // }

                return ResolveBucketAggregateToTable(info, aggregate);
            }
            else
            {
                // Assume there are not bucket aggregates
                // e.g. {"aggs": {"avgCTR" : { "avg" : { "field" : "ctr" } }}}
                return ResolveAggregatesToSingleRow(aggregationContainerInfoList, aggregateDictionary);
            }
        }

        private ITable ResolveAggregatesToSingleRow(List<AggregationContainerInfo> aggregationContainerInfoList, AggregateDictionary aggregateDictionary)
        {
            var tableList = new List<ITable>();
            foreach (var info in aggregationContainerInfoList)
            {
                var aggregate = aggregateDictionary[info.Name];
                var table = ResolveAggregateToSingleRow(info, aggregate);
                tableList.Add(table);
            }
            // First() throws on an empty aggregation list. Callers reach here only with at least
            // one aggregation defined. The merged result reuses and mutates the first table.
            var firstTable = tableList.First();
            foreach (var otherTable in tableList.Skip(1))
            {
                firstTable.HorizontalMerge(otherTable);
            }

            return firstTable;
        }

        private ITable ResolveAggregateToSingleRow(AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
        {
            var resolver = ExactResolverFactory.GetResolver(aggregationContainerInfo.AggregationContainer);
            if (resolver.AggregationType == AggregationType.SingleBucket)
            {
                //https://www.elastic.co/guide/en/elasticsearch/reference/7.4/search-aggregations-bucket.html#_filters_aggregation
                //Single bucket aggregations may produce sub-aggregations.
                //Example: Single bucket Filter aggregation("avgResponseAboveOneSecond": {"filter": {"range": {"responseTime": {"gt": 1}}}}) with sub-aggregation("aggs": {"avgResponseTime": {"avg": {"field": "responseTime"}}})
                //{"aggs": {"blogPosts": {"terms": {"field": "user"}, "aggs": {"avgResponseAboveOneSecond": {"filter": {"range": {"responseTime": {"gt": 1}}}, "aggs": {"avgResponseTime": {"avg": {"field": "responseTime"}}}}}}}}
                var resolveResult = resolver.ResolveMetric(aggregationContainerInfo, aggregate);
                if (NeedToProcessSingleBucketAggregations(aggregationContainerInfo.AggregationContainer))
                {
                    //The Single bucket aggregation with only sub-metric aggregation will be handled in ResolveMetric.
                    var singleBucketAggregate = aggregate as AggregateDictionary;
                    var toBeMergedTable = ResolveAggregateDictionary(aggregationContainerInfo.AggregationContainer.Aggregations, singleBucketAggregate, true);
                    // Sub-aggregation columns are prefixed with the single-bucket name so that
                    // they cannot clash with sibling columns. For example,
                    // "avgResponseAboveOneSecond.avgResponseTime".
                    toBeMergedTable.OverwriteFieldNames((oldName, i) => aggregationContainerInfo.Name + "." + oldName);
                    resolveResult.HorizontalMerge(toBeMergedTable);
                }
                return resolveResult;
            }
            return resolver.ResolveMetric(aggregationContainerInfo, aggregate);
        }

        private bool NeedToProcessSingleBucketAggregations(IAggregationContainer container)
        {
            // Sampler, diversified sampler and significant text containers are excluded here even
            // when they have sub-aggregations. Their sub-aggregates are left to ResolveMetric.
            return (container.Aggregations?.Any()).GetValueOrDefault()
                && container.DiversifiedSampler == null
                && container.Sampler == null
                && container.SignificantText == null;       // For some reason, if any of the above cannot use "GetOrDefault" to get the property(like container.Aggregations?.Any().GetValueOrDefault()), the Aggregations cannot be assigned(will return null) under the response produced by containers above
        }

        private ITable ResolveBucketAggregateToTable(AggregationContainerInfo aggregationContainerInfo, IAggregate aggregate)
        {
            // Only bucket and metric-bucket containers may reach this method. Anything else throws
            // a bare Exception.
            if (GetAggregationType(aggregationContainerInfo.AggregationContainer) != AggregationType.Bucket && GetAggregationType(aggregationContainerInfo.AggregationContainer) != AggregationType.MetricBucket)
                throw new Exception();

            if (aggregate is BucketAggregate bucketAggregate)
            {
                // Each bucket consists by key and document_count -> one bucket equals one row

                var xSource = ExactResolverFactory.GetResolver(aggregationContainerInfo.AggregationContainer).ResolveBucket(aggregationContainerInfo, bucketAggregate);


                if ((aggregationContainerInfo.AggregationContainer.Aggregations?.Any()).GetValueOrDefault())
                {
                    //Assume there are some sub-aggregates, try to arrange them in a horizontal table.

                    ITable subTable = null;
                    var subList = (from d in aggregationContainerInfo.AggregationContainer.Aggregations
                                   select new AggregationContainerInfo { Name = d.Key, AggregationContainer = d.Value })
                                   .ToList();
                    // Each bucket's sub-aggregates resolve to one row, and the rows are stacked in
                    // bucket order. The resulting row order therefore matches the rows from
                    // ResolveBucket.
                    foreach (var bucket in bucketAggregate.Items)
                    {
                        //Try to resolve all of sub-aggregates in a nested structure
                        var item = bucket as AggregateDictionary;
                        var thisRowTable = ResolveAggregateDictionary(aggregationContainerInfo.AggregationContainer.Aggregations, item, true);
                        //Then merge it to another table.
                        if (subTable == null)
                            subTable = thisRowTable;
                        else
                            subTable.VerticalMerge(thisRowTable);
                    }
                    // When there are no buckets, each sub-aggregate resolver is called with a null
                    // aggregate. This keeps the sub-aggregate columns present in an empty result.
                    if (subTable == null)
                    {
                        foreach (var sub in subList)
                        {
                            var s = ExactResolverFactory.GetResolver(sub.AggregationContainer).ResolveMetric(sub, null);
                            if (subTable == null)
                                subTable = s;
                            else
                                subTable.HorizontalMerge(s);
                        }
                    }
                    //The fields under bucket aggregation will be merged into a new table with names start with bucket aggregation name. e.g. "MonthlyStat.Date"
                    //ex. (..., {"size": 0, "aggregations": {"MonthlyStat": {"date_histogram": {"field": "date", "calendar_interval": "month", "format": "yyyy-MM-dd"}, "aggregations": {"maxCTR": {"max": {"field": "ctr"}}}}}
                    //then, `{"Date":{"input":2019-11-01T00:00:00.000Z},{"Date":{"input":2019-12-01T00:00:00.000Z}}, {"Date":{"input":2020-01-01T00:00:00.000Z}}, {"CTR":{"input":0.01008},{"CTR":{"input":0.01011}}, {"CTR":{"input":0.01012}}}` will be transformed to
                    //`{"MonthlyStat.Date":{"input":2019-11-01T00:00:00.000Z},{"MonthlyStat.Date":{"input":2019-12-01T00:00:00.000Z}}, {"MonthlyStat.Date":{"input":2020-01-01T00:00:00.000Z}}, {"MonthlyStat.CTR":{"input":0.01008},{"MonthlyStat.CTR":{"input":0.01011}}, {"MonthlyStat.CTR":{"input":0.01012}}}`
                    subTable.OverwriteFieldNames((oldName, i) => aggregationContainerInfo.Name + "." + oldName);
                    xSource.HorizontalMerge(subTable);
                }

                return xSource;
            }
            else if (aggregate is SingleBucketAggregate singleBucketAggregate)
            {
                // One "AggregateDictionary" equals one row

                var xSource = ExactResolverFactory.GetResolver(aggregationContainerInfo.AggregationContainer).ResolveBucket(aggregationContainerInfo, singleBucketAggregate);

                // Check whether there are some sub-aggregates
                if ((aggregationContainerInfo.AggregationContainer.Aggregations?.Any()).GetValueOrDefault())
                {
                    //Assume there are some sub-aggregates, try to arrange them in a horizontal table.

                    ITable subTable = null;
                    var subList = (from d in aggregationContainerInfo.AggregationContainer.Aggregations
                                   select new AggregationContainerInfo { Name = d.Key, AggregationContainer = d.Value })
                                   .ToList();

                    // A single bucket always gives exactly one sub-row, so subTable is always null
                    // here and the VerticalMerge branch never runs.
                    var item = singleBucketAggregate;
                    var thisRowTable = ResolveAggregateDictionary(aggregationContainerInfo.AggregationContainer.Aggregations, item, true);
                    if (subTable == null)
                        subTable = thisRowTable;
                    else
                        subTable.VerticalMerge(thisRowTable);

                    //The fields under bucket aggregation will be merged into a new table with names start with bucket aggregation name. e.g. "MonthlyStat.Date"
                    //ex. (..., {"size": 0, "aggregations": {"MonthlyStat": {"date_histogram": {"field": "date", "calendar_interval": "month", "format": "yyyy-MM-dd"}, "aggregations": {"maxCTR": {"max": {"field": "ctr"}}}}}
                    //then, `{"Date":{"input":2019-11-01T00:00:00.000Z},{"Date":{"input":2019-12-01T00:00:00.000Z}}, {"Date":{"input":2020-01-01T00:00:00.000Z}}, {"CTR":{"input":0.01008},{"CTR":{"input":0.01011}}, {"CTR":{"input":0.01012}}}` will be transformed to
                    //`{"MonthlyStat.Date":{"input":2019-11-01T00:00:00.000Z},{"MonthlyStat.Date":{"input":2019-12-01T00:00:00.000Z}}, {"MonthlyStat.Date":{"input":2020-01-01T00:00:00.000Z}}, {"MonthlyStat.CTR":{"input":0.01008},{"MonthlyStat.CTR":{"input":0.01011}}, {"MonthlyStat.CTR":{"input":0.01012}}}`
                    subTable.OverwriteFieldNames((oldName, i) => aggregationContainerInfo.Name + "." + oldName);
                    xSource.HorizontalMerge(subTable);
                }
                return xSource;
            }
            else if (aggregate is FiltersAggregate filtersAggregate)
            {
                // In this case, one report item will collect all more than one rows and present them in a line. 

                ITable xSource = ExactResolverFactory.GetResolver(aggregationContainerInfo.AggregationContainer).ResolveBucket(aggregationContainerInfo, filtersAggregate);
                if ((aggregationContainerInfo.AggregationContainer.Aggregations?.Any()).GetValueOrDefault())
                {
                    ITable subTable = null;
                    var subList = (from d in aggregationContainerInfo.AggregationContainer.Aggregations
                                   select new AggregationContainerInfo { Name = d.Key, AggregationContainer = d.Value })
                                   .ToList();
                    // Each filter's bucket is cast directly to SingleBucketAggregate. Any other
                    // bucket type throws InvalidCastException.
                    foreach (var bucket in filtersAggregate.Values)
                    {
                        var item = (SingleBucketAggregate)bucket;
                        var thisRowTable = ResolveAggregateDictionary(aggregationContainerInfo.AggregationContainer.Aggregations, item, true);
                        if (subTable == null)
                            subTable = thisRowTable;
                        else
                            subTable.VerticalMerge(thisRowTable);
                    }

                    //The fields under bucket aggregation will be merged into a new table with names start with bucket aggregation name. e.g. "Top3.Department"
                    //ex. (..., "aggregations": {"Top3": {"filters": {"filters": [{"term": {"gender": "M"}}, {"term": {"gender": "F"}}, {"term": {"gender": "UNSPECIFIED"}}]}, "aggregations": {"Department": {"terms": {"field": "department"}}}}
                    //,`{"Department":{"input":"英文系"}, {"Department":{"input":"哲学系"}, {"Department":{"input":"宗教学系"}, {"Department":{"input":"歌剧管弦乐系"}, {"Department":{"input":"编导系"}, {"Department":{"input":"动力工程系"}, {"Department":{"input":"经济学系"}, {"Department":{"input":"法律系"}, {"Department":{"input":"艺术学系"}, {"Department":{"input":"碎纸机制造系"}}`
                    //then will be transformed to
                    //`{"Top3.Department":{"input":"英文系"},{"Top3.Department":{"input":"哲学系"},{"Top3.Department":{"input":"宗教学系"},{"Top3.Department":{"input":"歌剧管弦乐系"},{"Top3.Department":{"input":"编导系"},{"Top3.Department":{"input":"动力工程系"},{"Top3.Department":{"input":"经济学系"},{"Top3.Department":{"input":"法律系"},{"Top3.Department":{"input":"艺术学系"},{"Top3.Department":{"input":"碎纸机制造系"}}`
                    subTable.OverwriteFieldNames((oldName, i) => aggregationContainerInfo.Name + "." + oldName);
                    // Unlike the terms-style branch, no columns are supplied when there are no
                    // filter buckets. subTable would then be null.
                    xSource.HorizontalMerge(subTable);
                }
                    

                return xSource;
            }
            else
            {
                // Metric-bucket aggregates that are none of the shapes above are handed whole to
                // their resolver. Other unmatched shapes are reported as a response error.
                if (GetAggregationType(aggregationContainerInfo.AggregationContainer) == AggregationType.MetricBucket)
                {
                    return ExactResolverFactory.GetResolver(aggregationContainerInfo.AggregationContainer).ResolveBucket(aggregationContainerInfo, aggregate);
                }
                throw new GcException(GcErrorCode.EsQueryResponseError);
            }
        }

        private AggregationType GetAggregationType(IAggregationContainer aggregationContainer)
        {
            return ExactResolverFactory.GetResolver(aggregationContainer).AggregationType;
        }

        SourceTable ResolveEmptyResponse(ISearchRequest request, ISearchResponse<Dictionary<string, object>> response)
        {
            // For aggregation query, no matter if results are hit or not, there always have table columns responded.
            if (request.Aggregations?.Any() == true)
            {
                // Aggregation columns come from the request's definitions, so an empty aggregation
                // result still has a header.
                return ResolveAggregateDictionary(request.Aggregations, response.Aggregations, false).ToSourceTable();
            }

            // For processing query which without any aggregation(SELECT * FROM someTable), if results are not hit, table columns are responded depend on different conditions.
            // 1. If request is defined Includes or Excludes only, table columns are depend on mapping properties(_source only purpose).
            // 2. Otherwise, table columns are depend on the result of fields(need to using ESQL function "=fields()) or mapping properties by set Fields in search request.
            return ProcessEmptyHits(request, response);
        }

        SourceTable ProcessEmptyHits(ISearchRequest request, ISearchResponse<Dictionary<string, object>> response)
        {
            var result = new SourceTable();

            var (includes, excludes) = GetIncludesAndExcludes(request);
            // The mapping-and-fields path is used only when the source filter exists and lists
            // neither includes nor excludes. A request with no source filter gets empty lists from
            // GetIncludesAndExcludes and so takes the includes/excludes path.
            if (includes != null && !includes.Any() && excludes != null && !excludes.Any())
            {
                result.Columns = GetColumnsFromMappingAndFields(request, false);
            }
            else
            {
                result.Columns = GetColumnsFromMappingAndIncludesAndExcludes(request, false);
            }
            // An empty response has columns but no rows.
            result.Rows = Enumerable.Empty<object[]>();
            return result;
        }

        private IEnumerable<(string, Type)> GetColumnsFromMapping(ISearchRequest request, bool ignoreIfTableNameIsEmpty)
        {
            var tableName = GetTableName(request);
            // With ignoreIfTableNameIsEmpty false, an empty table name is still sent to
            // GetMapping, which then asks about all indices rather than none.
            if (ignoreIfTableNameIsEmpty && string.IsNullOrEmpty(tableName))
            {
                return Enumerable.Empty<(string, Type)>();
            }

            GetMappingResponse mappingInfoResponse = _esClient.Indices.GetMapping(new GetMappingRequest(tableName));
            if (!mappingInfoResponse.IsValid)
            {
                // A failed mapping call becomes a GcException carrying the server error text, so
                // the caller never sees a partial column list.
                throw new GcException(GcErrorCode.EsGetMappingError).AddInfo("ServerError", mappingInfoResponse.ServerError.ToString());
            }

            // Only the first index in the mapping response supplies columns. If the name matches
            // several indices, the others' properties are ignored. Only top-level properties
            // become columns.
            return from value in mappingInfoResponse.Indices.Values.FirstOrDefault().Mappings.Properties.Values
                   select (value.Name.ToString(), FieldTypeMapping.GetType(value.Type));
        }

        private IEnumerable<(string, Type)> GetColumnsFromMappingAndFields(ISearchRequest request, bool ignoreIfTableNameIsEmpty)
        {
            var fields = GetFields(request);
            return GetColumns(request, ignoreIfTableNameIsEmpty, fields, new List<string>());
        }

        private IEnumerable<(string, Type)> GetColumnsFromMappingAndIncludesAndExcludes(ISearchRequest request, bool ignoreIfTableNameIsEmpty)
        {
            var (includes, excludes) = GetIncludesAndExcludes(request);
            return GetColumns(request, ignoreIfTableNameIsEmpty, includes, excludes);
        }

        private IEnumerable<(string, Type)> GetColumns(ISearchRequest request, bool ignoreIfTableNameIsEmpty, List<string> includes, List<string> excludes)
        {
            var originalColumns = GetColumnsFromMapping(request, ignoreIfTableNameIsEmpty);
            IEnumerable<(string, Type)> resultColumns = Enumerable.Empty<(string, Type)>();

            if (includes.Count == 0)
            {
                // No Includes, all properties in the original columns
                resultColumns = originalColumns;
            }
            else
            {
                // Include columns that are not defined in mapping properties are rejected
                var undefinedIncludeColumns = includes.Where(includeColumnName => !originalColumns.Any(x => x.Item1.Equals(includeColumnName)));

                if (undefinedIncludeColumns.Any())
                {
                    throw new GcException(GcErrorCode.EsUndefinedIncludeFields).AddInfo("FieldNames", string.Join(" , ", undefinedIncludeColumns));
                }

                // FirstOrDefault cannot miss here, because undefined includes have already been
                // rejected above. Distinct removes an include listed twice, so one column comes
                // out per name. Columns follow the include order, not the mapping order.
                resultColumns = includes.Select(x => originalColumns.FirstOrDefault(y => y.Item1.Equals(x))).Distinct();
            }

            if (excludes.Count != 0)
            {
                // Excludes are applied after includes, so a name in both lists is dropped. The
                // match is exact, so a name not in the result has no effect.
                return resultColumns.Where(x => !excludes.Contains(x.Item1));
            }
            return resultColumns;
        }

        private string GetTableName(ISearchRequest request)
        {
            // The table name is found only when the query's top-level term is on "_index", or when
            // the first "must" clause of a bool query is a match on "_index". Any other query
            // shape leaves it empty.
            var tableName = string.Empty;
            string indexField = "_index";
            IQueryContainer query = request.Query;
            if (query is { })
            {
                if (query.Term is { })
                {
                    if (indexField.Equals(query.Term.Field.Name))
                    {
                        tableName = query.Term.Value.ToString();
                    }
                }
                else
                {
                    IQueryContainer indexMatchNode = query.Bool?.Must?.FirstOrDefault();
                    if (indexField.Equals(indexMatchNode?.Match?.Field.Name))
                    {
                        tableName = indexMatchNode.Match.Query;
                    }
                }
            }
            return tableName;
        }

        private (List<string> includes, List<string> exclude) GetIncludesAndExcludes(ISearchRequest request)
        {
            var ret = GetSourceFilter(request);
            return (ret?.Includes?.Select(x => x.Name).ToList() ?? new List<string>(), ret?.Excludes?.Select(x => x.Name).ToList() ?? new List<string>());
        }

        private List<string> GetFields(ISearchRequest request)
        {
            // A missing request or field list gives an empty list, which GetColumns treats as "all
            // mapped properties".
            return request?.Fields?.Select(x => x.Name).ToList() ?? new List<string>();
        }

        private ISourceFilter GetSourceFilter(ISearchRequest request)
        {
            // A source given as a bare flag (true/false) counts as a filter with no includes or
            // excludes.
            return request.Source?.Match(b => new SourceFilter(), filter => filter);
        }
    }
}
