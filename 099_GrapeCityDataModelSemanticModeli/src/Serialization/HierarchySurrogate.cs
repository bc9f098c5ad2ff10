/*
 * Converts a Hierarchy to and from a Hierarchy element. The element holds an optional BaseEntity
 * wrapper around an EntityID guid, a Groupings list, an optional Filter wrapper around one
 * expression, and a SortFields list. Read accepts these children in any order and dispatches by
 * element name. Write emits them in that fixed order, leaving out BaseEntity when the id is
 * Guid.Empty and Filter when it is null. Nested lists and the filter expression go through
 * surrogates taken from the shared SerializationManager.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class HierarchySurrogate : Surrogate<SemanticModel>
    {
        private const string HierarchyElement = "Hierarchy";
        private const string BaseEntityProperty = "BaseEntity";
        private const string EntityIdProperty = "EntityID";
        private const string GroupingsElement = "Groupings";
        private const string FilterProperty = "Filter";
        private const string SortFieldsElement = "SortFields";

        public HierarchySurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }
        
        protected internal override Type ObjectType => typeof(Hierarchy);
        protected internal override string ElementName => HierarchyElement;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;


        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var hierarchy = new Hierarchy();
                while (reader.MoveToNextDescendant())
                {
                    switch (reader.CurrentNodeName)
                    {
                        case BaseEntityProperty:
                            // BaseEntity is a wrapper. The reader enters it, steps to its first
                            // child, reads the guid, and steps on once more so ReadEndElement can
                            // close the wrapper. No name check is made, so EntityID must be the
                            // wrapper's first child.
                            reader.ReadStartElement(XmlNamespace, BaseEntityProperty);
                            reader.MoveToNextDescendant();
                            hierarchy.BaseEntityId = reader.ReadGuidStartsWithGElement(XmlNamespace, EntityIdProperty);
                            reader.MoveToNextDescendant();
                            reader.ReadEndElement();
                            break;
                        case GroupingsElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(GroupingsElement);
                            // Groupings are appended to the list a new Hierarchy already holds
                            // rather than replacing it.
                            hierarchy.Groupings.AddRange((IEnumerable<Grouping>)surrogate.Read(reader));
                            break;
                        }
                        case FilterProperty:
                        {
                            // Filter wraps a single child whose kind varies, so the surrogate is
                            // chosen from that child's own element name. For example, a Function
                            // child makes the lookup use "Function", the element name that
                            // FunctionNodeSurrogate declares.
                            reader.ReadStartElement(XmlNamespace, FilterProperty);
                            reader.MoveToNextDescendant();
                            var surrogate = SerializationManager.GetSurrogate(reader.CurrentNodeName);
                            hierarchy.Filter = (Expression)surrogate.Read(reader);
                            // The extra step moves past the expression, so that ReadEndElement
                            // closes the Filter wrapper and not the inner element.
                            reader.MoveToNextDescendant();
                            reader.ReadEndElement();
                            break;
                        }
                        case SortFieldsElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(SortFieldsElement);
                            hierarchy.SortFields.AddRange((IEnumerable<SortField>)surrogate.Read(reader));
                            break;
                        }
                        default:
                            // An unknown child is traced and skipped, so the remaining groupings,
                            // filter and sort fields are still read.
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            reader.Skip();
                            break;
                    }
                }

                reader.ReadEndElement();
                return hierarchy;
            }

            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var hierarchy = (Hierarchy) obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // Guid.Empty stands for no base entity, so no wrapper is written. A later Read then
            // leaves BaseEntityId at whatever a new Hierarchy holds.
            if (hierarchy.BaseEntityId != Guid.Empty)
            {
                writer.WriteStartElement(XmlNamespace, BaseEntityProperty);
                writer.WriteGuidStartsWithGElement(XmlNamespace, EntityIdProperty, hierarchy.BaseEntityId);
                writer.WriteEndElement();
            }

            // Groupings and SortFields are passed to their surrogates unconditionally, unlike
            // BaseEntity and Filter, which are written only when set.
            var groupingsSurrogate = SerializationManager.GetSurrogate(hierarchy.Groupings.GetType());
            groupingsSurrogate.Write(hierarchy.Groupings, writer);

            if (hierarchy.Filter != null)
            {
                // The Filter wrapper lets Read find the filter by name and then pick the
                // expression's surrogate from the inner element.
                writer.WriteStartElement(XmlNamespace, FilterProperty);
                var filterSurrogate = SerializationManager.GetSurrogate(hierarchy.Filter.GetType());
                filterSurrogate.Write(hierarchy.Filter, writer);
                writer.WriteEndElement();
            }

            var sortFieldsSurrogate = SerializationManager.GetSurrogate(hierarchy.SortFields.GetType());
            sortFieldsSurrogate.Write(hierarchy.SortFields, writer);

            writer.WriteEndElement();

        }
    }
}
