/*
 * Turns an exact-match filter, a tree of values chosen from one or more levels, into a single DAX
 * boolean expression. ParseFilter picks one of two modes: in the column mode each tree depth is
 * compared against the column at that index, and in the expression mode every value is compared
 * against the same LeftCondition. Each top-level entry is walked down to its leaves, and each leaf
 * path becomes an And of equality tests. The results are merged with IN or Or, wrapped in NOT when
 * excluding, and may be widened to also keep blanks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    /// <summary>
    /// Holds exactly one of two inputs: a column array for the column mode, or LeftCondition passed
    /// to the base class for the expression mode.
    /// </summary>
    class ExactFilterParser : FilterParserBase
    {
        /// <summary>
        /// Indexed by tree depth: index 0 serves the top-level entries and index n serves entries
        /// nested n levels deep, so it needs at least as many columns as the tree is deep. Null in
        /// the expression mode.
        /// </summary>
        private readonly Column[] _columns;

        private readonly FilterByExact _filterBy;

        /// <summary>
        /// Column mode: LeftCondition stays unset here, so ParseFilter takes the column-based path.
        /// </summary>
        public ExactFilterParser(Column[] columns, FilterByExact filterBy
            , List<CustomAttributeExt> customAttributes
            , DaxExpressionItem dateoffsetItem
            , IModelContext modelContext
            , IReadOnlyDictionary<string, object> extensionInfo
            , ILoggerFactory loggerFactory) 
            : base(customAttributes: customAttributes, dateoffsetItem: dateoffsetItem, extensionInfo: extensionInfo, loggerFactory: loggerFactory, modelContext: modelContext)
        {
            this._columns = columns;
            this._filterBy = filterBy;
        }

        /// <summary>
        /// Expression mode: _columns is left null, which PackageDaxExpressionItemList checks to
        /// choose LeftCondition as the blank-test operand.
        /// </summary>
        public ExactFilterParser(DaxExpressionItem left, FilterByExact filterBy, List<CustomAttributeExt> customAttributes, DaxExpressionItem dateoffsetItem, IModelContext modelContext, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory)
            : base(customAttributes: customAttributes, dateoffsetItem, left, extensionInfo, loggerFactory, modelContext)
        {
            _filterBy = filterBy;
        }

        /// <summary>
        /// LeftCondition decides the mode; both paths return null when the range has no items.
        /// </summary>
        public override DaxExpressionItem ParseFilter()
        {
            if (LeftCondition != null)
                return ParseExpressionFilter();
            else
                return ParseOriginalFilter();
        }

        private DaxExpressionItem ParseOriginalFilter()
        {
            var rangeItems = _filterBy.Range.Items;
            var isExclude = _filterBy.Exclude;
            if (rangeItems == null || rangeItems.Count() == 0) return null;

            var finalExpList = new List<DaxExpressionItem>();
            for (var i = 0; i < rangeItems.Length; i++)
            {
                var rowExpList = new List<DaxExpressionItem>();
                var columnValueList = new List<(Column, bool, object)>();
                var rowItem = rangeItems[i];
                DaxExpressionItem dateOffsetExprRoot = null;

                // The top-level value is seeded as the first path element so that every leaf below
                // it is And-ed with it; for example, 2020 with children Q1 and Q2 gives
                // And(year=2020, quarter=Q1) and And(year=2020, quarter=Q2).
                columnValueList.Add((_columns[0], isExclude, rowItem.Value));

                if (rowItem?.Children?.Length > 0)
                {
                    // Starts at depth 1 because depth 0 (the top-level value) is already in the
                    // list.
                    VisitExactFilterChildren(1, columnValueList, rowItem?.Children, isExclude, rowExpList);
                    dateOffsetExprRoot = AggregateExpressions(rowExpList);
                }
                else
                {
                    // A childless entry yields a single equality test, so aggregation returns it
                    // unchanged.
                    var rowWhereExprList = columnValueList.Select(x => BuildWhereExpression(x.Item1, x.Item3)).ToList();
                    dateOffsetExprRoot = AggregateExpressions(rowWhereExprList);
                }

                finalExpList.Add(dateOffsetExprRoot);
            }
            return PackageDaxExpressionItemList(rangeItems, isExclude, finalExpList);
        }

        /// <summary>
        /// Builds the final filter from one expression per top-level entry. When excluding, NOT
        /// alone would also drop blank rows, so unless the selection already contains a null value,
        /// the result becomes Or(NOT(...), left = blank).
        /// </summary>
        private DaxExpressionItem PackageDaxExpressionItemList(Entry[] entries, bool exclude, List<DaxExpressionItem> finalExpList)
        {
            var aggregateExp = AggregateExpressions(finalExpList);
            var aggregressionExp = exclude ? new DaxExpressionItem("NOT", DaxExpressionType.Function, new[] { aggregateExp }, null) : aggregateExp;

            // The parent passed to the constructor is still added to Arguments explicitly below.
            var rootExp = new DaxExpressionItem("=", DaxExpressionType.Operator, null);
            var leftExp = _columns != null ? CreatLefDaxExpressionItem(_columns[0], rootExp) : LeftCondition;
            var rightExp = new DaxExpressionItem(DBNull.Value, DaxExpressionType.PlaceHolder, rootExp);
            rootExp.Arguments.Add(leftExp);
            rootExp.Arguments.Add(rightExp);

            // A boolean-returning left side on a provider without boolean support skips the extra
            // blank test; an empty ProviderName counts as no support.
            var isFunctionReturnBoolean = DaxExpressionChecker.IsReturnBoolean(leftExp, ModelContext);
            var isSupportBoolean = !string.IsNullOrEmpty(ProviderName) && SyntaxProviderFactory.GetSyntaxProvider(ProviderName).IsSupportBoolean;
            var needAddBlank = isFunctionReturnBoolean && !isSupportBoolean;

            // Only top-level entries are checked for a null value.
            return entries.Any(x => x.Value == null) || !exclude ? aggregressionExp : needAddBlank ? aggregressionExp : new DaxExpressionItem(@"Or", DaxExpressionType.Function, new[] { aggregressionExp, rootExp }, null);
        }

        /// <summary>
        /// Mirrors ParseOriginalFilter, but every level compares against LeftCondition instead of a
        /// per-depth column.
        /// </summary>
        private DaxExpressionItem ParseExpressionFilter()
        {
            var rangeItems = _filterBy.Range.Items;
            var isExclude = _filterBy.Exclude;
            if (rangeItems == null || rangeItems.Count() == 0) return null;

            var finalExpList = new List<DaxExpressionItem>();
            for (var i = 0; i < rangeItems.Length; i++)
            {
                var rowExpList = new List<DaxExpressionItem>();
                var columnValueList = new List<(bool, object)>();
                var rowItem = rangeItems[i];
                DaxExpressionItem dateOffsetExprRoot = null;

                columnValueList.Add((isExclude, rowItem.Value));

                if (rowItem?.Children?.Length > 0)
                {
                    VisitExactFilterChildren(1, columnValueList, rowItem?.Children, isExclude, rowExpList);
                    dateOffsetExprRoot = AggregateExpressions(rowExpList);
                }
                else
                {
                    var rowWhereExprList = columnValueList.Select(x => BuildWhereExpression(x.Item2)).ToList();
                    dateOffsetExprRoot = AggregateExpressions(rowWhereExprList);
                }

                finalExpList.Add(dateOffsetExprRoot);
            }
            return PackageDaxExpressionItemList(rangeItems, isExclude, finalExpList);
        }

        /// <summary>
        /// Merges sibling expressions: with two or more plain "=" tests it emits IN(left, v1, v2,
        /// ...) using the first test's left operand for all of them, for example col=1, col=2,
        /// col=3 becomes IN(col, 1, 2, 3). Otherwise, including And chains from nested paths or
        /// boolean results the provider cannot handle, it folds left into nested Or: Or(Or(a, b),
        /// c).
        /// </summary>
        private DaxExpressionItem AggregateExpressions(List<DaxExpressionItem> exps)
        {
            var isSupportBoolean = !string.IsNullOrEmpty(ProviderName) && SyntaxProviderFactory.GetSyntaxProvider(ProviderName).IsSupportBoolean;
            var anyIsBool = exps.Any(x => DaxExpressionChecker.IsReturnBoolean(x, ModelContext)) && !isSupportBoolean;
            if (exps != null && exps.Any() && exps.Count > 1)
            {
                //统一为“=”时，转为IN表达式
                if (exps.All(x => x.Value.Equals(@"=")) && !anyIsBool)
                {
                    var args = new List<DaxExpressionItem>();
                    var firstArg = exps[0].Arguments[0];
                    var secondArgs = exps.Select(x => x.Arguments[1]);
                    args.Add(firstArg);
                    args.AddRange(secondArgs);
                    return new DaxExpressionItem("IN", DaxExpressionType.Function, args, null);
                }
            }
            return exps.Aggregate((expr1, expr2) => new DaxExpressionItem("Or", DaxExpressionType.Function, new[] { expr1, expr2 }, null));
        }

        /// <summary>
        /// Depth-first walk; each entry copies the path so far so that sibling branches do not
        /// share or mutate one list. Only leaves add to rowExpList, one And chain per root-to-leaf
        /// path.
        /// </summary>
        private void VisitExactFilterChildren(int depth
            , List<(Column, bool, object)> list
            , Entry[] entries
            , bool exclude
            , List<DaxExpressionItem> rowExpList)
        {
            for (var index = 0; index < entries.Length; index++)
            {
                var rowItem = entries[index];
                var childItem = new List<(Column, bool, object)>();
                foreach (var columnTuple in list)
                {
                    childItem.Add(columnTuple);
                }

                // The column is taken by depth, so a tree deeper than _columns fails here.
                childItem.Add((_columns[depth], exclude, rowItem.Value));

                if (rowItem.Children != null && rowItem.Children.Any())
                {
                    var newDepth = depth + 1;
                    VisitExactFilterChildren(newDepth, childItem, rowItem.Children, exclude, rowExpList);
                }
                else
                {
                    var rowWhereExprList = childItem.Select(x => BuildWhereExpression(x.Item1, x.Item3)).ToList();
                    // The chain folds left, for example And(And(a, b), c) for three levels; a
                    // single element is used as-is.
                    var rowWhereExpr = rowWhereExprList.Count > 1
                        ? rowWhereExprList.Aggregate((expr1, expr2) => new DaxExpressionItem("And", DaxExpressionType.Function, new[] { expr1, expr2 }, null))
                        : rowWhereExprList[0];
                    rowExpList.Add(rowWhereExpr);
                }
            }
        }

        /// <summary>
        /// Same walk for the expression mode; the depth is carried along but does not choose any
        /// column here.
        /// </summary>
        private void VisitExactFilterChildren(int depth
            , List<(bool, object)> list
            , Entry[] entries
            , bool exclude
            , List<DaxExpressionItem> rowExpList)
        {
            for (var index = 0; index < entries.Length; index++)
            {
                var rowItem = entries[index];
                var childItem = new List<(bool, object)>();
                foreach (var columnTuple in list)
                {
                    childItem.Add(columnTuple);
                }

                childItem.Add((exclude, rowItem.Value));

                if (rowItem.Children != null && rowItem.Children.Any())
                {
                    var newDepth = depth + 1;
                    VisitExactFilterChildren(newDepth, childItem, rowItem.Children, exclude, rowExpList);
                }
                else
                {
                    var rowWhereExprList = childItem.Select(x => BuildWhereExpression(x.Item2)).ToList();
                    var rowWhereExpr = rowWhereExprList.Count > 1
                        ? rowWhereExprList.Aggregate((expr1, expr2) => new DaxExpressionItem("And", DaxExpressionType.Function, new[] { expr1, expr2 }, null))
                        : rowWhereExprList[0];
                    rowExpList.Add(rowWhereExpr);
                }
            }
        }

        /// <summary>
        /// When DateoffsetItem is set it replaces the column operand at every depth.
        /// </summary>
        private DaxExpressionItem BuildWhereExpression(Column column, object value)
        {
            var columnItem = DateoffsetItem ?? CreatLefDaxExpressionItem(column, null);

            // A null value becomes a DBNull placeholder rather than a literal, so it is rendered
            // as blank.
            var valueItem = value == null
                ? new DaxExpressionItem(DBNull.Value, DaxExpressionType.PlaceHolder, null)
                : new DaxExpressionItem(value, DaxExpressionType.Value, null);
            return new DaxExpressionItem(@"=", DaxExpressionType.Operator, new[] { columnItem, valueItem }, null);
        }

        /// <summary>
        /// Pairs the value with the shared LeftCondition, using the same null-to-placeholder rule
        /// as the column overload.
        /// </summary>
        private DaxExpressionItem BuildWhereExpression(object value)
        {
            var valueItem = value == null
                ? new DaxExpressionItem(DBNull.Value, DaxExpressionType.PlaceHolder, null)
                : new DaxExpressionItem(value, DaxExpressionType.Value, null);
            return new DaxExpressionItem(@"=", DaxExpressionType.Operator, new[] { this.LeftCondition, valueItem }, null);
        }
    }
}
