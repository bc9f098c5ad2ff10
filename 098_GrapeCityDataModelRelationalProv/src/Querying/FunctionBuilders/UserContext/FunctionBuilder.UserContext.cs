/*
 * Base for builders that produce a String result drawn from the current user context. A derived
 * builder reads its single literal argument as a property name through GetPropertyName, gets the
 * user context from the optional service provider through GetUserContext, and quotes a value as a
 * string literal through FormatStringValue.
 */
using GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.UserContext;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using System;

namespace GrapeCity.DataModel.RelationalProvider.Querying.FunctionBuilders.UserContext
{
    internal abstract class UserFunctionBuilder : FunctionBuilder
    {
        private readonly LiteralFormatter _literalFormatter;
        private readonly GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider _serviceProvider;
        protected UserFunctionBuilder(LiteralFormatter literalFormatter, GrapeCity.DataModel.SemanticModeling.Extensibility.IServiceProvider serviceProvider)
            : base(SqlDataType.String)
        {
            // The literal formatter is required, but a null service provider is accepted and makes
            // GetUserContext return null.
            if (literalFormatter == null)
                throw new ArgumentNullException("literalFormatter");
            _literalFormatter = literalFormatter;
            _serviceProvider = serviceProvider;
        }
        protected string FormatStringValue(string value)
        {
            // Only the first string the formatter yields for a String value is used.
            return _literalFormatter.Format(SemanticModeling.Definition.DataType.String, value)[0];
        }
        protected string GetPropertyName(SqlExpressionDescriptor[] arguments)
        {
            // Checks run in this order: a null array, a count other than one (two arguments give
            // "Invalid number of arguments 2 in ... function."), a non-literal argument, then a
            // null or empty literal. The raw literal text is returned, not a quoted SQL form.
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length != 1)
                throw new InvalidOperationException(string.Format("Invalid number of arguments {0} in {1} function.", arguments.Length, FunctionName));
            SqlLiteralExpressionDescriptor literalExpressionDescriptor = arguments[0] as SqlLiteralExpressionDescriptor;
            if (literalExpressionDescriptor == null)
                throw new InvalidOperationException("Unable to build GetUserValue function.");
            if (string.IsNullOrEmpty(literalExpressionDescriptor.LiteralValue))
                throw new InvalidOperationException("Unable to build GetUserValue function. Property name is not specified.");
            return literalExpressionDescriptor.LiteralValue;
        }
        protected GrapeCity.DataModel.SemanticModeling.Extensibility.IUserContext GetUserContext()
        {
            // GetSafe returns null without calling Get when the provider is null. That case and an
            // unregistered context both end in a warning and a null result, which the caller must
            // handle.
            var userContext = GetSafe(_serviceProvider, x => x.Get<GrapeCity.DataModel.SemanticModeling.Extensibility.IUserContext>());
            if (userContext == null)
            {
                DiagContext.Engine.TraceWarning("No user context. Function {0}.", FunctionName);
            }
            return userContext;
        }
        protected static T2 GetSafe<T1, T2>(T1 value, Func<T1, T2> get) where T1 : class where T2 : class
        {
            // Because of the class constraint, default(T2) is null.
            if (value == null)
                return default(T2);
            return get(value);
        }
    }
}
