/*
 * Computes a date-offset calculated value, where each pivot row is paired with the same measure
 * read at a date shifted by the negated offset, and the two are combined by the configured method.
 * The constructor fixes the calc state from the options and, when filtering is needed, builds the
 * filter converter. BuildCalcValue first builds a side table whose date dimension is replaced by a
 * DateAdd expression and aggregates the value over it. It then left-joins that table to the
 * incoming calculated table, derives the result column and publishes it through OutputColumn. The
 * remaining base hooks throw NotImplementedException.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Ext.CalcValues
{
    #region DateOffSet
    internal class DateOffsetValueExt : CalcValueExtBase
    {
        /// <summary>
        /// Calc value definition; its Options supply the offset, the shifted date column (Subdate),
        /// the calculation Method and the AfterCalcFilter flag.
        /// </summary>
        private DateOffsetValue _calcValue;

        public DateOffsetValueExt(
            IModelContext modelContext,
            PivotModel pivotModel,
            FilterTree globalFilter,
            DateOffsetValue calcValue,
            BuilderBase builder,
            ExtensionInfo extensionInfo,
            ILoggerFactory loggerFactory)
            : base(modelContext, pivotModel, globalFilter, calcValue, builder, extensionInfo, loggerFactory)
        {
            _calcValue = calcValue;
            CalcValueState = GetCalcValueState();
            if (NeedFilter)
            {
                CalcFilterConverter.Build();
            }
        }

        protected override CalcValueStateEnum GetCalcValueState()
        {
            // AfterCalcFilter true selects DateOffsetCalcOverFilter; false selects
            // DateOffsetCalcOverValue.
            return _calcValue.Options.AfterCalcFilter ? CalcValueStateEnum.DateOffsetCalcOverFilter : CalcValueStateEnum.DateOffsetCalcOverValue;
        }

        /// <summary>
        /// Not supported by this calculation; it throws NotImplementedException naming this type
        /// and method.
        /// </summary>
        protected override string GetCalcValueFuncType()
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        protected override Column[] GetDivideByColumns()
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        private DateCalculationTypeEnum GetDateCalculationType()
        {
            return _calcValue.Options.Method;
        }

        /// <summary>
        /// Builds DateAdd(subColumnType, -Offset, column). For example, Offset 1 on a Month
        /// sub-column gives DateAdd("Month", -1, col), wrapped as Month(DateAdd(...)) when an
        /// extract function is requested. With needExtractFunc false the bare DateAdd is returned,
        /// whatever extractFuncStr is.
        /// </summary>
        private ExpressionItem GetDateoffsetExp(bool needExtractFunc, string extractFuncStr = null)
        {
            var columnExp = new List<ExpressionItem>
                {
                    Helper.CreateConstantExp(_calcValue.Options.Subdate.SubColumnType.ToString()),
                    Helper.CreateConstantExp(_calcValue.Options.Offset * -1),
                    Helper.CreateColumnExp(Helper.GetTableNameAndColumnName(_calcValue.Options.Subdate))
                }.ToArray();
            var dateAddExp = Helper.CreateFuncExp("DateAdd", columnExp);

            ExpressionItem resultExp = null;
            // When no extract name is given, the Subdate's own sub-column type is used; a Week
            // extraction also receives a first-day-of-week constant as its second argument.
            if ((extractFuncStr ?? _calcValue.Options.Subdate.SubColumnType.ToString()).Equals("Week"))
            {
                var firstDayExp = Helper.CreateConstantExp(Helper.GetFirstDayNumberOfWeek(_calcValue.Options.Subdate.SubColumnType));
                resultExp = new ExpressionItem(extractFuncStr ?? _calcValue.Options.Subdate.SubColumnType.ToString(), ExpressionType.Func, new[] { dateAddExp, firstDayExp });
            }
            else
            {
                // The case-insensitive name "NONE" means no extraction, so the shifted date is
                // used as is.
                if (!string.IsNullOrEmpty(extractFuncStr) && "NONE".Equals(extractFuncStr.ToUpper()))
                    resultExp = dateAddExp;
                else
                    resultExp = new ExpressionItem(extractFuncStr ?? _calcValue.Options.Subdate.SubColumnType.ToString(), ExpressionType.Func, new[] { dateAddExp });
            }
            return needExtractFunc
                ? resultExp
                : dateAddExp;
        }

        private IEnumerable<QueryColumn> GetDateoffsetDimensionColumns()
        {
            var table = new AttributeQueryTable(Helper.GetFirstTableName(PivotModel, PivotElementTypeEnum.CalcValue));

            var dateoffsetColumn = _calcValue.Options.Subdate;
            // Dimensions are matched to the offset column on TableName and ColumnId only;
            // non-matching dimensions are added unchanged, and a null Dimensions array yields no
            // columns.
            table.AddColumns(
                (PivotModel.Dimensions ?? new Dimension[0]).Select(x => x.Column)
                .Where(column => NotEqual(column, dateoffsetColumn)).Select(column => Helper.CreateQueryColumn(column)));

            // Each matching dimension is replaced by the shifted-date expression, extracted with
            // that dimension's own sub-column type. It keeps the original query column name, so
            // the side table's columns line up with the main table's dimension columns.
            var attributes = (PivotModel.Dimensions ?? new Dimension[0]).Select(x => x.Column)
                .Where(column => !NotEqual(column, dateoffsetColumn)).Select(column => Helper.CreateAttributeColumn(GetDateoffsetExp(true, column.SubColumnType.ToString()), Helper.CreateQueryColumn(column).Name));
            table.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.Dimension);
            table.AddColumns(attributes);
            return table.QueryColumns;
        }

        protected override QueryTable BuildCalcValue(QueryTable calculatedTable)
        {
            var mainTable = calculatedTable;
            var leftTable = BuildDateoffsetValueTable();
            return BuildDateoffsetCalcValue(mainTable, leftTable);
        }

        private CalculatedTable BuildDateoffsetValueTable()
        {
            // Side table holding the value computed at the shifted dates, grouped by the dimension
            // columns.
            var table = new AttributeQueryTable(Helper.GetFirstTableName(PivotModel, PivotElementTypeEnum.CalcValue));
            table.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.ValueForCalcValue);
            table.AddColumns(GetDateoffsetDimensionColumns());
            // The unextracted DateAdd expression is passed to the where-clause builder together
            // with the pivot filters and the global filter.
            var filterExp = GetDateoffsetExp(false);
            Helper.BuildTableWhereClause(PivotModel.Filters, GlobalFilter, table, filterExp);

            var rowColumn = Helper.CreateQueryColumn(_calcValue.Value.Column);
            table.AddColumn(rowColumn);
            // Each call to GetDateoffsetDimensionColumns builds a fresh column set, so the query
            // context and the output table each get their own instances.
            var tableQueryContext = Helper.BuildQueryContext(table, GetDateoffsetDimensionColumns().Select(c => Helper.CreateAttributeColumn(c)));
            SetFilterTable(tableQueryContext);

            var outputValueTable = new CalculatedTable(Helper.GetCTEName(tableQueryContext));
            outputValueTable.AddColumns(GetDateoffsetDimensionColumns().Select(c => Helper.CreateAttributeColumn(c)));
            var outputColumn = new CalculatedColumn(BuildValueForCalcValueExp(rowColumn, null), tableQueryContext, Helper.GetRandomColumnName());
            // The value column is added last; BuildDateoffsetCalcValue reads the last column of
            // this table as the previous value.
            outputValueTable.AddColumn(outputColumn);
            return outputValueTable;
        }

        private bool NotEqual(Column col1, Column col2)
        {
            // Sub-column type is ignored, so two date parts of the same column count as equal.
            return !(col1.TableName == col2.TableName && col1.ColumnId == col2.ColumnId);
        }

        private CalculatedTable BuildDateoffsetCalcValue(QueryTable mainTable, QueryTable leftTable)
        {
            var mainTableQueryColumnList = mainTable.QueryColumns.ToList();
            var leftTableQueryColumnList = leftTable.QueryColumns.ToList();
            var joinTable = new JoinTable(mainTable, leftTable, JoinType.Left);
            // The last column of each table is taken as its value: the main table gives the
            // current value and the side table gives the offset value. A null entry raises
            // QueryColumnNotFound.
            var dateTransferExp = Helper.CreateColumnExp(mainTableQueryColumnList[mainTableQueryColumnList.Count() - 1] ?? throw Exceptions.QueryColumnNotFound(), true);
            var previousDateExp = Helper.CreateColumnExp(leftTableQueryColumnList[leftTableQueryColumnList.Count() - 1] ?? throw Exceptions.QueryColumnNotFound(), true);

            ExpressionItem calcValueExp;
            // With current 120 and previous 100, OriginValue yields 100, PMReat 120/100 = 1.2,
            // ValueDifferences 20, and PMDifferenceRate (120-100)/100 = 0.2. Any other method
            // throws DateCalculationTypeNotSupported.
            switch (GetDateCalculationType())
            {
                case DateCalculationTypeEnum.OriginValue:
                    {
                        calcValueExp = previousDateExp;
                        break;
                    }
                case DateCalculationTypeEnum.PMReat:
                    {
                        calcValueExp = Helper.CreateBinaryOperatorExp("/",
                            new[] { dateTransferExp, previousDateExp });
                        break;
                    }
                case DateCalculationTypeEnum.ValueDifferences:
                    {
                        calcValueExp = Helper.CreateBinaryOperatorExp("-",
                            new[] { dateTransferExp, previousDateExp });
                        break;
                    }
                case DateCalculationTypeEnum.PMDifferenceRate:
                    {
                        calcValueExp = Helper.CreateBinaryOperatorExp("/",
                            new[]
                            {
                                Helper.CreateBinaryOperatorExp("-",
                                    new[] {dateTransferExp, previousDateExp}),
                                previousDateExp
                            });
                        break;
                    }
                default:
                    {
                        throw Exceptions.DateCalculationTypeNotSupported();
                    }
            }
            var queryContext = Helper.BuildQueryContext(joinTable, 2, false);
            var calculatedTable = new CalculatedTable(Helper.GetCTEName(queryContext));
            var calcColumn = new CalculatedColumn(calcValueExp, queryContext, Helper.GetRandomColumnName());
            calculatedTable.AddColumn(calcColumn);
            // Exposes the derived column as the calc value output for later stages.
            OutputColumn = (PivotElementTypeEnum.CalcValue, calcColumn);
            return calculatedTable;
        }

        /// <summary>
        /// Like the other overrides below, this throws NotImplementedException because the
        /// calculation is built entirely by BuildCalcValue.
        /// </summary>
        protected override ExpressionItem BuildCalcValueExp(List<QueryColumn> calcColumns, QueryContext queryContext)
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        protected override ExpressionItem CreateCalcValueOverExp(QueryColumn calcColumn, QueryContext queryContext, string specialType = null)
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }

        protected override List<ExpressionItem> GetOverFuncExpList(ExpressionItem calcValueFuncExp, List<ExpressionItem> partitionByExpList, List<ExpressionItem> orderByExpList, params ExpressionItem[] otherExpList)
        {
            throw Exceptions.NotImplementedException(GetType().Name, System.Reflection.MethodInfo.GetCurrentMethod().Name);
        }
    }
    #endregion DateOffSet
}
