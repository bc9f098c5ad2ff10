/*
 * Data shapes for parsed OData metadata. They cover entity types and the ODataTable built per
 * entity set, entity-set navigation bindings, navigation properties with referential constraints,
 * complex and enum types, and column schemas extended with their special type. They also cover
 * reference relations between entity sets and the ODataSchemaSet that bundles the whole result.
 */
using GrapeCity.Enterprise.Data.DataSource.Common.Schema;
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.OData.Internal
{
    /// <summary>
    /// An entity type copied for one entity set, with that set's name added.
    /// </summary>
    public class ODataTable : EntityTypeInfo
    {
        public string EntitySetName { get; set; }
    }

    public class EntityTypeInfo
    {
        public string Namespace { get; set; }
        public string NamespaceAlias { get; set; }
        public string EntityName { get; set; }
        /// <summary>
        /// Keys holds the PropertyRef names from the entity type's Key element, in document order.
        /// </summary>
        public IEnumerable<string> Keys { get; set; }
        public IEnumerable<OdataColumnSchema> Columns { get; set; }
        public IEnumerable<ODataExpandProperty> ExpandProperties { get; set; }
    }

    public class EntitySetInfo
    {
        public string EntitySetName { get; set; }

        public string EntityTypeName { get; set; }

        public List<NavigationPropertyBinding> NavigationPropertyBindings { get; set; }
    }

    public class NavigationPropertyBinding
    {
        /// <summary>
        /// 对应EntityType.ExpandProperty.Name
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 对应EntitySet.Name
        /// </summary>
        public string Target { get; set; }
    }

    public class ODataExpandProperty
    {
        public string Name { get; set; }
        public string TargetType { get; set; }
        public string Partner { get; set; }
        /// <summary>
        /// Filled from the entity set's navigation binding whose Path equals Name. It stays null
        /// when no binding matches.
        /// </summary>
        public string TargetSetName { get; set; }        
        /// <summary>
        /// Null when the navigation property has no ReferentialConstraint element.
        /// </summary>
        public ReferentialConstraint ReferentialConstraint { get; set; }
    }

    public class ReferentialConstraint
    {
        public string PropertyName { get; set; }
        public string ReferencedPropertyName { get; set; }

    }

    public class ODataSchemaSet
    {
        public List<ODataTable> Tables { get; set; }
        public List<ReferenceRelation> ReferenceRelations { get; set; }
        public List<ComplexType> ComplexTypes { get; set; }
        public List<EnumType> EnumTypes { get; set; }


        public string NameSpace { get; set; }
        public string NamespaceAlias { get; set; }

        /// <summary>
        /// Complex and enum types that are not found locally are looked up in these sets, in list
        /// order.
        /// </summary>
        public IEnumerable<ReferencSubDocumnt> ReferenceDocumnts { get; set; }
    }

    public class ReferencSubDocumnt
    {
        public string ReferencedAlias { get; set; }

        /// <summary>
        /// 文件定义
        /// </summary>
        public ODataSchemaSet SubSet { get; set; }
    }

    /// <summary>
    /// One foreign-key link between entity sets. TableName and ColumnName belong to the referencing
    /// set, and the Referenced values to the target set. NavigationExpandName is the navigation
    /// property on the referencing side. CollectionExpandName is the reverse collection property on
    /// the target, or null.
    /// </summary>
    public class ReferenceRelation
    {
        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public string ReferencedTableName { get; set; }

        public string ReferencedColumnName { get; set; }

        public string NavigationExpandName { get; set; }

        public string CollectionExpandName { get; set; }

    }

    public class OdataColumnSchema : ColumnSchema
    {
        /// <summary>
        /// 类型（特殊类型指非内建类型）
        /// </summary>
        public string SepcialTypeName { get; set; }

        /// <summary>
        /// Set when the special type name resolves to a complex type. EnumType is filled only when
        /// it does not, and may still be null.
        /// </summary>
        public ComplexType ComplexType { get; set; }

        public string EnumTypeName { get; set; }

        public EnumType EnumType { get; set; }

        /// <summary>
        /// True when the raw type string begins with "Collection(".
        /// </summary>
        public bool IsCollection { get; set; }

    }

    public class ComplexType : INamespaceInfo
    {
        public string Namespace { get; set; }

        public string NamespaceAlias { get; set; }
        public string TypeName { get; set; }

        public string BaseType { get; set; }

        /// <summary>
        /// After parsing, this holds the type's own fields followed by those inherited from its
        /// base chain, with types mapped from Edm names.
        /// </summary>
        public Dictionary<string, Type> Fields { get; set; }
    }

    public class EnumType : INamespaceInfo
    {
        public string Namespace { get; set; }
        public string NamespaceAlias { get; set; }
        public string TypeName { get; set; }

        /// <summary>
        /// Member names and values kept as the raw strings from the document.
        /// </summary>
        public IList<KeyValuePair<string, string>> Items { get; set; }
    }

    public class OdataJoinRelation
    {
        public string TableIdentifier { get; set; }
        public string TableName { get; set; }
        public RelationType RelationType { get; set; }
        public string RelationName { get; set; }
        public string ParentTableIdentifier { get; set; }
        public string ParentTableName { get; set; }
    }
}
