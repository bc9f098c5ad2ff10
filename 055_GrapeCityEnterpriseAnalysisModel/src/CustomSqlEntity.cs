using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    class CustomSqlEntity : Entity, IQueryEntity
    {
        internal CustomSqlEntity(string entityName, GrapeCity.Enterprise.Analysis.Modeling.Abstractions.IEntity entity, SyntaxProvider syntaxProvider) : base(entityName, entity, syntaxProvider)
        {
        }

        /// <summary>
        /// A custom-SQL view has no schema; its entity name stands in for the table name.
        /// </summary>
        public override string DbSchemaName => "";
        public override string DbTableName => Name;

        /// <summary>
        /// The SQL comes from the model entity's binding.
        /// </summary>
        public string QueryText { get => _entity.Binding; }
    }
}
