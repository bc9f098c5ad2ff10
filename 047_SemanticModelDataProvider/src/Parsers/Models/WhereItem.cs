using System.Collections.Generic;

namespace SemanticModelDataProvider.Parsers.Models
{
    /// <summary>
    /// One node of a parsed filter: a function or operator with its arguments, an attribute, a
    /// parameter, a constant or null.
    /// </summary>
    internal sealed class WhereItem
    {
        internal WhereItem(object value, ExpressionType type, params WhereItem[] arguments)
        {
            Value = value;
            Type = type;
            Arguments = new List<WhereItem>(arguments ?? new WhereItem[0]);
        }

        /// <summary>
        /// The function or operator name, the attribute's full name, the parameter name or the
        /// constant.
        /// </summary>
        internal object Value { get; }

        internal ExpressionType Type { get; }

        internal List<WhereItem> Arguments { get; }

        internal static WhereItem CreateBinaryOperator(string op, WhereItem left, WhereItem right)
        {
            return new WhereItem(op, ExpressionType.BinaryOperator, left, right);
        }
    }
}
