/*
 * Turns a SemanticModel into its XML element and back. Read needs the reader on a SemanticModel
 * start element, takes the namespace declarations and the ID from its attributes, then dispatches
 * each child by name: plain values are parsed in place, the entity, perspective and custom
 * property collections go to surrogates looked up by element name, and the data source view goes
 * to a reader resolved from the manager by provider. Write emits the same pieces but finds the
 * collection surrogates by each collection's runtime type. Unknown attributes and children are
 * traced as errors and ignored rather than failing the read.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Represents a surrogate that provides methods to serialize and deserialize <see cref="SemanticModel"/> object.
/// </summary>
internal class SemanticModelSurrogate : Surrogate<SemanticModel>
{
    private const string SemanticModelElement = "SemanticModel";
    private const string IdProperty = "ID";
    private const string DescriptionProperty = "Description";
    private const string EntitiesElement = "Entities";
    private const string PerspectivesElement = "Perspectives";
    private const string VersionProperty = "Version";
    private const string CultureProperty = "Culture";
    private const string DataSourceViewElement = "DataSourceView";
    private const string DataSourceViewProviderAttribute = "Provider";
    private const string CustomPropertiesElement = "CustomProperties";

    /// <summary>
    /// Initializes a new instance of the <see cref="SemanticModelSurrogate"/> class.
    /// </summary>
    /// <param name="serializationManager">
    /// The <see cref="SerializationManager{TElement}"/> object which contains the current surrogate.
    /// </param>
    public SemanticModelSurrogate(SerializationManager<SemanticModel> serializationManager)
        : base(serializationManager)
    {
    }

    /// <inheritdoc />
    protected internal override Type ObjectType { get { return typeof(SemanticModel); } }

    /// <inheritdoc />
    protected internal override string ElementName { get { return SemanticModelElement; } }

    /// <inheritdoc />
    protected override XmlNamespace XmlNamespace
    {
        get { return Serialization.XmlNamespace.SemanticModelNamespace; }
    }

    /// <inheritdoc />
    public override object? Read(LancerXmlReader reader)
    {
        // If the reader is not on a SemanticModel start element in this namespace, Read returns
        // null instead of throwing.
        if (reader.ReadStartElement(this.XmlNamespace, this.ElementName))
        {
            SemanticModel semanticModel = new SemanticModel();
            // Attributes are read before any child element. Namespace declarations are kept on the
            // model so Write can emit them again, and any attribute other than ID is only traced.
            while (reader.MoveToNextAttribute())
            {
                if (reader.IsCurrentNodeNamespaceAttribute)
                {
                    semanticModel.XmlNamespaces.Add(reader.ReadNamespace());
                }
                else if (reader.CurrentNodeName == IdProperty)
                {
                    // Parsed by the reader's G-prefixed Guid helper, the counterpart of
                    // WriteGuidStartsWithGAttribute in Write.
                    semanticModel.Id = reader.ReadGuidStartsWithGValue(this.XmlNamespace);
                }
                else
                {
                    Diagnostics.DiagContext.SemanticModeling.TraceError(
                        "Unrecognized element: {0} into the processing element: {1}.",
                        reader.CurrentNodeName!,
                        this.ElementName);
                }
            }

            // Children are matched by name, so they may appear in any order; an unrecognized child
            // is skipped whole so the loop goes on to the next sibling.
            while (reader.MoveToNextDescendant())
            {
                Surrogate<SemanticModel> surrogate;
                switch (reader.CurrentNodeName)
                {
                    case DescriptionProperty:
                        semanticModel.Description = reader.ReadStringElement(this.XmlNamespace, DescriptionProperty);
                        break;
                    case VersionProperty:
                        semanticModel.Version = reader.ReadStringElement(this.XmlNamespace, VersionProperty);
                        break;
                    case CultureProperty:
                        semanticModel.Culture = reader.ReadCultureInfoElement(this.XmlNamespace, CultureProperty);
                        break;
                    case EntitiesElement:
                        surrogate = this.SerializationManager.GetSurrogate(EntitiesElement);
                        // Items are added to the model's existing collection. The surrogate
                        // registered under the Entities name must return an IEnumerable of Entity,
                        // or the cast throws, and SerializationManager.Read wraps that in a
                        // SerializationException.
                        semanticModel.Entities.AddRange((IEnumerable<Entity>)surrogate.Read(reader)!);
                        break;
                    case PerspectivesElement:
                        surrogate = this.SerializationManager.GetSurrogate(PerspectivesElement);
                        semanticModel.Perspectives.AddRange((IEnumerable<Perspective>)surrogate.Read(reader)!);
                        break;
                    case DataSourceViewElement:
                        // The provider attribute is read before the element is handed off, because
                        // the provider decides which reader parses it.
                        var providerName = reader.ReadStringAttribute(
                            this.XmlNamespace,
                            DataSourceViewProviderAttribute);
                        var dataSourceViewReader = ((SemanticModelSerializationManager)SerializationManager)
                            .ResolveDataSourceViewReader(providerName!);
                        if (dataSourceViewReader != null)
                        {
                            semanticModel.DataSourceView = dataSourceViewReader.Read(reader);
                        }
                        else
                        {
                            // With no reader for this provider the whole element is skipped, so
                            // the model keeps the DataSourceView that new SemanticModel() gave it.
                            reader.Skip();
                        }

                        break;
                    case CustomPropertiesElement:
                        surrogate = this.SerializationManager.GetSurrogate(CustomPropertiesElement);
                        semanticModel.CustomProperties.AddRange((IEnumerable<CustomProperty>)surrogate.Read(reader)!);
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
            return semanticModel;
        }

        return null;
    }

    /// <inheritdoc />
    public override void Write(object obj, LancerXmlWriter writer)
    {
        SemanticModel semanticModel = (SemanticModel)obj;
        writer.WriteStartElement(this.XmlNamespace, this.ElementName);
        // The ID and the namespace declarations are attributes, so they are written right after
        // the start element and before any child element.
        writer.WriteGuidStartsWithGAttribute(this.XmlNamespace, IdProperty, semanticModel.Id);

        foreach (XmlNamespace xmlNamespace in semanticModel.XmlNamespaces)
        {
            writer.WriteNamespace(xmlNamespace);
        }

        // Description, Version and Culture are written only when they differ from their defaults;
        // on read, an absent element leaves the property as the constructor set it.
        writer.WriteElementIfNotDefault(this.XmlNamespace, DescriptionProperty, semanticModel.Description);
        writer.WriteElementIfNotDefault(this.XmlNamespace, VersionProperty, semanticModel.Version);
        writer.WriteElementIfNotDefault(this.XmlNamespace, CultureProperty, semanticModel.Culture);
        // Collection surrogates are found here by the collection's runtime type, while Read finds
        // them by element name, so each collection surrogate used here needs both registrations
        // for a round trip.
        this.SerializationManager.GetSurrogate(semanticModel.Entities.GetType())
            .Write(semanticModel.Entities, writer);
        this.SerializationManager.GetSurrogate(semanticModel.Perspectives.GetType())
            .Write(semanticModel.Perspectives, writer);

        // Write expects DataSourceView to be set, since its Provider is read unconditionally. The
        // provider name picks the writer; when none is resolved the element is left out, and a
        // later Read keeps the default view.
        string providerName = semanticModel.DataSourceView.Provider;
        var dataSourceViewWriter = ((SemanticModelSerializationManager)this.SerializationManager)
            .ResolveDataSourceViewWriter(providerName);
        if (dataSourceViewWriter != null)
        {
            dataSourceViewWriter.Write(semanticModel.DataSourceView, writer);
        }

        this.SerializationManager.GetSurrogate(semanticModel.CustomProperties.GetType())
            .Write(semanticModel.CustomProperties, writer);
        writer.WriteEndElement();
    }
}
