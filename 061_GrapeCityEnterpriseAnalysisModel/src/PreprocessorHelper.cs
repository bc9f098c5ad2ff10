/*
 * Gathers the columns that an AggregationModel refers to and turns them into inputs for query
 * building. GetNeededColumns walks six sources in a fixed order: table and pivot dimensions,
 * filter trees, pivot values, calculated values, calculated filters, and value-based order-bys. It
 * filters each source with a caller-supplied predicate and merges the results without duplicates.
 * GetDateVariantColumns uses this to build one calculated column per date sub-type or
 * time-zone-shifted column. GetUsedCustomAttributes uses it to resolve custom-attribute columns
 * through Helper.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using Microsoft.Extensions.Logging;
using System.Reflection;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    class PreprocessorHelper
    {
        private readonly ILogger _logger;

        public PreprocessorHelper(
            ILoggerFactory loggerFactory = null)
        {
            // Without a factory the logger is NullLogger.Instance, so the LogTrace calls below
            // cost nothing and never need a null check.
            this._logger = loggerFactory?.CreateLogger(this.GetType()) ?? NullLogger.Instance;
        }
        /// <summary>
        /// 获取需要date类型转换的column
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ICalculatedColumnCollection GetDateVariantColumns(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo)
        {
            ICalculatedColumnCollection calcColumns = ICalculatedColumnCollection.Create();
            foreach (var column in GetExtractColumns(model, extensionInfo))
            {
                DaxExpressionItem expression = null;
                var originalColumnExpression = Helper.GetOriginalColumnExpression(column, extensionInfo);
                // A zero offset reuses the original column expression. Any other offset, for
                // example 8, is passed to the DateAdd helper together with the Hour unit name and
                // the column's sub-type.
                if (column.TimezoneOffset == 0)
                {
                    expression = originalColumnExpression;
                }
                else
                {
                    expression = Helper.CreateDateAddFunExpression(
                                    new DaxExpressionItem(Helper.CreateTableColumnNameWithoutSubTypeExpressionText(column), DaxExpressionType.Column, null),
                                    column.TimezoneOffset,
                                    SubColumnTypeEnum.Hour.ToString(),
                                    column.SubColumnType, extensionInfo);
                }
                this._logger.LogTrace($"Preprocessor GetDateVariantColumns: TableName:{column.TableName}  columnName:{column.ColumnId}  subtype:{column.SubColumnType}" +
                    $"  iscustomattribute: {column.IsCustomAttribute}  timezoneoffset :{column.TimezoneOffset} expression:{expression?.ToString()}");

                // The calculated column is named from the column id, three underscores and the
                // sub-type. For example, id "OrderDate" with sub-type Year gives
                // "OrderDate___Year". A column picked only for its offset gets the suffix
                // "___None".
                calcColumns.AddCalculatedColumn(column.TableName, column.ColumnId + "___" + column.SubColumnType.ToString(), expression);
            }
            return calcColumns;
        }

        /// <summary>
        /// 获取需要转换的CustomAttribute
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<CustomAttributeExt> GetUsedCustomAttributes(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo, CustomAttributeTypeEnum typeEnum)
        {
            var customs = new List<CustomAttributeExt>();

            // If the model has no custom attribute of the requested type, the method returns an
            // empty list without scanning any columns.
            if (model.CustomAttributes?.Any(x => x.Type == typeEnum) == true)
            {
                Func<Column, bool> predicate = x => x.IsCustomAttribute;
                var columns = GetNeededColumns(model, extensionInfo, predicate);
                if (columns != null && columns.Any())
                {
                    foreach (var column in columns)
                    {
                        this._logger.LogTrace($"Preprocessor GetUsedCustomAttributes: TableName:{column.TableName}  columnName:{column.ColumnId}  subtype:{column.SubColumnType}  " +
                         $"iscustomattribute: {column.IsCustomAttribute}  timezoneoffset :{column.TimezoneOffset}");

                        // Helper.GetCustomAttributeExts is called again on every pass of the loop,
                        // and one result is added per column.
                        customs.Add(Helper.GetCustomAttribute(Helper.GetCustomAttributeExts(model, extensionInfo), column));
                    }
                }
            }
            return customs;
        }

        private List<Column> GetExtractColumns(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo)
        {
            // A column is kept when it has a date sub-type or a non-zero time-zone offset, and it
            // is not a custom attribute. For example, sub-type None with offset 0 is dropped.
            Func<Column, bool> predicate = x => (x.SubColumnType != SubColumnTypeEnum.None || x.TimezoneOffset != 0) && !x.IsCustomAttribute;

            return GetNeededColumns(model, extensionInfo, predicate);
        }

        /// <summary>
        /// The order of the calls matters. DistinctAdd keeps the first column seen for each key of
        /// table name, column id and sub-type. Two columns that differ only in TimezoneOffset
        /// therefore collapse into whichever source comes first, starting with dimensions.
        /// </summary>
        public List<Column> GetNeededColumns(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo, Func<Column, bool> precidate)
        {
            var list = new List<Column>();
            DistinctAdd(list, GetCalculatedColumnsFromDimensions(model, precidate));
            DistinctAdd(list, GetCalculatedColumnsFromFilter(model, extensionInfo, precidate));
            DistinctAdd(list, GetCalculatedColumnsFromValue(model, precidate));
            DistinctAdd(list, GetCalculatedColumnsFromCalcValue(model, precidate));
            DistinctAdd(list, GetCalculatedColumnsFromICalcFilter(model, precidate));
            DistinctAdd(list, GetCalculatedColumnsFromIOrderBy(model, precidate));

            return list;
        }

        private List<Column> GetCalculatedColumnsFromDimensions(AggregationModel model, Func<Column, bool> precidate)
        {
            var columns = new List<Column>();

            // A null Tables or Pivots collection leaves the query null, and the AddRange calls
            // below replace it with an empty sequence. Tables or pivots with null or empty
            // Dimensions are skipped.
            var rawDimCols = model.Tables?.Where(x => x.Dimensions?.Any() == true).SelectMany(x => x.Dimensions).Select(x => x.Column).Where(precidate);
            var pivDimCols = model.Pivots?.Where(x => x.Dimensions?.Any() == true).SelectMany(x => x.Dimensions).Select(x => x.Column).Where(precidate);
            columns.AddRange(rawDimCols ?? Enumerable.Empty<Column>());
            columns.AddRange(pivDimCols ?? Enumerable.Empty<Column>());

            return columns;
        }

        private List<Column> GetCalculatedColumnsFromFilter(AggregationModel model, IReadOnlyDictionary<string, object> extensionInfo, Func<Column, bool> precidate)
        {
            var columns = new List<Column>();

            if (ValidateTree(model.Filters))
            {
                columns.AddRange(IteratorTree(model.Filters, precidate));
            }
            // Only non-empty filter trees are walked: the model-level tree first, then each
            // table's tree, then each pivot's tree.
            columns.AddRange(model.Tables?.Where(x => ValidateTree(x.Filters)).Select(x => x.Filters).SelectMany(filter => IteratorTree(filter, precidate)) ?? Enumerable.Empty<Column>());
            columns.AddRange(model.Pivots?.Where(x => ValidateTree(x.Filters)).Select(x => x.Filters).SelectMany(filter => IteratorTree(filter, precidate)) ?? Enumerable.Empty<Column>());

            // A filter column with no table name is given the "COT_Table" entry from
            // extensionInfo. The name is assigned onto the column object that is returned, so the
            // later duplicate check compares the filled-in name.
            return columns.Select(x =>
            {
                if (string.IsNullOrEmpty(x.TableName))
                {
                    if (extensionInfo.TryGetValue("COT_Table", out var table))
                    {
                        this._logger.LogTrace($"Add filter column's table name: {table}");
                        x.TableName = table.ToString();
                    }
                    else
                        this._logger.LogTrace($"filter column's table name is null, and there is not any table name in extensionInfo.");
                }
                return x;
            }).ToList();
        }

        /// <summary>
        /// The walk is recursive. A Filter contributes its Columns, and any other item is treated
        /// as a nested FilterTree. The predicate runs on the flattened result at every level, so
        /// columns from deeper levels pass through it as well.
        /// </summary>
        private IEnumerable<Column> IteratorTree(FilterTree tree, Func<Column, bool> precidate)
        {
            return tree.Items.SelectMany(item =>
            {
                if (!(item is Filter filter))
                {
                    return IteratorTree(item as FilterTree, precidate);
                }
                return filter.Columns;
            }).Where(precidate);
        }

        private IEnumerable<Column> GetCalculatedColumnsFromValue(AggregationModel model, Func<Column, bool> precidate)
        {
            if (model.Pivots == null)
            {
                // Returns null instead of an empty list. DistinctAdd treats null as empty.
                return null;
            }
            return model.Pivots.Where(x => x.Values?.Any() == true).SelectMany(x => x.Values).Select(x => x.Column).Where(precidate);
        }

        private List<Column> GetCalculatedColumnsFromCalcValue(AggregationModel model, Func<Column, bool> precidate)
        {
            var columns = new List<Column>();

            // Each calculated value contributes the column of its Value. The next query adds the
            // columns it divides by.
            var pivCalcValues = model.Pivots?.Where(x => x.CalcValues?.Any() == true).SelectMany(x => x.CalcValues).Select(x => x.Value.Column).Where(precidate);
            // The divide-by columns are chosen by the value's runtime type. DateOffsetValue
            // contributes its single Subdate option column. Any other type throws, and because the
            // query is lazy the exception surfaces when AddRange enumerates it.
            var pivDividyCalcValues = model.Pivots?.Where(x => x.CalcValues?.Any() == true).SelectMany(x => x.CalcValues).SelectMany(calcValue =>
            {
                if (calcValue is AccumulationValue accumulationValue)
                {
                    return accumulationValue.DivideBy.Columns;
                }
                if (calcValue is IdentityValue identityValue)
                {
                    return identityValue.DivideBy.Columns;
                }
                if (calcValue is AggregationValue aggregationValue)
                {
                    return aggregationValue.DivideBy.Columns;
                }
                if (calcValue is RankValue rankValue)
                {
                    return rankValue.DivideBy.Columns;
                }
                if (calcValue is PercentValue percentValue)
                {
                    return percentValue.DivideBy.Columns;
                }
                if (calcValue is DateOffsetValue dateOffsetValue)
                {
                    return new Column[] { dateOffsetValue.Options.Subdate };
                }

                throw new Exception();
            }).Where(precidate);
            columns.AddRange(pivCalcValues ?? Enumerable.Empty<Column>());
            columns.AddRange(pivDividyCalcValues ?? Enumerable.Empty<Column>());

            return columns;
        }

        private List<Column> GetCalculatedColumnsFromICalcFilter(AggregationModel model, Func<Column, bool> precidate)
        {
            var columns = new List<Column>();
            // Calculated filters follow the same pattern. Only RankValueFilter and
            // IdentityValueFilter have divide-by columns, and any other filter type throws when
            // the query is enumerated.
            var pivCalcFilters = model.Pivots?.Where(x => x.CalcFilters?.Any() == true).SelectMany(x => x.CalcFilters).Select(x => x.Value.Column).Where(precidate);
            var pivDividyCalcFilters = model.Pivots?.Where(x => x.CalcFilters?.Any() == true).SelectMany(x => x.CalcFilters).SelectMany(calcFilter =>
            {
                if (calcFilter is RankValueFilter rankValueFilter)
                {
                    return rankValueFilter.DivideBy.Columns;
                }
                if (calcFilter is IdentityValueFilter identityValueFilter)
                {
                    return identityValueFilter.DivideBy.Columns;
                }
                throw new Exception();
            }).Where(precidate);
            columns.AddRange(pivCalcFilters ?? Enumerable.Empty<Column>());
            columns.AddRange(pivDividyCalcFilters ?? Enumerable.Empty<Column>());

            return columns;
        }

        private IEnumerable<Column> GetCalculatedColumnsFromIOrderBy(AggregationModel model, Func<Column, bool> precidate)
        {
            if (model.Pivots == null)
            {
                return null;
            }
            // Only pivot dimensions sorted by an OrderByValue contribute, and they contribute the
            // column of that sort value. A null Pivots returns null, as in
            // GetCalculatedColumnsFromValue.
            return model.Pivots.Where(x => x.Dimensions?.Any() == true).SelectMany(x => x.Dimensions).Where(x => x.OrderBy is OrderByValue).Select(x => (x.OrderBy as OrderByValue).Value.Column).Where(precidate);
        }

        /// <summary>
        /// A tree counts as usable only if it is non-null and has at least one item. A null Items
        /// list is treated the same as an empty one.
        /// </summary>
        private bool ValidateTree(FilterTree tree)
        {
            if (tree == null)
            {
                return false;
            }
            if (tree.Items?.Any() != true)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each incoming column is checked with a linear scan of the list, so the first occurrence
        /// and its position are kept. A null input adds nothing.
        /// </summary>
        private void DistinctAdd(List<Column> list, IEnumerable<Column> columns)
        {
            foreach (var item in columns ?? Enumerable.Empty<Column>())
            {
                if (!list.Any(x => Equals(x, item)))
                {
                    list.Add(item);
                }
            }
        }

        /// <summary>
        /// Columns match on TableName, ColumnId and SubColumnType only. TimezoneOffset and
        /// IsCustomAttribute are not compared. A null x matches only a null y.
        /// </summary>
        private bool Equals(Column x, Column y)
        {
            if (x == null)
                return y == null;
            return x.TableName == y.TableName && x.ColumnId == y.ColumnId && x.SubColumnType == y.SubColumnType;
        }

    }
}
