/*
 * Defines the concrete window function builders and the loader that registers them together with
 * the clause builders. Each builder fixes a public name from the WindowFunctions constants, the
 * aggregate it maps to, how many leading arguments that aggregate takes, and a result type. Rank,
 * DenseRank and RowNumber take no aggregate argument and return integers. Max, Min, FirstValue,
 * Lead and Lag pass DataType.None, so each call takes the type of its compiled aggregate.
 * WindowFunctions gathers its public constants by reflection into a name list.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function
{
    //窗口函数 https://msdn.microsoft.com/library/bb497940.aspx

    class SumWFunctionBuilder : WindowFunctionBuilder
    {
        /// <summary>
        /// Sums one leading argument and always reports Double, whatever the column type.
        /// </summary>
        public SumWFunctionBuilder()
            : base(WindowFunctions.SumW, "Sum", 1, DataType.Double)
        { }
    }

    class CountWFunctionBuilder : WindowFunctionBuilder
    {
        /// <summary>
        /// Counts over one leading argument and reports Integer.
        /// </summary>
        public CountWFunctionBuilder()
            : base(WindowFunctions.CountW, "Count", 1, DataType.Integer)
        { }
    }

    class AvgWFunctionBuilder : WindowFunctionBuilder
    {
        public AvgWFunctionBuilder()
            : base(WindowFunctions.AvgW, "Avg", 1, DataType.Double)
        { }
    }

    class MaxWFunctionBuilder : WindowFunctionBuilder
    {
        public MaxWFunctionBuilder()
            : base(WindowFunctions.MaxW, "Max", 1, DataType.None)
        { }
    }

    class MinWFunctionBuilder : WindowFunctionBuilder
    {
        public MinWFunctionBuilder()
            : base(WindowFunctions.MinW, "Min", 1, DataType.None)
        { }
    }

    class RankWFunctionBuilder : WindowFunctionBuilder
    {
        /// <summary>
        /// With a count of 0, every compiled argument after the table must be a clause, so any
        /// extra value argument makes the base builder throw an invalid parameter error.
        /// </summary>
        public RankWFunctionBuilder()
            : base(WindowFunctions.RankW, "Rank", 0, DataType.Integer)
        { }
    }

    class DenseRankWFunctionBuilder : WindowFunctionBuilder
    {
        public DenseRankWFunctionBuilder()
            : base(WindowFunctions.DenseRankW, "DenseRank", 0, DataType.Integer)
        { }
    }

    class RowNumberWFunctionBuilder : WindowFunctionBuilder
    {
        public RowNumberWFunctionBuilder()
            : base(WindowFunctions.RowNumberW, "RowNumber", 0, DataType.Integer)
        { }
    }

    class FirstValueWFunctionBuilder : WindowFunctionBuilder
    {
        public FirstValueWFunctionBuilder()
            : base(WindowFunctions.FirstValueW, "FirstValue", 1, DataType.None)
        { }
    }

    class LeadWFunctionBuilder : WindowFunctionBuilder
    {
        /// <summary>
        /// Lead takes only one leading argument, so an offset or default value passed after it
        /// would be treated as an unknown clause and rejected.
        /// </summary>
        public LeadWFunctionBuilder()
            : base(WindowFunctions.LeadW, "Lead", 1, DataType.None)
        { }
    }

    class LagWFunctionBuilder : WindowFunctionBuilder
    {
        public LagWFunctionBuilder()
            : base(WindowFunctions.LagW, "Lag", 1, DataType.None)
        { }
    }


    /// <summary>
    /// Registers the eleven window functions together with the PartitionBy, OrderBy, Rows, Range
    /// and WindowFrame clause builders.
    /// </summary>
    class WindowFunctionLoader : FunctionLoader
    {
        internal override void RegisteredFunctions()
        {
            Registered<SumWFunctionBuilder>();
            Registered<CountWFunctionBuilder>();
            Registered<AvgWFunctionBuilder>();
            Registered<MaxWFunctionBuilder>();
            Registered<MinWFunctionBuilder>();
            Registered<RankWFunctionBuilder>();
            Registered<DenseRankWFunctionBuilder>();
            Registered<RowNumberWFunctionBuilder>();
            Registered<FirstValueWFunctionBuilder>();
            Registered<LeadWFunctionBuilder>();
            Registered<LagWFunctionBuilder>();

            Registered<PartitionByFunctionBuilder>();
            Registered<OrderByFunctionBuilder>();
            Registered<RowsFunctionBuilder>();
            Registered<RangeFunctionBuilder>();
            Registered<WindowFrameFunctionBuilder>();
        }
    }

    //专门定义窗口常用函数字符串
    static class WindowFunctions
    {
        /// <summary>
        /// Filled once in the static constructor from every public const field. Each such field
        /// must be a string, because the constructor casts every value to string.
        /// </summary>
        private static readonly List<string> _names;

        public const string SumW = "SumW";

        public const string CountW = "CountW";

        public const string AvgW = "AvgW";

        public const string MaxW = "MaxW";

        public const string MinW = "MinW";

        public const string RankW = "RankW";

        public const string DenseRankW = "DenseRankW";

        public const string RowNumberW = "RowNumberW";

        public const string FirstValueW = "FirstValueW";

        /// <summary>
        /// 返回之后一行
        /// </summary>
        public const string LeadW = "LeadW";

        public const string LagW = "LagW";

        /// <summary>
        /// Runs before the first use of Names, so the list is built from the constants exactly
        /// once.
        /// </summary>
        static WindowFunctions()
        {
            _names = GetConstants(typeof(WindowFunctions)).Select(fieldInfo => (string)fieldInfo.GetValue(null)).ToList();
        }

        private static IEnumerable<FieldInfo> GetConstants(Type type)
        {
            // IsLiteral keeps only const fields, so static readonly or non-public fields never
            // enter the name list.
            return type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(field => field.IsLiteral);

        }

        /// <summary>
        /// Exposes the list as a plain sequence, so callers enumerate the names without being
        /// handed the List type.
        /// </summary>
        public static IEnumerable<string> Names => _names;
    }
}
