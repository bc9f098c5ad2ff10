using System;
using System.Globalization;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Definition
{
    /// <summary>
    /// An error found while compiling a structured query. Standard errors take their message from
    /// ErrorMessages under the name of their code.
    /// </summary>
    public class Error
    {
        public enum StandardErrorCode
        {
            NotValidHierarchyNumber,
            NotValidMeasureGroupNumber,
            NullParameterNameInSemanticQuery,
            HierarchyBaseEntityIsNull,
            GroupingOnBinary,
            GroupingOnDiscouraged,
            GroupingOnAggregate,
            GroupingOnArray,
            NullExpressionNode
        }

        private readonly string _message;
        private readonly object[] _arguments;

        public Error(ErrorLevel level, int errorCode, string message, params object[] arguments)
        {
            Level = level;
            ErrorCode = errorCode;
            _message = message;
            _arguments = arguments;
        }

        public Error(ErrorLevel level, int errorCode, params object[] arguments)
            : this(level, errorCode, ErrorMessages.ResourceManager.GetString(((StandardErrorCode)errorCode).ToString(), ErrorMessages.Culture), arguments)
        {
        }

        public Error(ErrorLevel level, string message, params object[] arguments)
            : this(level, -1, message, arguments)
        {
        }

        public ErrorLevel Level { get; }

        public int ErrorCode { get; }

        public string Message => _arguments == null || _arguments.Length == 0 ? _message : string.Format(CultureInfo.CurrentCulture, _message, _arguments);

        public override string ToString() => Message;
    }

    /// <summary>An error about one expression of a structured query.</summary>
    public sealed class ExpressionError : Error
    {
        public ExpressionError(ErrorLevel level, Expression expression, string message, params object[] messageArguments)
            : base(level, message, messageArguments)
        {
            Expression = expression;
        }

        public Expression Expression { get; }
    }
}
