using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

namespace SemanticModelDataProvider.Query
{
    /// <summary>
    /// Maps the operators of a filter text to the semantic model's function names.
    /// </summary>
    internal static class FunctionMapper
    {
        private static readonly Dictionary<string, string> BinaryOperators = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["+"] = FunctionNames.Add,
            ["-"] = FunctionNames.Subtract,
            ["*"] = FunctionNames.Multiply,
            ["/"] = FunctionNames.Divide,
            ["%"] = FunctionNames.Mod,
            ["^"] = FunctionNames.Exponential,
            ["="] = FunctionNames.EqualTo,
            ["<>"] = FunctionNames.NotEqualTo,
            [">"] = FunctionNames.GreaterThan,
            [">="] = FunctionNames.GreaterThanOrEqualTo,
            ["<"] = FunctionNames.LessThan,
            ["<="] = FunctionNames.LessThanOrEqualTo,
            ["and"] = FunctionNames.And,
            ["or"] = FunctionNames.Or
        };

        private static readonly Dictionary<string, string> UnaryOperators = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["-"] = FunctionNames.Negate,
            ["not"] = FunctionNames.Not
        };

        private static readonly HashSet<string> ComparisonFunctions = new HashSet<string>
        {
            FunctionNames.EqualTo,
            FunctionNames.NotEqualTo,
            FunctionNames.GreaterThan,
            FunctionNames.GreaterThanOrEqualTo,
            FunctionNames.LessThan,
            FunctionNames.LessThanOrEqualTo
        };

        internal static string GetSemanticFunction(string op, bool isUnary)
        {
            var operators = isUnary ? UnaryOperators : BinaryOperators;
            if (op == null || !operators.TryGetValue(op, out var function))
            {
                throw new ArgumentException(string.Format(Resources.SemanticModelDataProvider.OperatorIsNotSupportedMessage, op));
            }

            return function;
        }

        internal static bool IsComparisonFunction(string functionName)
        {
            return functionName != null && ComparisonFunctions.Contains(functionName);
        }
    }
}
