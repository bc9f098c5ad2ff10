/*
 * One builder class serves the window-function pieces, chosen by the name given at construction.
 * These are clause parts such as PartitionBy, OrderBy, Rows, Range and WindowFrame, the Over
 * wrapper, and the ranking and FirstValue functions. Each formats the argument SQL texts through
 * FunctionFormatter. No return type is passed to the base, so the type is DataType.All except
 * where OnCalculateReturnDataType overrides it.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.SqlBuilder;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Builders.Window
{
    class WindowFunctionBuilder : FunctionBuilder
    {
        private readonly string _functionName;
        private readonly FunctionFormatter _formatter;
        internal WindowFunctionBuilder(string functionName, FunctionFormatter formatter)
        {
            _functionName = functionName;
            _formatter = formatter;
        }

        public override string FunctionName => _functionName;

        protected override string OnFormatValue(SqlExpressionDescriptor[] arguments)
        {
            // Every argument's text is collected before the switch. Clause builders receive the
            // whole array, ranking functions ignore it, and FirstValue uses only the first text,
            // or null when there are no arguments. Unknown names throw NotSupportedException.
            var sqlExpressions = arguments.Select(arg => arg.SqlExpression).ToArray();
            switch (_functionName)
            {
                case "WindowFrame":
                    return _formatter.FormatWinowFrame(sqlExpressions);
                case "Rows":
                    return _formatter.FormatRows(sqlExpressions);
                case "PartitionBy":
                    return _formatter.FormatPartitionBy(sqlExpressions);
                case "OrderBy":
                    return _formatter.FormatOrderBy(sqlExpressions);
                case "Over":
                    return _formatter.FormatOver(sqlExpressions);
                case "Range":
                    return _formatter.FormatRange(sqlExpressions);
                case "Rank":
                    return _formatter.FormatRank();
                case "RowNumber":
                    return _formatter.FormatRowNumber();
                case "DenseRank":
                    return _formatter.FormatDenseRank();
                case "FirstValue":
                    return _formatter.FormatFirstValue(sqlExpressions.FirstOrDefault());
            }
            throw new NotSupportedException($"Function {_functionName} is not supported.");
        }

        protected override DataType OnCalculateReturnDataType(SqlExpressionDescriptor[] arguments)
        {
            // Over takes its type from its first argument, so an Over around Rank stays Integer;
            // it needs at least one argument or indexing throws.
            if (_functionName == "Over")
            {
                return arguments[0].ExpressionReturnType;
            }
            if (_functionName == "RowNumber" || _functionName == "DenseRank" || _functionName == "Rank")
            {
                return DataType.Integer;
            }
            // All other names, including the clause parts and FirstValue, fall back to the base
            // type, DataType.All.
            return base.OnCalculateReturnDataType(arguments);
        }
    }
}
