using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    /// <summary>
    /// Expressions form a tree through SubExpressions, which is settable so nodes can be rewritten.
    /// </summary>
    public interface IExpression
    {
        ExpressionType Type { get; }
        IList<IExpression> SubExpressions { get; set; }
    }

    public interface ISQLStatement
    {
        StatementType Type { get; }
    }
}
