/*
 * Turns a SemanticQuery into its XML element and back, using the semantic model namespace and the
 * model serialization manager's surrogate table. It is registered there under both its element
 * name and its type, and SemanticQuerySerializationManager finds it by type. Read checks for the
 * SemanticQuery start element and replaces the query's namespace list with the declarations found
 * on it. It then dispatches each child by name to the hierarchy, measure group, calculated
 * attribute and parameter collection surrogates, or parses the drillthrough flag. Write emits the
 * namespaces, the four collections found by runtime type, and the flag only when it is not the
 * default.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization;

/// <summary>
/// Represents a surrogate that provides methods to serialize and deserialize <see cref="SemanticQuery"/> object.
/// </summary>
internal class SemanticQuerySurrogate : Surrogate<SemanticModel>
{
    private const string SemanticQueryElement = "SemanticQuery";
    private const string HierarchiesElement = "Hierarchies";
    private const string MeasureGroupsElement = "MeasureGroups";
    private const string CalculatedAttributesElement = "CalculatedAttributes";
    private const string ParametersElement = "Parameters";
    private const string EnableDrillthroughProperty = "EnableDrillthrough";

    /// <summary>
    /// Initializes a new instance of the <see cref="SemanticQuerySurrogate"/> class.
    /// </summary>
    /// <param name="serializationManager">
    /// The <see cref="SerializationManager{TElement}"/> object which contains the current surrogate.
    /// </param>
    public SemanticQuerySurrogate(SerializationManager<SemanticModel> serializationManager)
        : base(serializationManager)
    {
    }

    /// <inheritdoc />
    protected internal override Type ObjectType { get { return typeof(SemanticQuery); } }

    /// <inheritdoc />
    protected internal override string ElementName { get { return SemanticQueryElement; } }

    /// <inheritdoc />
    protected override XmlNamespace XmlNamespace
    {
        get { return Serialization.XmlNamespace.SemanticModelNamespace; }
    }

    /// <inheritdoc />
    public override object? Read(LancerXmlReader reader)
    {
        // Returns null without building a query when the reader is not on a SemanticQuery start
        // element in this namespace.
        if (reader.ReadStartElement(this.XmlNamespace, this.ElementName))
        {
            SemanticQuery semanticQuery = new SemanticQuery();
            // The new query's namespace list is emptied first, so after reading it holds only the
            // declarations present on this element, whatever the constructor put there.
            semanticQuery.XmlNamespaces.Clear();
            while (reader.MoveToNextAttribute())
            {
                if (reader.IsCurrentNodeNamespaceAttribute)
                {
                    semanticQuery.XmlNamespaces.Add(reader.ReadNamespace());
                }
                else
                {
                    // Attributes that are not namespace declarations are traced and dropped; they
                    // are not kept on the query and will not be written back.
                    Diagnostics.DiagContext.SemanticModeling.TraceError(
                        "Unrecognized attribite into the processing element: {0}.",
                        this.ElementName);
                }
            }

            // Children may come in any order because each is matched by name; an unknown one is
            // traced and skipped whole so reading continues at the next sibling.
            while (reader.MoveToNextDescendant())
            {
                Surrogate<SemanticModel> surrogate;
                switch (reader.CurrentNodeName)
                {
                    case HierarchiesElement:
                        surrogate = this.SerializationManager.GetSurrogate(HierarchiesElement);
                        semanticQuery.Hierarchies.AddRange((IEnumerable<Hierarchy>)surrogate.Read(reader)!);
                        break;
                    case MeasureGroupsElement:
                        surrogate = this.SerializationManager.GetSurrogate(MeasureGroupsElement);
                        semanticQuery.MeasureGroups.AddRange((IEnumerable<MeasureGroup>)surrogate.Read(reader)!);
                        break;
                    case CalculatedAttributesElement:
                        surrogate = this.SerializationManager.GetSurrogate(CalculatedAttributesElement);
                        // Calculated attributes come back from their collection surrogate as
                        // Expression items; a result with any other element type fails the cast
                        // with InvalidCastException.
                        semanticQuery.CalculatedAttributes.AddRange((IEnumerable<Expression>)surrogate.Read(reader)!);
                        break;
                    case ParametersElement:
                        surrogate = this.SerializationManager.GetSurrogate(ParametersElement);
                        semanticQuery.Parameters.AddRange((IEnumerable<Parameter>)surrogate.Read(reader)!);
                        break;
                    case EnableDrillthroughProperty:
                        // Read through the reader's default-aware boolean helper, matching Write,
                        // which leaves the element out when the flag has its default value.
                        semanticQuery.EnableDrillthrough = reader.ReadBooleanElementWithDefault(this.XmlNamespace, EnableDrillthroughProperty);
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
            return semanticQuery;
        }

        return null;
    }

    /// <inheritdoc />
    public override void Write(object obj, LancerXmlWriter writer)
    {
        SemanticQuery semanticQuery = (SemanticQuery)obj;
        writer.WriteStartElement(this.XmlNamespace, this.ElementName);

        // Namespace declarations are written before any child element because they are attributes
        // of the start element.
        foreach (XmlNamespace xmlNamespace in semanticQuery.XmlNamespaces)
        {
            writer.WriteNamespace(xmlNamespace);
        }

        // Each collection is written through the surrogate registered for its runtime type, while
        // Read finds it by element name, so both registrations are needed for a round trip.
        this.SerializationManager.GetSurrogate(semanticQuery.Hierarchies.GetType())
            .Write(semanticQuery.Hierarchies, writer);
        this.SerializationManager.GetSurrogate(semanticQuery.MeasureGroups.GetType())
            .Write(semanticQuery.MeasureGroups, writer);
        this.SerializationManager.GetSurrogate(semanticQuery.CalculatedAttributes.GetType())
            .Write(semanticQuery.CalculatedAttributes, writer);
        this.SerializationManager.GetSurrogate(semanticQuery.Parameters.GetType())
            .Write(semanticQuery.Parameters, writer);
        writer.WriteElementIfNotDefault(this.XmlNamespace, EnableDrillthroughProperty, semanticQuery.EnableDrillthrough);
        writer.WriteEndElement();
    }
}
