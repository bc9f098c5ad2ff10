/*
 * Presents a query result as a model entity. Each data field becomes an attribute named after the
 * field, and a name-to-alias list lets callers translate between a field's name and its alias. The
 * entity has no unique columns and no relations; its table name is the name given at construction,
 * and QueryText exposes the result's query. The model context stays unset until
 * IEntity.SetModelContext is called explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DataProvider.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.ExecutionEngine
{
    class NameAliasPair
    {
        internal string Name { get; set; }
        internal string Alias { get; set; }
    }

    class QueryEntity : IQueryEntity
    {
        private QueryResult _queryResult;
        private string _name;
        private AttributeCollection _attributeCollection;
        private IModelContext _model;

        private List<NameAliasPair> _fieldAlias;

        internal QueryEntity(QueryResult queryResult, string name)
        {
            _queryResult = queryResult;
            _name = name;
            _attributeCollection = new AttributeCollection(this);
            _fieldAlias = new List<NameAliasPair>();
            // Attributes and alias pairs are built in the same field order. Each attribute is
            // named with the field's full name, not the shortened one.
            foreach (var item in _queryResult.DataFields)
            {
                var attribute = new QueryAttribute(item.Name, item);
                var pair = new NameAliasPair { Name = item.Name, Alias = item.Alias };
                _attributeCollection.Add(attribute);
                _fieldAlias.Add(pair);
            }
        }

        public string DbSchemaName { get => ""; }

        public string DbTableName { get => _name; }

        public IModelContext ModelContext => _model;

        public IEnumerable<IAttribute> Attributes => _attributeCollection;

        public IEnumerable<IAttribute> PrimaryKeys
        {
            get
            {
                // Keys are resolved by name, and names with no matching attribute are skipped
                // rather than failing. The sequence is lazy, so the result's key list is read at
                // enumeration time.
                foreach (var name in _queryResult.PrimaryKeys)
                {
                    var attr = GetAttribute(name);
                    if (attr != null)
                    {
                        yield return attr;
                    }
                }
            }
        }

        public IEnumerable<IAttribute> UniqueColumns => new IAttribute[0];

        public string Name => _name;

        public string QueryText => _queryResult.Query;

        public IAttribute GetAttribute(string attributeName)
        {
            return _attributeCollection.Find(attributeName);
        }

        public IRelation GetSourceRelation(string relationName)
        {
            return null;
        }

        public bool HasAttribute(IAttribute attribute)
        {
            return _attributeCollection.Contains(attribute);
        }


        void IEntity.SetModelContext(IModelContext model)
        {
            _model = model;
        }

        internal string GetFieldName(string alias)
        {
            // The first pair with an exactly matching alias wins, and null is returned when none
            // matches. GetAliasName does the reverse lookup by name in the same way.
            return _fieldAlias.FirstOrDefault(pair => pair.Alias == alias)?.Name;
        }

        internal string GetAliasName(string name)
        {
            return _fieldAlias.FirstOrDefault(pair => pair.Name == name)?.Alias;
        }
    }
}
