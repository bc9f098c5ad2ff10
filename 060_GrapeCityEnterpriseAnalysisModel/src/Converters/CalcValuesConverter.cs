/*
 * Converts every calculated value of the pivot model into its own query table and output column.
 * Build picks a worker class by the value's calculation type and lets it build a workflow table.
 * It appends that table to TableList and the worker's OutputColumn to OutputColumns, so both lists
 * follow the order of PivotModel.CalcValues. Only the accumulation worker receives
 * OrderColumnsDict, the list of ordering column pairs exposed by this converter.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcFilters;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters
{
    /// <summary>
    /// 封装计算字段的转换逻辑, 在计算字段中又有多种计算类型(Accumulation, Aggregation, Percentage, Rank， DateTimeOffset, Identity), 需要分情况处理。
    /// Calcvalue 存在多条的情况
    /// </summary>
    internal class CalcValuesConverter : ConverterBase
    {
        /// <summary>
        /// A separate reference to the builder is kept because the base class keeps its copy
        /// private; it is handed to each worker.
        /// </summary>
        private BuilderBase _builder;

        /// <summary>
        /// The same list instance is passed to every AccumulationValueExt created in Build, so any
        /// entries those workers add are visible through this property afterwards.
        /// </summary>
        public List<(Column, QueryColumn)> OrderColumnsDict { get; set; }
            = new List<(Column, QueryColumn)>();

        public CalcValuesConverter(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory) :
            base(modelContext, pivotModel, globalFilter, builder, extensionInfo, loggerFactory)
        {
            _builder = builder;
        }

        public override void Build()
        {
            // Calculated values are optional: a null or empty array leaves TableList and
            // OutputColumns untouched.
            if (PivotModel.CalcValues == null || PivotModel.CalcValues.Length == 0)
            {
                Logger.LogDebug(" CalcValue is null, return.");
                return;
            }

            Logger.LogDebug("Start CalcValue converter.");

            foreach (var item in PivotModel.CalcValues)
            {
                // 这里的处理是，为每个计算值生成了一个 workflow，放入 tablelist 列表中，同时将计算值放入输出的结果列中。
                CalcValueExtBase worker = default;
                // Each case casts the item with as to the value class that matches its Type and
                // wraps it in the matching worker, so the Type must agree with the item's runtime
                // class.
                switch (item.Type)
                {
                    case CalculationTypeEnum.Accumulation:
                        {
                            Logger.LogDebug("goto CalcValue converter: Accumulation case.");
                            worker = new AccumulationValueExt(ModelContext, PivotModel, GlobalFilter, item as AccumulationValue, _builder, OrderColumnsDict, ExtensionInfo, LoggerFactory);
                            break;
                        }
                    case CalculationTypeEnum.Aggregation:
                        {
                            Logger.LogDebug("goto CalcValue converter: Aggregation case.");
                            worker = new AggregationValueExt(ModelContext, PivotModel, GlobalFilter, item as AggregationValue, _builder, ExtensionInfo, LoggerFactory);
                            break;
                        }
                    case CalculationTypeEnum.Percentage:
                        {
                            Logger.LogDebug("goto CalcValue converter: Percentage case.");
                            worker = new PercentValueExt(ModelContext, PivotModel, GlobalFilter, item as PercentValue, _builder, ExtensionInfo, LoggerFactory);
                            break;
                        }
                    case CalculationTypeEnum.Rank:
                        {
                            Logger.LogDebug("goto CalcValue converter: Rank case.");
                            worker = new RankValueExt(ModelContext, PivotModel, GlobalFilter, item as RankValue, _builder, ExtensionInfo, LoggerFactory);
                            break;
                        }
                    case CalculationTypeEnum.DateTimeOffset:
                        {
                            Logger.LogDebug("goto CalcValue converter: DateTimeOffset case.");
                            worker = new DateOffsetValueExt(ModelContext, PivotModel, GlobalFilter, item as DateOffsetValue, _builder, ExtensionInfo, LoggerFactory);
                            break;
                        }
                    case CalculationTypeEnum.Identity:
                        {
                            Logger.LogDebug("goto CalcValue converter: Identity case.");
                            worker = new IdentityValueExt(ModelContext, PivotModel, GlobalFilter, item as IdentityValue, _builder, ExtensionInfo, LoggerFactory);
                            break;
                        }
                    default:
                        {
                            // An unknown type aborts the whole conversion; values converted before
                            // it remain in TableList and OutputColumns.
                            throw Exceptions.CalcValueTypeNotSupported();
                        }
                }

                // The table and the column are added in the same iteration. When Build starts with
                // both lists empty, entry i of TableList and entry i of OutputColumns therefore
                // belong to the same calculated value.
                TableList.Add(worker.BuildCalcValueWorkflow());
                OutputColumns.Add(worker.OutputColumn);
            }
        }
    }
}
