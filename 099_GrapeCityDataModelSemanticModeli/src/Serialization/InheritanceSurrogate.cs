/*
 * Converts an Inheritance to and from an Inheritance element that holds an InheritsFromEntityID
 * guid and one binding, given as a Table, Column or Relation element. Read dispatches on each
 * child's name and passes binding elements to the surrogate the manager returns for that name.
 * Write always emits the guid and, when a binding is set, delegates it to a surrogate picked by
 * its runtime type.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class InheritanceSurrogate : Surrogate<SemanticModel>
    {
        private const string InheritanceElement = "Inheritance";
        private const string InheritsFromEntityIdProperty = "InheritsFromEntityID";
        private const string TableElement = "Table";
        private const string ColumnElement = "Column";
        private const string RelationElement = "Relation";

        public InheritanceSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }

        protected internal override Type ObjectType => typeof(Inheritance);
        protected internal override string ElementName => InheritanceElement;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            // A null return means the reader was not positioned on an Inheritance start element.
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var inheritance = new Inheritance();
                // Table, Column and Relation all assign the same Binding property, so if more than
                // one appears, the last one read is kept.
                while (reader.MoveToNextDescendant())
                {
                    switch (reader.CurrentNodeName)
                    {
                        case InheritsFromEntityIdProperty:
                            // Read through ReadGuidStartsWithGElement, the same form Write uses
                            // with WriteGuidStartsWithGElement, so the guid round-trips
                            // symmetrically.
                            inheritance.InheritsFromEntityId = reader.ReadGuidStartsWithGElement(XmlNamespace, InheritsFromEntityIdProperty);
                            break;
                        case TableElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(TableElement);
                            inheritance.Binding = (Binding)surrogate.Read(reader);
                            break;
                        }
                        case ColumnElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(ColumnElement);
                            inheritance.Binding = (Binding)surrogate.Read(reader);
                            break;
                        }
                        case RelationElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(RelationElement);                            
                            inheritance.Binding = (Binding)surrogate.Read(reader);
                            break;
                        }

                        default:
                            // An unrecognised child is traced and skipped, so extra content does
                            // not stop the rest of the inheritance from loading.
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            reader.Skip();
                            break;
                    }
                }

                reader.ReadEndElement();
                return inheritance;
            }
            
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var inheritance = (Inheritance) obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // The guid is written even when it equals Guid.Empty. Unlike HierarchySurrogate, no
            // empty check guards it.
            writer.WriteGuidStartsWithGElement(XmlNamespace, InheritsFromEntityIdProperty, inheritance.InheritsFromEntityId);

            // A null Binding writes no binding element, so a later Read leaves Binding as a new
            // Inheritance sets it.
            if (inheritance.Binding != null)
            {
                var surrogate = SerializationManager.GetSurrogate(inheritance.Binding.GetType());
                surrogate.Write(inheritance.Binding, writer);
            }

            writer.WriteEndElement();
        }
    }
}
