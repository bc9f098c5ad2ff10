/*
 * Builds the window-function SQL items for moving and running accumulation calculations, plus the
 * divide-by aggregation sum. A moving value that leaves out the current row comes from a left
 * query (rows before it) and a right query (rows after it), both made by CreateMovingTable. The
 * left query's FROM can carry the right SQL after UNION ALL.
 * CreateAppendExcludingMovingCalcValueTable then groups that union by dimensions and yields a
 * value only when the whole window existed. Average-of-average cases sum the sums and the counts
 * from implicit aggregation columns and record their window items in
 * _management.ImplicitWindowColumns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.AnalysisService.Facade;
namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    internal partial class ComplexSQLBuilder
    {
        /// <summary>
        /// Wraps the union of the left and right moving halves in a grouped query and registers it
        /// as a WITH clause. Grouping by every dimension merges a row's preceding-window and
        /// following-window partial results into one row, so each non-dimension column is combined
        /// across both halves. The result is NULL unless the two halves together covered Previous +
        /// Next rows.
        /// </summary>
        private void CreateAppendExcludingMovingCalcValueTable(SQLSelectQuery unionTable,AccumulationValue calcValue,bool afterFilter,SQLWithSubqueryClause with, bool isGroup=false)
        {
            SQLSelectQuery table = new SQLSelectQuery();
            // Keeps the dimension columns in the output; the next line groups by the same
            // expressions, so each group is one row's dimension key.
            SelectItemsAddRange(table, unionTable.SelectItems.Where(x => x.DimensionType.Equals(DimensionType.Dimension)).ToList());
            table.GroupByList.AddRange(unionTable.SelectItems.Where(x => x.DimensionType.Equals(DimensionType.Dimension)).Select(x => new Item() { QuotedExpr = (x as Item).QuotedExpr }).ToList());
            // Chooses the average-of-average shape by counting non-dimension items whose alias
            // lacks "CountForCheckNul". The plain moving table has a value item and a
            // "_CountForCheckNull_" count, which leaves one. The average-of-average table has sum,
            // count and "_ForCheckNull_" items, which leaves three.
            if (unionTable.SelectItems.Where(x => !x.DimensionType.Equals(DimensionType.Dimension)).Where(x => !x.Alias.Contains("CountForCheckNul")).ToList().Count>1)
            {
                // Picks items by position, so it relies on CreateExcludeAvgOnAvgMovingWindowItem
                // having added sum, count and check-null in that order after the dimensions.
                IItem sumExpr = unionTable.SelectItems.Where(x => !x.DimensionType.Equals(DimensionType.Dimension)).ToList()[0];
                IItem checkNullExpr = unionTable.SelectItems.Where(x => !x.DimensionType.Equals(DimensionType.Dimension)).ToList()[1];
                Item  countCheckNullExpr = unionTable.SelectItems.Where(x => !x.DimensionType.Equals(DimensionType.Dimension)).ToList()[2] as Item;
                // The full window without the current row holds Previous + Next rows, e.g.
                // Previous 2 and Next 1 give 3; a row near a partition edge has fewer rows and
                // yields NULL.
                int number = calcValue.Options.Previous+calcValue.Options.Next;
                CalcValueType calcValueType = calcValue.DivideBy.Type==DivideTypeEnum.Column? CalcValueType.MovingAccumulationAvgWithDivideColumn: CalcValueType.MovingAccumulationAvgWithoutDivideColumn;
                // Casting the summed values to DOUBLE keeps the division from being an integer
                // division.
                string temp = $"{"CAST"}({Quote(sumExpr.Alias)} {"AS"} {"DOUBLE"})";
                string sum = Quote(checkNullExpr.Alias) ?? "";
                // Divides the total of the sums by the total of the counts instead of averaging
                // averages. A left sum of 10 over 2 rows and a right sum of 30 over 3 rows give 40
                // / 5 = 8, not (5 + 10) / 2. The nonzero divisor check avoids division by zero.
                string quotedExpr = $"CASE WHEN SUM({countCheckNullExpr.QuotedAlias}) = {number} AND SUM({sum}) <> 0 THEN SUM({temp})/SUM({sum}) ELSE NULL END";
                // The alias is column id, aggregation type, calc type and "Moving" plus a random
                // number; the calc-value type tells later steps which kind of moving result the
                // column holds.
                table.SelectItems.Add(new Item() { CalcValueType = calcValueType, RelatedInfo = sumExpr.RelatedInfo, QuotedExpr = quotedExpr, QuotedAlias = Quote($"{calcValue.Value.Column.ColumnId}_{calcValue.Value.AggregationType}_{calcValue.Type}_Moving{new Random().Next()}") });

            }
            else
            {
                // Here the non-dimension items are the accumulated value window item followed by
                // its COUNT(*) window item, as CreateMovingTable adds them.
                IItem exprItem = unionTable.SelectItems.Where(x => !x.DimensionType.Equals(DimensionType.Dimension)).ToList()[0];
                CalcValueType calcValueType = calcValue.DivideBy.Type == DivideTypeEnum.Column ? CalcValueType.MovingAccumulationAvgWithDivideColumn : CalcValueType.MovingAccumulationAvgWithoutDivideColumn;
                WindowItem countCheckNullExpr = unionTable.SelectItems.Where(x => !x.DimensionType.Equals(DimensionType.Dimension)).ToList()[1] as WindowItem;
                int number = calcValue.Options.Previous + calcValue.Options.Next;
                // Applies the accumulation function once more across both halves, e.g. SUM of the
                // left-window sum and the right-window sum, but only once the row counts add up to
                // the full window.
                string quotedExpr = $"CASE WHEN SUM({countCheckNullExpr.QuotedAlias}) = {number} THEN {_complexHelper.ConvertAccumulationType(calcValue.Options.AccumulationType)}({Quote(exprItem.Alias)}) ELSE NULL END";
                table.SelectItems.Add(new Item() { CalcValueType = calcValueType, RelatedInfo = exprItem.RelatedInfo, QuotedExpr = quotedExpr, QuotedAlias = Quote($"{calcValue.Value.Column.ColumnId}_{calcValue.Value.AggregationType}_{calcValue.Type}_Moving{new Random().Next()}") });

            }
            // Reads from the WITH clause passed as with, which should hold the union of the two
            // halves.
            table.From = new Item() { QuotedExpr = with.Alias ?? "" };
            // The business type records whether this is a grouped table and whether it runs after
            // the calc filter.
            var calcValueBusinessType = isGroup? (afterFilter?BusinessType.GroupAppendTableMovingFilter: BusinessType.GroupAppendTableMoving):(afterFilter?BusinessType.AppendTableMovingFilter: BusinessType.AppendTableMoving);
            AddWithClause(table, calcValueBusinessType, out _, null);
        }

        /// <summary>
        /// Builds one half of a moving calculation that leaves out the current row. isLeft true
        /// gives the frame from Previous rows before to the row just before; false gives the row
        /// just after to Next rows after. The query selects every model dimension plus the window
        /// items. It reads from aggregationTable when given, otherwise from the current context
        /// table.
        /// </summary>
        private SQLSelectQuery CreateMovingTable(AccumulationValue calcValue, bool isLeft, string moving, AggregationValueType valueType,bool isGroup, string rightSQL = null, SQLWithSubqueryClause aggregationTable = null)
        {
            SQLSelectQuery leftSQLSELECT = new SQLSelectQuery();
            var contextTable = (aggregationTable != null) ? aggregationTable : GetCurrentContextTable();
            foreach (Dimension dim in _model.Dimensions)
            {
                var (dimExpr, dimAlias) = _complexHelper.ConvertSubColumnType(dim.Column.ColumnId, dim.Column.SubColumnType, dim.Column.TimezoneOffset, out _, out string quotedDimAlias, _extensionInfo);
                // Dimensions that convert to the same expression and alias are added only once, so
                // equivalent dimensions don't repeat columns.
                if (leftSQLSELECT.SelectItems.Any(x => x.Expr.Equals(dimExpr) && x.Alias.Equals(dimAlias)) == false)
                {
                    leftSQLSELECT.SelectItems.Add(new Item()
                    {
                        DimensionType = DimensionType.Dimension,
                        Expr = dimExpr,
                        Alias = dimAlias,
                        QuotedExpr = quotedDimAlias,
                        QuotedAlias = quotedDimAlias
                    });
                }
            }
            // Average accumulated by average needs sum, count and check-null items; any other
            // combination needs the accumulated value plus a row count.
            if (calcValue.Value.AggregationType == ComputationalMethodEnum.Average && calcValue.Options.AccumulationType == AccumulationTypeEnum.Average)
            {
                leftSQLSELECT.SelectItems.AddRange(CreateExcludeAvgOnAvgMovingWindowItem(calcValue,isLeft,moving,contextTable,isGroup));
            }
            else
            {
                leftSQLSELECT.SelectItems.Add(CreateExcludeMovingWindowItem(calcValue, isLeft, moving,valueType,contextTable,isGroup));
                leftSQLSELECT.SelectItems.Add(CreateExcludeMovingCountWindowItem(calcValue, isLeft, moving, isGroup));
            }          
            // When rightSQL is given, FROM becomes the context table alias, then UNION ALL, then
            // that SQL text.
            if (rightSQL == null) 
            {
                leftSQLSELECT.From = new Item() { QuotedExpr = contextTable.Alias ?? "" };
            }
            else
            {      
                leftSQLSELECT.From = new Item() { QuotedExpr = $"{contextTable.Alias} {"UNION ALL"} {rightSQL}" };
            }
            return leftSQLSELECT;
        }

        /// <summary>
        /// Builds the accumulation window item over one half of the moving window. Its argument is
        /// the alias of the context-table column whose related info matches this calc value. If no
        /// column matches, the aggregation expression is built from the calc value itself. The
        /// alias, column id plus calc type plus moving, has no random part.
        /// </summary>
        private IItem CreateExcludeMovingWindowItem(AccumulationValue calcValue, bool isLeft, string moving, AggregationValueType valueType,SQLWithSubqueryClause contextTable, bool isForUnionTable)
        {
            var valueItemRelated = _complexHelper.GetCalcValueRelatedInfo(calcValue);
            var valueItemInfo = contextTable.WithClasue.SelectItems.Where(x => x.RelatedInfo != null && x.RelatedInfo.Equals(valueItemRelated)).FirstOrDefault();
            var expr = new FunctionItem();
            expr.FunctionName = _complexHelper.ConvertAccumulationType(calcValue.Options.AccumulationType);
            if (valueItemInfo != null)
            {
                // Only these three item kinds supply an argument; any other kind leaves the
                // function argument unset.
                switch (valueItemInfo)
                {
                    case Item itemValue:
                        expr.QuotedExpr = itemValue.QuotedAlias;
                        break;
                    case FunctionItem functionItemValue:
                        expr.QuotedExpr = functionItemValue.QuotedAlias;
                        break;
                    case WindowItem windowItemValue:
                        expr.QuotedExpr = windowItemValue.QuotedAlias;
                        break;

                }
            }
            else
            {   
               var aggregationExpr = _complexHelper.ParseAggregationFunctionColumn(calcValue.Value, AggregationValueType.ValueForCalcValue, _extensionInfo);
               expr.QuotedExpr = $"{aggregationExpr.FunctionName}({aggregationExpr.QuotedExpr})";
            }
            var type = calcValue.DivideBy.Type;
            var caseItem = new WindowItem()
            {
                CalcValueType = type.Equals(DivideTypeEnum.Column) ? CalcValueType.MovingAccumulationAvgWithDivideColumn : CalcValueType.MovingAccumulationAvgWithoutDivideColumn,
                FunctionItem = expr
            };
            string partitionBy = string.Empty;
            // Only a dimension divide-by partitions the window; with no divide-by columns the
            // PARTITION BY clause is left out.
            if (calcValue.DivideBy.Type == DivideTypeEnum.Dimension)
            {
                string divideBy = string.Join(" , ", calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out string _, out string quotedExpr, _extensionInfo); return quotedExpr; }).ToList());
                partitionBy = string.IsNullOrEmpty(divideBy) ? partitionBy : "PARTITION BY " + divideBy;
            }
            // The ORDER BY list is fetched twice, once to test for emptiness and once to join it;
            // an empty list gives a window with no ORDER BY.
            var orderBy = GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable).Count >0? "ORDER BY " + string.Join(" , ", GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable)):string.Empty;
            // The current row is excluded. With Previous 3 the left frame is the rows 3 to 1
            // before it; with Next 2 the right frame is the rows 1 to 2 after it.
            var range = isLeft ? $" {"ROWS"} {"BETWEEN"} {calcValue.Options.Previous} {"PRECEDING"} {"AND"} 1 {"PRECEDING"}" : $" {"ROWS"} {"BETWEEN"} 1 {"FOLLOWING"} {"AND"} {calcValue.Options.Next} {"FOLLOWING"}";
            caseItem.QuotedExpr = $" {"OVER"}({partitionBy} {orderBy} {range}) ";
            var alias = $"{calcValue.Value.Column.ColumnId}_{calcValue.Type}_{moving}";
            caseItem.Alias = alias;
            caseItem.QuotedAlias = Quote(alias);
            caseItem.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(calcValue);
            return caseItem;
        }

        /// <summary>
        /// Builds a COUNT(*) window over the same partition, order and frame as
        /// CreateExcludeMovingWindowItem, giving how many rows that half of the window actually
        /// held. Its alias contains "_CountForCheckNull_", which
        /// CreateAppendExcludingMovingCalcValueTable uses to tell it apart from the value item.
        /// </summary>
        private IItem CreateExcludeMovingCountWindowItem(AccumulationValue calcValue, bool isLeft, string moving, bool isForUnionTable)
        {
            var countExpr = new WindowItem();
            var count= new FunctionItem() { FunctionName = "COUNT", QuotedExpr = "*" };
            countExpr.FunctionItem = count;
            string partitionBy = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Dimension)
            {
                string divideBy = string.Join(" , ", calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out string _, out string quotedExpr, _extensionInfo); return quotedExpr; }).ToList());
                partitionBy = string.IsNullOrEmpty(divideBy) ? partitionBy : "PARTITION BY " + divideBy;
            }
            var orderBy = GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable).Count > 0 ? "ORDER BY " + string.Join(" , ", GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable)) : string.Empty;
            var range = isLeft ? $" {"ROWS"} {"BETWEEN"} {calcValue.Options.Previous} {"PRECEDING"} {"AND"} 1 {"PRECEDING"}" : $" {"ROWS"} {"BETWEEN"} 1 {"FOLLOWING"} {"AND"} {calcValue.Options.Next} {"FOLLOWING"}";
            countExpr.QuotedExpr = $" {"OVER"}({partitionBy} {orderBy} {range}) ";
            var alias = calcValue.Value.Column.ColumnId+"_CountForCheckNull_"+ moving;
            countExpr.Alias = alias;
            countExpr.QuotedAlias = Quote(alias);
            return countExpr;
        }

        /// <summary>
        /// Builds the average-of-average items for one half of a moving window: a sum of sums, a
        /// sum of counts and a COUNT(*) row check, returned in that order, which the append table
        /// depends on. It looks up the implicit aggregation column whose target has the same
        /// related info as this calc value. Such a column must exist, since its members are read
        /// without a null check.
        /// </summary>
        private List<IItem> CreateExcludeAvgOnAvgMovingWindowItem(AccumulationValue calcValue, bool isLeft, string moving, SQLWithSubqueryClause contextTable, bool isForUnionTable)
        {
            var list = new List<IItem>();
            var implicitColumn = _management.ImplicitAggregationColumns.Where(x => _complexHelper.GetCalcValueRelatedInfo(x.Target).Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault();
            string range = isLeft ? $" {"ROWS"} {"BETWEEN"} {calcValue.Options.Previous} {"PRECEDING"} {"AND"} 1 {"PRECEDING"}" : $" {"ROWS"} {"BETWEEN"} 1 {"FOLLOWING"} {"AND"} {calcValue.Options.Next} {"FOLLOWING"}";
            // needFix true gives aliases made from the column id, the calc type and moving, with
            // no random part.
            var movingSumExpr = CreateSumExprForAvgOnAvg(calcValue, implicitColumn, moving, isMoving: true, movingStr: range,true, isForUnionTable);
            var movingCountExpr = CreateCountExprForAvgOnAvg(calcValue, implicitColumn, moving, isMoving: true, movingStr: range, true, isForUnionTable);
            var movingCheckNullExpr = CreateCountExprForCheckNullAvgOnAvg(calcValue, implicitColumn, moving, isMoving: true, movingStr: range, true, isForUnionTable);       
            int number = calcValue.Options.Previous + calcValue.Options.Next;
            // Records the three items together with the expected row count Previous + Next, keyed
            // by the implicit column's target, for other steps of the builder.
            _management.ImplicitWindowColumns.Add(new ImplicitColumn { Type = calcValue.DivideBy.Type, Target = implicitColumn.Target, SumExpr = movingSumExpr, CountExpr = movingCountExpr, CheckNullExpr = movingCheckNullExpr, CheckNullNumber = number });
            list.Add(movingSumExpr);
            list.Add(movingCountExpr);
            list.Add(movingCheckNullExpr);
            return list;
        }

        /// <summary>
        /// Routes a running calculation: average accumulated by average goes to the sum-and-count
        /// case, and every other combination goes to a single accumulation window.
        /// </summary>
        private List<IItem> ProcessRunningCalcValue(AccumulationValue calcValue, string running, SQLWithSubqueryClause table)
        {
            if (calcValue.Value.AggregationType == ComputationalMethodEnum.Average && calcValue.Options.AccumulationType == AccumulationTypeEnum.Average)
            {
                return ProcessRunningCalcValueAvgOnAvgCase(calcValue,running);
            }
           return ProcessRunningCalcValueNormalCase(calcValue, running,table);
        }
        
        /// <summary>
        /// Produces a running sum of the implicit sum column and a running sum of the implicit
        /// count column, and records both in _management.ImplicitWindowColumns without a check-null
        /// count. A matching implicit aggregation column must exist.
        /// </summary>
        private List<IItem> ProcessRunningCalcValueAvgOnAvgCase(AccumulationValue calcValue, string running)
        {
            List<IItem> list = new List<IItem>();
            var implicitColumn = _management.ImplicitAggregationColumns.Where(x => _complexHelper.GetCalcValueRelatedInfo(x.Target).Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault();
            var sumExpr = CreateSumExprForAvgOnAvg(calcValue, implicitColumn, running, isMoving: false,movingStr:null,false,false);
            var countExpr = CreateCountExprForAvgOnAvg(calcValue, implicitColumn, running, isMoving: false, movingStr: null,false,false);
            _management.ImplicitWindowColumns.Add(new ImplicitColumn { Type = calcValue.DivideBy.Type, Target = implicitColumn.Target, SumExpr = sumExpr, CountExpr = countExpr});
            list.Add(sumExpr);
            list.Add(countExpr);          
            return list;
        }

        /// <summary>
        /// Builds a SUM window over the implicit column's per-row sum alias, the numerator of an
        /// average of averages. isMoving chooses between the moving and accumulation calc types. It
        /// also decides whether the ORDER BY list with the caller's frame in movingStr is used.
        /// Otherwise the order formula from GetAccumulationWindowFunctionOrderByFormula is used
        /// without a frame.
        /// </summary>
        private WindowItem CreateSumExprForAvgOnAvg(AccumulationValue calcValue, ImplicitColumn implicitColumn, string typeName,bool isMoving, string movingStr = null,bool needFix= false, bool isForUnionTable=false)
        {
            var sumExpr = new WindowItem();

            CalcValueType calcValueType= CalcValueType.None;
            if (isMoving)
            {
               calcValueType = calcValue.DivideBy.Type == DivideTypeEnum.Column ? CalcValueType.MovingAvgOnAvgWithDivideColumn : CalcValueType.MovingAvgOnAvgWithoutDivideColumn;
            }
            else
            {
               calcValueType = calcValue.DivideBy.Type == DivideTypeEnum.Column ? CalcValueType.AccumulationAvgOnAvgWithDivideColumn : CalcValueType.AccumulationAvgOnAvgWithoutDivideColumn;
            }
            sumExpr.FunctionItem = new FunctionItem()
            {
                AggregationValueType = AggregationValueType.SumForAvgOnAvg,
                FunctionName = "SUM",
                QuotedExpr = Quote(implicitColumn.SumExpr.Alias)
            };
            sumExpr.CalcValueType = calcValueType;
            // With needFix the alias is column id, calc type and typeName; otherwise it extends
            // the implicit sum alias with the calc type, typeName and a random number.
            var rndPostfix = needFix ? string.Empty : new Random().Next().ToString();
            var alias = needFix ? $"{implicitColumn.Target.Value.Column.ColumnId}_{calcValueType}_{typeName}{rndPostfix}" : $"{implicitColumn.SumExpr.Alias}_{calcValue.Type}_{typeName}{rndPostfix}";
            sumExpr.Alias = alias;
            // Carries the implicit sum's related info so the item can be matched back to its
            // source column.
            sumExpr.RelatedInfo = implicitColumn.SumExpr.RelatedInfo;
            sumExpr.QuotedAlias = Quote(alias);
            string partitionBy = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Dimension)
            {
                string divideBy = string.Join(" , ", calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out string _, out string quotedExpr, _extensionInfo); return quotedExpr; }).ToList());
                partitionBy = string.IsNullOrEmpty(divideBy) ? partitionBy : "PARTITION BY " + divideBy;
            }         
            var orderBy =string.Empty;
            if (!isMoving)
            {
                orderBy = GetAccumulationWindowFunctionOrderByFormula(calcValue);
            }
            else
            {
                orderBy = GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable).Count > 0 ? "ORDER BY " + string.Join(" , ", GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable)) : string.Empty;
            }
            // Only the moving form appends the frame; the running form has just partition and
            // order.
            if (isMoving)
            {
                sumExpr.QuotedExpr = $" {"OVER"}({partitionBy} {orderBy} {movingStr}) ";
            }
            else
            {
                sumExpr.QuotedExpr = $" {"OVER"}({partitionBy} {orderBy}) ";
            }
                return sumExpr;
        }

        /// <summary>
        /// Built the same way as CreateSumExprForAvgOnAvg, but sums the implicit column's count
        /// alias to give the denominator. It uses the Average-suffixed calc types and the count's
        /// related info.
        /// </summary>
        private WindowItem CreateCountExprForAvgOnAvg(AccumulationValue calcValue, ImplicitColumn implicitColumn, string typeName, bool isMoving, string movingStr = null, bool needFix = false,bool isForUnionTable = false)
        {
            var sumExpr = new WindowItem();
            CalcValueType calcValueType = CalcValueType.None;
            if (isMoving)
            {
                calcValueType = calcValue.DivideBy.Type == DivideTypeEnum.Column ? CalcValueType.MovingAvgOnAvgWithDivideColumnAverage : CalcValueType.MovingAvgOnAvgWithoutDivideColumnAverage;
            }
            else
            {
                calcValueType = calcValue.DivideBy.Type == DivideTypeEnum.Column ? CalcValueType.AccumulationAvgOnAvgWithDivideColumnAverage : CalcValueType.AccumulationAvgOnAvgWithoutDivideColumnAverage;
            }
            sumExpr.CalcValueType = calcValueType;
            sumExpr.FunctionItem = new FunctionItem()
            {
                AggregationValueType = AggregationValueType.CountForAvgOnAvg,
                FunctionName = "SUM",
                QuotedExpr = Quote(implicitColumn.CountExpr.Alias)
            };
            var rndPostfix = needFix ? string.Empty : new Random().Next().ToString();
            var alias = needFix ? $"{implicitColumn.Target.Value.Column.ColumnId}_{calcValueType}_{typeName}{rndPostfix}" : $"{implicitColumn.CountExpr.Alias}_{calcValue.Type}_{typeName}{rndPostfix}";
            sumExpr.Alias = alias;
            sumExpr.RelatedInfo = implicitColumn.CountExpr.RelatedInfo;
            sumExpr.QuotedAlias = Quote(alias);
            string partitionBy = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Dimension)
            {
                string divideBy = string.Join(" , ", calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out string _, out string quotedExpr, _extensionInfo); return quotedExpr; }).ToList());
                partitionBy = string.IsNullOrEmpty(divideBy) ? partitionBy : "PARTITION BY " + divideBy;
            }
            var orderBy = string.Empty;
            if (!isMoving)
            {
                orderBy = GetAccumulationWindowFunctionOrderByFormula(calcValue);
            }
            else
            {
                orderBy = GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable).Count > 0 ? "ORDER BY " + string.Join(" , ", GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable)) : string.Empty;
            }
            if (isMoving)
            {
                sumExpr.QuotedExpr = $" {"OVER"}({partitionBy} {orderBy} {movingStr}) ";
            }
            else
            {
                sumExpr.QuotedExpr = $" {"OVER"}({partitionBy} {orderBy}) ";
            }
            return sumExpr;
        }

        /// <summary>
        /// Builds the row-count check for an average-of-average moving window as a plain item whose
        /// expression is the whole COUNT(*) OVER(...) text with the caller's frame; no calc type is
        /// set. With needFix the alias is column id, "_ForCheckNull_" and typeName. Otherwise it
        /// extends the implicit count alias with calc type, typeName and a random number.
        /// </summary>
        private Item CreateCountExprForCheckNullAvgOnAvg(AccumulationValue calcValue, ImplicitColumn implicitColumn, string typeName, bool isMoving, string movingStr = null, bool needFix = false,bool isForUnionTable =false)
        {
            var countCheckNullExpr = new Item();
            var rndPostfix = needFix ? string.Empty : new Random().Next().ToString();
            var alias = needFix ? implicitColumn.Target.Value.Column.ColumnId + "_ForCheckNull_" + typeName + rndPostfix : $"{implicitColumn.CountExpr.Alias}_{calcValue.Type}_{typeName}{rndPostfix}";
            countCheckNullExpr.Alias = alias;
            countCheckNullExpr.QuotedAlias = Quote(alias);
            string partitionBy = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Dimension)
            {
                string divideBy = string.Join(" , ", calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out string _, out string quotedExpr, _extensionInfo); return quotedExpr; }).ToList());
                partitionBy = string.IsNullOrEmpty(divideBy) ? partitionBy : "PARTITION BY " + divideBy;
            }
            var orderBy = GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable).Count > 0 ? "ORDER BY " + string.Join(" , ", GetAccumulationWindowFunctionOrderByList(calcValue, isForUnionTable)) : string.Empty;
            // A null movingStr is interpolated as an empty string, which leaves the window without
            // a frame.
            countCheckNullExpr.QuotedExpr = $"{"COUNT"}({"*"}) {"OVER"}({partitionBy} {orderBy} {movingStr}) ";
            return countCheckNullExpr;
        }

        /// <summary>
        /// Builds one running accumulation window over the context-table ValueForCalcValue column
        /// whose related info matches this calc value. Such a column must exist, and items of that
        /// kind must carry related info, because the lookup dereferences both.
        /// </summary>
        private List<IItem> ProcessRunningCalcValueNormalCase(AccumulationValue calcValue, string running, SQLWithSubqueryClause table)
        {
            List<IItem> list = new List<IItem>();
            string quotedAlias = table.WithClasue.SelectItems.Where(x => x.AggregationValueType == AggregationValueType.ValueForCalcValue).Where(x => x.RelatedInfo.Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue))).FirstOrDefault().Alias;
            var acc = new WindowItem();
            acc.CalcValueType = calcValue.DivideBy.Type == DivideTypeEnum.Column ? CalcValueType.AccumulationWithDivideColumn : CalcValueType.AccumulationWithoutDivideColumn;
            acc.FunctionItem = new FunctionItem()
            {
                FunctionName = _complexHelper.ConvertAccumulationType(calcValue.Options.AccumulationType),
                QuotedExpr = Quote(quotedAlias),
            };
            // The new alias extends the source alias with calc type, running and a random number.
            string aliasAcc = $"{quotedAlias}_{calcValue.Type}_{running}{new Random().Next()}";
            acc.Alias = aliasAcc;
            acc.QuotedAlias = Quote(aliasAcc);
            string partitionBy = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Dimension)
            {
                string divideBy = string.Join(" , ", calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out string _, out string quotedExpr, _extensionInfo); return quotedExpr; }).ToList());
                partitionBy = string.IsNullOrEmpty(divideBy) ? partitionBy : "PARTITION BY " + divideBy;
            }
            string orderBy = GetAccumulationWindowFunctionOrderByFormula(calcValue);
            // Only partition and order are set; no frame clause is added.
            acc.QuotedExpr = $" {"OVER"}({partitionBy} {orderBy}) ";
            list.Add(acc);
            return list;
        }

        /// <summary>
        /// Returns the window items for an aggregation calc value only when its after-filter flag
        /// and divide-by type match the current pass; otherwise it returns null, which callers must
        /// treat as nothing to add. An Average aggregation option takes the average-of-average
        /// path.
        /// </summary>
        private List<IItem> ProcessCalcValue(AggregationValue calcValue, bool afterFilter, DivideTypeEnum type )
        {
            if (calcValue.Options.AfterCalcFilter == afterFilter && calcValue.DivideBy.Type == type)
            {
                if (calcValue.Options.AggregationType== ComputationalMethodEnum.Average)
                {
                   return  ProcessAggregationCalcValueAvgOnAvgCase(calcValue);
                }
               return ProcessAggregationCalcValueNormalCase(calcValue);
            }
            return null;
        }

        /// <summary>
        /// Overload for aggregation calc values: SUM over the implicit sum column across the whole
        /// partition, with no ORDER BY or frame. Without a dimension divide-by the window is OVER()
        /// and covers every row of the result. The alias extends the implicit sum alias with the
        /// calc type and a random number.
        /// </summary>
        private WindowItem CreateSumExprForAvgOnAvg(AggregationValue calcValue, ImplicitColumn implicitColumn)
        {
            var sumExpr = new WindowItem();
            var calcValueType = calcValue.DivideBy.Type == DivideTypeEnum.Column ? CalcValueType.AggregationAvgOnAvgWithDivideColumn : CalcValueType.AggregationAvgOnAvgWithoutDivideColumn;
            string partitionBy = string.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.Dimension)
            {
                string divideBy = string.Join(" , ", calcValue.DivideBy.Columns.Select(x => { _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out string _, out string quotedExpr, _extensionInfo); return quotedExpr; }).ToList());
                partitionBy = string.IsNullOrEmpty(divideBy) ? partitionBy : "PARTITION BY " + divideBy;
            }
            sumExpr.QuotedExpr = $" {"OVER"}({partitionBy}) ";
            sumExpr.FunctionItem = new FunctionItem()
            {
                AggregationValueType = AggregationValueType.SumForAvgOnAvg,
                FunctionName = "SUM",
                QuotedExpr = Quote(implicitColumn.SumExpr.Alias)
            };
            sumExpr.CalcValueType = calcValueType;
            var alias = $"{implicitColumn.SumExpr.Alias}_{calcValue.Type}{new Random().Next()}";
            sumExpr.Alias = alias;
            sumExpr.QuotedAlias = Quote(alias);
            return sumExpr;
        }
    }
}
