/*
 * Turns filter trees, pivot model parts and columns into ExpressionItem trees and query tables for
 * the JSON query engine. ParseWhere walks a FilterTree and sends each Filter to ParseFilter, which
 * sends it to the exact, range or wildcard parser. Those parsers build column expressions and
 * parameters, and each parameter is written to either the global collection or the builder's local
 * collection. Column aliases (c0, c1, …) and their lookup dictionary live on the shared builder,
 * so helpers that share a builder also share names. ParseFilter stores its calculated column and
 * parameter info in fields, and the parsers it calls during that call read those fields.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Model;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Builders;
using GrapeCity.Enterprise.AnalysisModel.ProviderInfo;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonEngine.Helper
{
    /// <summary>
    /// Holds the state needed while building one query: the builder, the model context, the
    /// parameter target and the per-filter overrides stored by ParseFilter.
    /// </summary>
    internal class CommonHelper
    {
        #region 成员变量
        /// <summary>
        /// Supplies ColumnNameIndexList, ColumnNameDict and LocalParameterList, so alias
        /// generation, CreateQueryColumn and local parameter creation all need it set.
        /// </summary>
        private BuilderBase _builder;
        /// <summary>
        /// Supplies WeekType for week numbering; when null, weeks start on Monday.
        /// </summary>
        private GrapeCity.Enterprise.AnalysisService.Facade.ExtensionInfo _extensionInfo;
        private readonly ILogger _logger;
        /// <summary>
        /// Used by AdjustDirection (a null context makes it return the table unchanged), by the
        /// global parameter collection and by the provider lookup in GetReturnTypeAndCode.
        /// </summary>
        private readonly IModelContext _modelContext;
        /// <summary>
        /// Null unless the helper was built with GlobalFilterUsed.
        /// </summary>
        private IParameterCollection _globalParameterList { get; set; }
        /// <summary>
        /// Decides whether CreateParameter writes to the global collection or to the builder's
        /// local one.
        /// </summary>
        private bool _isGlobalFilter = false;
        /// <summary>
        /// Set on every ParseFilter call; only read for columns without a table name, to pick the
        /// parameter's data type.
        /// </summary>
        private ParameterInfo _parameterInfo;
        /// <summary>
        /// Set on every ParseFilter call; when non-null it replaces the filter's own column as the
        /// left operand of every comparison.
        /// </summary>
        private CalculatedColumn _filterColumn;
        #endregion

        #region 构造函数
        /// <summary>
        /// Each member is copied only when it is non-null, so a missing member leaves its field
        /// null and only the calls that use that field fail later.
        /// </summary>
        public CommonHelper(CommonParameters commonParameters)
        {
            if (commonParameters.ExtensionInfo != null)
            {
                _extensionInfo = commonParameters.ExtensionInfo;
            }

            if (commonParameters.Builder != null)
            {
                _builder = commonParameters.Builder;
            }

            if (commonParameters.Logger != null)
            {
                _logger = commonParameters.Logger;
            }

            if (commonParameters.LoggerFactory != null)
            {
                // An explicit Logger still takes priority; otherwise a logger for this type is
                // created from the factory, with NullLogger as the last fallback.
                _logger = commonParameters.Logger ?? commonParameters.LoggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;
            }

            if (commonParameters.ModelContext != null)
            {
                _modelContext = commonParameters.ModelContext;
            }

            // The global parameter list is created whenever global filters are used, as
            // CreateParameter then writes to it; the prefix only names its parameters.
            if (commonParameters.GlobalFilterUsed)
            {
                _globalParameterList = IParameterCollection.Create(_modelContext, commonParameters.Prefix);
            }

            // Stored separately because CreateParameter checks this flag, not the list, to choose
            // the target collection.
            _isGlobalFilter = commonParameters.GlobalFilterUsed;
        }

        #endregion


        #region 解析where条件
        /// <summary>
        /// Returns the global parameter collection, which is only created when the helper was built
        /// with global filters enabled; otherwise parameters is null.
        /// </summary>
        public ExpressionItem ParseWhereEntrance(FilterTree tree, out IParameterCollection parameters, ExpressionItem dateoffsetExp = null)
        {
            // Parameters created while parsing go into the same collection object that is handed
            // back through the out argument.
            var result = ParseWhere(tree, dateoffsetExp);
            parameters = _globalParameterList;
            return result;
        }
        /// <summary>
        /// Folds the parsed items of one tree with the tree's logical type. For example, three
        /// filters A, B and C under And become And(And(A, B), C). A single item is returned without
        /// a wrapper, and a null tree or an empty item list gives null.
        /// </summary>
        public ExpressionItem ParseWhere(FilterTree tree, ExpressionItem dateoffsetExp = null)
        {
            if (tree == null)
            {
                return null;
            }

            var exprList = new List<ExpressionItem>();

            LogicalTypeEnum logicalType = tree.Type;

            // A null item list is treated as empty, which makes the result null.
            foreach (var node in tree.GetItems() ?? new GrapeCity.Enterprise.AnalysisService.Facade.IFilter[0])
            {

                if (node is Filter filter)
                {
                    // Only the date offset is passed on, so the optional arguments default to null
                    // and clear the _filterColumn and _parameterInfo left by any earlier
                    // ParseFilter call.
                    exprList.Add(ParseFilter(filter, dateoffsetExp));
                }
                else
                {
                    //递归
                    exprList.Add(ParseWhere(node as FilterTree));
                }
            }
            ExpressionItem result = null;
            if (exprList.Count > 1)
            {
                // Left fold; the enum name (for example "And" or "Or") becomes the operator name.
                result = exprList.Aggregate((expr1, expr2) => new ExpressionItem(logicalType.ToString(), ExpressionType.BinaryOperator, new[] { expr1, expr2 }));
            }
            // With no items, result is still null here.
            return exprList.Count == 1 ? exprList[0] : result;
        }

        /// <summary>
        /// The two fields are assigned before dispatch so that every parameter and left operand
        /// built during this call sees them. They keep those values until the next call.
        /// </summary>
        public ExpressionItem ParseFilter(Filter filter, ExpressionItem dateoffsetExp = null, bool usePercentage = false, ParameterInfo parameterInfo = null, CalculatedColumn calculatedColumn = null)
        {
            _filterColumn = calculatedColumn;
            _parameterInfo = parameterInfo;
            var columns = filter.Columns;
            var filterBy = filter.FilterBy;
            switch (filterBy.Type)
            {
                case FilterByTypeEnum.Exact:
                    // An exact filter can span several columns, one per level of its entry tree;
                    // range and wildcard filters read only columns[0].
                    return ParseByExactFilter(columns, filterBy as FilterByExact, dateoffsetExp);
                case FilterByTypeEnum.Date:
                case FilterByTypeEnum.Number:
                case FilterByTypeEnum.Text:
                    // With usePercentage, bounds are divided by 100 before they become parameters.
                    return ParseByRangeFilter(columns[0], filterBy as FilterByRange, usePercentage, dateoffsetExp);
                case FilterByTypeEnum.WildcardBegin:
                case FilterByTypeEnum.WildcardEnd:
                case FilterByTypeEnum.WildcardContains:
                case FilterByTypeEnum.WildcardEquals:
                    return ParseWildcardFilter(columns[0], filterBy as FilterByWildcard, dateoffsetExp);
                default:
                    // Any other filter type throws.
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }

        /// <summary>
        /// The exclude flag is applied once to the whole combined tree, not to each value.
        /// </summary>
        private ExpressionItem ParseByExactFilter(Column[] columns, FilterByExact filter, ExpressionItem dateoffsetExp)
        {
            var tree = filter.Range.Items;
            var exclude = filter.Exclude;
            return VisitExactFilterTree(tree, columns, exclude, dateoffsetExp);
        }

        /// <summary>
        /// Each top-level entry is a value of columns[0], and its children are values of
        /// columns[1], and so on. Every path from root to leaf becomes an And of equalities, and
        /// all paths are joined with Or. Example: entry 2020 with children Q1 and Q2 over Year and
        /// Quarter gives Or(And(Year=2020, Quarter=Q1), And(Year=2020, Quarter=Q2)).
        /// </summary>
        private ExpressionItem VisitExactFilterTree(Entry[] entries, Column[] columns, bool exclude, ExpressionItem dateoffsetExp)
        {
            var result = new List<ExpressionItem>();
            for (int i = 0; i < entries.Length; i++)
            {
                var rowExpList = new List<ExpressionItem>();
                var list = new List<(Column column, bool exclude, object value)>();
                var entry = entries[i];
                ExpressionItem rowWhere = null;
                // The root value of this entry starts the path; child levels copy and extend it.
                list.Add((columns[0], exclude, entry.Value));

                if (entry?.Children?.Length > 0)
                {
                    // Depth starts at 1 because columns[0] is already taken by the top-level
                    // entry; each leaf path is added to rowExpList.
                    VisitExactFilterChildren(1, list, entry?.Children, columns, exclude, rowExpList, dateoffsetExp);
                    rowWhere = rowExpList.Aggregate((expr1, expr2) => new ExpressionItem("Or", ExpressionType.BinaryOperator, new[] { expr1, expr2 }));
                }
                else
                {
                    // Without children the list has one tuple, so the fold returns that single
                    // equality.
                    var rowList = list.Select(x => BuildWhereExpression(x.column, x.value, dateoffsetExp)).ToList();
                    rowWhere = rowList.Aggregate((expr1, expr2) => new ExpressionItem("Or", ExpressionType.BinaryOperator, new[] { expr1, expr2 }));
                }


                result.Add(rowWhere);
            }

            // Entries must be non-empty: Aggregate without a seed throws InvalidOperationException
            // on an empty list.
            var where = result.Aggregate((expr1, expr2) => new ExpressionItem("Or", ExpressionType.BinaryOperator, new[] { expr1, expr2 }));

            // Exclusion negates the whole Or of paths, so a row is dropped only if it matches one
            // of the listed paths.
            ExpressionItem exp = exclude ? new ExpressionItem("Not", ExpressionType.UnaryOperator, new[] { where }) : where;

            // When excluding and no listed value is null, "columns[0] = null" is added with Or, so
            // rows whose first column is null still pass. If a null was listed, no null clause is
            // added and those rows stay excluded.
            var notNullWhere = (!entries.Any(x => x.Value == null)) && exclude ?
                new ExpressionItem("Or", ExpressionType.BinaryOperator, new[] { exp, CreateNullConditionExp(columns[0]) })
                : exp;
            return notNullWhere;
        }
        /// <summary>
        /// Extends the path prefix by one level for each entry and recurses until a leaf, then adds
        /// the full path as one And expression to rowExpList. The columns array must have an entry
        /// for the deepest level, because depth indexes it directly.
        /// </summary>
        private void VisitExactFilterChildren(int depth, List<(Column column, bool exclude, object value)> list, Entry[] entries, Column[] columns, bool exclude, List<ExpressionItem> rowExpList, ExpressionItem dateoffsetExp)
        {
            for (int i = 0; i < entries.Length; i++)
            {
                var entry = entries[i];
                var newList = new List<(Column column, bool exclude, object value)>();

                // A fresh copy is made for each entry because sibling branches share the incoming
                // prefix; adding to it directly would carry one sibling's value into the next.
                foreach (var item in list)
                {
                    newList.Add(item);
                }

                // For example, prefix [(Year, 2020)] plus entry Q1 gives [(Year, 2020), (Quarter,
                // Q1)].
                newList.Add((columns[depth], exclude, entry.Value));

                if (entry.Children != null && entry.Children.Length != 0)
                {
                    var nextDepth = depth + 1;
                    VisitExactFilterChildren(nextDepth, newList, entry.Children, columns, exclude, rowExpList, dateoffsetExp);
                }
                else
                {
                    var rowList = newList.Select(x => BuildWhereExpression(x.column, x.value, dateoffsetExp)).ToList();
                    // A single-level path has one equality and is used as is; longer paths are
                    // joined with And from root to leaf.
                    var rowWhere = rowList.Count() > 1 ? rowList.Aggregate((expr1, expr2) => new ExpressionItem("And", ExpressionType.BinaryOperator, new[] { expr1, expr2 })) : rowList[0];
                    rowExpList.Add(rowWhere);
                }
            }
        }
        /// <summary>
        /// Builds "left = parameter" for one column value. The left side comes, in order of
        /// preference, from the date offset expression, then _filterColumn, then the column itself.
        /// </summary>
        private ExpressionItem BuildWhereExpression(Column column, object value, ExpressionItem dateoffsetExp)
        {
            ExpressionItem exp = null;
            // The offset is used only when its Value is itself an ExpressionItem; its third
            // argument must then exist, because Arguments[2] is read directly.
            if (dateoffsetExp != null && (dateoffsetExp.Value is ExpressionItem))
            {
                var WildcardColumnStr = GetTableNameAndColumnName(column);
                // Matching is by display name against "Table.Column", for example "Orders.Date";
                // when the names differ, the normal column expression is used instead.
                exp = (dateoffsetExp.Value as ExpressionItem).Arguments[2].DisplayName().Equals(WildcardColumnStr) ? (dateoffsetExp.Value as ExpressionItem).Arguments[2] : null;
            }

            var left = exp ?? (_filterColumn != null ? CreateColumnExp(_filterColumn) : CreateColumnExp(column));

            // A null value gives a Null expression instead of a parameter, so the result is
            // "column = null".
            var right = CreateParameter(column, value);
            return new ExpressionItem("=", ExpressionType.BinaryOperator, new[] { left, right });
        }

        private ExpressionItem ParseByRangeFilter(Column column, FilterByRange filter, bool usePercentage = false, ExpressionItem dateoffsetExp = null)
        {
            var exp = BuildRangeExp(column, filter, usePercentage, dateoffsetExp);
            // The Not wraps the whole chosen range expression, not each bound.
            var result = filter.Exclude
                ? new ExpressionItem("Not", ExpressionType.UnaryOperator, new[] { exp })
                : exp;
            return result;
        }

        private ExpressionItem BuildRangeExp(Column column, FilterByRange filter, bool usePercentage = false, ExpressionItem dateoffsetExp = null)
        {
            var left = dateoffsetExp ?? (_filterColumn != null ? CreateColumnExp(_filterColumn) : CreateColumnExp(column));
            // The Included flags pick the inclusive or the strict operator for each bound.
            var gt = filter.Range.MinIncluded ? ">=" : ">";
            var lt = filter.Range.MaxIncluded ? "<=" : "<";
            ExpressionItem nullExp = CreateNullValueExp();
            // With usePercentage a bound of 25 becomes the parameter value 0.25.
            var min = filter.Range.Min == null
                ? nullExp : (usePercentage
                    ? CreateParameter(column, Convert.ToDouble(filter.Range.Min) / 100) : CreateParameter(column, filter.Range.Min));
            var max = filter.Range.Max == null
                ? nullExp : (usePercentage
                    ? CreateParameter(column, Convert.ToDouble(filter.Range.Max) / 100) : CreateParameter(column, filter.Range.Max));

            // Both comparisons are always built; the filter type then picks which one to return.
            var right1 = new ExpressionItem(lt, ExpressionType.BinaryOperator, new[] { left, max });
            var right2 = new ExpressionItem(gt, ExpressionType.BinaryOperator, new[] { left, min });
            var child1 = new ExpressionItem("And", ExpressionType.BinaryOperator, new[] { right1, right2 });


            switch (filter.Type)
            {
                case FilterByTypeEnum.Number:
                    // For numbers, a missing minimum returns the upper comparison only, and a
                    // missing maximum returns the lower one only. The min check comes first, so
                    // with no bounds at all the upper comparison against Null is returned.
                    return min.Type == ExpressionType.Null ? right1 :
                            max.Type == ExpressionType.Null ? right2 : child1;
                case FilterByTypeEnum.Date:
                    // Date filters return only the lower-bound comparison, whatever Max holds.
                    return right2;
                case FilterByTypeEnum.Text:
                    // Text filters return only the upper-bound comparison.
                    return right1;
                default:
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }

        private ExpressionItem ParseWildcardFilter(Column column, FilterByWildcard filter, ExpressionItem dateoffsetExp = null)
        {
            var left = dateoffsetExp ?? (_filterColumn != null ? CreateColumnExp(_filterColumn) : CreateColumnExp(column));

            var right = CreateParameter(column, filter.Range.Pattern);
            var noChange = new Func<ExpressionItem, ExpressionItem>(exp => exp);
            var toUpper = new Func<ExpressionItem, ExpressionItem>(exp => new ExpressionItem("Upper", ExpressionType.Function, new[] { exp }));
            // Case-insensitive matching wraps both sides in Upper.
            var likeFunc = filter.Range.CaseSensitive ? noChange : toUpper;
            var notFunc = new Func<ExpressionItem, ExpressionItem>(exp => new ExpressionItem("Not", ExpressionType.UnaryOperator, new[] { exp }));
            var keyWord = filter.Exclude ? notFunc : noChange;
            Func<string, ExpressionItem, ExpressionItem, ExpressionItem> Build = (typeName, nameExp, patternExp) =>
                  keyWord(new ExpressionItem(typeName, typeName.Equals("=") ? ExpressionType.BinaryOperator : ExpressionType.Function, new[] { likeFunc(nameExp), likeFunc(patternExp) }));
            switch (filter.Type)
            {
                case FilterByTypeEnum.WildcardBegin:
                    return Build("BeginsWith", left, right);
                case FilterByTypeEnum.WildcardEnd:
                    return Build("EndsWith", left, right);
                case FilterByTypeEnum.WildcardContains:
                    return Build("Contains", left, right);
                case FilterByTypeEnum.WildcardEquals:
                    return Build("=", left, right);
                default:
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }

        #endregion

        #region 判断分析方
        /// <summary>
        /// Both overloads return the base entity of the table.
        /// </summary>
        public string GetCTEName(QueryContext queryContext)
        {
            return queryContext.BaseTable.BaseEntity;
        }

        public string GetCTEName(QueryTable table)
        {
            return table.BaseEntity;
        }

        /// <summary>
        /// 添加where条件
        /// </summary>
        /// <param name="table">表</param>
        /// <param name="valueColumns">数值列</param>
        /// <param name="condition">连接字段And或Or</param>
        /// <param name="func">需要支持的条件表达式</param>
        /// <param name="needFalse">是否需要加上false,用于关联推荐</param>
        public void AddWhereClause(QueryTable table, List<QueryColumn> valueColumns, string condition, Func<QueryColumn, ExpressionItem> func, bool needFalse = false)
        {
            // A null or empty column list leaves the table's filter unchanged.
            if (valueColumns != null && valueColumns.Count > 0)
            {
                var where = valueColumns.Select(valueColumn => func(valueColumn)).Aggregate((expr1, expr2) => new ExpressionItem(condition, ExpressionType.BinaryOperator, new[] { expr1, expr2 }));
                var result = needFalse ? new ExpressionItem("Not", ExpressionType.UnaryOperator, new[] { where }) : where;
                table.FilterContext.Merge(result);
            }
        }

        /// <summary>
        /// True only for Dimension, Order, Measure and CalculatedMeasure; every other type gives
        /// false.
        /// </summary>
        public bool NeedDistinct(PivotElementTypeEnum type)
        {
            switch (type)
            {
                case PivotElementTypeEnum.Dimension:
                case PivotElementTypeEnum.Order:
                case PivotElementTypeEnum.Measure:
                case PivotElementTypeEnum.CalculatedMeasure:
                    return true;
                default:
                    return false;
            }
        }
        #endregion
        #region 探测分析方

        /// <summary>
        /// Names are sequential, not random: the next index is one past the highest index recorded
        /// on the builder. For example, recorded indexes [0, 1, 4] give "c5", and an empty list
        /// gives "c0". Each result is recorded, so later calls on the same builder never repeat it.
        /// </summary>
        public string GetRandomColumnName()
        {
            int index = 0;
            if (_builder.ColumnNameIndexList.Count > 0)
            {
                index = _builder.ColumnNameIndexList.Max() + 1;
            }
            _builder.ColumnNameIndexList.Add(index);
            return string.Format("c{0}", index);
        }

        public string GetTableNameAndColumnName(GrapeCity.Enterprise.AnalysisService.Facade.Column column)
        {
            // Gives "Table.Column", or just the column id when there is no table name, or "" when
            // the id is null too. CreateColumnExp and date offset matching use this form.
            return !string.IsNullOrEmpty(column.TableName) ? column.TableName + "." + column.ColumnId : column.ColumnId ?? "";
        }

        public string GetTableNameAndColumnNameAndSubType(GrapeCity.Enterprise.AnalysisService.Facade.Column column)
        {
            // Columns with a date part get "Table_Column_Year" and similar; CreateQueryColumn uses
            // this as the key in ColumnNameDict.
            return (column.SubColumnType != SubColumnTypeEnum.None) ? string.Format("{0}_{1}_{2}", column.TableName, column.ColumnId, column.SubColumnType) : column.TableName + "." + column.ColumnId;

        }

        public string GetFirstTableName(Dimension[] dimensions)
            => dimensions != null && dimensions.Any() ? dimensions[0].Column.TableName : null;

        private string GetFirstTableName(Value[] values)
            => values != null && values.Any() ? values[0].Column.TableName : null;

        private string GetFirstTableName(ICalcValue[] calcValues)
            => calcValues != null && calcValues.Any() ? calcValues[0].Value.Column.TableName : null;

        /// <summary>
        /// Falls back through the element kinds. Value tries values, then dimensions; CalcValue
        /// tries calc values, then values, then dimensions. It returns null if all are empty, and
        /// other element types throw.
        /// </summary>
        public string GetFirstTableName(PivotModel pivotModel, PivotElementTypeEnum pivotElementType)
        {
            switch (pivotElementType)
            {
                case PivotElementTypeEnum.Dimension:
                    return GetFirstTableName(pivotModel.Dimensions);
                case PivotElementTypeEnum.Value:
                    return GetFirstTableName(pivotModel.Values) ??
                           GetFirstTableName(pivotModel.Dimensions);
                case PivotElementTypeEnum.CalcValue:
                    return GetFirstTableName(pivotModel.CalcValues) ??
                           GetFirstTableName(pivotModel.Values) ??
                           GetFirstTableName(pivotModel.Dimensions);
                default:
                    throw Exceptions.PivotElementTypeNotSupported();
            }
        }


        /// <summary>
        /// Rebuilds the table from the entity of its last column, keeping only earlier columns that
        /// the model context reports as reachable by a consistent path. Example: Customer, Product,
        /// Orders (last) starts at Orders, and Product stays only if HasConsistentPath(Orders,
        /// Product). The table needs at least one column, because Last() throws on an empty
        /// sequence.
        /// </summary>
        public QueryTable AdjustDirection(QueryTable table)
        {
            if (_modelContext == null) return table;
            if (!table.IsOnDataModel()) return table;

            QueryColumn lastOne = table.QueryColumns.Last();
            var others = table.QueryColumns.SkipLast(1);
            // A column without its own entity name falls back to its table's base entity.
            string startEntity = string.IsNullOrEmpty(lastOne.EntityName) ? lastOne.Table.BaseEntity : lastOne.EntityName;
            var result = new AttributeQueryTable(startEntity);
            foreach (var other in others)
            {
                string endEntity = string.IsNullOrEmpty(other.EntityName) ? other.Table.BaseEntity : other.EntityName;
                var legal = _modelContext.HasConsistentPath(startEntity, endEntity);
                if (legal)
                {
                    result.AddColumn(other);
                }
            }
            // Filter and distinct settings are copied over unchanged.
            result.SetFilterContext(table.FilterContext);
            // Added after the kept columns so that the start column stays last, which
            // BuildQueryContext relies on when it skips trailing columns.
            result.AddColumn(lastOne);
            result.Distinct = table.Distinct;
            return result;
        }



        /// <summary>
        /// Returns 1 (Monday) or 0 (Sunday). Without extension info the result is Monday. With it,
        /// Monday is returned only for Week columns when the week type is StartByMonday; every
        /// other combination gives Sunday.
        /// </summary>
        public int GetFirstDayNumberOfWeek(SubColumnTypeEnum type)
        {
            if (_extensionInfo == null)
            {
                return GetDayNumber(DayOfWeek.Monday);
            }
            else
            {
                return type == SubColumnTypeEnum.Week && _extensionInfo.WeekType == WeekType.StartByMonday ? GetDayNumber(DayOfWeek.Monday) : GetDayNumber(DayOfWeek.Sunday);
            }
        }
        /// <summary>
        /// A column whose expression is a function (any date part) always gets an integer
        /// parameter. The target collection is the global one when global filters are used and the
        /// builder's local one otherwise.
        /// </summary>
        private ExpressionItem CreateParameter(Column column, object value)
        {
            var functionbool = false;
            if (CreateColumnExp(column).Type == ExpressionType.Function)
            {
                functionbool = true;
            }
            return _isGlobalFilter ? CreateParameter(_globalParameterList, column, functionbool, value) : CreateParameter(_builder.LocalParameterList, column, functionbool, value);
        }

        private ExpressionItem CreateParameter(IParameterCollection list, Column column, bool isFunction, object value)
        {
            // A null value creates no parameter and yields a Null expression.
            if (value == null)
            {
                return CreateNullValueExp();
            }
            var parameterName = string.Empty;
            if (isFunction)
            {
                parameterName = list.CreateParameter(DataType.Integer, typeof(int), value).Name;
            }
            else
            {
                // A column with no table name is treated as a calculated or aggregate value, so
                // its type comes from _parameterInfo instead of a table column.
                if (string.IsNullOrEmpty(column.TableName))
                {
                    // Modify Count value to Integer
                    if (_parameterInfo == null)
                    {
                        // Without parameter info the value defaults to an integer parameter.
                        parameterName = list.CreateParameter(DataType.Integer, typeof(int), value).Name;
                    }
                    else
                    {
                        // Count results are always integers, whatever the declared data type.
                        if (_parameterInfo.FunctionName.Equals("Count"))
                        {
                            parameterName = list.CreateParameter(DataType.Integer, typeof(int), value).Name;
                        }
                        else
                        {
                            // Needs _modelContext, because the return type is looked up through
                            // its provider.
                            parameterName = list.CreateParameter(_parameterInfo.DataType, this.GetReturnTypeAndCode(), value).Name;
                        }
                    }
                }
                else
                {
                    //不是计算列的参数化
                    IQueryParameter queryParameter = list.CreateParameter(column.TableName, column.ColumnId, value);
                    parameterName = queryParameter.Name;
                }
            }
            return new ExpressionItem(parameterName, ExpressionType.Parameter);
        }

        /// <summary>
        /// Asks the provider's syntax rules for the return type of the function named in
        /// _parameterInfo applied to its data and type name.
        /// </summary>
        private Type GetReturnTypeAndCode()
        {
            SyntaxProvider provider = SyntaxProviderFactory.GetSyntaxProvider(_modelContext.Provider);
            return provider.GetFunctionReturnType(_parameterInfo.DataType, _parameterInfo.TypeName, _parameterInfo.FunctionName);
        }

        #endregion

        #region ExpressionItem相关
        /// <summary>
        /// The name becomes the function name, and the list becomes its arguments in order.
        /// </summary>
        public ExpressionItem CreateFuncExp(string functionName, params ExpressionItem[] list)
            => new ExpressionItem(functionName, ExpressionType.Function, list);
        public ExpressionItem CreateCountExp(params ExpressionItem[] list)
         => CreateFuncExp("Count", list);
        public ExpressionItem CreateIfExp(params ExpressionItem[] list)
        => CreateFuncExp("If", list);
        public ExpressionItem CreateSwitchExp(params ExpressionItem[] list)
        => CreateFuncExp("Switch", list);
        public ExpressionItem CreateOverExp(params ExpressionItem[] list)
        => CreateFuncExp("Over", list);
        public ExpressionItem CreatePartitionByExp(params ExpressionItem[] list)
        => CreateFuncExp("PartitionBy", list);
        public ExpressionItem CreateOrderByExp(params ExpressionItem[] list)
        => CreateFuncExp("OrderBy", list);

        public ExpressionItem CreateColumnExp(string columnName)
            => new ExpressionItem(columnName, ExpressionType.Column);

        public ExpressionItem CreateConstantExp(object value)
            => new ExpressionItem(value, ExpressionType.Constant);

        public ExpressionItem CreateBinaryOperatorExp(string op, params ExpressionItem[] list)
            => new ExpressionItem(op, ExpressionType.BinaryOperator, list);

        /// <summary>
        /// IsASC records the sort direction on the column expression.
        /// </summary>
        public ExpressionItem CreateColumnExp(QueryColumn column, bool isASC = true)
             => new ExpressionItem(column, ExpressionType.Column)
             {
                 IsASC = isASC
             };

        /// <summary>
        /// Wrapping the expression in an AttributeColumn lets any expression stand where a column
        /// reference is expected.
        /// </summary>
        public ExpressionItem CreateColumnExp(ExpressionItem exp)
            => new ExpressionItem(new AttributeColumn(exp), ExpressionType.Column);

        /// <summary>
        /// Date parts wrap "Table.Column" in a function named by the title-cased enum name, for
        /// example Quarter(Orders.Date). Week also takes the first-day number, giving
        /// Week(Orders.Date, 1) for Monday. IsASC is set on the outermost expression.
        /// </summary>
        public ExpressionItem CreateColumnExp(GrapeCity.Enterprise.AnalysisService.Facade.Column column, bool isASC = true)
        {
            var left = new ExpressionItem(this.GetTableNameAndColumnName(column), ExpressionType.Column);
            switch (column.SubColumnType)
            {
                case SubColumnTypeEnum.None:
                    left.IsASC = isASC;
                    return left;
                case SubColumnTypeEnum.Year:
                case SubColumnTypeEnum.Quarter:
                case SubColumnTypeEnum.Month:
                case SubColumnTypeEnum.Day:
                case SubColumnTypeEnum.Hour:
                case SubColumnTypeEnum.Minute:
                case SubColumnTypeEnum.Second:
                    // ToTitleCase after lower-casing turns the enum name into an initial capital
                    // followed by lowercase letters.
                    return new ExpressionItem(System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(column.SubColumnType.ToString().ToLowerInvariant()), ExpressionType.Function, new[] { left })
                    {
                        IsASC = isASC
                    };
                case SubColumnTypeEnum.Week:
                    var right = this.CreateConstantExp(this.GetFirstDayNumberOfWeek(column.SubColumnType));

                    return new ExpressionItem(nameof(SubColumnTypeEnum.Week), ExpressionType.Function, new[] { left, right })
                    {
                        IsASC = isASC
                    };
                default:
                    throw Exceptions.SubColumnTypeNotSupported();
            }

        }

        /// <summary>
        /// The aggregation type name is mapped through TypeMapping; Sum gives Sum(Table.Column),
        /// and a type with no mapping returns null.
        /// </summary>
        public ExpressionItem CreateValueExp(GrapeCity.Enterprise.AnalysisService.Facade.Value value)
        {
            if (TypeMapping.TryGetValue(value.AggregationType.ToString(), out var valueAggregateionType))
            {
                return new ExpressionItem(valueAggregateionType, ExpressionType.Function, new[] { CreateColumnExp(value.Column) });
            }
            return null;
        }

        public ExpressionItem CreateValueExp(QueryColumn value, string functionType)
             => new ExpressionItem(functionType, ExpressionType.Function, new[] { CreateColumnExp(value) });
        /// <summary>
        /// Same mapping as above, but applied to an already built query column.
        /// </summary>
        public ExpressionItem CreateValueExp(QueryColumn column, GrapeCity.Enterprise.AnalysisService.Facade.Value value)
        {
            if (TypeMapping.TryGetValue(value.AggregationType.ToString(), out var valueAggregateionType))
            {
                return new ExpressionItem(valueAggregateionType, ExpressionType.Function, new[] { CreateColumnExp(column) });
            }
            return null;
        }

        public ExpressionItem CreateNullValueExp()
            => new ExpressionItem(null, ExpressionType.Null);

        /// <summary>
        /// Used by exact-filter exclusion so that null rows of the first column are kept.
        /// </summary>
        private ExpressionItem CreateNullConditionExp(Column column)
           => new ExpressionItem("=", ExpressionType.BinaryOperator, new[] { CreateColumnExp(column), CreateNullValueExp() });

        public ExpressionItem CreateNotNullConditionExp(QueryColumn column)
          => new ExpressionItem("<>", ExpressionType.BinaryOperator, new[] { CreateColumnExp(column), CreateNullValueExp() });

        public ExpressionItem CreateNotZeroConditionExp(QueryColumn column)
          => new ExpressionItem("<>", ExpressionType.BinaryOperator, new[] { CreateColumnExp(column), CreateConstantExp(0) });
        #endregion

        #region QueryColumn相关
        /// <summary>
        /// Plain columns become attribute columns. Date parts become calculated columns whose alias
        /// is reused from ColumnNameDict under the "Table_Column_Part" key, so the same part of the
        /// same column keeps one alias. A new cN is generated and stored only on the first use.
        /// </summary>
        public QueryColumn CreateQueryColumn(GrapeCity.Enterprise.AnalysisService.Facade.Column column)
        {
            var left = new ExpressionItem(this.GetTableNameAndColumnName(column), ExpressionType.Column);
            var c = this.GetTableNameAndColumnNameAndSubType(column);
            switch (column.SubColumnType)
            {
                case SubColumnTypeEnum.None:
                    return new AttributeColumn(left);
                case SubColumnTypeEnum.Year:
                case SubColumnTypeEnum.Quarter:
                case SubColumnTypeEnum.Month:
                case SubColumnTypeEnum.Day:
                case SubColumnTypeEnum.Hour:
                case SubColumnTypeEnum.Minute:
                case SubColumnTypeEnum.Second:
                    // Unlike CreateColumnExp, the function name here is the enum name exactly as
                    // ToString returns it.
                    var dateTimeExpressionItem = new ExpressionItem(column.SubColumnType.ToString(), ExpressionType.Function, new[] { left });
                    if (this._builder.ColumnNameDict.TryGetValue(c, out var name2))
                    {
                        return new CalculatedColumn(dateTimeExpressionItem, null, name2);
                    }
                    var random2 = this.GetRandomColumnName();
                    this._builder.ColumnNameDict.Add(c, random2);
                    return new CalculatedColumn(dateTimeExpressionItem, null, random2);
                case SubColumnTypeEnum.Week:
                    var right = this.CreateConstantExp(this.GetFirstDayNumberOfWeek(column.SubColumnType));

                    // The week function gets the first-day constant as its second argument, just
                    // as in CreateColumnExp.
                    var weekExpressionItem = new ExpressionItem(column.SubColumnType.ToString(), ExpressionType.Function, new[] { left, right });
                    if (this._builder.ColumnNameDict.TryGetValue(c, out var name))
                    {
                        return new CalculatedColumn(weekExpressionItem, null, name);
                    }
                    var random = this.GetRandomColumnName();
                    this._builder.ColumnNameDict.Add(c, random);
                    return new CalculatedColumn(weekExpressionItem, null, random);
                default:
                    throw Exceptions.SubColumnTypeNotSupported();
            }
        }

        /// <summary>
        /// Returns null when the key has no alias yet.
        /// </summary>
        public string GetDictName(string nameStr)
        {
            this._builder.ColumnNameDict.TryGetValue(nameStr, out var name);
            return name;
        }

        #endregion

        #region 自定义column
        /// <summary>
        /// Expects at least two expressions and uses only the first two; both columns share
        /// unionName.
        /// </summary>
        public UnionColumns CreateUnionColumns(List<ExpressionItem> expList, QueryContext queryContext, string unionName)
        {
            var columns = new QueryColumn[]
            {
                new CalculatedColumn(expList[0],queryContext,unionName),
                new CalculatedColumn(expList[1],queryContext,unionName)
            };
            return new UnionColumns(columns);
        }
        /// <summary>
        /// Each call generates and records a new alias, so repeated calls never share a name.
        /// </summary>
        public CalculatedColumn CreateCalculatedColumn(QueryColumn column, QueryContext context)
             => new CalculatedColumn(CreateColumnExp(column), context, GetRandomColumnName());
        public AttributeColumn CreateAttributeColumn(QueryColumn column)
            => new AttributeColumn(CreateColumnExp(column));
        public AttributeColumn CreateAttributeColumn(ExpressionItem exp, string name = null)
            => new AttributeColumn(exp, name);
        #endregion

        #region Table相关
        /// <summary>
        /// The root table is chosen by element type through GetFirstTableName, and its columns come
        /// from the dimensions. Its filter is built from the model's filters.
        /// </summary>
        public AttributeQueryTable BuildAttributeQueryTable(PivotModel pivotModel, FilterTree globalFilter, PivotElementTypeEnum pivotElementType)
        {
            var attributeQueryTable = new AttributeQueryTable(this.GetFirstTableName(pivotModel, pivotElementType));
            this.BuildTableSelectClause(pivotModel.Dimensions, attributeQueryTable);
            this.BuildTableWhereClause(pivotModel.Filters, globalFilter, attributeQueryTable);
            return attributeQueryTable;
        }


        public AttributeQueryTable BuildAttributeQueryTable(PivotModel pivotModel, FilterTree globalFilter, Dimension dimension)
            => this.BuildAttributeQueryTable(pivotModel, globalFilter, new[] { dimension });

        public AttributeQueryTable BuildAttributeQueryTable(PivotModel pivotModel, FilterTree globalFilter, Dimension[] dimensions)
            => this.BuildAttributeQueryTable(pivotModel, globalFilter, dimensions.Select(dimension => dimension.Column).ToArray());

        /// <summary>
        /// The first column's table is the root, so columns must be non-empty.
        /// </summary>
        public AttributeQueryTable BuildAttributeQueryTable(PivotModel pivotModel, FilterTree globalFilter, Column[] columns)
        {
            var attributeQueryTable = new AttributeQueryTable(columns[0].TableName);
            this.BuildTableSelectClause(columns, attributeQueryTable);
            this.BuildTableWhereClause(pivotModel.Filters, globalFilter, attributeQueryTable);
            return attributeQueryTable;
        }

        public void BuildTableSelectClause(Column[] columns, AttributeQueryTable attributeQueryTable)
            => attributeQueryTable.AddColumns((columns ?? new Column[0]).Select(column => this.CreateQueryColumn(column)));
        public void BuildTableSelectClause(Dimension[] dimensions, AttributeQueryTable attributeQueryTable)
            => this.BuildTableSelectClause((dimensions ?? new Dimension[0]).Select(dimension => dimension.Column).ToArray(), attributeQueryTable);
        public void BuildTableWhereClause(FilterTree localFilter, FilterTree globalFilter, AttributeQueryTable attributeQueryTable, ExpressionItem dateoffsetExp = null)
        {
            // The model's local filter is parsed with ParseWhere, so a null tree merges a null
            // expression.
            attributeQueryTable.FilterContext.Merge(this.ParseWhere(localFilter, dateoffsetExp));
        }
        #endregion

        #region QueryContext相关
        /// <summary>
        /// Example: three columns with addition 1 group by the first two. skipAdjustDirection keeps
        /// the column order as given.
        /// </summary>
        public QueryContext BuildQueryContext(QueryTable attributeQueryTable, int addition = 0, bool skipAdjustDirection = false)
        {
            var adjustedTable = skipAdjustDirection ? attributeQueryTable : this.AdjustDirection(attributeQueryTable);
            var queryContext = new QueryContext(adjustedTable);
            // The last "addition" columns are left out of the grouping; with 0, every column is
            // grouped.
            queryContext.GroupByBaseTablePartialColumns(adjustedTable.QueryColumns.SkipLast(addition));
            return queryContext;
        }

        /// <summary>
        /// Columns are matched by Name after AdjustDirection, so columns that it dropped are never
        /// grouped.
        /// </summary>
        public QueryContext BuildQueryContext(QueryTable attributeQueryTable, IEnumerable<QueryColumn> columns)
        {
            var adjustedTable = this.AdjustDirection(attributeQueryTable);
            var queryContext = new QueryContext(adjustedTable);
            var groupByColumns = adjustedTable.QueryColumns.Where(x => columns.Any(y => y.Name == x.Name));
            queryContext.GroupByBaseTablePartialColumns(groupByColumns);
            return queryContext;
        }
        #endregion

        /// <summary>
        /// Maps an aggregation or ranking enum name to the expression function name. The ranking
        /// modes map to Rank, DenseRank, Count and RowNumber.
        /// </summary>
        public static Dictionary<string, string> TypeMapping = new Dictionary<string, string>
        {
            {AccumulationTypeEnum.Sum.ToString(), nameof(AccumulationTypeEnum.Sum)},
            { AccumulationTypeEnum.Count.ToString(),nameof(AccumulationTypeEnum.Count)},
            {AccumulationTypeEnum.Max.ToString(),nameof(AccumulationTypeEnum.Max)},
            { AccumulationTypeEnum.Min.ToString(),nameof(AccumulationTypeEnum.Min)},
            {AccumulationTypeEnum.Avg.ToString(),nameof(AccumulationTypeEnum.Avg)},
            {ComputationalMethodEnum.CountDistinct.ToString(),nameof(ComputationalMethodEnum.CountDistinct)},
            {TreatDuplicateAsEnum.HaveSameRanking.ToString(),"Rank"},
            {TreatDuplicateAsEnum.HaveConsecutiveRankings.ToString(), "DenseRank"},
            {TreatDuplicateAsEnum.HaveSameOrdinal.ToString(), "Count"},
            {TreatDuplicateAsEnum.Serialize.ToString(), "RowNumber"},
            {AggregationMethodEnum.FirstValue.ToString(), "FirstValue"},
        };

        /// <summary>
        /// Sunday gives 0 and Monday gives 1; any other day throws.
        /// </summary>
        internal static int GetDayNumber(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return 0;
                case DayOfWeek.Monday:
                    return 1;
                default:
                    throw Exceptions.WeekTypeNotSupported(dayOfWeek);
            }
        }
    }
}
