using System;
using System.Globalization;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Security;
using GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing;

namespace GrapeCity.Enterprise.Server.Semantic.Core.Servicing
{
    /// <summary>
    /// Evaluates the expressions a model keeps as values (parameter defaults, valid values and
    /// their labels): literals, NULL, the user context functions and the conversions wrapped
    /// around them. Anything that needs the database is not evaluated here.
    /// </summary>
    internal sealed class EvaluationService : IEvaluationService
    {
        private readonly IUserContextProvider _userContextProvider;

        public EvaluationService(IUserContextProvider userContextProvider)
        {
            _userContextProvider = userContextProvider;
        }

        public object Evaluate(Expression expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            return Evaluate(expression.Node);
        }

        public object Evaluate(Expression expression, object defaultValue)
        {
            if (defaultValue == null)
            {
                throw new ArgumentException("The default value should not be null.", "defaultValue");
            }
            return Evaluate(expression) ?? defaultValue;
        }

        private object Evaluate(ExpressionNode node)
        {
            switch (node)
            {
                case null:
                case NullNode _:
                    return null;
                case LiteralNode literal:
                    return literal.Value;
                case FunctionNode function:
                    return EvaluateFunction(function);
                default:
                    throw new NotSupportedException(string.Format("The expression '{0}' cannot be evaluated without a query.", node));
            }
        }

        private object EvaluateFunction(FunctionNode function)
        {
            object[] arguments = function.Arguments.Select(x => Evaluate(x.Node)).ToArray();
            object argument = arguments.FirstOrDefault();
            switch (function.FunctionName)
            {
                case "GetUserValue":
                    return GetUserContext()?.GetValue(Convert.ToString(argument, CultureInfo.InvariantCulture));
                case "GetUserValues":
                    return GetUserContext()?.GetValues(Convert.ToString(argument, CultureInfo.InvariantCulture));
            }
            if (argument == null)
            {
                return null;
            }
            switch (function.FunctionName)
            {
                case "Float":
                    return Convert.ToDouble(argument, CultureInfo.InvariantCulture);
                case "Decimal":
                    return Convert.ToDecimal(argument, CultureInfo.InvariantCulture);
                case "Int":
                    return Convert.ToInt64(argument, CultureInfo.InvariantCulture);
                case "Date":
                    return Convert.ToDateTime(argument, CultureInfo.InvariantCulture);
                case "Text":
                case "String":
                    return Convert.ToString(argument, CultureInfo.InvariantCulture);
                default:
                    throw new NotSupportedException(string.Format("The function '{0}' cannot be evaluated without a query.", function.FunctionName));
            }
        }

        private UserContext GetUserContext()
        {
            return _userContextProvider?.GetUserContext();
        }
    }
}
