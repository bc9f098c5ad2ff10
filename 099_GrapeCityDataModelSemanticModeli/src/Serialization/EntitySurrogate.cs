/*
 * Converts an Entity to and from an Entity XML element. Read takes the ID attribute, then
 * dispatches each child element by name. It reads simple values directly and hands nested
 * collections, inheritance, security filters, bindings, custom properties and parameters to
 * surrogates fetched from the shared SerializationManager, mostly by element name. Write walks the
 * same members in a fixed order, writing optional scalars only when they are not default and
 * passing every collection to its surrogate. Reading also sets each parameter's ParentEntity back
 * to the entity.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    using GrapeCity.DataModel.SemanticModeling.Diagnostics;
    internal class EntitySurrogate : Surrogate<SemanticModel>
    {
        private const string EntityElement = "Entity";
        private const string IdProperty = "ID";
        private const string NameProperty = "Name";
        private const string DescriptionProperty = "Description";
        private const string HiddenProperty = "Hidden";
        private const string CollectionNameProperty = "CollectionName";
        private const string InstanceSelectionProperty = "InstanceSelection";
        private const string IsLookupProperty = "IsLookup";
        private const string DisjointInheritanceProperty = "DisjointInheritance";
        private const string DefaultSecurityFilterProperty = "DefaultSecurityFilter";
        private const string IdentifyingAttributesProperty = "IdentifyingAttributes";
        private const string DefaultDetailAttributesProperty = "DefaultDetailAttributes";
        private const string DefaultAggregateAttributesProperty = "DefaultAggregateAttributes";
        private const string SortAttributesProperty = "SortAttributes";
        private const string SecurityFiltersProperty = "SecurityFilters";
        private const string EntityParametersProperty = "EntityParameters";
        private const string InheritanceElement = "Inheritance";
        private const string FieldsElement = "Fields";
        private const string TableElement = "Table";
        private const string ColumnElement = "Column";
        private const string CustomPropertiesElement = "CustomProperties";

        public EntitySurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(Entity);
        protected internal override string ElementName => EntityElement;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

        /// <summary>
        /// Returns null when the reader is not on an Entity start element in the semantic model
        /// namespace; otherwise it consumes the whole element, including its end tag.
        /// </summary>
        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var entity = new Entity();

                // Only ID is recognized among the attributes, and the others are traced and
                // ignored. Name is read as a child element here, unlike in EntityParameter.
                while (reader.MoveToNextAttribute())
                {
                    if (reader.CurrentNodeName == IdProperty)
                        entity.Id = reader.ReadGuidStartsWithGValue(XmlNamespace);
                    else
                        DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);

                }

                // Children are matched by name in any order; a member whose element is absent
                // keeps the value the new Entity starts with.
                while (reader.MoveToNextDescendant())
                {
                    // Reused across the cases to hold whichever surrogate the current child needs.
                    Surrogate<SemanticModel> surrogate;
                    switch (reader.CurrentNodeName)
                    {
                        case NameProperty:
                            entity.Name = reader.ReadStringElement(XmlNamespace, NameProperty);
                            break;
                        case DescriptionProperty:
                            entity.Description = reader.ReadStringElement(XmlNamespace, DescriptionProperty);
                            break;
                        case HiddenProperty:
                            // Hidden, IsLookup and DisjointInheritance are read with
                            // ReadBooleanElementWithDefault; Write emits them through
                            // WriteElementIfNotDefault, so they may be missing from the XML.
                            entity.Hidden = reader.ReadBooleanElementWithDefault(XmlNamespace, HiddenProperty);
                            break;
                        case CollectionNameProperty:
                            entity.CollectionName = reader.ReadStringElement(XmlNamespace, CollectionNameProperty);
                            break;
                        case IdentifyingAttributesProperty:
                            // Collection children are appended with AddRange to the lists the new
                            // Entity already holds, so these lists must exist before reading, and
                            // an element that appears twice adds its items twice.
                            surrogate = SerializationManager.GetSurrogate(IdentifyingAttributesProperty);
                            entity.IdentifyingAttributes.AddRange((IEnumerable<AttributeReference>)surrogate.Read(reader));
                            break;
                        case DefaultDetailAttributesProperty:
                            surrogate = SerializationManager.GetSurrogate(DefaultDetailAttributesProperty);
                            entity.DefaultDetailAttributes.AddRange((IEnumerable<AttributeReference>)surrogate.Read(reader));
                            break;
                        case DefaultAggregateAttributesProperty:
                            surrogate = SerializationManager.GetSurrogate(DefaultAggregateAttributesProperty);
                            entity.DefaultAggregateAttributes.AddRange((IEnumerable<AttributeReference>)surrogate.Read(reader));
                            break;
                        case SortAttributesProperty:
                            surrogate = SerializationManager.GetSurrogate(SortAttributesProperty);
                            entity.SortAttributes.AddRange((IEnumerable<SortAttribute>)surrogate.Read(reader));
                            break;
                        case InstanceSelectionProperty:
                            // InstanceSelection is parsed as an InstanceSelectionType enum; Write
                            // always emits it.
                            entity.InstanceSelection = reader.ReadEnumElement<InstanceSelectionType>(XmlNamespace, InstanceSelectionProperty);
                            break;
                        case IsLookupProperty:
                            entity.IsLookup = reader.ReadBooleanElementWithDefault(XmlNamespace, IsLookupProperty);
                            break;
                        case InheritanceElement:
                            // Inheritance replaces rather than appends; its surrogate is found
                            // here by element name, while Write finds it by the runtime type of
                            // entity.Inheritance.
                            surrogate = SerializationManager.GetSurrogate(InheritanceElement);
                            entity.Inheritance = (Inheritance)surrogate.Read(reader);
                            break;
                        case DisjointInheritanceProperty:
                            entity.DisjointInheritance = reader.ReadBooleanElementWithDefault(XmlNamespace, DisjointInheritanceProperty);
                            break;
                        case FieldsElement:
                            surrogate = SerializationManager.GetSurrogate(FieldsElement);
                            entity.Fields.AddRange((IEnumerable<Field>)surrogate.Read(reader));
                            break;
                        case SecurityFiltersProperty:
                            surrogate = SerializationManager.GetSurrogate(SecurityFiltersProperty);
                            entity.SecurityFilters.AddRange((IEnumerable<AttributeReference>)surrogate.Read(reader));
                            break;
                        case DefaultSecurityFilterProperty:
                            // DefaultSecurityFilter is a wrapper. Enter it, move to the inner
                            // element and pick the surrogate by that inner element's own name,
                            // then cast the result to AttributeReference. Finally advance and
                            // close the wrapper.
                            reader.ReadStartElement(XmlNamespace, DefaultSecurityFilterProperty);
                            reader.MoveToNextDescendant();
                            {
                                surrogate = SerializationManager.GetSurrogate(reader.CurrentNodeName);
                                entity.DefaultSecurityFilter = (AttributeReference)surrogate.Read(reader);
                                reader.MoveToNextDescendant();
                                reader.ReadEndElement();
                                break;
                            }
                        case TableElement:
                            // Table and Column both fill the single Binding property; if both
                            // appear, the one read last wins.
                            surrogate = SerializationManager.GetSurrogate(TableElement);
                            entity.Binding = (Binding)surrogate.Read(reader);
                            break;
                        case ColumnElement:
                            surrogate = SerializationManager.GetSurrogate(ColumnElement);
                            entity.Binding = (Binding)surrogate.Read(reader);
                            break;
                        case CustomPropertiesElement:
                            surrogate = SerializationManager.GetSurrogate(CustomPropertiesElement);
                            entity.CustomProperties.AddRange((IEnumerable<CustomProperty>)surrogate.Read(reader));
                            break;
                        case EntityParametersProperty:
                            surrogate = SerializationManager.GetSurrogate(EntityParametersProperty);
                            entity.Parameters.AddRange((IEnumerable<EntityParameter>)surrogate.Read(reader));
                            // Sets ParentEntity on every parameter in the list, including any
                            // added before this element, so each parameter can reach its entity.
                            foreach (EntityParameter parameter in entity.Parameters)
                            {
                                parameter.ParentEntity = entity;
                            }
                            break;
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            // Skips the unrecognized element's whole subtree so the loop resumes
                            // at its next sibling.
                            reader.Skip();
                            break;
                    }
                }

                reader.ReadEndElement();
                return entity;
            }
            return null;
        }

        /// <summary>
        /// Writes in a fixed order: ID attribute, Name, optional scalars, the attribute lists,
        /// InstanceSelection, Inheritance, fields, security filters, parameters, default security
        /// filter, binding, then custom properties. Read matches children by name and does not rely
        /// on this order.
        /// </summary>
        public override void Write(object obj, LancerXmlWriter writer)
        {
            var entity = (Entity)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            writer.WriteGuidStartsWithGAttribute(XmlNamespace, IdProperty, entity.Id);
            // Name is always written, unlike Description and CollectionName, which are left out
            // when they equal their default.
            writer.WriteElement(XmlNamespace, NameProperty, entity.Name);
            writer.WriteElementIfNotDefault(XmlNamespace, DescriptionProperty, entity.Description);
            writer.WriteElementIfNotDefault(XmlNamespace, HiddenProperty, entity.Hidden);
            writer.WriteElementIfNotDefault(XmlNamespace, CollectionNameProperty, entity.CollectionName);

            // The four attribute lists are looked up by element name and handed over even when
            // empty; whether an empty list produces an element is up to the collection surrogate.
            var identifiedAttributesSurrogate = SerializationManager.GetSurrogate(IdentifyingAttributesProperty);
            identifiedAttributesSurrogate.Write(entity.IdentifyingAttributes, writer);
            var detailAttributesSurrogate = SerializationManager.GetSurrogate(DefaultDetailAttributesProperty);
            detailAttributesSurrogate.Write(entity.DefaultDetailAttributes, writer);
            var aggregateAttributesSurrogate = SerializationManager.GetSurrogate(DefaultAggregateAttributesProperty);
            aggregateAttributesSurrogate.Write(entity.DefaultAggregateAttributes, writer);

            var sortAttributesSurrogate = SerializationManager.GetSurrogate(SortAttributesProperty);
            sortAttributesSurrogate.Write(entity.SortAttributes, writer);

            writer.WriteElement(XmlNamespace, InstanceSelectionProperty, entity.InstanceSelection);
            writer.WriteElementIfNotDefault(XmlNamespace, IsLookupProperty, entity.IsLookup);
            // Inheritance is optional and, when present, uses the surrogate for its runtime type.
            if (entity.Inheritance != null)
            {
                var inheritanceSurrogate = SerializationManager.GetSurrogate(entity.Inheritance.GetType());
                inheritanceSurrogate.Write(entity.Inheritance, writer);
            }
            writer.WriteElementIfNotDefault(XmlNamespace, DisjointInheritanceProperty, entity.DisjointInheritance);

            // Fields and CustomProperties are looked up by the runtime type of their collection
            // rather than by element name.
            var fieldsSurrogate = SerializationManager.GetSurrogate(entity.Fields.GetType());
            fieldsSurrogate.Write(entity.Fields, writer);

            var securityFiltersSurrogate = SerializationManager.GetSurrogate(SecurityFiltersProperty);
            securityFiltersSurrogate.Write(entity.SecurityFilters, writer);

            var entityParameterSurrogate = SerializationManager.GetSurrogate(EntityParametersProperty);
            entityParameterSurrogate.Write(entity.Parameters, writer);

            // Mirrors the wrapper Read expects: a DefaultSecurityFilter element around the filter,
            // whose surrogate is picked by its runtime type.
            if (entity.DefaultSecurityFilter != null)
            {
                writer.WriteStartElement(XmlNamespace, DefaultSecurityFilterProperty);
                var defaultSecurityFilterSurrogate = SerializationManager.GetSurrogate(entity.DefaultSecurityFilter.GetType());
                defaultSecurityFilterSurrogate.Write(entity.DefaultSecurityFilter, writer);
                writer.WriteEndElement();
            }

            // Binding is optional; its surrogate is chosen by runtime type, and Read accepts it
            // under either a Table or a Column element.
            if (entity.Binding != null)
            {
                var bindingSurrogate = SerializationManager.GetSurrogate(entity.Binding.GetType());
                bindingSurrogate.Write(entity.Binding, writer);
            }
            var customPropertiesSurrogate = SerializationManager.GetSurrogate(entity.CustomProperties.GetType());
            customPropertiesSurrogate.Write(entity.CustomProperties, writer);
            // Closes the Entity element; Read's final ReadEndElement consumes this tag.
            writer.WriteEndElement();
        }
    }
}
