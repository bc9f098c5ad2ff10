/*
 * Checks the arguments of a date arithmetic function at compile time. The base checks run first.
 * Then the first argument must be a literal string naming one of a fixed set of date parts;
 * anything else adds a WrongDatePartValue error to the shared list rather than throwing.
 */
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticProvider.Compilation;
using System;
using System.Collections.Generic;

#nullable enable

namespace GrapeCity.DataModel.SemanticProvider.Compilation
{
    internal class DateArithmeticFunctionCompiler : FunctionCompiler
    {

        #region 构造函数
        internal DateArithmeticFunctionCompiler(
            FunctionCompilerManager functionCompilerManager,
            FunctionDescriptor functionDescriptor)
            : base(functionCompilerManager, functionDescriptor) { }
        #endregion

        #region 校验函数参数

        /// <summary>
        /// These are the upper-case names the date-part argument is matched against. Input is
        /// upper-cased with the invariant culture first, so "month" matches MONTH.
        /// </summary>
        private static readonly string[] DateParts = new string[] { "YEAR", "QUARTER", "MONTH", "DAYOFYEAR", "DAY", "WEEK", "WEEKDAY", "HOUR", "MINUTE", "SECOND", "MILLISECOND" };
        /// <summary>
        /// 校验函数参数
        /// </summary>
        protected override void CheckArguments(
          ArgumentCollection arguments,
          ExpressionCompilationResult[] agrumentCompilationResults,
          IList<ExpressionError> compilationErrorList)
        {
            base.CheckArguments(arguments, agrumentCompilationResults, compilationErrorList);

            // Only the first argument is checked as the date part; the rest get just the base
            // checks.
            CheckLiteral(arguments[0], compilationErrorList);
        }

        private static void CheckLiteral(Expression datePartExpression, ICollection<ExpressionError> compilationErrorList)
        {
            LiteralNode? literalNode = datePartExpression.Node as LiteralNode;
            if (literalNode is null)
            {
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, datePartExpression, ErrorMessages.WrongDatePartValue));
                return;
            }
            // A literal that is not a string, such as a number, gets the same error as a
            // non-literal node.
            string? dateText = literalNode.Value as string;
            if (dateText is null)
            {
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, datePartExpression, ErrorMessages.WrongDatePartValue));
                return;
            }

            // Single quotes are removed anywhere in the text, so 'day' becomes day, then DAY,
            // which is found.
            dateText = dateText.Replace("\'", string.Empty);
            if (Array.IndexOf(DateParts, dateText.ToUpper(System.Globalization.CultureInfo.InvariantCulture)) == -1)
            {
                compilationErrorList.Add(new ExpressionError(ErrorLevel.Error, datePartExpression, ErrorMessages.WrongDatePartValue));
            }
        }
        #endregion
    }
}
#nullable disable
