/*
 * One join step: a join type string, the right-hand table and a list of conditions. Clone copies
 * the table and each condition; the direct cast on RightTable lets a null pass through as null.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class JoinQuery : ICloneable
    {
        public string JoinType { get; set; }

        public TableQuery RightTable { get; set; }

        public List<JoinCondition> Conditions { get; set; }

        public virtual object Clone()
        {
            var result = new JoinQuery()
            {
                JoinType = JoinType,
                RightTable = (TableQuery)RightTable?.Clone(),
                Conditions = Conditions?.Select(c => c.Clone()).Cast<JoinCondition>().ToList(),
            };
            return result;
        }
    }
}
