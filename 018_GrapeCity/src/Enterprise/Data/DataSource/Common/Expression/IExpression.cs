/*
 * Defines the shape shared by parsed expression nodes, a type tag plus a list of children, and a
 * keyword node that holds only its keyword text.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public interface IExpression
    {
        ExpressionType Type { get; }

        /// <summary>
        /// Leaf node types such as keywords, parameters and subqueries return null here and throw
        /// on set, so code walking a tree must handle null.
        /// </summary>
        IList<IExpression> SubExpressions { get; set; }
    }

    public class KeywordExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.Keyword;

        public IList<IExpression> SubExpressions
        {
            get
            {
                return null;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public string Keyword { get; set; }
    }
}
