/*
 * Helpers for building query expression trees: AsLiteral wraps an int or string as a Literal, and
 * the Apply overloads wrap an expression as the first argument of a Function described by a
 * FunctionDescriptor.
 */
using System.Linq;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using GrapeCity.DataModel.SemanticProvider.Querying;

using DataType = GrapeCity.DataModel.SemanticModeling.Definition.DataType;

namespace GrapeCity.DataModel.RelationalProvider.Generation.DataSourceViewTools
{
    internal static class QueryTreeExtension
    {
        /// <summary>
        /// Shared across all calls; each read of Name increments it, giving qte_generated_0,
        /// qte_generated_1 and so on, so generated nodes get distinct names.
        /// </summary>
        static int __counter;

        static string Name
        {
            get { return "qte_generated_" + __counter++; }
        }

        public static Literal AsLiteral(this int value)
        {
            return new Literal(Name, false, false, 1, DataType.Int, value);
        }

        public static Literal AsLiteral(this string value)
        {
            return new Literal(Name, false, false, 1, DataType.String, value);
        }

        public static Function Apply(this Expression expression, FunctionDescriptor descriptor, params Expression[] parameters)
        {
            return Apply(expression, Name, descriptor, parameters);
        }

        public static Function Apply(this Expression expression, string name, FunctionDescriptor descriptor, params Expression[] parameters)
        {
            // IsAggregate is copied from the descriptor, and the expression comes before any extra
            // parameters.
            return new Function(name, true, descriptor.IsAggregate, 1, descriptor.FunctionName, new[] { expression }.Concat(parameters));
        }

        public static Expression Apply(this Expression expression, params FunctionDescriptor[] descriptors)
        {
            // Descriptors fold left, so x.Apply(A, B) yields B(A(x)), with each step getting a
            // generated name.
            return descriptors.Aggregate(expression, (current, descriptor) => current.Apply(descriptor));
        }
    }
}
