/*
 * Holds one memory database query as a connection string describes it: session, token and
 * datasource identity, the query and local entity lists, the SQL text and its parameters.
 * EntityParameters groups named, string-valued parameters under a dictionary key, and each
 * QueryEntity may carry a nullable RowLimit.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset.AnalysisPluginInteraction.MemorydbInteraction
{
    internal class MemorydbQueryModel
    {
        public string SessionId { get; set; }
        public string Token { get; set; }
        public string DatasourceId { get; set; }
        public List<QueryEntity> QueryEntities { get; set; }
        public List<QueryEntity> LocalEntities { get; set; }
        public string Sql { get; set; }
        public Dictionary<string, List<EntityParameter>> EntityParameters { get; set; }
        public List<object> SqlParameters { get; set; }
        public class EntityParameter
        {
            public string ParameterName { get; set; }
            public string ParameterValue { get; set; }
            public string ValueType { get; set; }
        }
        public class QueryEntity
        {
            public string OriginalName { get; set; }
            public string DbName { get; set; }
            public int? RowLimit { get; set; }
        }
    }
}
