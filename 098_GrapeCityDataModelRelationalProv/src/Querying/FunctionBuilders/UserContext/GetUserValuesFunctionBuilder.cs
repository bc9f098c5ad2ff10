/*
 * Builds the SQL expression for a GetUserValues call by turning the values stored under one
 * user-context key into a chain of string-typed descriptors linked through NextDescriptor. The
 * caller gets only the head of that chain. If no array comes back, a warning is traced; if the
 * array is missing or empty, one descriptor holding null is returned instead.
 */
using System.Linq;

using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

using IServiceProvider = GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.UserContext
{
    internal sealed class GetUserValuesFunctionBuilder : UserFunctionBuilder
    {
        public GetUserValuesFunctionBuilder(
             LiteralFormatter literalFormatter,
             IServiceProvider serviceProvider)
            : base(literalFormatter, serviceProvider) { }

        public override string FunctionName
        {
            get
            {
                return "GetUserValues";
            }
        }

        public override SqlExpressionDescriptor Build(params SqlExpressionDescriptor[] arguments)
        {
            string key = base.GetPropertyName(arguments);
            var values = GetSafe(GetUserContext(), context => context.GetValues(key));
            
            if (values != null)
            {
                // An empty array skips the chain and falls through to the null descriptor without
                // tracing a warning, unlike a missing key.
                if (values.Any())
                {
                    var head = new SqlExpressionDescriptor(this.FormatStringValue(values[0]), SqlDataType.String, true);
                    var previousValue = head;                    
                    for (int i = 1; i < values.Length; i++)
                    {
                        var descriptor = new SqlExpressionDescriptor(this.FormatStringValue(values[i]), SqlDataType.String, true);
                        previousValue.NextDescriptor = descriptor;
                        // Moving previousValue forward makes each new descriptor attach to the
                        // last one, so values [a, b, c] give the chain head(a) -> b -> c.
                        previousValue = previousValue.NextDescriptor;
                    }
                    
                    return head;
                }
            }
            else
            {
                DiagContext.Engine.TraceWarning("Key '{0}' does not exist in the current user context. Function {1}.", key, this.FunctionName);
            }

            // return NULL
            return new SqlExpressionDescriptor(null, SqlDataType.String, true);
        }
    }
}
