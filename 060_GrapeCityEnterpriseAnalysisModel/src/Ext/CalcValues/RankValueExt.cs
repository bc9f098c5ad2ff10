/*
 * Builds a rank calculated value as a window expression over a query table. BuildCalcValue takes
 * the last column of the query context as the value to rank. It copies the other columns as
 * attribute columns into a new CTE-backed CalculatedTable and appends one calculated column
 * holding either the rank or a percentage rank. The rank's window function is chosen from
 * TreatDuplicateAs through CommonHelper.TypeMapping. It is ordered by the value column and
 * partitioned only in the partition states. The constructor derives the calculation state from the
 * options before building the filter converter.
 */
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Collections.Generic;
using static GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper.CommonHelper;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues
{
    internal class RankValueExt : CalcValueExtBase
    {
        private RankValue _calcValue = null;
        /// <summary>
        /// Number of value columns at the end of the base table. BuildCalcValue passes it to the
        /// query context, and SkipLast uses it to leave that column out of the copied columns.
        /// </summary>
        private int valueCount = 1;

        /// <summary>
        /// 构造函数
        /// </summary>
        public RankValueExt(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, RankValue calcValue, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory)
            : base(modelContext, pivotModel, globalFilter, calcValue, builder, extensionInfo, loggerFactory)
        {
            _calcValue = calcValue;
            // Assigned after _calcValue because GetCalcValueState reads its options and divide-by
            // type.
            CalcValueState = GetCalcValueState();
            if (NeedFilter)
            {
                // The filter converter is built only when NeedFilter is true, after the state has
                // been set.
                CalcFilterConverter.Build();
            }
        }

        protected override CalcValueStateEnum GetCalcValueState()
        {
            return GetCalcValueState(_calcValue.Options.AfterCalcFilter, _calcValue.DivideBy.Type);
        }

        protected override string GetCalcValueFuncType()
        {
            return _calcValue.Options.TreatDuplicateAs.ToString();

        }

        protected override Column[] GetDivideByColumns()
        {
            return _calcValue.DivideBy.Columns;
        }

        private bool UsePercentage()
        {
            return _calcValue.Options.UsePercentage;
        }

        protected override QueryTable BuildCalcValue(QueryTable calculatedTable)
        {
            var queryContext = Helper.BuildQueryContext(calculatedTable, valueCount, false);
            // The ranked value is the last column of the base table; all earlier columns are
            // carried through unchanged.
            var calcColumn = queryContext.BaseTable.QueryColumns.TakeLast(1);
            //将计算后的列封装为CalculatedTable类
            var calculatedTableForCalcValue = BuildCalculatedTableForCalcValue(queryContext, calcColumn.ToList());

            return calculatedTableForCalcValue;

        }

        private CalculatedTable BuildCalculatedTableForCalcValue(QueryContext queryContext, List<QueryColumn> calcColumns)
        {
            var newCalculatedTable = new CalculatedTable(Helper.GetCTEName(queryContext));
            //建CTE列隐式转换的列
            newCalculatedTable.AddColumns(queryContext.BaseTable.QueryColumns.SkipLast(valueCount).Select(c => Helper.CreateAttributeColumn(c)));
            //建CTE的计算列
            var calculatedColumn = new CalculatedColumn(BuildCalcValueExp(calcColumns, queryContext), queryContext, Helper.GetRandomColumnName());
            newCalculatedTable.AddColumn(calculatedColumn);
            // Records the new column as this extension's output, tagged as a calc value.
            OutputColumn = (PivotElementTypeEnum.CalcValue, calculatedColumn);

            return newCalculatedTable;
        }

        protected override ExpressionItem BuildCalcValueExp(List<QueryColumn> calcColumns, QueryContext queryContext)
        {
            var column = calcColumns[0] ?? throw Exceptions.QueryColumnNotFound();
            // Percentage rank is (rank - 1) / (count(1) over the rank's partition - 1). For example, 5 rows where a
            // row has rank 3 give 2 / 4 = 0.5, so values run from 0 to 1.
            if (UsePercentage())
            {
                var constantExpItem1 = Helper.CreateConstantExp(1);
                var countExp = Helper.CreateCountExp(new ExpressionItem[] { constantExpItem1 });
                // The count window uses the same partition clause as the rank, so the denominator
                // is taken per group when grouped.
                var numerator = Helper.CreateOverExp(GetOverFuncExpList(countExp, CreatePartitionByExpList(queryContext), null).ToArray());
                var denominator = Helper.CreateBinaryOperatorExp("-", new ExpressionItem[] { numerator, constantExpItem1 });
                // The rank minus one is converted with Float before dividing; for example, rank 3
                // becomes 2.0.
                var floatExpItem = Helper.CreateFuncExp("Float", new ExpressionItem[] { Helper.CreateBinaryOperatorExp("-", new ExpressionItem[] { CreateCalcValueOverExp(column, queryContext), constantExpItem1 }) });
                var constantExpItem2 = Helper.CreateConstantExp(0);
                // A single-row partition gives a count of 1, so 1 - 1 = 0, and the If yields null
                // instead of dividing by zero.
                var ifConditionExp = Helper.CreateBinaryOperatorExp("=", new ExpressionItem[] { denominator, constantExpItem2 });
                var thenValueExp = Helper.CreateNullValueExp();
                var elseValueExp = Helper.CreateBinaryOperatorExp("/", new ExpressionItem[] { floatExpItem, denominator });
                return Helper.CreateIfExp(new ExpressionItem[] { ifConditionExp, thenValueExp, elseValueExp });
            }
            else
            {
                return CreateCalcValueOverExp(column, queryContext);
            }
        }

        //重写CreateCalcValueOverExp，原来的排名计算生成的代码没用使用分组。
        protected override ExpressionItem CreateCalcValueOverExp(QueryColumn calcColumn, QueryContext queryContext, string specialType = null)
        {
            // A TreatDuplicateAs name with no TypeMapping entry falls through and throws
            // AggregationTypeNotSupported.
            if (CommonHelper.TypeMapping.TryGetValue(GetCalcValueFuncType(), out string funcType))
            {
                var calcValueFuncExp = CreateCalcValueFuncExp(funcType);
                var partitionByExpList = CreatePartitionByExpList(queryContext);
                var orderByExpList = new List<ExpressionItem>();
                // Rows are ranked by the value column itself; the flag passed is true only for
                // descending order.
                orderByExpList.Add(Helper.CreateColumnExp(calcColumn, _calcValue.Options.Order == OrderEnum.Descending));
                ExpressionItem windowFrameExp = null;

                // Only DenseRank gets the Range(WindowFrame(1)) item; for every other duplicate
                // treatment the extra item stays null.
                if (GetCalcValueFuncType() == TreatDuplicateAsEnum.DenseRank.ToString())
                {
                    ExpressionItem windowFrameExp3 = new ExpressionItem("WindowFrame", GrapeCity.Enterprise.Analysis.Modeling.Query.Common.ExpressionType.Function, new ExpressionItem[] { new ExpressionItem(1, ExpressionType.Constant) });
                    windowFrameExp = new ExpressionItem("Range", GrapeCity.Enterprise.Analysis.Modeling.Query.Common.ExpressionType.Function, new ExpressionItem[] { windowFrameExp3 });
                }

                var otherExpList = new ExpressionItem[] { windowFrameExp };

                var expList = GetOverFuncExpList(calcValueFuncExp, partitionByExpList, orderByExpList, otherExpList);

                return Helper.CreateOverExp(expList.ToArray());
            }
            throw Exceptions.AggregationTypeNotSupported();
        }

        private ExpressionItem CreateCalcValueFuncExp(string functionType)
        {
            // DenseRank is built with a constant 1 argument; the other rank functions are built
            // with no arguments.
            if (GetCalcValueFuncType() == TreatDuplicateAsEnum.DenseRank.ToString())
            {
                return new ExpressionItem(functionType, ExpressionType.Function, new ExpressionItem[] { Helper.CreateConstantExp(1) });

            }
            else { return new ExpressionItem(functionType, ExpressionType.Function); }
        }

        /// <summary>
        /// Items are added in this order: the window function, then PartitionBy, then OrderBy.
        /// PartitionBy is added only in the PartitionAfter or PartitionBefore state and only with a
        /// non-empty list, so in other states the rank covers the whole table. The percentage count
        /// passes no order list, so it gets only the function and the partition.
        /// </summary>
        protected override List<ExpressionItem> GetOverFuncExpList(ExpressionItem calcValueFuncExp, List<ExpressionItem> partitionByExpList, List<ExpressionItem> orderByExpList, params ExpressionItem[] otherExpList)
        {
            List<ExpressionItem> list = new List<ExpressionItem>();
            //添加窗口函数
            list.Add(calcValueFuncExp);
            //添加PartitionBy子句
            if (CalcValueState == CalcValueStateEnum.PartitionAfter || CalcValueState == CalcValueStateEnum.PartitionBefore)
            {
                if (partitionByExpList != null && partitionByExpList.Count > 0)
                {
                    list.Add(Helper.CreatePartitionByExp(partitionByExpList.ToArray()));
                }
            }
            //添加OrderBy子句
            if (orderByExpList != null && orderByExpList.Count > 0)
            {
                list.Add(Helper.CreateOrderByExp(orderByExpList.ToArray()));
            }
            return list;
        }
    }
}
