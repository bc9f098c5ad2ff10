using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Exponentiation
    /// </summary>
    internal class ExponentialFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal ExponentialFunctionBuilder(FunctionFormatter formatter) 
            : base(DataType.Real)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Exponential"; }
        }

        /// <summary>
        /// The base constructor fixes the result at Real whatever the operand types are.
        /// </summary>
        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatPower(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }
    }
}
