/*
 * Nested filter node that extends a single filter expression with a condition type and child
 * conditions, forming a tree whose child list starts empty rather than null.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class FilterCondition : FilterExpression
    {
        public ConditionType ConditionType { get; set; }

        public List<FilterCondition> ConditionItems { get; set; } = new List<FilterCondition>();
    }
}
