/*
 * Reads and writes an AttributeReference as an AttributeReference element that holds a Path
 * collection and an AttributeID Guid. The path goes to whatever surrogate the SerializationManager
 * returns for the path's runtime type, while the Guid is handled inline. Read accepts the two
 * children in any order, and Write emits Path before AttributeID.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class AttributeReferenceSurrogate : Surrogate<SemanticModel>
    {
        private const string AttributeReferenceElement = "AttributeReference";
        private const string PathElement = "Path";
        private const string AttributeIdProperty = "AttributeID";

        public AttributeReferenceSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(AttributeReference); }
        }

        protected internal override string ElementName
        {
            get { return AttributeReferenceElement; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }

        public override object Read(LancerXmlReader reader)
        {
            // Null means the reader was not on an AttributeReference start element in the semantic
            // model namespace.
            if (!reader.ReadStartElement(XmlNamespace, ElementName))
            {
                return null;
            }

            var attributeReference = new AttributeReference();
            while (reader.MoveToNextDescendant())
            {
                switch (reader.CurrentNodeName)
                {
                    case PathElement:
                        // The surrogate is chosen by the runtime type of a fresh
                        // AttributeReference's Path, not by the element name. Its list result is
                        // appended with AddRange, so any items the new object's path already holds
                        // stay in front.
                        var surrogate = SerializationManager.GetSurrogate(attributeReference.Path.GetType());
                        attributeReference.Path.AddRange((System.Collections.Generic.IEnumerable<RolePathItem>)surrogate.Read(reader));
                        break;
                    case AttributeIdProperty:
                        attributeReference.AttributeId = reader.ReadGuidStartsWithGElement(XmlNamespace, AttributeIdProperty);
                        break;
                    default:
                        // Unknown children are traced and skipped, so reading goes on with the
                        // next sibling instead of failing the whole element.
                        DiagContext.SemanticModeling.TraceError(
                            "Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                        reader.Skip();
                        break;
                }
            }

            reader.ReadEndElement();

            return attributeReference;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var attributeReference = (AttributeReference)obj;

            writer.WriteStartElement(XmlNamespace, ElementName);

            var surrogate = SerializationManager.GetSurrogate(attributeReference.Path.GetType());
            surrogate.Write(attributeReference.Path, writer);

            writer.WriteGuidStartsWithGElement(XmlNamespace, AttributeIdProperty, attributeReference.AttributeId);

            writer.WriteEndElement();
        }
    }
}
