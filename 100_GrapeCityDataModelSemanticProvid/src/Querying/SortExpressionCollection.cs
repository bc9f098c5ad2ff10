/*
 * A sort list that can look up the entry for a given expression.
 */
using System.Collections.ObjectModel;

using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticProvider.Querying
{
    public class SortExpressionCollection : Collection<SortExpression>
    {
        /// <summary>
        /// Returns the first entry whose expression matches by the == operator, or null when none
        /// does.
        /// </summary>
        public SortExpression Find(Expression expression)
        {
            foreach (var sort in this)
            {
                if (expression == sort.Expression)
                    return sort;
            }
            return null;
        }
    }
}
