/*
 * Turns each calculated filter of the pivot model into a filter table, and records the table and
 * filter expression that later conversion starts from. Build walks PivotModel.CalcFilters in order
 * and hands each Rank or Identity filter to its own worker. It stores the worker's calculation
 * state, collapsed to plain Partition or Group, together with the filter table the worker builds,
 * in FilterTableList. The worker's filter table element is then written into the inherited
 * OriginalTable and FilterExp, which ConverterBase.BuildCalcFilter reads after calling Build.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcFilters;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters
{
    // 封装计算筛选的转换逻辑，同时 Calcfilter 有复数条，需要分开处理
    internal class CalcFiltersConverter : ConverterBase
    {
        /// <summary>
        /// A separate reference to the builder is kept because the base class holds its copy in a
        /// private field that derived classes cannot reach; it is passed to every worker.
        /// </summary>
        private BuilderBase _builder;
        public CalcFiltersConverter(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, BuilderBase builder, ExtensionInfo extentionInfo, ILoggerFactory loggerFactory) :
            base(modelContext, pivotModel, globalFilter, builder, extentionInfo, loggerFactory)
        {
            _builder = builder;
        }

        public override void Build()
        {
            // 计算筛选并不是必须的， 当为空的时候直接返回
            if (PivotModel.CalcFilters == null || PivotModel.CalcFilters.Length == 0)
            {
                // Returning here leaves OriginalTable, FilterExp and FilterTableList at their
                // defaults, so callers see null for the table and expression.
                Logger.LogDebug("CalcFilters is null, return.");
                return;
            }

            Logger.LogDebug("Start CalcFilters converter.");

            // Filters are processed in array order. FilterTableList gains one entry per filter,
            // but each iteration overwrites OriginalTable and FilterExp, so after the loop they
            // come from the last filter.
            foreach (var item in PivotModel.CalcFilters)
            {
                switch (item.Type)
                {
                    case CalculationTypeEnum.Rank:
                        {
                            Logger.LogDebug("goto CalcFilters converter: Rank case.");
                            var worker = new RankValueFilterExt(ModelContext, PivotModel, GlobalFilter, item as RankValueFilter, _builder, ExtensionInfo, LoggerFactory);
                            // The state stored with the filter table comes from the worker's rank
                            // value, normalised so that later merging only sees Partition or Group
                            // rather than the before and after variants.
                            FilterTableList.Add((ModifyCalcValueStateOfCalcFilter(worker.RankValueExt.CalcValueState), worker.BuildCalcFilter()));
                            (OriginalTable, FilterExp) = worker.GetFilterTableElement();
                            break;
                        }
                    case CalculationTypeEnum.Identity:
                        {
                            Logger.LogDebug("goto CalcFilters converter: Identity case.");
                            var worker = new IdentityValueFilterExt(ModelContext, PivotModel, GlobalFilter, item as IdentityValueFilter, _builder, ExtensionInfo, LoggerFactory);
                            // The identity case follows the same steps as the rank case, taking
                            // the state from the worker's identity value.
                            FilterTableList.Add((ModifyCalcValueStateOfCalcFilter(worker.IdentityValueExt.CalcValueState), worker.BuildCalcFilter()));
                            (OriginalTable, FilterExp) = worker.GetFilterTableElement();
                            break;
                        }
                    default:
                        {
                            // Any other calculation type stops the whole conversion with an
                            // exception; filters handled earlier in the loop stay in
                            // FilterTableList.
                            throw Exceptions.CalcFilterTypeNotSupported();
                        }
                }
            }
        }

        /// <summary>
        /// 调整筛选的状态(调整计算值是否分区、分组)
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private CalcValueStateEnum ModifyCalcValueStateOfCalcFilter(CalcValueStateEnum state)
        {
            // Collapses the before and after variants into their base state, so PartitionAfter
            // becomes Partition and GroupBefore becomes Group. Any other state is returned
            // unchanged.
            switch (state)
            {
                case CalcValueStateEnum.PartitionBefore:
                case CalcValueStateEnum.PartitionAfter:
                case CalcValueStateEnum.Partition:
                    return CalcValueStateEnum.Partition;
                case CalcValueStateEnum.GroupBefore:
                case CalcValueStateEnum.GroupAfter:
                case CalcValueStateEnum.Group:
                    return CalcValueStateEnum.Group;
                default:
                    return state;
            }
        }
    }
}
