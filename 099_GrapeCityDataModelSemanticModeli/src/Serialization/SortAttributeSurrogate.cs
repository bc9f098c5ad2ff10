/*
 * Reads and writes one sort attribute, made of an attribute reference and a sort direction, as
 * child elements of a SortAttribute element in the semantic model namespace. Read dispatches each
 * child by name: it hands AttributeReference to the surrogate registered under that element name
 * and parses SortDirection as an enum. Write does the reverse, finding the reference's surrogate
 * by its runtime type.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Represents a surrogate that provides methods to serialize and deserialize a <see cref="SortAttribute"/> object.
/// </summary>
internal sealed class SortAttributeSurrogate : Surrogate<SemanticModel>
{
    private const string SortAttributeElement = "SortAttribute";
    private const string AttributeReferenceElement = "AttributeReference";
    private const string SortDirectionProperty = "SortDirection";

    /// <summary>
    /// Initializes a new instance of the <see cref="SortAttributeSurrogate"/> class.
    /// </summary>
    /// <param name="serializationManager">
    /// The <see cref="SerializationManager{TElement}"/> object which contains the current surrogate.
    /// </param>
    public SortAttributeSurrogate(SerializationManager<SemanticModel> serializationManager)
        : base(serializationManager)
    {
    }

    /// <inheritdoc />
    protected internal override Type ObjectType { get { return typeof(SortAttribute); } }

    /// <inheritdoc />
    protected internal override string ElementName { get { return SortAttributeElement; } }

    /// <inheritdoc />
    protected override XmlNamespace XmlNamespace
    {
        get { return Serialization.XmlNamespace.SemanticModelNamespace; }
    }

    /// <inheritdoc />
    public override object? Read(LancerXmlReader reader)
    {
        // Returns null, not an exception, when the reader is not on a SortAttribute start element
        // in this namespace.
        if (reader.ReadStartElement(this.XmlNamespace, this.ElementName))
        {
            SortAttribute sortAttribute = new SortAttribute();
            // Children are matched by name, so their order does not matter; if one is absent, that
            // property keeps the value new SortAttribute() gave it.
            while (reader.MoveToNextDescendant())
            {
                switch (reader.CurrentNodeName)
                {
                    case AttributeReferenceElement:
                        Surrogate<SemanticModel> attributeReferenceSurrogate =
                            this.SerializationManager.GetSurrogate(AttributeReferenceElement);
                        // The reference surrogate is looked up by element name, so this name must
                        // match the one it was registered under in
                        // SemanticModelSerializationManager.
                        sortAttribute.AttributeReference = (AttributeReference)attributeReferenceSurrogate.Read(reader)!;
                        break;
                    case SortDirectionProperty:
                        sortAttribute.SortDirection = reader.ReadEnumElement<SortDirection>(this.XmlNamespace, SortDirectionProperty);
                        break;
                    default:
                        Diagnostics.DiagContext.SemanticModeling.TraceError(
                            "Unrecognized element: {0} into the processing element: {1}.",
                            reader.CurrentNodeName!,
                            this.ElementName);
                        reader.Skip();
                        break;
                }
            }

            reader.ReadEndElement();
            return sortAttribute;
        }

        return null;
    }

    /// <inheritdoc />
    public override void Write(object obj, LancerXmlWriter writer)
    {
        SortAttribute sortAttribute = (SortAttribute)obj;
        writer.WriteStartElement(this.XmlNamespace, this.ElementName);
        // AttributeReference must be set before writing, because its runtime type selects the
        // surrogate. The reference is written before SortDirection, though Read accepts either
        // order.
        this.SerializationManager.GetSurrogate(sortAttribute.AttributeReference.GetType())
            .Write(sortAttribute.AttributeReference, writer);
        // SortDirection is written only when it differs from its default, so a default direction
        // produces no element and Read keeps the constructor's value.
        writer.WriteElementIfNotDefault(this.XmlNamespace, SortDirectionProperty, sortAttribute.SortDirection);
        writer.WriteEndElement();
    }
}
