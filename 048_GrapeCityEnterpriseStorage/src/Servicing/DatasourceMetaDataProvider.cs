/*
 * Holds value-type metadata describing entity models: a table, its columns, its composite indexes
 * and its foreign keys. Each Type property is marked JsonIgnore, so a serialized copy keeps only
 * the companion type-name string, and each Equals compares those name strings and flags rather
 * than Type objects. Nested arrays are compared with DisorderedEqual.DisorderedEquals.
 */
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;

namespace GrapeCity.Enterprise.Storage.Servicing;

/// <summary>
///     数据库一级元数据结构。
/// </summary>
internal struct ModelStructure : IEquatable<ModelStructure>
{
    public string MapToTable { get; set; }

    /// <summary>
    /// Not serialized; EntityTypeName carries the type for JSON.
    /// </summary>
    [JsonIgnore]
    public Type EntityType { get; set; }

    public string EntityTypeName { get; set; }
    public bool IsVersioned { get; set; }
    public bool IsCollectionAclEnabled { get; set; }
    public bool IsRowAclEnabled { get; set; }
    public CompositeIndexStructure[] CompositeIndexes { get; set; }
    public ModelPropertyStructure[] Properties { get; set; }

    /// <summary>
    /// EntityType and EntityTypeName are not compared, so two structures with the same table,
    /// flags, indexes and properties count as equal. MapToTable must be non-null on this instance,
    /// because Equals is called on it.
    /// </summary>
    public bool Equals(ModelStructure other)
    {
        return MapToTable.Equals(other.MapToTable) && IsVersioned.Equals(other.IsVersioned) &&
               IsCollectionAclEnabled.Equals(other.IsCollectionAclEnabled) &&
               IsRowAclEnabled.Equals(other.IsRowAclEnabled)
               && DisorderedEqual.DisorderedEquals(CompositeIndexes, other.CompositeIndexes) &&
               DisorderedEqual.DisorderedEquals(Properties, other.Properties);
    }
}

/// <summary>
///     模型字段 (列) 级别元数据结构。
/// </summary>
internal struct ModelPropertyStructure : IEquatable<ModelPropertyStructure>
{
    public string PropertyName { get; set; }

    [JsonIgnore]
    public Type PropertyDataType { get; set; }

    public string PropertyDataTypeName { get; set; }
    public string MapToColumn { get; set; }
    public bool IsIndexed { get; set; }
    public bool? IsUnique { get; set; }
    public bool IsRequired { get; set; }
    public bool NotMapped { get; set; }
    public ForeignKeyStructure? ForeignKey { get; set; }

    /// <summary>
    /// PropertyName and PropertyDataType are not compared; the column name, the type name and the
    /// flags decide equality.
    /// </summary>
    public bool Equals(ModelPropertyStructure other)
    {
        return PropertyDataTypeName.Equals(other.PropertyDataTypeName) &&
               MapToColumn.Equals(other.MapToColumn)
               && IsIndexed.Equals(other.IsIndexed) && IsUnique.Equals(other.IsUnique) &&
               IsRequired.Equals(other.IsRequired)
               && NotMapped.Equals(other.NotMapped)
               && ForeignKey.HasValue == other.ForeignKey.HasValue
               && ForeignKey?.Equals(other.ForeignKey.Value) != false;
    }
}

/// <summary>
///     多列联合索引元数据结构。
/// </summary>
internal struct CompositeIndexStructure : IEquatable<CompositeIndexStructure>
{
    public bool IsUnique { get; set; }
    public string[] IndexColumns { get; set; }

    public bool Equals(CompositeIndexStructure other)
    {
        return IsUnique.Equals(other.IsUnique) && DisorderedEqual.DisorderedEquals(IndexColumns, other.IndexColumns);
    }
}

/// <summary>
///     Represents metadata definition in definition of a property,
///     composited in <see cref="ModelPropertyStructure" />.
/// </summary>
internal struct ForeignKeyStructure : IEquatable<ForeignKeyStructure>
{
    [JsonIgnore]
    public Type ToEntityType { get; set; }

    public string ToEntityTypeName { get; set; }
    public bool NoCascadeDelete { get; set; }

    /// <summary>
    /// The target type is compared by its name string only, and ToEntityType is ignored.
    /// </summary>
    public bool Equals(ForeignKeyStructure other)
    {
        return ToEntityTypeName.Equals(other.ToEntityTypeName) && NoCascadeDelete.Equals(other.NoCascadeDelete);
    }
}
