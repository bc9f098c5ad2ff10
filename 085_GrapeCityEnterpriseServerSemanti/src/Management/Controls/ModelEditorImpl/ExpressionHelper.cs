/*
 * Builds semantic-model expression trees and inspects them for user-context lookups. The New
 * helpers wrap a single node in an Expression, CastStringToSemanticType uses NewFunction to wrap a
 * value in a conversion call chosen by data type, and GetUserContextKey relies on
 * GetUserValueFunction and IsGetUserValueFunction to find a GetUserValue or GetUserValues call and
 * read its key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.Enterprise.Server.Semantic.Management.Controls.ModelEditorImpl
{
    [MigrationInfo("ARS 12.2 release", "ars9.sln", "Management", "ExpressionHelper.cs")]
    public static class ExpressionHelper
    {
        public static Expression NewLiteral(object value)
        {
            return new Expression() { Node = new LiteralNode() { Value = value } };
        }

        public static Expression NewNull()
        {
            return new Expression() { Node = new NullNode() };
        }

        /// <summary>
        /// Arguments are appended in the given order, so NewFunction("Int", e) yields the call
        /// Int(e).
        /// </summary>
        public static Expression NewFunction(string functionName, params Expression[] args)
        {
            var func = new FunctionNode(functionName);
            func.Arguments.AddRange(args);

            return new Expression() { Node = func };
        }

        /// <summary>
        /// Wraps the expression in Float, Decimal, Int or Date according to type, returns it
        /// untouched for String, and throws InvalidOperationException for any other DataType.
        /// </summary>
        public static Expression CastStringToSemanticType(Expression right, DataType type)
        {
            switch (type)
            {
                case DataType.Double:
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

        // [Limitations] only first GetUserValue argument is taken into consideration 
        // to provide support for more complex keys e.g. GetUserValue(@"tenant:" + GetUserValue(bla))  
        public static string GetUserContextKey(FunctionNode function)
        {
            // If the function is not GetUserValue or GetUserValues itself, this looks through its
            // arguments for the first GetUserValue or GetUserValues call.
            if (!IsGetUserValueFunction(function) && function.FunctionName != "GetUserValues")
            {
                function = GetUserValueFunction(function);
            }

            // Reached when no GetUserValue or GetUserValues call exists anywhere among the nested
            // arguments.
            if (function == null)
                return "";

            // The key is the first argument that is a single string literal; for GetUserValue(5,
            // "region") it is region, and with no such argument the result is an empty string.
            var key = function.Arguments
                .Where(x =>
                {
                    var curr = x.Node as LiteralNode;
                    return curr != null && !curr.IsArray && curr.DataType == DataType.String;
                })
                .Select(x => (x.Node as LiteralNode).Value as string)
                .FirstOrDefault();

            return key ?? "";
        }

        /// <summary>
        /// Searches depth first in argument order, testing each argument before descending into it;
        /// for Foo(Bar(GetUserValue("a")), GetUserValue("b")) it returns the call with "a", since
        /// Bar's subtree is searched before the second argument.
        /// </summary>
        private static FunctionNode GetUserValueFunction(FunctionNode function)
        {
            foreach (Expression expression in function.Arguments)
            {
                var childFunction = expression.Node as FunctionNode;
                // Non-function arguments are skipped, so calls are reached only through nested
                // function nodes.
                if (childFunction == null) continue;

                if (childFunction.FunctionName == "GetUserValue" || childFunction.FunctionName == "GetUserValues")
                {
                    return childFunction;
                }

                childFunction = GetUserValueFunction(childFunction);
                if (childFunction != null)
                {
                    return childFunction;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches only GetUserValue, which is why GetUserContextKey checks GetUserValues
        /// separately.
        /// </summary>
        public static bool IsGetUserValueFunction(FunctionNode function)
        {
            return function.FunctionName == "GetUserValue";
        }
    }
}
