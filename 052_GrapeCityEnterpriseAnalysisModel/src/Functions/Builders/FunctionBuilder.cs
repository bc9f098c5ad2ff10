/*
 * Base for turning argument SQL fragments that are already compiled into one
 * SqlExpressionDescriptor for a named function. Build calls four virtual hooks, which subclasses
 * override to choose the SQL text, result type, nullability and aggregate flag. By default the
 * text comes from string.Format over FormatString, and the type is the one fixed in the
 * constructor. Nullability and aggregation are true when any argument has them. The static helpers
 * give subclasses COALESCE null-wrapping and a choice between two types.
 */
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;
using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders
{
    /// <summary>
    /// 函数编译器构建器
    /// </summary>
    internal abstract class FunctionBuilder
    {
        public abstract string FunctionName { get; }
        private readonly DataType _returnType;
        /// <summary>
        /// Without an explicit type, the result type is DataType.All, which
        /// OnCalculateReturnDataType returns unless a subclass overrides it.
        /// </summary>
        protected FunctionBuilder() : this(DataType.All)
        {
        }

        protected FunctionBuilder(DataType returnType)
        {
            _returnType = returnType;
        }

        public virtual SqlExpressionDescriptor Build(params SqlExpressionDescriptor[] arguments)
        {
            // C# evaluates these arguments left to right, so OnFormatValue runs first; a subclass
            // that rewrites argument SqlExpression text there does so before the other hooks read
            // the same array.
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
        protected virtual DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            return _returnType;
        }
        protected virtual bool OnCalculateIsNullable(SqlExpressionDescriptor[] arguments)
        {
            return CalculateIsNullable(arguments);
        }

        protected virtual string FormatString
        {
            // With this empty default, FormatValue yields an empty string; subclasses that rely on
            // the base formatting must override it with string.Format placeholders.
            get { return string.Empty; }
        }

        protected string FormatValue(SqlExpressionDescriptor[] arguments)
        {
            var format = FormatString;
            // The string[] is passed as string.Format's object[] argument list, so argument i
            // fills placeholder {i}; for example "UPPER({0})" with "t.Name" gives "UPPER(t.Name)".
            // A placeholder index beyond the argument count makes string.Format throw
            // FormatException.
            var values = arguments.Select(descriptor => descriptor.SqlExpression).ToArray();
            return string.Format(format, values);
        }

        protected static bool CalculateIsAggregate(SqlExpressionDescriptor[] arguments)
        {
            // An empty argument list gives false; one aggregate argument marks the whole call as
            // aggregate.
            return arguments.Any(t => t.IsAggregate);
        }

        protected static bool CalculateIsNullable(SqlExpressionDescriptor[] arguments)
        {
            // Same rule as aggregation: nullable when any argument is nullable, false for no
            // arguments.
            return arguments.Any(t => t.IsNullable);
        }

        /// <summary>
        /// Changes the given descriptor in place and returns the same instance. The literal text
        /// "NULL" is left alone, and so is a non-nullable argument, a type with no default value,
        /// and a condition: a NULL condition is false in CASE WHEN and WHERE on every database.
        /// </summary>
        internal static SqlExpressionDescriptor WrapNullable(SqlExpressionDescriptor argument)
        {
            // Only Boolean and String have non-empty defaults, and Boolean is excluded below, so
            // in effect only nullable String expressions are wrapped; for example t.Name becomes
            // (COALESCE(t.Name, '')).
            var defaultValue = DefaultValue(argument.ExpressionReturnType);
            if (argument.IsNullable && argument.SqlExpression != "NULL" && argument.ExpressionReturnType != DataType.Boolean && defaultValue.Length > 0)
            {
                argument.SqlExpression = $"(COALESCE({argument.SqlExpression}, {defaultValue}))";
            }
            return argument;
        }
        protected static string DefaultValue(DataType semanticType)
        {
            switch (semanticType)
            {
                case DataType.Boolean:
                    return "0";
                case DataType.String:
                    return "''";
                case DataType.Null:
                    return string.Empty;
                default:
                    break;
            }

            return string.Empty;
        }

        protected static DataType GetHigherPrecedenceType(DataType dataType1, DataType dataType2)
        {
            // Returns whichever enum value is lower, so a smaller DataType value ranks as the
            // higher precedence; equal values return dataType1.
            return (dataType1 > dataType2) ? dataType2 : dataType1;
        }
    }
}
