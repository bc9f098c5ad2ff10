/*
 * Checks date arithmetic calls, whose first argument must name a date part. After the base checks,
 * CheckLiteral requires that argument to be a string literal and matches it against the eleven
 * names in DateParts. It adds one error and stops at the first failed test.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Definition;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation
{
    internal class DateArithmeticFunctionCompiler : FunctionCompiler
    {
        private static readonly String[] DateParts = new[] { "YEAR", "QUARTER", "MONTH", "DAYOFYEAR", "DAY", "WEEK", "WEEKDAY", "HOUR", "MINUTE", "SECOND", "MILLISECOND" };

        internal DateArithmeticFunctionCompiler(FunctionCompilerManager functionCompilerManager, FunctionDescriptor functionDescriptor) : base(functionCompilerManager, functionDescriptor) { }

        protected override void CheckArguments(ArgumentCollection arguments, ExpressionCompilationResult[] agrumentCompilationResults, IList<ExpressionError> compilationErrorList)
        {
            base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);

            // Reads arguments[0] without a count check, so at least one argument must be present
            // here.
            CheckLiteral(arguments[0], compilationErrorList);
        }

        private static void CheckLiteral(Expression datePartExpression, ICollection<ExpressionError> compilationErrorList)
        {
            if (!(datePartExpression.Node is LiteralNode ln))
            {
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, datePartExpression, ErrorMessages.WrongDatePartValue));
                return;
            }

            if (!(ln.Value is String value))
            {
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, datePartExpression, ErrorMessages.WrongDatePartValue));
                return;
            }

            // Removes every single quote, not only the surrounding ones, so 'month' becomes month
            // before the lookup.
            value = value.Replace("'", String.Empty);

            // Uppercasing with the invariant culture makes month match MONTH whatever the current
            // culture is. Some cultures change the casing of letters such as i, which would break
            // matches like MINUTE.
            if (Array.IndexOf(DateParts, value.ToUpper(System.Globalization.CultureInfo.InvariantCulture)) == -1)
            {
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, datePartExpression, ErrorMessages.WrongDatePartValue));
            }
        }
    }
}
