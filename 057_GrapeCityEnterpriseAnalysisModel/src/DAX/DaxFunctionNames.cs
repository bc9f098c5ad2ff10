/*
 * Groups the names of DAX functions and operators into nested static classes, one per category,
 * and lets callers test whether a name belongs to a category. Each nested class declares its names
 * as string constants. On first use, its static initializer collects those constants through
 * reflection into a private list, so a newly added constant joins the list and the lookup without
 * further code. The Is… method of each class scans that list ignoring case, and FunctionNames
 * exposes the same list read-only. Each category is checked on its own; no method here tests a
 * name against every category at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DAX
{
    public static class DaxFunctionNames
    {
        /// <summary>
        /// Keeps only public static fields that are compile-time constants (IsLiteral). Each
        /// class's private static readonly _names list and its FunctionNames property are therefore
        /// never picked up. The values are read with GetValue(null) because the fields are static.
        /// </summary>
        private static IEnumerable<FieldInfo> GetConstants(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(field => field.IsLiteral);
        }

        public static class AggregationFunctions
        {
            public const string Sum = "Sum";
            public const string SumX = "SumX";
            public const string Count = "Count";
            public const string CountX = "CountX";
            public const string Max="Max";
            public const string MaxX = "MaxX";
            public const string Min = "Min";
            public const string MinX = "MinX";
            public const string Average = "Average";
            public const string AverageX = "AverageX";
            public const string DistinctCount = "DistinctCount";
            public const string DistinctCountX = "DistinctCountX";
            public const string ConcateNateX = "ConcateNateX";
            public const string CountRows = "CountRows";

            /// <summary>
            /// Built once, when the class is first touched, from the fourteen constants above.
            /// Their order in the list is whatever reflection returns, and IsAggregationFunction
            /// does not depend on it.
            /// </summary>
            private static readonly List<string> _names = GetConstants(typeof(AggregationFunctions)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();

            public static bool IsAggregationFunction(string funName)
            {
                // Matches regardless of case using the current culture, so "sumx" and "SUMX" both
                // return true. A null name compares unequal to every entry, so the result is
                // false.
                return FunctionNames.Any(name => string.Compare(name, funName, true) == 0);
            }

            public static IReadOnlyList<string> FunctionNames => _names;
        }

        public static class WindowFunctions
        {
            public const string SumW = "SumW";
            public const string CountW = "CountW";
            public const string AvgW = "AvgW";
            public const string MaxW = "MaxW";
            public const string MinW = "MinW";
            public const string Rank = "Rank";
            public const string DenseRankW = "DenseRankW";
            public const string RownumberW = "RownumberW";
            public const string FirstValueW = "FirstValueW";
            public const string LeadW = "LeadW";
            public const string LagW = "LagW";

            /// <summary>
            /// Same reflection scan as in AggregationFunctions, yielding the eleven window names.
            /// Rank is included despite lacking the W suffix, since every public const is
            /// collected.
            /// </summary>
            private static readonly List<string> _names = GetConstants(typeof(WindowFunctions)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();

            public static bool IsWindowFunction(string funName)
            {
                return FunctionNames.Any(name => string.Compare(name, funName, true) == 0);
            }

            public static IReadOnlyList<string> FunctionNames => _names;
        }
        public static class CompareFunctions
        {
            public const string EqualTo = "EqualTo";
            public const string GreaterThan = "GreaterThan";
            public const string GreaterThanOrEqualTo = "GreaterThanOrEqualTo";
            public const string LessThan = "LessThan";
            public const string LessThanOrEqualTo = "LessThanOrEqualTo";
            public const string NotEqualTo = "NotEqualTo";

            private static readonly List<string> _names = GetConstants(typeof(CompareFunctions)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();

            /// <summary>
            /// Checks the word forms of comparisons such as "greaterthan"; the symbol forms live in
            /// CompareOperators and are not matched here.
            /// </summary>
            public static bool IsCompareFunctions(string funName)
            {
                return FunctionNames.Any(name => string.Compare(name, funName, true) == 0);
            }

            public static IReadOnlyList<string> FunctionNames => _names;
        }

        public static class CompareOperators
        {
            public const string StrictEqualTo = "==";
            public const string EqualTo = "=";
            public const string GreaterThan = ">";
            public const string GreaterThanOrEqualTo = ">=";
            public const string LessThan = "<";
            public const string LessThanOrEqualTo = "<=";
            public const string NotEqualTo = "<>";

            /// <summary>
            /// Both "==" and "=" are listed, so IsCompareOperators accepts either spelling of
            /// equality. Ignoring case has no effect on these symbols.
            /// </summary>
            private static readonly List<string> _names = GetConstants(typeof(CompareOperators)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();

            public static bool IsCompareOperators(string funName)
            {
                return FunctionNames.Any(name => string.Compare(name, funName, true) == 0);
            }

            public static IReadOnlyList<string> FunctionNames => _names;
        }

        public static class LogicFunctions
        {
            public const string And = "And";
            public const string Or = "Or";
            public const string Not = "Not";

            private static readonly List<string> _names = GetConstants(typeof(LogicFunctions)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();

            public static bool IsLogicFunctions(string funName)
            {
                return FunctionNames.Any(name => string.Compare(name, funName, true) == 0);
            }

            public static IReadOnlyList<string> FunctionNames => _names;
        }

        /// <summary>
        /// Symbol counterparts of LogicFunctions. A caller that accepts both "And" and "&amp;&amp;"
        /// must query both classes.
        /// </summary>
        public static class LogicOperators
        {
            public const string And = "&&";
            public const string Or = "||";
            public const string Not = "!";

            private static readonly List<string> _names = GetConstants(typeof(LogicOperators)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();

            public static bool IsLogicOperators(string funName)
            {
                return FunctionNames.Any(name => string.Compare(name, funName, true) == 0);
            }

            public static IReadOnlyList<string> FunctionNames => _names;
        }

        public static class ConditionFunction
        {
            public const string If = "If";
            public const string Switch = "Switch";
            /// <summary>
            /// The constants it reads are literals and need no initialization, so this list always
            /// contains both If and Switch.
            /// </summary>
            private static readonly List<string> _names = GetConstants(typeof(ConditionFunction)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();

            public static bool IsConditionFunction(string funName)
            {
                return FunctionNames.Any(name => string.Compare(name, funName, true) == 0);
            }

            // ReSharper disable once MemberHidesStaticFromOuterClass
            public static IReadOnlyList<string> FunctionNames => _names;
        }
    }
}
