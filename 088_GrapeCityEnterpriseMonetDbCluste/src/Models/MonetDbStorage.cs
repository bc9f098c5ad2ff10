/*
 * Describes the SQL for a MonetDB load: one init step, then a group per entity with its refresh
 * policy and queries. Each step can carry a fallback query, and MonetDbSqlQuery.Ignore or null
 * marks a query to skip.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.MonetDb.Cluster.Functionalities.Models
{
    internal class MonetDbSqlSet
    {
        public MonetDbSqlInit Init { get; set; }

        public MonetDbSqlGroup[] Groups { get; set; }
    }

    internal class MonetDbSqlInit : MonetDbSqlFallback
    {
        public MonetDbSqlQuery InitQuery { get; set; }
    }

    internal class MonetDbSqlGroup : MonetDbSqlFallback
    {
        public IEntity Entity { get; set; }

        public RefreshPolicy RefreshPolicy { get; set; }

        public MonetDbSqlQuery[] Queries { get; set; }
    }

    internal abstract class MonetDbSqlFallback
    {
        public MonetDbSqlQuery FallbackQuery { get; set; }
    }

    internal class MonetDbSqlQuery
    {
        public QueryType QueryType { get; set; }

        public string Query { get; set; }

        public string SchemaName { get; set; }

        public string TableName { get; set; }

        public static MonetDbSqlQuery Ignore = new MonetDbSqlQuery();

        /// <summary>
        /// A plain string converts implicitly to a data-definition query with no schema or table
        /// name set.
        /// </summary>
        public static implicit operator MonetDbSqlQuery(string query) => new MonetDbSqlQuery { QueryType = QueryType.DataDefinitionLanguage, Query = query };
    }

    internal static class MonetDbSqlQueryExtension 
    {
        /// <summary>
        /// Ignore is matched by reference, so only that shared instance counts, not any other empty
        /// query.
        /// </summary>
        public static bool IsIgnore(this MonetDbSqlQuery query) => query == null || query == MonetDbSqlQuery.Ignore;
    }
}
