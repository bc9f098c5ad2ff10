/*
 * Builds SQL for ordered comparisons (GreaterThan, GreaterThanOrEqualTo, LessThan,
 * LessThanOrEqualTo), dispatching on the name given at construction to the matching
 * FunctionFormatter method; the base is given DataType.Boolean. Subclasses such as
 * EqualToFunctionBuilder and NotEqualToFunctionBuilder pass their own name, override OnFormatValue
 * and reach the formatter through the protected Formatter property.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Operators
{
    /// <summary>
    /// Support for comparison functions which always results in a Boolean
    /// </summary>
    internal class ComparisonFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        private const DataType _returnType = DataType.Boolean;

        public ComparisonFunctionBuilder(string functionName, FunctionFormatter formatter)
            : base(DataType.Boolean)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName
        {
            get 
            { 
                return _functionName;
            }
        }

        /// <summary>
        /// Exposed so derived builders format through the same formatter instance they supplied to
        /// this constructor.
        /// </summary>
        protected FunctionFormatter Formatter
        {
            get { return _formatter; }
        }

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // A name like "EqualTo" falls to the default case and throws, so subclasses using
            // other names must override this method.
            switch (_functionName)
            {
                case "GreaterThan":
                    return this.Formatter.FormatGreaterThan(arguments[0].SqlExpression, arguments[1].SqlExpression);
                case "GreaterThanOrEqualTo":
                    return this.Formatter.FormatGreaterThanOrEqual(arguments[0].SqlExpression, arguments[1].SqlExpression);
                case "LessThan":
                    return this.Formatter.FormatLessThan(arguments[0].SqlExpression, arguments[1].SqlExpression);
                case "LessThanOrEqualTo":
                    return this.Formatter.FormatLessThanOrEqualTo(arguments[0].SqlExpression, arguments[1].SqlExpression);
                default:
                    throw new NotSupportedException(
                        string.Format("Function {0} is not supported.", _functionName));
            }
        }
    }
}
