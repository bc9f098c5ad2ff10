/*
 * Hands out sequential names, T1, T2 and so on for entities and C1, C2 and so on for attributes,
 * with the two counters running independently for each instance.
 */
namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal class QueryModelNameGenerator : IQueryModelNameGenerator
    {
        private int _nextEntityNo;
        private int _nextAttributeNo;
        internal QueryModelNameGenerator()
        {
            _nextEntityNo = 1;
            _nextAttributeNo = 1;
        }

        public string GetNextEntityName()
        {
            // The counter is post-incremented: the first call returns T1 and leaves the counter at
            // 2.
            return string.Format("T{0}", _nextEntityNo++);
        }

        public string GetNextAttributeName()
        {
            return string.Format("C{0}", _nextAttributeNo++);
        }
    }
}
