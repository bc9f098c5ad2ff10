/*
 * Builds one query table per pivot value, aggregating that value's measure column over the pivot's
 * attribute table and global filter. The constructor calls BuildCalcFilter once, before any Build
 * call, and each value's context is passed to SetFilterTable before its output table is created.
 * FIRST values take a window path whose output is Min over the window column; other aggregation
 * types take a plain aggregate path. Each table joins TableList, and its output column joins
 * OutputColumns, tagged Value or First.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters
{
    internal class ValuesConverter : ConverterBase
    {
        /// <summary>
        /// Passed as the second argument to every BuildQueryContext call in this class.
        /// </summary>
        private readonly int valueCount = 1;

        public ValuesConverter(
            IModelContext modelContext,
            PivotModel pivotModel,
            FilterTree globalFilter,
            BuilderBase builder,
            ExtensionInfo extensionInfo,
            ILoggerFactory loggerFactory)
            : base(modelContext, pivotModel, globalFilter, builder, extensionInfo, loggerFactory)
        {
            // Runs once per converter, during construction, so it always happens before Build.
            BuildCalcFilter();
        }

        /// <summary>
        /// 生成SELECT中的聚合值(Values)部分的SQL
        /// </summary>
        public override void Build()
        {
            // A null or empty value list adds nothing to TableList or OutputColumns.
            if (PivotModel.Values == null || !PivotModel.Values.Any())
            {
                return;
            }

            Logger.LogDebug($"Start value converter");
            foreach (var value in PivotModel.Values)
            {
                // FIRST values take the window path, and continue keeps them out of the plain
                // aggregate path.
                if (value.AggregationType == AggregationMethodEnum.FIRST)
                {
                    Logger.LogDebug($"goto value converter: first value case");
                    BuildFirstValue(value);
                    continue;
                }
                Logger.LogDebug($"goto value converter: other(normal) value case");
                BuildOtherValue(value);
            }
        }

        /// <summary>
        /// Values的指标为非FIRST时
        /// </summary>
        private void BuildOtherValue(Value value)
        {
            var valueTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, PivotElementTypeEnum.Value);
            valueTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.Value);

            var meaColumn = Helper.CreateQueryColumn(value.Column);
            valueTable.AddColumn(meaColumn);// groupby中的列

            var context = Helper.BuildQueryContext(valueTable, valueCount);

            SetFilterTable(context);

            // The CTE holds only the aggregate column; the measure column added above exists so
            // the context the aggregate is evaluated in includes it.
            var valueTableCTE = new CalculatedTable(Helper.GetCTEName(context));

            var ca = new CalculatedColumn(Helper.CreateValueExp(meaColumn, value), context, Helper.GetRandomColumnName());
            valueTableCTE.AddColumn(ca);

            TableList.Add(valueTableCTE);
            OutputColumns.Add((PivotElementTypeEnum.Value, ca));
        }

        /// <summary>
        /// Values的指标为FIRST时
        /// </summary>
        private void BuildFirstValue(Value firstValue)
        {
            var valueTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, PivotElementTypeEnum.Value);
            valueTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.Value);

            valueTable.AddColumn(Helper.CreateQueryColumn(firstValue.Column));

            var context = Helper.BuildQueryContext(valueTable, valueCount);

            SetFilterTable(context);

            var valueTableCTE = new CalculatedTable(Helper.GetCTEName(context));
            var expressionItems = new List<ExpressionItem>();
            // TypeMapping is keyed by the enum name; a missing key throws
            // AggregationTypeNotSupported.
            if (CommonHelper.TypeMapping.TryGetValue(firstValue.AggregationType.ToString(), out var str))
            {
                // The measure is the last column because it was added after the attribute columns.
                // All earlier columns form the PARTITION BY list, and the window orders by the
                // measure itself. With no attribute columns the partition is left out, so the
                // window spans the whole table.
                var meaColumn = valueTable.QueryColumns.Last();
                expressionItems.Add(Helper.CreateValueExp(meaColumn, str));
                var partitionExp = valueTable.QueryColumns.SkipLast(1).Select(x => Helper.CreateColumnExp(x.QueryItem)).ToArray();
                if (partitionExp != null && partitionExp.Length != 0)
                {
                    expressionItems.Add(Helper.CreatePartitionByExp(partitionExp));
                }
                expressionItems.Add(Helper.CreateOrderByExp(Helper.CreateColumnExp(meaColumn, true)));
            }
            else
            {
                throw Exceptions.AggregationTypeNotSupported();
            }

            // Example: with attribute Region and measure Sales, this is the mapped FIRST function
            // OVER (PARTITION BY Region ORDER BY Sales).
            var c = new CalculatedColumn(Helper.CreateOverExp(expressionItems.ToArray()), context, Helper.GetRandomColumnName());
            valueTableCTE.Distinct = true;
            // SkipLast(1) drops the measure, so the CTE holds the attribute columns followed by
            // the window column.
            valueTableCTE.AddColumns(valueTable.QueryColumns.SkipLast(1).Select(x => Helper.CreateAttributeColumn(x)));
            valueTableCTE.AddColumn(c);

            var calcu_context = Helper.BuildQueryContext(valueTableCTE, valueCount);

            // The output is Min of the window column, evaluated in a second context built over the
            // CTE, not the window column itself.
            var ca = new CalculatedColumn(Helper.CreateFuncExp("Min", Helper.CreateColumnExp(c, true)), calcu_context, Helper.GetRandomColumnName());

            TableList.Add(valueTableCTE);
            OutputColumns.Add((PivotElementTypeEnum.First, ca));
        }
    }
}
