/*
 * Turns REST parameter values into semantic query expression trees and finds user-context lookups
 * inside existing function trees. ConvertValueToExpression picks one of three outcomes. Ordinary
 * values become literals converted to the parameter's CLR type by
 * GetOrdinalValueFromParameterValue. The special "(null)" value becomes a NullNode. Any other
 * special value becomes a GetUserValue call, which CastStringToSemanticType wraps in a conversion
 * function. GetOrdinalValueFromParameterValue can also resolve "UserContext." special values right
 * away against the current user's context, which it gets through the service provider.
 */
using GrapeCity.Enterprise.Server.Semantic.RestApi.Exceptions;
using System;
using System.Globalization;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "SemanticExpressionHelper.cs")]
    internal static class SemanticExpressionHelper
    {
        /// <summary>
        /// Special StringValue that ConvertValueToExpression maps to a NullNode instead of treating
        /// it as a user-context key.
        /// </summary>
        private const string NullSpecialValue = "(null)";

        public static Expression NewLiteral(object value)
        {
            return new Expression {Node = new LiteralNode {Value = value}};
        }

        public static Expression NewNull()
        {
            return new Expression {Node = new NullNode()};
        }

        public static Expression NewFunction(string functionName, params Expression[] args)
        {
            // Arguments keep the order given; with no args the function has an empty argument
            // list.
            var function = new FunctionNode(functionName);
            function.Arguments.AddRange(args);
            return new Expression {Node = function};
        }

        public static Expression CastStringToSemanticType(Expression right, DataType type)
        {
            // Wraps a string-yielding expression in the conversion function for the target type:
            // Decimal gives Decimal(right), and String returns right unchanged. Any other type,
            // such as Boolean, throws InvalidOperationException.
            switch (type)
            {
                case DataType.Float:
                    right = NewFunction("Float", right);
                    break;

                case DataType.Decimal:
                    right = NewFunction("Decimal", right);
                    break;

                case DataType.Integer:
                    right = NewFunction("Int", right);
                    break;

                case DataType.String:
                    break;

                case DataType.DateTime:
                    right = NewFunction("Date", right);
                    break;

                default:
                    throw new InvalidOperationException(string.Format("Can not cast '{0}' data type to string.", type));
            }

            return right;
        }

        /// <summary>
        /// Returns the first plain string literal argument of the GetUserValue(s) call, which is
        /// either the given function itself or the first one found depth-first among its nested
        /// arguments. Returns an empty string when there is no such call or no such literal.
        /// </summary>
        public static string GetUserContextKey(FunctionNode function)
        {
            // The root is tested first; only if it is not itself a lookup are its arguments
            // searched. A null result means no lookup call exists anywhere in the tree.
            function = IsGetUserValueFunction(function) ? function : GetUserValueFunction(function);

            if (function == null)
            {
                return "";
            }

            // Only scalar string literals qualify, so array literals and literals of other types
            // are skipped, and the first match in argument order wins.
            string literal = function.Arguments
                .Where(x =>
                {
                    var v = x.Node as LiteralNode;
                    return v != null && !v.IsArray && v.DataType == DataType.String;
                })
                .Select(x => ((LiteralNode) x.Node).Value as string)
                .FirstOrDefault();

            return literal ?? "";
        }

        private static FunctionNode GetUserValueFunction(FunctionNode function)
        {
            // Depth-first: each function argument is tested and then fully searched before the
            // next argument. A lookup nested inside the first argument therefore wins over one
            // that is the second argument, and non-function arguments are ignored.
            foreach (var node in function.Arguments.Select(arg => arg.Node).OfType<FunctionNode>())
            {
                if (IsGetUserValueFunction(node))
                    return node;

                var result = GetUserValueFunction(node);

                if (result != null)
                    return result;
            }

            return null;
        }

        public static bool IsGetUserValueFunction(FunctionNode function)
        {
            // Exact, case-sensitive comparison of the two lookup function names.
            return function.FunctionName == "GetUserValue" || function.FunctionName == "GetUserValues";
        }

        public static Expression ConvertValueToExpression(
            ValueContract value,
            DataType semanticType,
            Type parameterType,
            string parameterName,
            IServiceProvider serviceProvider)
        {
            if (!value.IsSpecial)
            {
                // A non-special value whose StringValue is null yields a literal whose Value is
                // null.
                return NewLiteral(GetOrdinalValueFromParameterValue(value, parameterType, parameterName, serviceProvider));
            }

            if (value.StringValue == NullSpecialValue)
            {
                return NewNull();
            }

            // Every "UserContext." occurrence is removed, not only a leading one. For example,
            // "UserContext.Region" with DataType.Integer becomes Int(GetUserValue('Region')).
            string parameterValue = value.StringValue.Replace("UserContext.", "");
            var result = NewFunction("GetUserValue", NewLiteral(parameterValue));

            try
            {
                return CastStringToSemanticType(result, semanticType);
            }
            catch (InvalidCastException)
            {
                throw new InvalidOperationException(
                    string.Format(
                        "Can not use parameter {0} with '{1}' data type with user tenant specific value.",
                        parameterName,
                        semanticType));
            }
        }

        public static object GetOrdinalValueFromParameterValue(ValueContract parameterValue, Type valueType, string parameterName, IServiceProvider serviceProvider)
        {
            // A non-special value with no string has nothing to convert, so null is returned
            // before any type conversion.
            if (!parameterValue.IsSpecial && parameterValue.StringValue == null)
                return null;

            object value = null;

            // Special values without the "UserContext." marker leave value null, so the method
            // returns null for them.
            if (parameterValue.IsSpecial && parameterValue.StringValue.Contains("UserContext."))
            {
                UserContext userContext = serviceProvider.GetSvc<IUserContextProvider>().GetUserContext();
                string valueName = parameterValue.StringValue.Replace("UserContext.", "");
                value = userContext.GetValue(valueName);
            }
            else if (!parameterValue.IsSpecial)
            {
                value = parameterValue.StringValue;
            }

            // Also covers a user context whose GetValue returns null for the requested name.
            if (value == null)
                return null;
            try
            {
                // Invariant culture makes "1.5" parse as 1.5 for a double on any server culture.
                // Every failure (format, overflow or unsupported cast) is reported as an
                // InvalidRequestException naming the expected semantic type.
                value = Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new InvalidRequestException(
                    string.Format(
                        "Specified value '{0}' is invalid for parameter '{1}'. {2} value expected.",
                        parameterValue.StringValue,
                        parameterName,
                        valueType.ToSemanticType()));
            }

            return value;
        }
    }
}
