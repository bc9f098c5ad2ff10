/*
 * Carries one query request: session and data source identifiers, the remote and local entities it
 * reads, the SQL text with its positional parameters, and per-table named parameters whose values
 * and type names are kept as strings.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Server.AnalysisModel.ExposedService
{
    internal class MemorydbQueryModel
    {
        public class QueryEntity
        {
            /// <summary>
            /// name
            /// </summary>
            public string OriginalName { get; set; }
            /// <summary>
            /// tablename
            /// </summary>
            public string DbName { get; set; }
            /// <summary>
            /// Nullable, so a request can leave the row limit unset.
            /// </summary>
            public int? RowLimit { get; set; }
        }
        public class EntityParameter
        {
            public string ParameterName { get; set; }
            public string ParameterValue { get; set; }
            public string ValueType { get; set; }
        }
        public string SessionId { get; set; }
        internal string Token { get; set; }
        public string DatasourceId { get; set; }
        /// <summary>
        /// Remote entity
        /// </summary>
        public List<QueryEntity> QueryEntities { get; set; }
        /// <summary>
        /// Local entity
        /// </summary>
        public List<QueryEntity> LocalEntities { get; set; }
        public string Sql { get; set; }
        /// <summary>
        /// Key is TableName
        /// </summary>
        public Dictionary<string, List<EntityParameter>> EntityParameters { get; set; }
        /// <summary>
        /// Held as objects, so each parameter keeps whatever runtime type the caller supplies.
        /// </summary>
        public List<object> SqlParameters { get; set; }
    }
}
