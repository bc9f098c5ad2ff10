/*
 * Turns a range filter into a DAX expression tree for one column or for a given left-hand
 * expression. ParseFilter gets a comparison from BuildRangeExp and wraps it in NOT when the filter
 * excludes. The filter type picks one of three results: a two-sided AND, a lower-bound check or an
 * upper-bound check. Any other type raises an unsupported-type exception. Bounds can be read as
 * percentages and scaled down before use.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{

    internal class RangeFilterParser : FilterParserBase
    {
        private readonly Column _column;
        private readonly FilterByRange _filterBy;
        /// <summary>
        /// When set, each non-null bound is divided by 100, so a Min of 25 becomes the constant
        /// 0.25.
        /// </summary>
        private readonly bool _usePercentage;

        public RangeFilterParser(Column column, FilterByRange filterBy, bool usePercentage, List<CustomAttributeExt> customAttributes, DaxExpressionItem dateoffsetItem
            , IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
            : base(customAttributes, dateoffsetItem, extensionInfo, loggerFactory, modelContext)
        {
            _column = column;
            _filterBy = filterBy;
            _usePercentage = usePercentage;
        }
        /// <summary>
        /// With this constructor _column stays null, so the column fallback in BuildRangeExp
        /// receives null if neither DateoffsetItem nor LeftCondition is set.
        /// </summary>
        public RangeFilterParser(DaxExpressionItem left, FilterByRange filterBy, bool usePercentage, List<CustomAttributeExt> customAttributes, DaxExpressionItem dateoffsetItem
            , IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
            : base(customAttributes, dateoffsetItem, left, extensionInfo, loggerFactory, modelContext)
        {
            _filterBy = filterBy;
            _usePercentage = usePercentage;
        }

        public override DaxExpressionItem ParseFilter()
        {
            var orExp = BuildRangeExp();
            // Exclude negates the whole chosen expression, including the AND of both bounds,
            // rather than flipping each operator.
            return _filterBy.Exclude ? new DaxExpressionItem("NOT", DaxExpressionType.Function, new [] { orExp }) : orExp;
        }

        private DaxExpressionItem BuildRangeExp()
        {
            // The compared expression prefers the date-offset item, then the left condition, and
            // only then builds one from the column.
            var name = DateoffsetItem ?? LeftCondition ?? CreatLefDaxExpressionItem(_column, null);

            // The inclusive flags choose the operators: MinIncluded true gives >= and false gives
            // >, and MaxIncluded picks <= or < the same way.
            var gt = _filterBy.Range.MinIncluded ? ">=" : ">";
            var lt = _filterBy.Range.MaxIncluded ? "<=" : "<";

            var blankDaxExp = new DaxExpressionItem(DBNull.Value, DaxExpressionType.Null);

            var minDaxExp = new DaxExpressionItem(_filterBy.Range.Min, DaxExpressionType.Constant);
            // A null bound becomes the DAX blank node; otherwise, with percentages on, the bound
            // is converted to double and divided by 100 instead of being passed as given.
            var minExp = _filterBy.Range.Min == null ? blankDaxExp : (_usePercentage ? new DaxExpressionItem(Convert.ToDouble(_filterBy.Range.Min) / 100.0, DaxExpressionType.Constant) : minDaxExp);

            var maxDaxExp = new DaxExpressionItem(_filterBy.Range.Max, DaxExpressionType.Constant);
            var maxExp = _filterBy.Range.Max == null ? blankDaxExp : (_usePercentage ? new DaxExpressionItem(Convert.ToDouble(_filterBy.Range.Max) / 100.0, DaxExpressionType.Constant) : maxDaxExp);

            var minMax = new DaxExpressionItem(lt, DaxExpressionType.Operator, new[] { name, maxExp });

            var betweenGtMin = new DaxExpressionItem(gt, DaxExpressionType.Operator, new[] { name, minExp });

            // All three candidate expressions are built up front and share the same name and bound
            // nodes; the switch below only decides which one to return.
            var minMinMax = new DaxExpressionItem("And", DaxExpressionType.Function, new[] { minMax, betweenGtMin });

            switch (_filterBy.Type)
            {
                case FilterByTypeEnum.BetweenValues:
                    {
                        // A DAX blank stands in for a missing bound, so this chooses a
                        // one-sided check when only Min or only Max is set; with neither set the
                        // upper check against blank is returned.
                        if (_filterBy.Range.Min != null && _filterBy.Range.Max != null)
                        {
                            return minMinMax;

                        }
                        else if (_filterBy.Range.Min != null)
                        {
                            return betweenGtMin;

                        }
                        else
                        {
                            return minMax;
                        }
                    }
                // AfterValue and BeforeValue each use one bound without checking it for null, so a
                // missing bound yields a comparison against blank.
                case FilterByTypeEnum.AfterValue:
                    {
                        return betweenGtMin;
                    }
                case FilterByTypeEnum.BeforeValue:
                    {
                        return minMax;
                    }
                default:
                    {
                        throw Exceptions.FilterByTypeNotSupported();
                    }
            }
        }
    }
}
