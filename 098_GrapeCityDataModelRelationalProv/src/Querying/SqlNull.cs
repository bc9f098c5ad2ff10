/*
 * A SqlExpression subtype that adds no members of its own; its constructor passes both arguments
 * unchanged to the base constructor.
 */
using System.Linq.Expressions;

namespace GrapeCity.DataModel.RelationalProvider.Querying
{
    internal class SqlNull : SqlExpression
    {
        public SqlNull(string fieldName, bool isField) : base(fieldName, isField)
        {
        }
    }
}
