/*
 * Builds the SQL expression for a GetUserValue call. The key taken from the arguments is looked up
 * in the current user context, and a value that is found goes through the string formatter into
 * one string-typed descriptor.
 */
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility;

using IServiceProvider = GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.UserContext
{
    internal sealed class GetUserValueFunctionBuilder : UserFunctionBuilder
    {
        public GetUserValueFunctionBuilder(
            LiteralFormatter literalFormatter, 
            IServiceProvider serviceProvider)
            : base(literalFormatter, serviceProvider) { }

        public override string FunctionName
        {
            get
            {
                return "GetUserValue";
            }
        }

        public override SqlExpressionDescriptor Build(params SqlExpressionDescriptor[] arguments)
        {
            string key = base.GetPropertyName(arguments);
            string value = GetSafe(GetUserContext(), context => context.GetValue(key));

            // A null value means nothing came back for the key. A warning is traced, but a
            // descriptor holding null is still returned so the query can be built.
            if (value != null)
            {
                value = this.FormatStringValue(value);
            }
            else
            {
                DiagContext.Engine.TraceWarning("Key '{0}' does not exist in the current user context. Function {1}.", key, this.FunctionName);
            }

            return new SqlExpressionDescriptor(value, SqlDataType.String, true);
        }
    }
}
