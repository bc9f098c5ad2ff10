/*
 * Turns each dimension of the pivot model into a query table that ranks the dimension's values for
 * ORDER BY. Build picks one of three paths per dimension from its OrderBy: no rule, sort by a
 * measure value, or the other rule types (auto or manual). Every path ends in BuildOrderTable,
 * which wraps the table in a calculated table and adds a RowNumber OVER (ORDER BY ...) column.
 * Each resulting table is added to TableList, and its first CalculatedColumn is recorded both in
 * OutputColumns, tagged Order, and in OutputColumnsDict, paired with the dimension's column.
 * Because both lists are filled in the same loop, their positions line up.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.AnalysisService.Facade;
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Converters
{
    ///「ORDER BY」部分生成
    internal class OrdersConverter : ConverterBase
    {
        /// <summary>
        /// One entry per dimension handled by Build, in dimension order. Each entry pairs the
        /// dimension's model column with the first CalculatedColumn of its ranking table, or null
        /// if there is none.
        /// </summary>
        public List<(Column column, QueryColumn queryColumn)> OutputColumnsDict { get; set; } = new List<(Column column, QueryColumn queryColumn)>();

        public OrdersConverter(
            IModelContext modelContext,
            PivotModel pivotModel,
            FilterTree globalFilter,
            BuilderBase builder,
            ExtensionInfo extentionInfo,
            ILoggerFactory loggerFactory)
            : base(modelContext, pivotModel, globalFilter, builder, extentionInfo, loggerFactory)
        {
        }

        /// <summary>
        /// 生成列的排序规则SQL
        /// </summary>
        public override void Build()
        {
            // A null or empty dimension list adds nothing to TableList or to either output list.
            if (PivotModel.Dimensions == null || !PivotModel.Dimensions.Any())
            {
                return;
            }

            Logger.LogDebug($"Start order converter");
            foreach (var item in PivotModel.Dimensions)
            {
                QueryTable table;

                // The when guard is tested before default, so only ORDER_BY_VALUE reaches the
                // value case. Every other non-null type goes to BuildSortByOtherCase, which throws
                // for anything but AUTO or MANUAL.
                switch (item.OrderBy)
                {
                    case null:
                        Logger.LogDebug($"goto order converter: no sort case.");
                        table = BuildNoSortCase(item);
                        break;

                    case var by when by.Type == OrderByTypeEnum.ORDER_BY_VALUE:
                        Logger.LogDebug($"goto order converter: sort by value case.");
                        table = BuildSortByValueCase(item);
                        break;

                    default:
                        Logger.LogDebug($"goto order converter: otherwise case.");
                        table = BuildSortByOtherCase(item);
                        break;
                }
                // The same FirstOrDefault lookup runs for both output lists, so OutputColumns and
                // OutputColumnsDict get the same column at the same index.
                TableList.Add(table);
                OutputColumns.Add((PivotElementTypeEnum.Order, table.QueryColumns.OfType<CalculatedColumn>().FirstOrDefault()));
                OutputColumnsDict.Add((item.Column, table.QueryColumns.OfType<CalculatedColumn>().FirstOrDefault()));
            }
        }

        /// <summary>
        /// 当该列没有排序规则(NoOrderBy)的时候的SQL  
        ///返回为① ORDER BY (...)
        /// </summary>
        private CalculatedTable BuildNoSortCase(Dimension dimension)
        {
            // Unlike the other paths, this table is built straight from the dimension's own table
            // and holds only the dimension column; it does not go through BuildAttributeQueryTable
            // with the pivot model and global filter.
            var attributeTable = new AttributeQueryTable(dimension.Column.TableName)
            {
                Distinct = Helper.NeedDistinct(PivotElementTypeEnum.Order)
            };
            var keyCol = Helper.CreateQueryColumn(dimension.Column);
            attributeTable.AddColumn(keyCol);//选择了的列

            // With no rule, values are always ranked ascending on the dimension column itself.
            return BuildOrderTable(attributeTable, keyCol, true);
        }

        /// <summary>
        /// BuildSortByValueCase 用的额外帮助方法 返回类型
        /// </summary>
        private IEnumerable<QueryColumn> GetDimensionColumns(Dimension dimension)
        {
            // Builds a fresh attribute table instead of reusing the caller's, so the result holds
            // only the dimension columns and not the measure column that BuildSortByValueCase adds
            // to its own copy.
            var orderTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, dimension);
            return orderTable.QueryColumns.Select(c => Helper.CreateAttributeColumn(c));
        }

        /// <summary>
        /// 当该列的排序规则是用值排序(SortByValue)的时候的SQL
        /// </summary>
        private CalculatedTable BuildSortByValueCase(Dimension dimension)
        {
            // Build sends only ORDER_BY_VALUE here, and the code relies on the object then being
            // an OrderByValue; orderBy.Value is read without a null check.
            var orderBy = dimension.OrderBy as OrderByValue;
            var orderTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, dimension);
            orderTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.OrderByValue);
            var orderMeaCol = Helper.CreateQueryColumn(orderBy.Value.Column);
            orderTable.AddColumn(orderMeaCol);//选择了的列

            // The same addition of 1 is passed later as count to BuildOrderTable, so the context
            // built there uses it too.
            var context = Helper.BuildQueryContext(orderTable, addition: 1);
            var orderTableCTE = new CalculatedTable(Helper.GetCTEName(context));
            orderTableCTE.AddColumns(GetDimensionColumns(dimension));

            CalculatedColumn c;
            // FIRST becomes a window expression, partitioned by the table's first query column and
            // ordered by the measure column; every other type uses the mapped aggregate directly.
            // In both branches, a type name missing from TypeMapping throws
            // AggregationTypeNotSupported.
            if (orderBy.Value.AggregationType == AggregationMethodEnum.FIRST)
            {
                if (CommonHelper.TypeMapping.TryGetValue(orderBy.Value.AggregationType.ToString(), out var aggregationTypeStr))
                {
                    var valueExp = Helper.CreateValueExp(orderMeaCol, aggregationTypeStr);
                    var partitonCol = orderTable.QueryColumns.ToList()[0] ?? throw Exceptions.QueryColumnNotFound();
                    var partitonExp = Helper.CreatePartitionByExp(Helper.CreateColumnExp(partitonCol, true));
                    var orderExp = Helper.CreateOrderByExp(Helper.CreateColumnExp(orderMeaCol, true));
                    c = new CalculatedColumn(Helper.CreateOverExp(valueExp, partitonExp, orderExp), context, Helper.GetRandomColumnName());
                }
                else
                {
                    throw Exceptions.AggregationTypeNotSupported();
                }
            }
            else
            {
                if (CommonHelper.TypeMapping.TryGetValue(orderBy.Value.AggregationType.ToString(), out var aggregationTypeStr))
                {
                    c = new CalculatedColumn(Helper.CreateValueExp(orderMeaCol, aggregationTypeStr), context, Helper.GetRandomColumnName());
                }
                else
                {
                    throw Exceptions.AggregationTypeNotSupported();
                }
            }
            // The outer table therefore holds the dimension columns followed by the aggregated
            // measure, and that measure becomes the ranking key.
            orderTableCTE.AddColumn(c);

            // The ranking runs ascending only for OrderEnum.ASC; any other value ranks descending.
            return BuildOrderTable(orderTableCTE, c, orderBy.Order == OrderEnum.ASC, 1);
        }

        /// <summary>
        /// 该列的排序规则是其他情况的SQL  
        ///例) ①普通的排序方法(SortByAuto)的SQL
        ///      SELECT DISTINCT Table.Column1 From .... ORDER BY 
        ///     ②手动指定排序顺序(SortByManual)的SQL
        ///      SELECT DISTINCT Table.Column1, CASE WHEN Table.Column1 = "test1" THEN 1 WHEN Table.Column1 = "test2" THEN 2 END From .... ORDER BY 
        /// </summary>
        private QueryTable BuildSortByOtherCase(Dimension dimension)
        {
            // Both AUTO and MANUAL start from the filtered attribute table for this dimension;
            // AUTO ranks by its first column.
            var attributeTable = Helper.BuildAttributeQueryTable(PivotModel, GlobalFilter, dimension);
            var keyCol = attributeTable.QueryColumns.FirstOrDefault();

            switch (dimension.OrderBy.Type)
            {
                case OrderByTypeEnum.AUTO:
                    attributeTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.OrderByAuto);
                    var orderByAuto = dimension.OrderBy as OrderByAuto;
                    return BuildOrderTable(attributeTable, keyCol, orderByAuto.Order == OrderEnum.ASC);

                // MANUAL ranks by a CASE expression that maps each listed value to its list index.
                // For example, Manual = {"b", "a"} gives CASE WHEN col = "b" THEN 0 WHEN col = "a"
                // THEN 1 END, so "b" ranks before "a". The CASE column is added to the table so
                // the ranking can refer to it.
                case OrderByTypeEnum.MANUAL:
                    attributeTable.Distinct = Helper.NeedDistinct(PivotElementTypeEnum.OrderByManual);
                    var colExp = Helper.CreateColumnExp(dimension.Column, true);
                    var orderByManual = dimension.OrderBy as OrderByManual;
                    var exp = CreateManualSwitchClause(colExp, orderByManual.Manual);
                    var column = new CalculatedColumn(exp, null, Helper.GetRandomColumnName());
                    attributeTable.AddColumn(column);

                    // This calls the ExpressionItem overload directly, so IsASC is not set here
                    // and keeps whatever CreateColumnExp gives it.
                    return BuildOrderTable(attributeTable, Helper.CreateColumnExp(column, true));

                // ORDER_BY_VALUE never reaches this switch because Build routes it elsewhere, so
                // only AUTO and MANUAL are handled.
                default:
                    throw Exceptions.OrderByTypeNotSupported();
            }
        }

        /// <summary>
        /// 根据列和排序方式生成ORDERBY的CTE
        /// </summary>
        private CalculatedTable BuildOrderTable(QueryTable table, QueryColumn column, bool isASC, int count = 0)
        {
            // Sets the direction on the column expression and then delegates; count passes through
            // as the context addition and defaults to 0.
            var exp = Helper.CreateColumnExp(column, true);
            exp.IsASC = isASC;
            return BuildOrderTable(table, exp, count);
        }

        /// <summary>
        /// 根据列和排序方式生成ORDERBY的CTE
        /// --核心
        /// </summary>
        private CalculatedTable BuildOrderTable(QueryTable table, ExpressionItem exp, int count = 0)
        {
            // The table is always made distinct before its context is built, whatever the caller
            // set earlier.
            table.Distinct = true;
            var context = Helper.BuildQueryContext(table, addition: count);
            var orderTable = new CalculatedTable(Helper.GetCTEName(context));
            // The outer table copies every inner column as an attribute column and then appends
            // the rank column, so the rank always comes last.
            orderTable.AddColumns(table.QueryColumns.Select(c => Helper.CreateAttributeColumn(c)));

            var column = new CalculatedColumn(CreateOrderOverExp(exp), context, Helper.GetRandomColumnName());
            orderTable.AddColumn(column);//nth_order列

            return orderTable;
        }

        /// <summary>
        /// 当列排序方式使用了 orderByManual情况下生成CaseSwitch语句
        /// </summary>
        private ExpressionItem CreateManualSwitchClause(ExpressionItem colExp, object[] list)
        {
            // Builds a flat list that alternates condition and result, one pair per listed value,
            // with results numbered from 0. An empty list yields a switch with no arms.
            var switchList = new List<ExpressionItem>();
            for (var i = 0; i < list.Length; i++)
            {
                var data = list[i];
                var valueExp = Helper.CreateConstantExp(data);//选择了的列的值

                var whenExp = Helper.CreateBinaryOperatorExp("=", colExp, valueExp);
                var setExp = Helper.CreateConstantExp(i);

                switchList.Add(whenExp);
                switchList.Add(setExp);
            }

            return Helper.CreateSwitchExp(switchList.ToArray());
        }

        /// <summary>
        /// 创建ORDERBY的CTE中的Selete部分
        ///例) ( SELECT "Table1"."Column1", XXXXX OVER(ORDER BY "Table1"."Column1") As "CRB433567CC534E2DC7067D61F04F0A9C"
        /// XXXXX 部分来自CreateOrderOverExp
        /// </summary>
        private ExpressionItem CreateOrderOverExp(ExpressionItem exp)
        {
            // nth_order
            var rowNum = new ExpressionItem("RowNumber", ExpressionType.Function);

            // Only an ORDER BY is passed to the window, with no PARTITION BY, so the row numbers
            // run across the whole table.
            var orderByExp = Helper.CreateOrderByExp(exp);

            // ROW_NUMBER() OVER( ORDER BY Scoring_Datasets.credit_score_band DESC )
            return Helper.CreateOverExp(rowNum, orderByExp);
        }
    }
}
