using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Represents a surrogate that provides methods to serialize and deserialize a <see cref="SortAttributeCollection"/> object.
/// </summary>
internal sealed class SortAttributeCollectionSurrogate :
    CollectionSurrogate<SemanticModel, SortAttribute>
{
    /// <summary>
    /// The same class can serve several element names. The name supplied here is the only key it is
    /// registered under in the manager.
    /// </summary>
    private readonly string _collectionElementName;

    /// <summary>
    /// Initializes a new instance of the <see cref="SortAttributeCollectionSurrogate"/> class.
    /// </summary>
    /// <param name="serializationManager">
    /// The <see cref="SerializationManager{TElement}"/> object which contains the current surrogate.
    /// </param>
    /// <param name="collectionElementName">
    /// The name of the collection element.
    /// </param>
    public SortAttributeCollectionSurrogate(SerializationManager<SemanticModel> serializationManager, string collectionElementName)
        : base(serializationManager)
    {
        // Stored as given and used as the surrogate's table key, so it must differ from every
        // other registered element name.
        _collectionElementName = collectionElementName;
    }

    /// <inheritdoc />
    protected internal override Type ObjectType { get { return typeof(SortAttributeCollection); } }

    /// <inheritdoc />
    protected internal override string ElementName { get { return _collectionElementName; } }

    protected override XmlNamespace XmlNamespace
    {
        get { return Serialization.XmlNamespace.SemanticModelNamespace; }
    }
}
