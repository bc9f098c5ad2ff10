/*
 * Passes an expression through the formatter's Guid conversion and declares the result type Text
 * rather than a separate Guid type. A first argument that heads a NextDescriptor chain is
 * converted link by link, and the results are joined with commas. A lone expression is converted
 * once.
 */
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conversion
{
    internal class GuidFunctionBuilder : FunctionBuilder
    {
        private const DataType _returnType = DataType.Text;

        private readonly FunctionFormatter _formatter;

        internal GuidFunctionBuilder(FunctionFormatter formatter) :
            base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "Guid";

        /// <summary>
        /// Only the first descriptor of the array is formatted; the rest are ignored.
        /// </summary>
        protected string OnFormatValueImpl(SqlExpressionDescriptor[] arguments)
        {
            return _formatter.FormatGuid(arguments[0].SqlExpression);
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            if (arguments[0].NextDescriptor != null)
            {
                var expressions = new List<string>();

                // Links are visited from the head until NextDescriptor is null. For example, a ->
                // b gives FormatGuid(a),FormatGuid(b) with no spaces.
                for (var desc = arguments[0]; desc != null; desc = desc.NextDescriptor)
                {
                    expressions.Add(OnFormatValueImpl(new[] {desc}));
                }

                return string.Join(",", expressions);
            }
            else
            {
                return OnFormatValueImpl(arguments);
            }
        }
    }
}
