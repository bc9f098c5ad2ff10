/*
 * Converts expressions to text through FormatText, which always receives a second argument: the
 * caller's second argument when one is given, otherwise the literal 4000. As with the other
 * conversion builders, a first argument that heads a NextDescriptor chain is converted link by
 * link. Those results are joined with commas.
 */
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Conversion
{
    internal class TextFunctionBuilder : FunctionBuilder
    {
        private readonly FunctionFormatter _formatter;

        private const DataType _returnType = DataType.Text;

        internal TextFunctionBuilder(FunctionFormatter formatter) : base(_returnType)
        {
            _formatter = formatter;
        }

        public override string FunctionName => "Text";

        protected string OnFormatValueImpl(SqlExpressionDescriptor[] arguments)
        {
            if (arguments.Length == 1)
            {
                // The descriptor is built only to carry "4000" as Int32 SQL text into FormatText.
                var fmt = new SqlExpressionDescriptor("4000", DataType.Int32, false);
                return _formatter.FormatText(arguments[0].SqlExpression, fmt.SqlExpression);
            }

            return _formatter.FormatText(arguments[0].SqlExpression, arguments[1].SqlExpression);
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // With one argument, each link gets the 4000 default, because OnFormatValueImpl sees a
            // one-element array.
            if (arguments.Length == 1 && arguments[0].NextDescriptor != null)
            {
                var expressions = new List<string>();

                for (var desc = arguments[0]; desc != null; desc = desc.NextDescriptor)
                {
                    expressions.Add(OnFormatValueImpl(new[] {desc}));
                }

                return string.Join(",", expressions);
            }
            else if (arguments.Length == 2 && arguments[0].NextDescriptor != null)
            {
                var expressions = new List<string>();

                for (var desc = arguments[0]; desc != null; desc = desc.NextDescriptor)
                {
                    // Every link is paired with the same second argument. For example, a -> b with
                    // n gives FormatText(a, n),FormatText(b, n).
                    expressions.Add(OnFormatValueImpl(new[] {desc, arguments[1]}));
                }

                return string.Join(",", expressions);
            }
            else
            {
                // Reached when the first argument has no chain, or when more than two arguments
                // arrive. In either case only the first two are read.
                return OnFormatValueImpl(arguments);
            }
        }
    }
}
