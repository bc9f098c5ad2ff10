using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Miscellaneous
{
    internal class FilterFunctionBuilder : FunctionBuilder
    {
        private const string _formatString = "{0}";
        private const DataType _returnType = DataType.Boolean;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal FilterFunctionBuilder()
            : base(DataType.Boolean)
        {
        }

        public override string FunctionName
        {
            get
            {
                return "Filter";
            }
        }

        /// <summary>
        /// The single argument goes through WrapNullable before use, and its SQL is then emitted
        /// unchanged.
        /// </summary>
        protected override string OnFormatValue(
            SqlExpressionDescriptor[] arguments)
        {
            var sqlExpressionDescriptor = arguments[0];
            sqlExpressionDescriptor = WrapNullable(sqlExpressionDescriptor);
            return string.Format(_formatString, sqlExpressionDescriptor.SqlExpression);
        }

        protected override string FormatString
        {
            get { return _formatString; }
        }
    }
}
