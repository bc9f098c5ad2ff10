using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    /// <summary>
    /// The model context seen by the SQL builder: the model's entities, and the query entities
    /// built for the query tables a table reads from, found by their name first.
    /// </summary>
    internal class QueryEntityContext : IModelContext
    {
        private readonly IModelContext _model;
        private readonly Dictionary<string, QueryEntity> _queryEntities = new Dictionary<string, QueryEntity>();

        internal QueryEntityContext(IModelContext model)
        {
            _model = model;
        }

        internal int Count => _queryEntities.Count;

        internal void Add(QueryEntity entity)
        {
            ((IEntity)entity).SetModelContext(this);
            _queryEntities.Add(entity.Name, entity);
        }

        public string ConnectionString => _model.ConnectionString;

        public string Provider => _model.Provider;

        public bool LoadModel(string strModelFile) => _model.LoadModel(strModelFile);

        public IEntity GetEntity(string enityName)
        {
            return enityName != null && _queryEntities.TryGetValue(enityName, out var entity) ? entity : _model.GetEntity(enityName);
        }

        public IEnumerable<string> GetPath(string baseEntityName, string targetEntityName, string targetAttributeName)
            => _model.GetPath(baseEntityName, targetEntityName, targetAttributeName);

        public IReadOnlyList<IRelation> GetPath(string baseEntityName, string targetEntityName) => _model.GetPath(baseEntityName, targetEntityName);

        public IRelation GetEntitySourceRelation(IEntity entity, string relationName) => _model.GetEntitySourceRelation(entity, relationName);
    }
}
