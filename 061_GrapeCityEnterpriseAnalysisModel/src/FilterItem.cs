/*
 * Turns a FilterTree into one DaxExpressionItem. BuildTree starts ParseWhere, which recurses
 * through nested trees and sends each leaf Filter to ParseFilter. ParseFilter picks an exact,
 * range or wildcard parser from the FilterBy type and returns that parser's expression. Sibling
 * results are combined pairwise into function nodes named after the tree's Type. An extra-info
 * handler built in the full constructor supplies the default table name for columns that have
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.AnalysisService.Facade;
using Microsoft.Extensions.Logging;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class FilterItem
    {
        /// <summary>
        /// Root tree for BuildTree; when it is null, BuildTree returns null.
        /// </summary>
        protected FilterTree Tree;
        private readonly IModelContext _modelContext;
        private readonly IReadOnlyDictionary<string, object> _extensionInfo;
        private readonly IExtraInfoHandler _extraInfoHandler;
	    private readonly ILoggerFactory _loggerFactory;

		public List<CustomAttributeExt> CustomAttributes { get; set; }

        public FilterItem(FilterTree tree, List<CustomAttributeExt> customAttributes, IModelContext modelContext, IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory)
        {
            CustomAttributes = customAttributes;
            Tree = tree;
            _modelContext = modelContext;
            _extensionInfo = extensionInfo;
            _loggerFactory = loggerFactory;
            _extraInfoHandler = ExtraHandlerFactory.CreateExtraHandler(extensionInfo, customAttributes, loggerFactory, modelContext, null, null);
        }

        /// <summary>
        /// Sets only CustomAttributes, so Tree stays null and BuildTree returns null; the context,
        /// logger and extra-info handler are also left unset.
        /// </summary>
        public FilterItem(List<CustomAttributeExt> customAttributes)
        {
            CustomAttributes = customAttributes;
        }

        public DaxExpressionItem BuildTree()
        {
            if (Tree != null)
            {
                return ParseWhere(Tree);
            }
            return null;
        }

        protected DaxExpressionItem ParseWhere(FilterTree tree)
        {
            // When Helper.ValidateTree returns true for the tree, the result is null instead of an
            // expression.
            if (Helper.ValidateTree(tree))
                return null;

            var wheres = new List<DaxExpressionItem>();
            var items = tree.Items;
            var condition = tree.Type.ToString();
            for (int i = 0; i < items?.Length; i++)
            {
                var filter = items[i] as Filter;
                if (filter != null)
                    wheres.Add(ParseFilter(filter));
                else
                    wheres.Add(ParseWhere(items[i] as FilterTree));
            }
            // Two or more results are folded left into nested binary calls of the tree's Type
            // name: for items a, b and c the result is Type(Type(a, b), c). A single result is
            // returned unchanged.
            if (wheres.Count != 1)
            {
                return wheres.Aggregate((DaxExpressionItem expr1, DaxExpressionItem expr2) => new DaxExpressionItem(condition
                    , DaxExpressionType.Function
                    , new[] { expr1, expr2 }));
            }
            return wheres[0];
        }

        public DaxExpressionItem ParseFilter(Filter filter, DaxExpressionItem dateoffsetItem = null)
        {
            // Each column with a null or empty TableName is given the handler's default table name
            // before the columns are passed to a parser.
            var columns = filter.Columns.Select(x => { x.TableName = string.IsNullOrEmpty(x.TableName) ? _extraInfoHandler.GetDefaultTableName() : x.TableName; return x; }).ToArray();
            var filterBy = filter.FilterBy;
            switch (filterBy.Type)
            {
                // Exact filters receive every column; the range and wildcard cases below pass only
                // the first column.
                case FilterByTypeEnum.FilterByExact:
                    return new ExactFilterParser(columns, filterBy as FilterByExact, CustomAttributes, dateoffsetItem, _modelContext, _extensionInfo, _loggerFactory).ParseFilter();
                case FilterByTypeEnum.FilterByAbove:
                case FilterByTypeEnum.FilterByBelow:
                case FilterByTypeEnum.FilterByBetween:
                    // Percentage handling is off here; only the overload that takes a prebuilt
                    // left expression can switch it on.
                    return new RangeFilterParser(columns[0], filterBy as FilterByRange, false, CustomAttributes, dateoffsetItem, _extensionInfo, _loggerFactory, _modelContext).ParseFilter();
                case FilterByTypeEnum.FilterByStartsWith:
                case FilterByTypeEnum.FilterByEndsWith:
                case FilterByTypeEnum.FilterByContains:
                case FilterByTypeEnum.FilterByIsEmpty:
                    return new WildcardFilterParser(columns[0], filterBy as FilterByWildcard, CustomAttributes, dateoffsetItem, _extensionInfo, _loggerFactory, _modelContext).ParseFilter();
                default:
                    // A FilterBy type not listed above throws instead of producing an expression.
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }

        /// <summary>
        /// Uses the same dispatch as the column overload, but starts from an already built left
        /// expression instead of columns, and forwards usePercentage to the range parser.
        /// </summary>
        public DaxExpressionItem ParseFilter(DaxExpressionItem left, IFilterBy filterBy, DaxExpressionItem dateoffsetItem = null, bool usePercentage = false)
        {
            switch (filterBy.Type)
            {
                case FilterByTypeEnum.FilterByExact:
                    return new ExactFilterParser(left, filterBy as FilterByExact, CustomAttributes, dateoffsetItem, _modelContext, _extensionInfo, _loggerFactory).ParseFilter();
                case FilterByTypeEnum.FilterByAbove:
                case FilterByTypeEnum.FilterByBelow:
                case FilterByTypeEnum.FilterByBetween:
                    return new RangeFilterParser(left, filterBy as FilterByRange, usePercentage, CustomAttributes, dateoffsetItem, _extensionInfo, _loggerFactory, _modelContext).ParseFilter();
                case FilterByTypeEnum.FilterByStartsWith:
                case FilterByTypeEnum.FilterByEndsWith:
                case FilterByTypeEnum.FilterByContains:
                case FilterByTypeEnum.FilterByIsEmpty:
                    return new WildcardFilterParser(left, filterBy as FilterByWildcard, CustomAttributes, dateoffsetItem, _extensionInfo, _loggerFactory, _modelContext).ParseFilter();
                default:
                    throw Exceptions.FilterByTypeNotSupported();
            }
        }
    }
}
