using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Logical
{
    /// <summary>
    /// Functions which operates on one Boolean operand and resulting types always in a Boolean (such as NOT).
    /// </summary>
    /// <remarks>
    /// This is about the same as ComparisonFunctionBuilder except for the return types.
    /// </remarks>
    internal class UnaryLogicalFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Boolean;

        internal UnaryLogicalFunctionBuilder(string functionName, FunctionFormatter formatter) 
            : base(DataType.Boolean)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return _functionName; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // A NULL operand makes the whole expression NULL.
            var arg = arguments[0];

            // Emitting NULL in place of NOT NULL keeps the output and the Null return type below
            // in agreement.
            if (arg.ExpressionReturnType == DataType.Null)
            {
                return "NULL";
            }

            return _formatter.FormatNot(arg.SqlExpression);
        }

        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            if (arguments[0].ExpressionReturnType == DataType.Null)
            {
                return DataType.Null;
            }

            return base.OnCalculateReturnDataType(arguments);
        }
    }
}
