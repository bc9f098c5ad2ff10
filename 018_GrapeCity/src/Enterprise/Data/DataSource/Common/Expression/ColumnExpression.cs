/*
 * Expression node naming a column with its table, database, table alias and alias, and optionally
 * carrying child expressions that make it a computed column.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Expression
{
    public class ColumnExpression : IExpression
    {
        public ExpressionType Type => ExpressionType.Column;

        public string ColumnName { get; set; }

        public string TableName { get; set; }

        public string Database { get; set; }

        public string TableAlias { get; set; }

        /// <summary>
        /// Alias for the column.
        /// </summary>
        public string Alias { get; set; }

        /// <summary>
        /// True only for a non-null, non-empty list; a null list and an empty list both mean a
        /// plain column reference.
        /// </summary>
        public bool IsExpression => this.SubExpressions != null && this.SubExpressions.Count > 0;

        private IList<IExpression> _subExpressions;
        public IList<IExpression> SubExpressions { get => _subExpressions; set => _subExpressions = value; }
    }
}
