/*
 * A join model made of a first table followed by join relations, each with its own right-hand
 * table. Clone deep copies the first table and every relation, keeping null members null.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [Serializable]
    public class TableJoinQuery : ICloneable
    {
        public TableQuery FirstTable { get; set; }

        public List<JoinQuery> JoinRelations { get; set; }


        public virtual object Clone()
        {
            var result = new TableJoinQuery()
            {
                FirstTable = FirstTable?.Clone() as TableQuery,
                JoinRelations = JoinRelations?.Select(r => r.Clone()).Cast<JoinQuery>().ToList(),
            };
            return result;
        }
    }
}
