/*
 * Maps a ParameterValue to a ParameterValue element holding an optional Label and an optional
 * Value, each an expression wrapped in an element of that name. Write skips null parts and lets
 * the surrogate for each expression's runtime type write the inner element. Read enters each
 * wrapper, reads its one child through the surrogate found for the Expression type, and closes the
 * wrapper. The element has no attributes, so Read goes straight to children.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class ParameterValueSurrogate : Surrogate<SemanticModel>
    {
        private const string ParameterValueElement = "ParameterValue";
        private const string LabelProperty = "Label";
        private const string ValueProperty = "Value";

        public ParameterValueSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(ParameterValue);
        protected internal override string ElementName => ParameterValueElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var obj = new ParameterValue();
                // read elements
                while (reader.MoveToNextDescendant())
                {
                    // Label and Value may come in either order. A missing wrapper leaves that
                    // property as new ParameterValue() set it, and a repeated one replaces the
                    // earlier expression.
                    switch (reader.CurrentNodeName)
                    {
                        case LabelProperty:
                            // Wrapper pattern: ReadStartElement enters Label, and the first
                            // MoveToNextDescendant lands on the expression inside. The second
                            // moves past it before ReadEndElement closes Label.
                            reader.ReadStartElement(XmlNamespace, LabelProperty);
                            reader.MoveToNextDescendant();
                            var surrogate = 
                                SerializationManager.GetSurrogate(typeof(Expression));
                            obj.Label = (Expression)surrogate.Read(reader);
                            reader.MoveToNextDescendant();
                            reader.ReadEndElement();
                            break;
                        case ValueProperty:
                            reader.ReadStartElement(XmlNamespace, ValueProperty);
                            reader.MoveToNextDescendant();
                            surrogate = SerializationManager.GetSurrogate(typeof(Expression));
                            obj.Value = (Expression)surrogate.Read(reader);
                            reader.MoveToNextDescendant();
                            reader.ReadEndElement();
                            break;
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.",
                                reader.CurrentNodeName, ElementName);
                            // Unknown children are traced and skipped so the loop continues at the
                            // next sibling.
                            reader.Skip();
                            break;
                    }
                }
                reader.ReadEndElement();
                return obj;
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var value = (ParameterValue)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // Each wrapper is written only when its expression is non-null. An empty
            // ParameterValue element is therefore possible output, and it reads back with both
            // properties left as constructed.
            if (value.Label != null)
            {
                writer.WriteStartElement(XmlNamespace, LabelProperty);
                SerializationManager.GetSurrogate(value.Label.GetType()).Write(value.Label, writer);
                writer.WriteEndElement();
            }
            if (value.Value != null)
            {
                writer.WriteStartElement(XmlNamespace, ValueProperty);
                SerializationManager.GetSurrogate(value.Value.GetType()).Write(value.Value, writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
