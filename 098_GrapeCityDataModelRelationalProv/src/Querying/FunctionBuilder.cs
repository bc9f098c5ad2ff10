/*
 * Base for the per-function SQL builders. Build asks four overridable hooks for the result's SQL
 * text, return type, nullability and aggregate flag, and packs them into one descriptor. By
 * default, the text fills FormatString with the arguments' SQL expressions and the type is the one
 * fixed at construction. Each flag is true when any argument has it. Static helpers let subclasses
 * substitute a default for nullable values and pick between two data types.
 */
using GrapeCity.DataModel.SemanticModeling.Extensibility;
using System;
using System.Linq;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal abstract class FunctionBuilder
    {
        private readonly SqlDataType _returnType;

        public abstract string FunctionName { get; }

        /// <summary>
        /// Without an explicit type, OnCalculateReturnDataType yields SqlDataType.Unknown unless a
        /// subclass overrides it.
        /// </summary>
        protected FunctionBuilder() : this(SqlDataType.Unknown)
        {
        }

        protected FunctionBuilder(SqlDataType returnType)
        {
            _returnType = returnType;
        }

        public virtual SqlExpressionDescriptor Build(params SqlExpressionDescriptor[] arguments)
        {
            return new SqlExpressionDescriptor(
                OnFormatValue(arguments),
                OnCalculateReturnDataType(arguments),
                OnCalculateIsNullable(arguments),
                OnCalculateIsAggregate(arguments));
        }

        protected virtual bool OnCalculateIsAggregate(SqlExpressionDescriptor[] arguments)
        {
            return CalculateIsAggregate(arguments);
        }

        protected virtual string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            return FormatValue(arguments);
        }

        protected virtual SqlDataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            return _returnType;
        }

        protected virtual bool OnCalculateIsNullable(SqlExpressionDescriptor[] arguments)
        {
            return CalculateIsNullable(arguments);
        }

        protected virtual string FormatString
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Each argument's SqlExpression fills the placeholder at its position: FormatString "({0}
        /// + {1})" with expressions "a" and "b" gives "(a + b)". With the default empty
        /// FormatString the result is an empty string. A placeholder beyond the argument count
        /// makes string.Format throw FormatException.
        /// </summary>
        protected string FormatValue(SqlExpressionDescriptor[] arguments)
        {
            var formatString = FormatString;
            var args = arguments.Select(descriptor => descriptor.SqlExpression).ToArray();

            return string.Format(formatString, args);
        }

        /// <summary>
        /// An empty argument list yields false here and in CalculateIsNullable.
        /// </summary>
        protected static bool CalculateIsAggregate(SqlExpressionDescriptor[] arguments)
        {
            return arguments.Any(t => t.IsAggregate);
        }

        protected static bool CalculateIsNullable(SqlExpressionDescriptor[] arguments)
        {
            return arguments.Any(t => t.IsNullable);
        }

        /// <summary>
        /// Returns the argument with a nullable expression wrapped in ISNULL and its type's
        /// default, so a nullable Int64 "t.Qty" becomes "(ISNULL(t.Qty, 0))". The literal NULL and
        /// types with no default keep their expression unchanged.
        /// </summary>
        internal static SqlExpressionDescriptor WrapNullable(SqlExpressionDescriptor argument)
        {
            // "null" will be inferred as a wild card type.
            // You must cast it to an exact type with function cast.
            var defaultValue = DefaultValue(argument.ExpressionReturnType);
            if (argument.IsNullable && argument.SqlExpression != "NULL" && defaultValue.Length > 0)
            {
                argument.SqlExpression = string.Format("(ISNULL({0}, {1}))", argument.SqlExpression,
                    defaultValue);
            }

            return argument;
        }

        protected static string DefaultValue(SqlDataType semanticType)
        {
            switch (semanticType)
            {
                case SqlDataType.Int64:
                    return "0";
                case SqlDataType.Guid:
                    return "'00000000-0000-0000-0000-000000000000'";
                case SqlDataType.String:
                    return "''";
                default:
                    // Types other than Int64, Guid and String get an empty default, and WrapNullable
                    // leaves such expressions unwrapped.
                    return string.Empty;
            }
        }

        /// <summary>
        /// The smaller underlying enum value counts as higher precedence; on a tie dataType1 is
        /// returned.
        /// </summary>
        protected static SqlDataType GetHigherPrecedenceType(SqlDataType dataType1, SqlDataType dataType2)
        {
            return dataType1 <= dataType2 ? dataType1 : dataType2;
        }
    }
}
