using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using GrapeCity.Enterprise.Analysis.Modeling.Query.Data.Abstractions;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DataModel.Abstractions
{
    /// <summary>
    /// A named item of the query model (entity, attribute, relation).
    /// </summary>
    public interface IModelItem
    {
        string Name { get; }
    }

    /// <summary>
    /// A column of a query entity.
    /// </summary>
    public interface IAttribute : IModelItem
    {
        DataType DataType { get; }

        bool Nullable { get; }

        bool IsBlob { get; }

        IEntity Entity { get; set; }

        string DbColumnName { get; }

        Type TypeName { get; }
    }

    /// <summary>
    /// A table (or custom SQL) of the query model.
    /// </summary>
    public interface IEntity : IModelItem
    {
        IModelContext ModelContext { get; }

        string DbSchemaName { get; }

        string DbTableName { get; }

        IEnumerable<IAttribute> Attributes { get; }

        IEnumerable<IAttribute> PrimaryKeys { get; }

        IEnumerable<IAttribute> UniqueColumns { get; }

        IAttribute GetAttribute(string attributeName);

        IRelation GetSourceRelation(string relationName);

        bool HasAttribute(IAttribute attribute);

        void SetModelContext(IModelContext model);
    }

    /// <summary>
    /// An entity given by a SQL text instead of a table.
    /// </summary>
    public interface IQueryEntity : IEntity
    {
        string QueryText { get; }
    }

    /// <summary>
    /// An attribute given by a SQL expression instead of a column.
    /// </summary>
    public interface IQueryAttribute : IAttribute
    {
        string QueryText { get; }
    }

    /// <summary>
    /// A join from the source entity's attributes to the target entity's attributes.
    /// </summary>
    public interface IRelation : IModelItem
    {
        IEntity SourceEntity { get; }

        IEnumerable<IAttribute> SourceAttributes { get; }

        Cardinality SureceCardinality { get; }

        IEntity TargetEntity { get; }

        IEnumerable<IAttribute> TargetAttributes { get; }

        Cardinality TargetCardinality { get; }

        bool BidirectionCrossFiltering { get; }
    }

    /// <summary>
    /// Where a filter applies.
    /// </summary>
    public enum FilterScope
    {
        Global,
        Entity,
        Relation
    }

    /// <summary>
    /// A filter expression bound to a base entity.
    /// </summary>
    public interface IFilter
    {
        string BaseEntity { get; }

        string Name { get; }

        FilterScope Scope { get; }

        ExpressionItem Filter { get; }
    }

    /// <summary>
    /// The query view of a data model: its database and its entities, relations and join paths.
    /// </summary>
    public interface IModelContext
    {
        string ConnectionString { get; }

        string Provider { get; }

        bool LoadModel(string strModelFile);

        IEntity GetEntity(string enityName);

        IEnumerable<string> GetPath(string baseEntityName, string targetEntityName, string targetAttributeName);

        IReadOnlyList<IRelation> GetPath(string baseEntityName, string targetEntityName);

        IRelation GetEntitySourceRelation(IEntity entity, string relationName);
    }
}
