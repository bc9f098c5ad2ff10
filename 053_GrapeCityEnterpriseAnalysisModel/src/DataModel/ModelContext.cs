using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel
{
    /// <summary>
    /// Base of the query model contexts: keeps the entities and relations built so far, found by
    /// name (ignoring case).
    /// </summary>
    public abstract class ModelContext : IModelContext
    {
        private readonly List<IEntity> _entities = new List<IEntity>();
        private readonly List<IRelation> _relations = new List<IRelation>();

        protected ModelContext(ILoggerFactory loggerFactory = null)
        {
            LoggerFactory = loggerFactory ?? NullLoggerFactory.Instance;
        }

        protected ILoggerFactory LoggerFactory { get; }

        public abstract string ConnectionString { get; }

        public abstract string Provider { get; }

        public abstract bool LoadModel(string strModelFile);

        public virtual IEntity GetEntity(string enityName)
        {
            return _entities.FirstOrDefault(e => e.Name.IEquals(enityName));
        }

        public abstract IEnumerable<string> GetPath(string baseEntityName, string targetEntityName, string targetAttributeName);

        public abstract IReadOnlyList<IRelation> GetPath(string baseEntityName, string targetEntityName);

        /// <summary>
        /// A relation already added whose source entity is the given entity.
        /// </summary>
        public virtual IRelation GetEntitySourceRelation(IEntity entity, string relationName)
        {
            return _relations.FirstOrDefault(r => r.Name.IEquals(relationName) && r.SourceEntity == entity);
        }

        protected void AddEntity(IEntity entity)
        {
            entity.SetModelContext(this);
            _entities.Add(entity);
        }

        protected void AddRelation(IRelation relation)
        {
            _relations.Add(relation);
        }
    }
}
