using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Represents a surrogate that provides methods to serialize and deserialize a <see cref="SortFieldCollection"/> object.
/// </summary>
internal class SortFieldCollectionSurrogate :
    CollectionSurrogate<SemanticModel, SortField>
{
    /// <summary>
    /// The fixed element name is also the key this collection surrogate is registered under.
    /// </summary>
    private const string SortFieldsElement = "SortFields";

    /// <summary>
    /// Initializes a new instance of the <see cref="SortFieldCollectionSurrogate"/> class.
    /// </summary>
    /// <param name="serializationManager">
    /// The <see cref="SerializationManager{TElement}"/> object which contains the current surrogate.
    /// </param>
    public SortFieldCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
        : base(serializationManager)
    {
    }

    /// <inheritdoc />
    protected internal override Type ObjectType { get { return typeof(SortFieldCollection); } }

    /// <inheritdoc />
    protected internal override string ElementName { get { return SortFieldsElement; } }

    /// <inheritdoc />
    protected override XmlNamespace XmlNamespace
    {
        get { return Serialization.XmlNamespace.SemanticModelNamespace; }
    }
}
