/*
 * Classifies parsed SQL expression nodes into eleven kinds numbered 0 to 10, plus alias names and
 * two negative markers.
 */
namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public enum ExpressionType
    {
        LiteralValue,
        Column,
        Operation,
        Assign,
        Function,
        Keyword,
        Between,
        List,
        SubQuery,
        Param,
        CaseWhen,
        /// <summary>
        /// Aliases reuse existing values, so OperationList and OperationExpression both equal
        /// Operation (2), and Enum.ToString may print either name.
        /// </summary>
        OperationExpression = Operation,
        FunctionExpression = Function,
        ColumnListExpression = List,
        ColumnExpression = Column,
        Literal = LiteralValue,
        Parameter = Param,
        BetweenExpression = Between,
        Value = LiteralValue,
        KeywordOfSelect = Keyword,
        OperationList = Operation,
        /// <summary>
        /// Negative values sit outside the real kinds and never collide with them.
        /// </summary>
        Unknown = -1,
        NeverUsed = -2,
    }
}
