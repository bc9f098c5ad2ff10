/*
 * Adapts an entity from the PBIAbstractions layer into the query model's IEntity. The constructor
 * splits a database-table binding into schema and table names. It then builds an adapter attribute
 * for every source attribute with a non-empty binding and stores it in the attribute collection.
 * Later lookups, key queries and membership checks read only that collection. The model context is
 * set afterwards through the explicit IEntity.SetModelContext, and relation lookups need it.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;
using System.Collections.Generic;
using System.Linq;
using PBIAbstractions = GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataAnalysisModelAdapter
{
    class Entity : ModelItem, IEntity
    {
        protected PBIAbstractions.IEntity _entity = null;
        private AttributeCollection _attributeCollection = null;
        private IModelContext _model = null;
        private string _dbSchemaName = null;
        private string _dbTableName = null;
        internal Entity(string entityName, PBIAbstractions.IEntity entity, SyntaxProvider syntaxProvider)
        {
            Name = entityName;
            _entity = entity;
            // The collection must exist before GetAllAttributes runs, because building an
            // attribute both reads and fills it.
            _attributeCollection = new AttributeCollection(this);
            // For any other binding type, DbSchemaName and DbTableName stay null.
            if (_entity.BindingType == PBIAbstractions.EntityBindingType.DatabaseTable)
            {
                (_dbSchemaName, _dbTableName) = syntaxProvider.SplitDataBinding(_entity.Binding);
            }
            GetAllAttributes(syntaxProvider);
        }

        public IModelContext ModelContext => _model;

        public virtual string DbSchemaName
        {
            get { return _dbSchemaName; }
        }

        public virtual string DbTableName
        {
            get { return _dbTableName; }
        }

        public IEnumerable<IAttribute> Attributes => _attributeCollection;

        internal IEnumerable<IAttribute> GetAttributs(IEnumerable<PBIAbstractions.IAttribute> column)
        {
            foreach (var _ in column)
            {
                var attribute = GetAttribute(_.Name);
                if (attribute == null)   //it will be null when attribute is PowerQuery or DataExpression
                    continue;
                yield return attribute;
            }
        }

        public IEnumerable<IAttribute> PrimaryKeys => UniqueColumns;

        /// <summary>
        /// Yields the adapter attributes for source attributes flagged IsUnique, in source order,
        /// and skips any that have no adapter. PrimaryKeys returns this same sequence.
        /// </summary>
        public IEnumerable<IAttribute> UniqueColumns => GetAttributes(_entity.Attributes.Where(attr => attr.IsUnique));

        private IEnumerable<IAttribute> GetAttributes(IEnumerable<PBIAbstractions.IAttribute> columns)
        {
            foreach (var _ in columns)
            {
                var attribute = GetAttribute(_.Name);
                if (attribute == null)   //it will be null when attribute is PowerQuery or DataExpression
                    continue;
                yield return attribute;
            }
        }

        /// <summary>
        /// Only the collection filled at construction is consulted. An unknown name, or the name of
        /// an attribute with an empty binding, yields null.
        /// </summary>
        public IAttribute GetAttribute(string attributeName)
        {
            IAttribute attribute = _attributeCollection.Find(attributeName);
            return attribute;
        }

        public IRelation GetSourceRelation(string relationName)
        {
            // Delegates to the model context, so SetModelContext must be called first; until then
            // ModelContext is null.
            return ModelContext.GetEntitySourceRelation(this, relationName);
        }

        public bool HasAttribute(IAttribute attribute)
        {
            return _attributeCollection.Contains(attribute);
        }

        private void GetAllAttributes(SyntaxProvider syntaxProvider)
        {
            var attributes = _entity.Attributes.Where(attr => !string.IsNullOrEmpty(attr.Binding));
            foreach (var item in attributes)
            {
                GetAttribute(item.Name, syntaxProvider);
            }
        }

        /// <summary>
        /// Returns the stored adapter if one exists, so a repeated name is never added twice. A
        /// name the source entity does not know yields null.
        /// </summary>
        private IAttribute GetAttribute(string attributeName, SyntaxProvider syntaxProvider)
        {
            IAttribute attribute = _attributeCollection.Find(attributeName);
            if (attribute != null)
            {
                return attribute;
            }
            PBIAbstractions.IAttribute attr = _entity.FindAttributeByName(attributeName);
            if (attr == null)
            {
                return null;
            }
            Attribute result = null;
            // A storage column keeps its binding with the delimiters removed by the syntax
            // provider. Every other binding type becomes a CustomSqlAttribute.
            if (attr.BindingType == PBIAbstractions.AttributeBindingType.StorageColumn)
            {
                result = new Attribute(attributeName, attr, syntaxProvider.RemoveDelimited(attr.Binding));
            }
            else
            {
                result = new CustomSqlAttribute(attributeName, attr);
            }
            (result.DataType, result.TypeName) = Converter.GetDataType(attr);
            _attributeCollection.Add(result);
            return result;
        }

        void IEntity.SetModelContext(IModelContext model)
        {
            _model = model;
        }
    }
}
