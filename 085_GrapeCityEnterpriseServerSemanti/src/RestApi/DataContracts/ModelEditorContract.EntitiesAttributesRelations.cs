/*
 * Declares the JSON data contracts that the REST API uses to describe a semantic model's entities,
 * attributes and relations. Each item has a full read shape (EntityContract, AttributeContract,
 * RelationContract) plus separate request shapes for creating and updating it, and all of them
 * inherit their shared members from ModelItemContract. The read contract for attributes is the
 * only type here that builds itself from a domain object, by copying an Attribute and recursing
 * through its variations. The update shapes for attributes and relations use nullable value types,
 * so a property left out of a request body deserializes as null rather than as false or zero.
 */
using GrapeCity.DataModel.RelationalProvider;
using GrapeCity.DataModel.RelationalProvider.Definition;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.Enterprise.Server.Semantic.Management.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Linq;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;
using TableType = GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition.TableType;

namespace GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;

/// <summary>
/// Read model of an entity. It carries its Id, unlike the New and Update entity shapes, which have
/// no Id property.
/// </summary>
[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public class EntityContract : ModelItemContract
{
    public Guid Id { get; set; }

    public string Binding { get; set; }

    public string CollectionName { get; set; }

    public string Query { get; set; }

    public bool Hidden { get; set; }

    public bool CollapseInRelations { get; set; }

    public SecurityFilterContract SecurityFilter { get; set; }

    public string[] DefaultAggregateAttributes { get; set; }

    public string[] DefaultDetailAttributes { get; set; }

    public string[] IdentifyingAttributes { get; set; }
}

[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class NewEntityContract : ModelItemContract
{
    public TableType BindingType { get; set; }

    public string Binding { get; set; }

    public string Query { get; set; }

    public ParameterContract[] Parameters { get; set; }
}

/// <summary>
/// Unlike the attribute and relation update shapes, the booleans here are not nullable, so an
/// omitted Hidden or CollapseInRelations arrives as false.
/// </summary>
[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class UpdateEntityContract : ModelItemContract
{
    public string CollectionName { get; set; }

    public bool Hidden { get; set; }

    public bool CollapseInRelations { get; set; }

    public UpdateSecurityFilterContract SecurityFilter { get; set; }

    public string[] DefaultAggregateAttributes { get; set; }

    public string[] DefaultDetailAttributes { get; set; }

    public string[] IdentifyingAttributes { get; set; }

    public ParameterContract[] Parameters { get; set; }
}

[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class UpdateAttributeContract : ModelItemContract
{
    public string Format { get; set; }

    /// <summary>
    /// StringEnumConverter makes Json.NET write the enum as its member name and accept that name on
    /// input.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public ValueSelection? ValueSelection { get; set; }

    public bool? DiscourageGrouping { get; set; }

    public bool? Hidden { get; set; }

    public bool? IsAggregate { get; set; }

    public bool? Nullable { get; set; }

    public bool? SupportsNull { get; set; }

    public bool? SupportsBlank { get; set; }

    public string ExpressionText { get; set; }

    public LogicalDataType? LogicalDataType { get; set; }
}

[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class NewAttributeContract : ModelItemContract
{
    public string Expression { get; set; }

    /// <summary>
    /// Nullable, so a request that leaves out the attribute type deserializes to null and not to
    /// the enum's default member.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public AttributeType? AttributeType { get; set; }
}

[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class AttributeContract : ModelItemContract
{
    public Guid Id { get; set; }

    public string Binding { get; set; }

    public DataType DataType { get; set; }

    public LogicalDataType LogicalDataType { get; set; }

    public string Format { get; set; }

    public bool DiscourageGrouping { get; set; }

    public bool Hidden { get; set; }

    public bool IsAggregate { get; set; }

    public bool Nullable { get; set; }

    public bool SupportsBlank { get; set; }

    public bool SupportsNull { get; set; }

    public ValueSelection ValueSelection { get; set; }

    public Guid? VariationOf { get; set; }

    public string Expression { get; set; }

    public AttributeContract[] Variations { get; set; }

    public string ExpressionText { get; set; }

    /// <summary>
    /// Copies an Attribute into a contract, calling itself for each variation so the whole
    /// variation tree is carried over. For example, an attribute with two variations that have none
    /// of their own yields a contract whose Variations holds two contracts, each with an empty
    /// Variations array.
    /// </summary>
    public static AttributeContract CreateFromAttribute(Attribute attribute)
    {
        // The column is read once up front, and only the ExpressionText assignment at the end uses
        // it.
        var col = attribute.GetAttributeColumn();
        // Null-conditional reads leave Binding, VariationOf and Expression null when the attribute
        // has no binding, is not a variation, or has no expression. A null Variations becomes an
        // empty array, and ExpressionText stays null unless the column is a LogicalColumn.
        return new()
        {
            Id = attribute.Id,
            Name = attribute.Name,
            Description = attribute.Description,
            Binding = attribute.Binding?.Name,
            DataType = attribute.DataType,
            LogicalDataType = attribute.LogicalDataType,
            Format = attribute.Format,
            DiscourageGrouping = attribute.DiscourageGrouping,
            Hidden = attribute.Hidden,
            IsAggregate = attribute.IsAggregate,
            Nullable = attribute.Nullable,
            SupportsBlank = attribute.SupportsBlank,
            SupportsNull = attribute.SupportsNull,
            ValueSelection = attribute.ValueSelection,
            VariationOf = attribute.VariationOf?.Id,
            Expression = attribute.Expression?.Format(),
            Variations = attribute.Variations == null ? Array.Empty<AttributeContract>() : attribute.Variations.Select(CreateFromAttribute).ToArray(),
            ExpressionText = col is LogicalColumn lc ? lc?.ExpressionText : default
        };
    }
}

[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class NewRelationContract : ModelItemContract
{
    public string Binding { get; set; }

    public string[] SourceColumns { get; set; }

    public Guid? TargetEntityId { get; set; }

    public string[] TargetColumns { get; set; }
}

/// <summary>
/// Every member is nullable, including the HiddenFields reference, so a request body may carry only
/// the settings it sets.
/// </summary>
[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class UpdateRelationContract : ModelItemContract
{
    public Cardinality? Cardinality { get; set; }

    public bool? Hidden { get; set; }

    public bool? Recursive { get; set; }

    public bool? IncludeSelf { get; set; }

    public Guid[] HiddenFields { get; set; }
}

/// <summary>
/// Read model of a relation, which names both ends by entity Id and column names.
/// </summary>
[MigrationInfo("ARS 12.2 release", "ars9.sln", "RestApi", "ModelEditorContract.cs")]
public sealed class RelationContract : ModelItemContract
{
    public Guid Id { get; set; }

    public string Binding { get; set; }

    public Cardinality Cardinality { get; set; }

    public bool IsLogical { get; set; }

    public bool Hidden { get; set; }

    public bool Recursive { get; set; }

    public bool IncludeSelf { get; set; }

    public Guid[] HiddenFields { get; set; }

    public Guid SourceEntityId { get; set; }

    public string[] SourceColumns { get; set; }

    public Guid TargetEntityId { get; set; }

    public string[] TargetColumns { get; set; }
}
