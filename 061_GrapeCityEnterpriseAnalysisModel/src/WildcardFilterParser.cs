/*
 * Turns a text-pattern filter into a DAX expression tree that tests a column, or a given left-hand
 * expression, against a pattern. Small local lambdas build the pieces: optional Upper wrapping for
 * case-insensitive matching, optional NOT for exclusion, and function calls that can take extra
 * integer arguments. StartsWith and EndsWith compare a LEFT or RIGHT slice as long as the pattern
 * with the pattern itself. Contains tests the FIND position, and EqualsValues compares the whole
 * value. An empty pattern for EqualsValues yields null, and unlisted types raise an
 * unsupported-type exception.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisService.Facade;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DAX;
using Microsoft.Extensions.Logging;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;


namespace GrapeCity.Enterprise.Analysis.Modeling.Query.JsonToDaxEngine
{
    internal class WildcardFilterParser : FilterParserBase
    {
        private readonly Column _column;
        private readonly FilterByWildcard _filterBy;

        public WildcardFilterParser(Column column, FilterByWildcard filterBy, List<CustomAttributeExt> customAttributes, DaxExpressionItem dateoffsetItem
            , IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
            : base(customAttributes, dateoffsetItem, extensionInfo, loggerFactory, modelContext)
        {
            _column = column;
            _filterBy = filterBy;
        }
        /// <summary>
        /// With this constructor _column stays null, so the column fallback in ParseFilter receives
        /// null if neither DateoffsetItem nor LeftCondition is set.
        /// </summary>
        public WildcardFilterParser(DaxExpressionItem left, FilterByWildcard filterBy, List<CustomAttributeExt> customAttributes, DaxExpressionItem dateoffsetItem
            , IReadOnlyDictionary<string, object> extensionInfo, ILoggerFactory loggerFactory, IModelContext modelContext)
            : base(customAttributes, dateoffsetItem, left, extensionInfo, loggerFactory, modelContext)
        {
            _filterBy = filterBy;
        }

        public override DaxExpressionItem ParseFilter()
        {
            var name = DateoffsetItem ?? LeftCondition ?? CreatLefDaxExpressionItem(_column, null);

            // A null pattern becomes a constant holding null rather than raising here.
            var pattern = new DaxExpressionItem(_filterBy.Range.Pattern?.ToString(), DaxExpressionType.Constant);

			Func<DaxExpressionItem, DaxExpressionItem> upperFunc = (exp) =>
				new DaxExpressionItem("Upper", DaxExpressionType.Function, new DaxExpressionItem[] { exp });

            // For case-insensitive matching each helper applies this to both the value side and
            // the pattern side, so both are upper-cased and compare alike.
            Func<DaxExpressionItem, DaxExpressionItem> upperOrNotFunc = (exp) =>
                _filterBy.Range.CaseSensitive ? exp : upperFunc(exp);

            Func<DaxExpressionItem, DaxExpressionItem> notFunc = (exp) =>
                new DaxExpressionItem("NOT", DaxExpressionType.Function, new DaxExpressionItem[] { exp });

            Func<DaxExpressionItem, DaxExpressionItem> excludeOrNot = (exp) =>
                _filterBy.Exclude ? notFunc(exp) : exp;

            // Builds funName(name, pattern) and appends each integer in others as a constant
            // argument; when others is null, only the two arguments are emitted.
            Func<string, DaxExpressionItem, DaxExpressionItem, int[], DaxExpressionItem> funcExp = (funName, name, pattern, others) =>
                {
                    var func = new DaxExpressionItem(funName, DaxExpressionType.Function, new[] { name, pattern });
                    if (others != null)
                    {
                        func.Arguments.AddRange(others.Select(x => new DaxExpressionItem(x, DaxExpressionType.Constant)));
                    }
                    return func;
                };

            // For pattern "ab" with StartsWith this yields LEFT(name, LEN("ab")) = "ab". When
            // case-insensitive, Upper wraps the LEFT call and the right-hand pattern, while the
            // LEN argument keeps the raw pattern since only the length matters.
            Func<string, DaxExpressionItem, DaxExpressionItem, DaxExpressionItem> startsWithEndsWithExp = (startOrend, name, pattern) =>
                    excludeOrNot(new DaxExpressionItem("=", DaxExpressionType.Operator, new[]
                     {
                            upperOrNotFunc(funcExp(startOrend, name,
                                 new DaxExpressionItem("LEN", DaxExpressionType.Function, new DaxExpressionItem[] { pattern }), null)),
                           upperOrNotFunc(pattern),
                     }));

            // FIND receives the pattern as the text to find and the value as the text searched,
            // and a position above 0 counts as a match. Exclude is applied inside this helper, so
            // the switch returns it unchanged.
            Func<DaxExpressionItem, DaxExpressionItem, DaxExpressionItem> contains = (name, pattern) =>
                        excludeOrNot(new DaxExpressionItem(">", DaxExpressionType.Operator, new DaxExpressionItem[]
                         {
                               funcExp("FIND", upperOrNotFunc(pattern),upperOrNotFunc(name),null),
                              new DaxExpressionItem(0, DaxExpressionType.Constant),
                         }));

            // Whole-value equality, with both sides upper-cased unless the match is
            // case-sensitive.
            Func<DaxExpressionItem, DaxExpressionItem, DaxExpressionItem> equals = (name, pattern) =>
                    excludeOrNot(new DaxExpressionItem("=", DaxExpressionType.Operator, new DaxExpressionItem[]
                     {
                            upperOrNotFunc(name),
                           upperOrNotFunc(pattern),
                     }));

            switch (_filterBy.Type)
            {
                case FilterByTypeEnum.StartsWith:
                    {
                        return startsWithEndsWithExp("LEFT", name, pattern);
                    }
                case FilterByTypeEnum.EndsWith:
                    {
                        return startsWithEndsWithExp("RIGHT", name, pattern);
                    }
                case FilterByTypeEnum.Contains:
                    {
                        return contains(name, pattern);
                    }
                case FilterByTypeEnum.EqualsValues:
                    {
                        // Only a non-empty pattern produces a filter; a null or empty one breaks
                        // out of the switch and the method returns null instead of an expression.
                        if (!string.IsNullOrEmpty(_filterBy.Range.Pattern))
                        {
                            return equals(name, pattern);
                        }
                        break;
                    }
                default:
                    {
                        throw Exceptions.FilterByTypeNotSupported();
                    }
            }

            return null;
        }
    }
}
