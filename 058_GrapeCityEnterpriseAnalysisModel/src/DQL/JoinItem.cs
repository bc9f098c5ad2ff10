/*
 * Data holder that pairs a join's source and target names with the kind of join between them.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DQL
{
    public class JoinItem
    {
        public string Source { get; set; }
        public string Target { get; set; }
        public JoinType JoinType { get; set; }
    }
}
