/*
 * Turns dataset filters, given either as a flat list or as a nested tree of AND/OR groups, into a
 * tree of operation, column, parameter, literal and list expression nodes. Lists and groups are
 * folded left to right into nested binary nodes, and each single rule goes through MakeExp, which
 * picks a column or parameter as the left operand and builds the right operand through closures so
 * that each operator can supply its own LIKE pattern. The static helpers decide whether either
 * side of a filter refers to a parameter, and from that whether a filter or tree is dashboard
 * compatible.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class FilterToExpConverter
    {
        private readonly ILogger _logger;

        public FilterToExpConverter(ILoggerFactory loggerFactory)
        {
            // With a null factory, no logger is created and the field stays null.
            _logger = loggerFactory?.CreateLogger<FilterToExpConverter>();
        }

        /// <summary>
        /// Folds left with AND, so filters [a, b, c] become AND(AND(a, b), c); a single filter is
        /// returned on its own, and an empty list makes First throw InvalidOperationException.
        /// </summary>
        public IExpression ToIExpression(List<DataSetFilter> filters)
        {
            IExpression exp = MakeExp(filters.First());
            foreach (DataSetFilter filter in filters.Skip(1))
            {
                IExpression tmpExp = MakeExp(filter);                
                exp = CombineExp(exp, tmpExp);
            }

            return exp;
        }

        public IExpression ToIExpression(DataSetFilterTree filterTree)
        {
            return Visit(filterTree);
        }

        /// <summary>
        /// Recurses through the tree, so groups may nest to any depth; an AND or OR group with no
        /// items makes First throw, and a Rule node is handed to MakeExp as a filter.
        /// </summary>
        private IExpression Visit(DataSetFilterTree tree)
        {
            switch (tree.ConditionType)
            {
                case ConditionType.AndGroup:
                    {
                        List<IExpression> subExpression = tree.ConditionItems.Select(p => Visit(p)).ToList();
                        IExpression exp = subExpression.First();
                        foreach (var sub in subExpression.Skip(1))
                        {
                            exp = CombineExp(exp, sub);
                        }

                        return exp;
                    }

                case ConditionType.OrGroup:
                    {
                        List<IExpression> subExpression = tree.ConditionItems.Select(p => Visit(p)).ToList();
                        IExpression exp = subExpression.First();
                        foreach (var sub in subExpression.Skip(1))
                        {
                            exp = CombineExp(exp, sub, "OR");
                        }

                        return exp;
                    }

                case ConditionType.Rule:
                    return MakeExp(tree);

                default:
                    throw new NotSupportedException($"not supported condition type: {tree.ConditionType}");
            }
        }

        /// <summary>
        /// Builds a binary node with exactly two children, defaulting to AND; repeated calls from
        /// the folds give a left-deep chain rather than one wide node.
        /// </summary>
        private IExpression CombineExp(IExpression first, IExpression second, string @operator = "AND")
        {
            return new OperationExpression
            {
                OperationType = OperationType.Binary,
                Operator = @operator,
                SubExpressions = new IExpression[] {first, second }
            };
        }

        private IExpression GetParamExpression(string parameIdentifier, string format)
        {
            var param = new ParamExpression
            {
                ParamName = "@" + parameIdentifier
            };

            if (!string.IsNullOrEmpty(format))
            {
                return new FunctionExpression
                {
                    FunctionName = "Format",
                    SubExpressions = new List<IExpression>()
                    {
                        param,
                        new LiteralValueExpression {Value = format, ValueType = LiteralValueType.String}
                    }
                };
            }

            return param;
        }

        /// <summary>
        /// The value is always typed as a string literal, even for numbers; with format "{0}%" the
        /// value "abc" becomes "abc%".
        /// </summary>
        private IExpression GetValueExpression(string value, string format)
        {
            return new LiteralValueExpression
            {
                Value = string.IsNullOrEmpty(format) ? value : String.Format(format, value),
                ValueType = LiteralValueType.String,
                SubExpressions = new List<IExpression>()
            };
        }

        /// <summary>
        /// Flattens one level of JSON arrays, so elements [1, [2, 3]] become the list '1', '2',
        /// '3'; every element is stored as its text with no format.
        /// </summary>
        private IExpression GetValueExpression(IEnumerable valueArray)
        {
            var listValue = new ListExpression
            {
                SubExpressions = new List<IExpression>()
            };
            foreach (var value in valueArray)
            {
                if (value is Newtonsoft.Json.Linq.JArray j)
                {
                    foreach (var jv in j.Cast<object>())
                    {
                        listValue.SubExpressions.Add(GetValueExpression(jv.ToString(), String.Empty));
                    }
                }
                else
                {
                    listValue.SubExpressions.Add(GetValueExpression(value.ToString(), String.Empty));
                }
            }

            return listValue;
        }

        private IExpression GetNullValueExpression()
        {
            return new LiteralValueExpression
            {
                ValueType = LiteralValueType.Null,
                SubExpressions = new List<IExpression>()
            };
        }

        private IExpression CreateBinaryExpression(string op, IExpression exp1, IExpression exp2)
        {
            return new OperationExpression
            {
                OperationType = OperationType.Binary,
                Operator = op,
                SubExpressions = new List<IExpression>()
                {
                    exp1, exp2
                }
            };
        }

        /// <summary>
        /// Each tuple becomes its own binary node, and all of them sit as children of one AND node,
        /// two of them in the "between" case.
        /// </summary>
        private IExpression CreateCompoundBinaryExpression(params (string op, IExpression exp1, IExpression exp2)[] list)
        {
            return new OperationExpression
            {
                OperationType = OperationType.Binary,
                Operator = "AND",
                SubExpressions = list.Select(tup => CreateBinaryExpression(tup.op, tup.exp1, tup.exp2)).ToList()
            };
        }

        /// <summary>
        /// Arrays and lists of reference-type elements qualify through covariance, JArray included,
        /// while a List&lt;int&gt; would not, because covariance does not apply to value types.
        /// </summary>
        private bool IsFilterArrayValue(object modelValue, out IEnumerable<object> valueArray)
        {
            valueArray = null;
            if (modelValue != null && !(modelValue is string) && modelValue is IEnumerable<object> ie)
            {
                valueArray = ie;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one comparison for a single rule; the right operand is deferred in closures
        /// because the pattern format is only known once the operator is matched below.
        /// </summary>
        private IExpression MakeExp(DataSetFilter filter)
        {
            IExpression leftExp;
            if (!IsFilterLeftOperandReferencingParameter(filter))
            {
                leftExp = new ColumnExpression
                {
                    ColumnName = filter.Column
                };
            }
            else
            {
                // TrimStart drops every leading "@" and GetParamExpression adds exactly one back,
                // so "@@x" and "@x" both become parameter @x.
                leftExp = GetParamExpression(filter.Column.TrimStart('@'), null);
            }

            Func<string, IExpression> rightExpFunc;
            Func<string, IExpression> secondRightExpFunc = null;
            Func<string, IExpression> rightNullValueFunc = _ => GetNullValueExpression();

            if (StringComparer.InvariantCultureIgnoreCase.Equals(filter.FilterValueDataType, "Parameter"))
            {
                // the param is a dataset query param
                // the expression param name needs to be changed to prepare for execution
                if (IsFilterArrayValue(filter.FilterValue.First, out var valueArray))
                {
                    // Only the first element names the parameter; any further elements are
                    // ignored, and an empty array makes First throw.
                    var pName = valueArray.First().ToString();
                    rightExpFunc = (format) => GetParamExpression(pName, format);
                }
                else
                {
                    rightExpFunc = (format) => GetParamExpression(filter.FilterValue.First.ToString(), format);
                }

                if (filter.FilterValue.Second != null)
                {
                    if (IsFilterArrayValue(filter.FilterValue.Second, out var secondValueArray))
                    {
                        var pName = secondValueArray.First().ToString();
                        secondRightExpFunc = (format) => GetParamExpression(pName, format);
                    }
                    else
                    {
                        secondRightExpFunc = (format) => GetParamExpression(filter.FilterValue.Second.ToString(), format);
                    }
                }
            }
            else
            {
                // For a literal array the format argument is ignored, so a pattern operator such
                // as "contains" gets the plain list, and the second value is not read at all.
                if (IsFilterArrayValue(filter.FilterValue.First, out var firstValueArray))
                {
                    rightExpFunc = (format) => GetValueExpression(firstValueArray);
                }
                else
                {
                    // The closure reads FilterValue.First when it runs, not when it is created,
                    // which happens in the switch below.
                    rightExpFunc = (format) => GetValueExpression(filter.FilterValue.First.ToString(), format);
                    if (filter.FilterValue.Second != null)
                    {
                        if (IsFilterArrayValue(filter.FilterValue.Second, out var secondValueArray))
                        {
                            secondRightExpFunc = (format) => GetValueExpression(secondValueArray);
                        }
                        else
                        {
                            secondRightExpFunc = (format) => GetValueExpression(filter.FilterValue.Second.ToString(), format);
                        }
                    }
                }
            }

            // Matching is on the lowercased operator, so "StartsWith" and "startswith" behave
            // alike.
            switch (filter.Operator.ToLower())
            {
                case "=":
                    return CreateBinaryExpression("=", leftExp, rightExpFunc(null));
                case "<":
                    return CreateBinaryExpression("<", leftExp, rightExpFunc(null));
                case ">":
                    return CreateBinaryExpression(">", leftExp, rightExpFunc(null));
                case "<=":
                    return CreateBinaryExpression("<=", leftExp, rightExpFunc(null));
                case ">=":
                    return CreateBinaryExpression(">=", leftExp, rightExpFunc(null));
                case "!=":
                    return CreateBinaryExpression("!=", leftExp, rightExpFunc(null));
                // Both null checks ignore the filter value and compare against a null literal.
                case "is":
                    return CreateBinaryExpression("IS", leftExp, rightNullValueFunc(null));
                case "notis":
                    return CreateBinaryExpression("IS NOT", leftExp, rightNullValueFunc(null));
                case "between":
                    // Inclusive range: "between" 5 and 10 gives AND(col >= '5', col <= '10'), with
                    // the same left node object under both children.
                    return CreateCompoundBinaryExpression((">=", leftExp, rightExpFunc(null)), ("<=", leftExp, secondRightExpFunc(null)));
                case "startswith":
                    // "startswith" on "ab" gives col LIKE 'ab%'; for a parameter it gives col LIKE
                    // Format(@p, '{0}%').
                    return CreateBinaryExpression("LIKE", leftExp, rightExpFunc("{0}%"));
                case "notstartswith":
                    return CreateBinaryExpression("NOT LIKE", leftExp, rightExpFunc("{0}%"));
                case "endswith":
                    return CreateBinaryExpression("LIKE", leftExp, rightExpFunc("%{0}"));
                case "notendswith":
                    return CreateBinaryExpression("NOT LIKE", leftExp, rightExpFunc("%{0}"));
                case "contains":
                    return CreateBinaryExpression("LIKE", leftExp, rightExpFunc("%{0}%"));
                case "notcontains":
                    return CreateBinaryExpression("NOT LIKE", leftExp, rightExpFunc("%{0}%"));
                case "in":
                    return CreateBinaryExpression("IN", leftExp, rightExpFunc(null));
                case "notin":
                    return CreateBinaryExpression("NOT IN", leftExp, rightExpFunc(null));
                default:
                    // Any unlisted operator ends here, with no message naming it.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Called without a parameter list, so a plain "@" column or a "Parameter" value type alone
        /// makes the filter incompatible, whatever the parameter's type.
        /// </summary>
        public static bool IsDashboardCompatibleFilter(DataSetFilter filter)
        {
            if (IsFilterLeftOperandReferencingParameter(filter))
            {
                return false;
            }

            if (IsFilterRightOperandReferencingParameter(filter))
            {
                return false;
            }

            return true;
        }

        public static bool IsDashboardCompatibleFilterTree(DataSetFilterTree filterTree)
        {
            // Hands IsEmpty a predicate that matches incompatible filters and returns its answer
            // unchanged.
            return filterTree.IsEmpty(f => !IsDashboardCompatibleFilter(f));
        }

        public static bool IsFilterLeftOperandReferencingParameter(DataSetFilter filter, List<DataSetQueryParameter> queryParameters = null)
        {
            bool filterLeftIsParam = filter.Column.StartsWith("@");
            if (queryParameters == null)
            {
                return filterLeftIsParam;
            }

            if (filterLeftIsParam)
            {
                var pName = filter.Column.TrimStart('@');
                // Names are compared case-sensitively after the "@" is stripped, and a name with
                // no definition throws instead of returning false.
                var p = queryParameters.FirstOrDefault(p => p.Name == pName) ?? throw new InvalidOperationException("Can not find dataset parameter definition.");
                if (p.ParameterType == "User Context" || p.ParameterType == "Organization Context")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Follows the same rules as the left-side check, but keys on the "Parameter" value type
        /// and looks only at the first value, never at Second.
        /// </summary>
        public static bool IsFilterRightOperandReferencingParameter(DataSetFilter filter, List<DataSetQueryParameter> queryParameters = null)
        {
            bool filterValueIsParam = StringComparer.InvariantCultureIgnoreCase.Equals(filter.FilterValueDataType, "Parameter");

            if (queryParameters == null)
            {
                return filterValueIsParam;
            }

            if (filterValueIsParam)
            {
                // The first value's text, or its first element's text for an array, is taken as
                // the parameter name when it is looked up in the definitions.
                var p1Name = filter.FilterValue.First is IEnumerable<object> p1Values && !(filter.FilterValue.First is string) ? p1Values.First().ToString() : filter.FilterValue.First.ToString();
                // As on the left side, a parameter name with no matching definition throws
                // InvalidOperationException.
                var p = queryParameters.FirstOrDefault(p => p.Name == p1Name) ?? throw new InvalidOperationException("Can not find dataset parameter definition.");
                if (p.ParameterType == "User Context" || p.ParameterType == "Organization Context")
                {
                    return true;
                }
            }

            return false;
        }
    }
}
