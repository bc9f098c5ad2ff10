/*
 * Turns aggregation and identity calc values into window-function select items for the pivot
 * query, and formats DateTime values as SQL timestamp or date conversion calls. A normal
 * aggregation yields one FUNC(column) OVER(...) item. An average-on-average yields a SUM window
 * and a COUNT window, and the pair is also recorded in _management as an implicit window column.
 * Over-series values partition by their divide-by columns; other divide types get an empty OVER().
 * The avg-on-avg path reads implicit aggregation columns from _management, so those must be
 * registered before it runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator
{
    partial class ComplexSQLBuilder
    {
        /// <summary>
        /// Per-builder state: ImplicitAggregationColumns is read to pair an avg-on-avg value with
        /// its temporaries, and ImplicitWindowColumns collects the resulting SUM/COUNT window
        /// pairs.
        /// </summary>
        WithSubQueryManagement _management = new WithSubQueryManagement();

        /// <summary>
        /// Build SUM(COUNT_TMP) expr
        /// </summary>
        private WindowItem CreateCountExprForAvgOnAvg(AggregationValue calcValue, ImplicitColumn implicitColumn)
        {
            WindowItem exprResult = new WindowItem();
            // Only OverXAxis maps to the X-axis count type; OverSeries and any other divide type
            // fall to CountForAvgOnAvg.
            var calcType = (calcValue.DivideBy.Type == DivideTypeEnum.OverXAxis) ? CalcValueType.CountForAvgOnAvgOverXAxis : CalcValueType.CountForAvgOnAvg;

            var partition = String.Empty;
            if (calcValue.DivideBy.Type == DivideTypeEnum.OverSeries)
            {
                // Each divide-by column is converted through its sub-column type, and the second
                // out value is the expression used. For example, columns giving c1 and c2 yield
                // 'PARTITION BY c1 , c2'. With no columns the partition stays empty, so the window
                // spans all rows.
                var sep = String.Join(" , ", calcValue.DivideBy.Columns
                    .Select(x => {
                        _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out var _, out var result, _extensionInfo);
                        return result;
                        }
                        ).ToList());
                partition = String.IsNullOrEmpty(sep) ? partition : "PARTITION BY " + sep;
            }
            exprResult.QuotedExpr = $" {LogicalTerms.OVER}({partition}) ";
            exprResult.CalcValueType = calcType;
            exprResult.FunctionItem = new FunctionItem
            {
                AggregationValueType= AggregationValueType.CountForAvgOnAvg,
                FunctionName = "SUM",
                QuotedExpr = Quote(implicitColumn.CountExpr.Alias)
            };
            // The alias joins the count alias, the calc type and a non-negative integer from a new
            // Random, e.g. CNT with type Avg becomes something like CNT_Avg812.
            var countForAvgOnAvgAlias = $"{implicitColumn.CountExpr.Alias}_{calcValue.Type}{new Random().Next()}";
            exprResult.Alias = countForAvgOnAvgAlias;
            exprResult.QuotedAlias = Quote(countForAvgOnAvgAlias);
            return exprResult;
        }
        /// <summary>
        /// Build SUM(SUM_TMP) OVER (...) / SUM(COUNT_TMP) OVER (...) case
        /// </summary>
        private List<IItem> ProcessAggregationCalcValueAvgOnAvgCase(AggregationValue calcValue)
        {
            List<IItem> ret = new List<IItem>();
            
            // The match compares the related info of each target with that of this value; the
            // first match supplies the temporaries that both windows sum over.
            var implicitColumn = _management.ImplicitAggregationColumns
                .Where(x => _complexHelper.GetCalcValueRelatedInfo(x.Target).Equals(_complexHelper.GetCalcValueRelatedInfo(calcValue)))
                .FirstOrDefault();
            // SUM(SUM_TMP) OVER (...)
            var sumForAvgOnAvg = CreateSumExprForAvgOnAvg(calcValue, implicitColumn);
            // SUM(COUNT_TMP) OVER (...)
            var countForAvgOnAvg = CreateCountExprForAvgOnAvg(calcValue, implicitColumn);
            // Add into process later, as a total implicit window column. not only avg on avg column
            _management.ImplicitWindowColumns.Add( new ImplicitColumn
            {
                Type=calcValue.DivideBy.Type,
                Target = implicitColumn.Target,
                SumExpr =sumForAvgOnAvg,
                CountExpr = countForAvgOnAvg
            });
            // Sum is added before count, so the numerator item sits at index 0 and the denominator
            // at index 1.
            ret.Add(sumForAvgOnAvg);
            ret.Add(countForAvgOnAvg);

            return ret;
        }
        private List<IItem> ProcessAggregationCalcValueNormalCase(AggregationValue calcValue)
        {
            // Only the alias of the inner aggregation column is kept, so the window function is
            // applied to that column by name.
            var columnAlias = _complexHelper.ParseAggregationFunctionColumn(calcValue.Value, AggregationValueType.Inner, _extensionInfo).Alias;

            var partition = String.Empty;

            if (calcValue.DivideBy.Type == DivideTypeEnum.OverSeries)
            {
                var sep = String.Join(" , ", calcValue.DivideBy.Columns
                    .Select(x => {
                        _complexHelper.ConvertSubColumnType(x.ColumnId, x.SubColumnType, x.TimezoneOffset, out var _ , out var result, _extensionInfo);
                        return result;
                        }
                        ).ToList());
                partition = String.IsNullOrEmpty(sep) ? partition : "PARTITION BY " + sep;
            }

            var functionProcessed = new WindowItem
            {
                CalcValueType = calcValue.DivideBy.Type == DivideTypeEnum.OverSeries
                ? CalcValueType.AggregationOverSeries
                : CalcValueType.AggregationOverXAxis,
                FunctionItem = new FunctionItem { 
                    FunctionName = _complexHelper.ConvertAggregationType(calcValue.Options.AggregationType),
                    QuotedExpr = columnAlias
                },
            };
            var functionProcessedAlias = $"{columnAlias}_{calcValue.Type}{new Random().Next()}";
            functionProcessed.Alias = functionProcessedAlias;
            functionProcessed.QuotedAlias = Quote(functionProcessedAlias);
            functionProcessed.QuotedExpr = $" {LogicalTerms.OVER}({partition}) ";

            return new List<IItem>() { functionProcessed };
        }

        /// <summary>
        /// Returns an identity-value item only when both the after-calc-filter flag and the divide
        /// type match the arguments, otherwise null. For a given value exactly one flag/type pair
        /// matches, so testing it against each pair yields it once.
        /// </summary>
        private IItem ProcessCalcValue(IdentityValue calcValue, bool afterFilter, DivideTypeEnum type, string filter = null)
        {
            if (calcValue.Options.AfterCalcFilter== afterFilter && calcValue.DivideBy.Type == type)
            {
                var identityProcessed = _complexHelper.ParseAggregationFunctionColumn(calcValue.Value, AggregationValueType.IdentityValue,_extensionInfo, filter);
                identityProcessed.CalcValueType= calcValue.DivideBy.Type ==DivideTypeEnum.OverSeries? CalcValueType.IdentityValueOverSeries: CalcValueType.IdentityValueOverXAxis;
                identityProcessed.RelatedInfo = _complexHelper.GetCalcValueRelatedInfo(calcValue);
                return identityProcessed;
            }
            return null;
        }

        /// <summary>
        /// Support datetime mathematical operations. 
        /// </summary>
        internal static string ConvertToMySqlTimestampWithFormat(
            DateTime dt)
        {
            // Fractional seconds and any zone information in dt are dropped; the literal T in the
            // .NET pattern lines up with the T in the SQL pattern.
            var st = dt.ToString("yyyy-MM-ddTHH:mm:ss");
            return $"sys.str_to_timestamp('{st}', '%Y-%m-%dT%H:%M:%S')";
        }

        /// <summary>
        /// There is no Date type in the server. Convert it to datetime. Used for stl_date(date).
        /// </summary>
        internal static string ConvertToMySqlDateWithFormat(
            DateTime dt)
        {
            var st = dt.ToString("yyyy-MM-ddTHH:mm:ss");
            // Same string and pattern as ConvertToMySqlTimestampWithFormat; only the SQL function
            // called differs.
            return $"sys.str_to_date('{st}', '%Y-%m-%dT%H:%M:%S')";
        }
    }
}
