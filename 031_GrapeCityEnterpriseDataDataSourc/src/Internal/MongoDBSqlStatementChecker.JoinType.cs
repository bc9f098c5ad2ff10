using GrapeCity.Enterprise.Data.DataSource.Common.Statement;

namespace GrapeCity.Enterprise.Data.DataSource.MongoDB.Internal
{
    internal static partial class MongoDBSqlStatementChecker
    {
        /// <summary>
        /// Only an inner join is sent to MongoDB (a $lookup of the joined collection followed by an
        /// $unwind that drops unmatched documents); other joins are done in memory.
        /// </summary>
        private static bool IsSupportedJoinType(JoinType joinType)
        {
            return joinType == JoinType.Inner;
        }
    }
}
