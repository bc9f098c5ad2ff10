/*
 * Abstract base for calculated-value extensions that turns an ICalcValue into query tables. The
 * constructor caches the value's calculation type, its divide-by type and a flag set when both the
 * value and its options use custom aggregation, and later branches read that cache.
 * BuildCalcValueWorkflow first runs BuildValue, which builds an attribute table, appends the value
 * column, wraps it in a query context, attaches calc filter tables when the state calls for them,
 * and returns a CalculatedTable of dimension columns plus aggregate columns. A subclass then
 * builds the final table from it through BuildCalcValue, and supplies the divide-by columns, state
 * and Over expressions.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using ExprItem = GrapeCity.Enterprise.Analysis.Modeling.Query.Common.ExpressionItem;
using ExprType = GrapeCity.Enterprise.Analysis.Modeling.Query.Common.ExpressionType;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues
{
    //所有计算值对象的父类
    abstract class CalcValueExtBase
    {
        //用于缓存_calcValue的类型
        (CalculationTypeEnum type, DivideTypeEnum divideType, bool valueType) _calcValueInfo;
        /// <summary>
        /// Built in the constructor from the model context, builder, extension info and logger;
        /// every table, column and expression below is created through it.
        /// </summary>
        protected CommonHelper Helper { get; set; }
        //传入的PivotModel对象
        protected PivotModel PivotModel { get; set; }
        /// <summary>
        /// Passed to each attribute table build and to the filter converter, so the global filter
        /// applies to every intermediate table.
        /// </summary>
        protected FilterTree GlobalFilter { get; set; }
        //当前计算值的状态
        public CalcValueStateEnum CalcValueState { get; set; }
        //当前计算值所属的Column
        public (PivotElementTypeEnum, QueryColumn) OutputColumn { get; set; }
        /// <summary>
        /// Created with the same inputs as the constructor; SetFilterTable reads its
        /// FilterTableList.
        /// </summary>
        protected CalcFiltersConverter CalcFilterConverter { get; set; }
        /// <summary>
        /// 日志记录器
        /// </summary>
        protected ILoggerFactory LoggerFactory { get; }
        /// <summary>
        /// 日志记录器
        /// </summary>
        protected ILogger Logger { get; }
        /// <summary>
        /// 保存对应的_calcValue对象
        /// </summary>
        ICalcValue _calcValue;
        /// <summary>
        /// True only for the GroupAfter, PartitionAfter and After states; for any other state
        /// SetFilterTable adds no filter tables.
        /// </summary>
        protected bool NeedFilter => (CalcValueState == CalcValueStateEnum.GroupAfter || CalcValueState == CalcValueStateEnum.PartitionAfter) || CalcValueState == CalcValueStateEnum.After;

        public CalcValueExtBase(IModelContext modelContext, PivotModel pivotModel, FilterTree globalFilter, ICalcValue calcValue, BuilderBase builder, ExtensionInfo extensionInfo, ILoggerFactory loggerFactory)
        {
            this.LoggerFactory = loggerFactory;
            // The category is the runtime subclass type, and a missing factory falls back to
            // NullLogger, so Logger is never null.
            this.Logger = loggerFactory?.CreateLogger(this.GetType()) ?? NullLogger.Instance;
            this.PivotModel = pivotModel;
            this.GlobalFilter = globalFilter;
            this._calcValue = calcValue;
            // Depends on Logger being set above, because the helper takes this.Logger.
            this.Helper = new(new() { ModelContext = modelContext, Builder = builder, ExtensionInfo = extensionInfo, Logger = this.Logger });
            CalcFilterConverter = new(modelContext, pivotModel, globalFilter, builder, extensionInfo, loggerFactory);
            //按照CalculationType的类型进行对对象初始化。
            switch (_calcValue.Type)
            {
                // The flag is true only when the value's aggregation and the accumulation type are
                // both Custom; BuildValue then emits a Sum and a Count column instead of one
                // aggregate.
                case CalculationTypeEnum.Accumulation:
                    _calcValueInfo = (
                        CalculationTypeEnum.Accumulation,
                        (_calcValue as AccumulationValue).DivideBy.Type,
                        _calcValue.Value.AggregationType == ComputationalMethodEnum.Custom && (_calcValue as AccumulationValue).Options.AccumulationType == AccumulationTypeEnum.Custom);
                    break;
                // Same rule as Accumulation, but checked against the options' aggregation type.
                case CalculationTypeEnum.Aggregation:
                    _calcValueInfo = (
                        CalculationTypeEnum.Aggregation,
                        (_calcValue as AggregationValue).DivideBy.Type,
                        _calcValue.Value.AggregationType == ComputationalMethodEnum.Custom && (_calcValue as AggregationValue).Options.AggregationType == ComputationalMethodEnum.Custom);
                    break;
                // Percent, Rank and Identity keep their divide-by type but never set the custom
                // flag.
                case CalculationTypeEnum.Percent:
                    _calcValueInfo = (CalculationTypeEnum.Percent, (_calcValue as PercentValue).DivideBy.Type, false);
                    break;
                case CalculationTypeEnum.Rank:
                    _calcValueInfo = (CalculationTypeEnum.Rank, (_calcValue as RankValue).DivideBy.Type, false);
                    break;
                // Window carries no divide-by, so it is stored as None and its attribute tables
                // are always built from the CalcValue elements.
                case CalculationTypeEnum.Window:
                    _calcValueInfo = (CalculationTypeEnum.Window, DivideTypeEnum.None, false);
                    break;
                case CalculationTypeEnum.Identity:
                    _calcValueInfo = (CalculationTypeEnum.Identity, (_calcValue as IdentityValue).DivideBy.Type, false);
                    break;
                // Any other type throws here, so no instance exists without a cached type.
                default:
                    throw Exceptions.CalcValueTypeNotSupported();
            }
        }

        /// <summary>
        /// 构建计算值对象，返回计算值对象的主表
        /// </summary>
        /// <param name="calculatedTable">用于构建计算值对象的计算值对象的主表</param>
        /// <returns></returns>
        protected abstract QueryTable BuildCalcValue(QueryTable calculatedTable);
        /// <summary>
        /// The intermediate table from BuildValue must exist first, because the subclass builds its
        /// final query on top of it.
        /// </summary>
        public virtual QueryTable BuildCalcValueWorkflow() => BuildCalcValue(BuildValue());

        /// <summary>
        /// 使用聚合、窗口的方式计算对象
        /// </summary>
        /// <returns></returns>
        protected virtual QueryTable BuildValue()
        {
            //首先构建计算值的Value查询对象
            var attributeQueryTable =
                this._calcValueInfo.type == CalculationTypeEnum.Window ?
                    this.Helper.BuildAttributeQueryTable(this.PivotModel, this.GlobalFilter, PivotElementTypeEnum.CalcValue)
                    : (this._calcValueInfo.divideType == DivideTypeEnum.Group) ?
                        this.Helper.BuildAttributeQueryTable(this.PivotModel, this.GlobalFilter, this.GetDivideByColumns())
                        : this.Helper.BuildAttributeQueryTable(this.PivotModel, this.GlobalFilter, PivotElementTypeEnum.CalcValue)
                    ;
            // The table above groups by the divide-by columns only when the type is not Window and
            // the division is Group; otherwise it uses the CalcValue elements.
            attributeQueryTable.Distinct = this.Helper.NeedDistinct(PivotElementTypeEnum.ValueForCalcValue);
            //构建计算值的属性或者Value字段，应该只会构建出一个字段，因为计算值只有Value
            QueryColumn valueColumn = this.Helper.CreateQueryColumn(this._calcValue.Value.Column);
            // The value column must be the last column added, because BuildCalculatedTableForValue
            // reads it back with QueryColumns.Last() on the base table.
            attributeQueryTable.AddColumn(valueColumn);
            var queryContext = this.Helper.BuildQueryContext(attributeQueryTable, 1, false);
            //设置每个计算值对象内，用于过滤的Filter过滤器。
            SetFilterTable(queryContext);
            // Filter tables are attached before the calculated table is built, because the
            // calculated columns are created against this same context.
            return BuildCalculatedTableForValue(queryContext);
            //用于构建计算值的聚合、窗口的中间过程，产生的表应该只有聚合计算后，聚合到分组上的字段，以及Value字段
            //对于不同类型，在本方法中生成QueryTable对象，该对象将用于构建不同类型的计算值的Query语句。
            CalculatedTable BuildCalculatedTableForValue(QueryContext queryContext)
            {
                // Identity passes the constructor but is not listed here, so it reaches the
                // default case and throws unless a subclass overrides BuildValue.
                switch (this._calcValueInfo.type)
                {
                    // Builds a CTE named from the context, with the partition dimension columns
                    // followed by the aggregated value column or columns.
                    case CalculationTypeEnum.Accumulation:
                    case CalculationTypeEnum.Aggregation:
                        //构建对象Value的CalcultedTable，需要进行聚合计算，聚合的列是分区的列
                        var calculatedColumnTable = new CalculatedTable(this.Helper.GetCTEName(queryContext));
                        //分区的列
                        calculatedColumnTable.AddColumns(GetDimensionColumns());
                        //聚合计算的列
                        var baseTableColumn = queryContext.BaseTable.QueryColumns.Last();
                        //创造一个聚合的QueryColumn
                        if (_calcValueInfo.valueType)
                        {
                            // With the custom flag set, the mapped function name is replaced by
                            // the given name, so for value column c this adds Sum(c) and then
                            // Count(c), each under a random column name.
                            CalculatedColumn sumColumn = new(BuildValueForCalcValueExp(baseTableColumn, "Sum"), queryContext, this.Helper.GetRandomColumnName());
                            CalculatedColumn countColumn = new(BuildValueForCalcValueExp(baseTableColumn, "Count"), queryContext, this.Helper.GetRandomColumnName());
                            calculatedColumnTable.AddColumn(sumColumn);
                            calculatedColumnTable.AddColumn(countColumn);
                        }
                        else
                        {
                            // Without the flag, the function comes from the TypeMapping entry for
                            // the value's aggregation type.
                            CalculatedColumn calcColumn = new(BuildValueForCalcValueExp(baseTableColumn), queryContext, this.Helper.GetRandomColumnName());
                            calculatedColumnTable.AddColumn(calcColumn);
                        }
                        return calculatedColumnTable;
                    case CalculationTypeEnum.Percent:
                    case CalculationTypeEnum.Rank:
                    // Percent, Rank and Window get the same shape as the single-column branch:
                    // dimension columns plus one aggregated value column.
                    case CalculationTypeEnum.Window:
                        var identityCalculatedColumnTable = new CalculatedTable(this.Helper.GetCTEName(queryContext));
                        identityCalculatedColumnTable.AddColumns(GetDimensionColumns());
                        //聚合计算的列
                        var baseTablePivotElementAndColumn = queryContext.BaseTable.QueryColumns.Last();
                        //创造一个聚合的QueryColumn
                        CalculatedColumn attributeColumn = new(BuildValueForCalcValueExp(baseTablePivotElementAndColumn), queryContext, this.Helper.GetRandomColumnName());
                        identityCalculatedColumnTable.AddColumn(attributeColumn);
                        return identityCalculatedColumnTable;
                    default:
                        throw Exceptions.CalcValueTypeNotSupported();
                }
            }
        }

        /// <summary>
        /// 分区上面的Dim列
        /// </summary>
        protected IEnumerable<QueryColumn> GetDimensionColumns()
        {
            // Repeats the table choice made in BuildValue but adds no value column, so only the
            // grouping columns come back; each call builds a new table.
            var attributeQueryTable =
                this._calcValueInfo.type == CalculationTypeEnum.Window ?
                    this.Helper.BuildAttributeQueryTable(this.PivotModel, this.GlobalFilter, PivotElementTypeEnum.CalcValue)
                    :
                    (this._calcValueInfo.divideType == DivideTypeEnum.Group) ?
                        this.Helper.BuildAttributeQueryTable(this.PivotModel, this.GlobalFilter, this.GetDivideByColumns())
                        : this.Helper.BuildAttributeQueryTable(this.PivotModel, this.GlobalFilter, PivotElementTypeEnum.CalcValue)
                    ;
            attributeQueryTable.Distinct = true;
            // The Select is lazy, so attribute columns are created when the caller enumerates the
            // result.
            return attributeQueryTable.QueryColumns.Select(c => this.Helper.CreateAttributeColumn(c));
        }

        /// <summary>
        /// 设置每个计算值对象内，用于过滤的Filter过滤器。
        /// </summary>
        /// <param name="queryContext">用于计算值对象内的主要queryContext</param>
        protected void SetFilterTable(QueryContext queryContext)
        {
            if (NeedFilter)
            {
                // Only the second item of each filter tuple is added, and nothing is added when
                // the list is empty.
                if (CalcFilterConverter.FilterTableList.Count() > 0)
                    queryContext.AddFilterTables(CalcFilterConverter.FilterTableList.Select(x => x.Item2));
            }
        }

        /// <summary>
        /// 构建相应计算值的类型计算表达式
        /// </summary>
        protected abstract ExprItem BuildCalcValueExp(List<QueryColumn> calcColumns, QueryContext queryContext);

        /// <summary>
        /// 构建被计算值类型Over函数计算时传入的Value列的计算表达式,None计算值类型是正常的参数传递，需要传递聚合的列。
        /// </summary>
        /// <returns></returns>
        protected virtual ExprItem BuildValueForCalcValueExp(QueryColumn calcColumn = null, string type = null)
        {
            // The function name comes from CommonHelper.TypeMapping keyed by the aggregation
            // type's enum name; the type argument, when given, overrides that name.
            var computationalValue = this._calcValue.Value;
            // A null calcColumn makes the function fall back to the value's own model column.
            var columnExp = calcColumn == null ? null : this.Helper.CreateColumnExp(calcColumn, true);
            if (CommonHelper.TypeMapping.TryGetValue(computationalValue.AggregationType.ToString(), out var result))
                return new(type ?? result, ExprType.Function, new ExprItem[] { columnExp ?? this.Helper.CreateColumnExp(computationalValue.Column, true) });
            // Returned when the aggregation type has no entry in TypeMapping.
            return null;
        }

        /// <summary>
        /// 构建相应计算值的类型计算表达式
        /// </summary>
        protected abstract ExprItem CreateCalcValueOverExp(QueryColumn calcColumn, QueryContext queryContext, string specialType = null);

        /// <summary>
        /// 获取相应的类型名称。如Percent会返回“Percent”
        /// </summary>
        protected abstract string GetCalcValueFuncType();

        /// <summary>
        /// 根据相应的计算值获取相应的DivideBy的Column信息
        /// </summary>
        protected abstract Column[] GetDivideByColumns();

        /// <summary>
        /// 根据自己的属性，获取计算值状态。
        /// </summary>
        /// <returns></returns>
        protected abstract CalcValueStateEnum GetCalcValueState();

        /// <summary>
        /// 根据后续计算
        /// </summary>
        /// <param name="after"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        protected virtual CalcValueStateEnum GetCalcValueState(bool after, DivideTypeEnum type)
        {
            // Traced: after true with Group gives 3, after true otherwise gives 1, after false
            // with Group gives 2, and after false otherwise gives 0, each cast to
            // CalcValueStateEnum.
            return (CalcValueStateEnum)(after ? (type == DivideTypeEnum.Group ? 3 : 1) : (type == DivideTypeEnum.Group ? 2 : 0));
        }
        /// <summary>
        /// 构建计算值Over函数的partitionBy参数，具体的结构参照Query语言结构树，一个partitionBy下包含多个字段的表达式
        /// </summary>
        /// <returns>包含partitionBy信息的列表，每个列表中包含多个拼接好的SQL</returns>
        protected abstract List<ExprItem> GetOverFuncExpList(ExprItem calcValueFuncExp, List<ExprItem> partitionByExpList, List<ExprItem> orderByExpList, params ExprItem[] otherExpList);

        /// <summary>
        /// Maps each divide-by column to the base table column of the same name, for use as
        /// partitionBy expressions.
        /// </summary>
        protected virtual List<ExprItem> CreatePartitionByExpList(QueryContext queryContext)
        {
            var parExpList = new List<ExprItem>();
            var dividebys = this.GetDivideByColumns();
            // A null divide-by array yields an empty list instead of throwing.
            if (dividebys == null)
                return new();
            foreach (var column in dividebys)
            {
                // A base column matches when its name equals the divide-by column's table, column
                // and subtype name, or the dict name derived from it when that is not null; only
                // the first match is used.
                var colExp = queryContext.BaseTable.QueryColumns.Where(
                    col => this.Helper.GetTableNameAndColumnNameAndSubType(column).Equals(col.Name) ||
                            (this.Helper.GetDictName(this.Helper.GetTableNameAndColumnNameAndSubType(column)) is not null &&
                                    this.Helper.GetDictName(this.Helper.GetTableNameAndColumnNameAndSubType(column)).Equals(col.Name))
                    ).Select(col => this.Helper.CreateColumnExp(col, true)).FirstOrDefault();
                // Divide-by columns with no matching base column are dropped, so with two
                // divide-by columns and one match the list holds one expression.
                if (colExp is not null)
                    parExpList.Add(colExp);
            }
            return parExpList;
        }
    }
}
