/*
 * Maps parser operator symbols and keywords to the function names in FunctionNames, and recognizes
 * calls to comparison and logic functions. GetFunction lowercases its input and looks in the unary
 * or the binary table, as the caller asks. So a minus sign becomes Negate or Subtract depending on
 * arity, and an unknown operator gives null instead of an error.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Definition
{
    internal static class FunctionMapper
    {
        /// <summary>
        /// Local copies of some date and arithmetic names. Their values equal the same-named
        /// FunctionNames constants.
        /// </summary>
        internal const string Year = "Year";
        internal const string Month = "Month";
        internal const string Day = "Day";
        internal const string DayOfYear = "DayOfYear";
        internal const string DateOnly = "DateOnly";
        internal const string DateAdd = "DateAdd";
        internal const string Add = "Add";
        internal const string Negate = "Negate";

        /// <summary>
        /// Keys must be lowercase because GetFunction lowercases before the lookup, so NOT and Not
        /// both reach FunctionNames.Not.
        /// </summary>
        private static readonly Dictionary<string, string> UnaryFunctionAndOperatorsToSemanitcFunctionMap =
            new Dictionary<string, string>
            {
                {"not", FunctionNames.Not},
                {"-", FunctionNames.Negate},
            };

        /// <summary>
        /// The same lowercase-key rule applies here; symbol keys are unchanged by lowercasing.
        /// </summary>
        private static readonly Dictionary<string, string> BinaryFunctionAndOperatorsToFunctionMap =
            new Dictionary<string, string>
            {
                {"+", FunctionNames.Add},
                {"-", FunctionNames.Subtract},
                {"*", FunctionNames.Multiply},
                {"/", FunctionNames.Divide},
                {"%", FunctionNames.Mod},
                {"=", FunctionNames.EqualTo},
                {">", FunctionNames.GreaterThan},
                {">=", FunctionNames.GreaterThanOrEqualTo},
                {"<", FunctionNames.LessThan},
                {"<=", FunctionNames.LessThanOrEqualTo},
                {"<>", FunctionNames.NotEqualTo},
                {"^", FunctionNames.Exponential},
                {"and", FunctionNames.And},
                {"or", FunctionNames.Or},                
            };

        /// <summary>
        /// The six comparison names that IsComparisonFunction recognizes.
        /// </summary>
        private static readonly IList<string> ComparisonFunctionNames = new List<string>
        {
            FunctionNames.EqualTo,
            FunctionNames.GreaterThan,
            FunctionNames.GreaterThanOrEqualTo,
            FunctionNames.LessThan,
            FunctionNames.LessThanOrEqualTo,
            FunctionNames.NotEqualTo
        };

        internal static string GetFunction(string functionName, bool isUnary)
        {
            // Both null and empty input throw ArgumentNullException.
            if (string.IsNullOrEmpty(functionName))
            {
                throw new ArgumentNullException("functionName");
            }

            var key = functionName.ToLowerInvariant();

            // Example: ("AND", false) gives the key "and", which maps to And. ("-", true) gives
            // Negate. ("+", true) gives null, because + has no unary entry.
            return isUnary
                ? (UnaryFunctionAndOperatorsToSemanitcFunctionMap.ContainsKey(key)
                    ? UnaryFunctionAndOperatorsToSemanitcFunctionMap[key]
                    : null)
                : (BinaryFunctionAndOperatorsToFunctionMap.ContainsKey(key)
                    ? BinaryFunctionAndOperatorsToFunctionMap[key]
                    : null);
        }

        internal static bool IsComparisonFunction(string functionName)
        {
            // Matching is exact and case-sensitive, so "equalto" is not recognized.
            return ComparisonFunctionNames.Any(name => name == functionName);
        }

        /// <summary>True for a call of a comparison function, such as EqualTo(a, b).</summary>
        internal static bool IsComparisonExpression(ExpressionItem expression)
        {
            return expression.Type == ExpressionType.Function && IsComparisonFunction(expression.Value.ToString());
        }

        /// <summary>True for a call of And, Or or Not.</summary>
        internal static bool IsLogicExpression(ExpressionItem expression)
        {
            var name = expression.Value.ToString();
            // Value is converted to text before Type is checked, so Value must be non-null even
            // for items that are not functions.
            return expression.Type == ExpressionType.Function
                && (name == FunctionNames.And || name == FunctionNames.Or || name == FunctionNames.Not);
        }
    }
}
