using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Math
{
    /// <summary>
    /// Mod
    /// </summary>
    internal class ModFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Int32;

        // Defining internal constructor so that we can control what instances get created in the context of a FunctionCollection (which is not supposed
        // to be)
        internal ModFunctionBuilder(FunctionFormatter formatter)
            : base(DataType.Int32)
        {
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get { return "Mod"; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // The result is always Int32 through the base constructor, even for Real or Decimal
            // operands.
            return _formatter.FormatMod( arguments[0].SqlExpression, arguments[1].SqlExpression);
        }
    }
}
