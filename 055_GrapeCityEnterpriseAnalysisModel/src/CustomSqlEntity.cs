/*
 * Wraps a model entity whose rows come from a SQL query rather than a table, so it reports an
 * empty schema and its own name as the table name. AnalysisModelContext passes generated SQL only
 * for local-cache entities; custom-SQL entities are built without it.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    class CustomSqlEntity : Entity, IQueryEntity
    {
        private readonly string _queryText;

        internal CustomSqlEntity(string entityName, GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity, SyntaxProvider syntaxProvider, string queryText = null) : base(entityName, entity, syntaxProvider)
        {
            _queryText = queryText;
        }

        public override string DbSchemaName => "";
        public override string DbTableName => Name;

        /// <summary>
        /// The SQL given, or else the model entity's binding.
        /// </summary>
        public string QueryText { get => _queryText ?? _entity.Binding; }
    }
}
