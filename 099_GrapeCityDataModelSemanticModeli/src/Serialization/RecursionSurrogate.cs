/*
 * Maps a Recursion to a Recursion element with two boolean children, Recursive and IncludeSelf.
 * Write always emits both with WriteElement. Read takes them in any order and leaves a missing one
 * at the value new Recursion() gives it.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class RecursionSurrogate : Surrogate<SemanticModel>
    {
        private const string RecursionElement = "Recursion";
        private const string RecursiveProperty = "Recursive";
        private const string IncludeSelfProperty = "IncludeSelf";

        public RecursionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(Recursion);
        protected internal override string ElementName => RecursionElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var obj = new Recursion();
                // read elements
                while (reader.MoveToNextDescendant())
                {
                    // A repeated child overwrites the earlier value, and unknown children are
                    // traced and skipped.
                    switch (reader.CurrentNodeName)
                    {
                        case RecursiveProperty:
                            // Read goes through ReadBooleanElementWithDefault, the same helper the
                            // other surrogates use for their optional booleans, although Write
                            // here never omits the element.
                            obj.Recursive = reader.ReadBooleanElementWithDefault(XmlNamespace, RecursiveProperty);
                            break;
                        case IncludeSelfProperty:
                            obj.IncludeSelf = reader.ReadBooleanElementWithDefault(XmlNamespace, IncludeSelfProperty);
                            break;
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.",
                                reader.CurrentNodeName, ElementName);
                            reader.Skip();
                            break;
                    }
                }
                // Closes the Recursion element once no children remain.
                reader.ReadEndElement();
                return obj;
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var recursion = (Recursion)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // write elements
            writer.WriteElement(XmlNamespace, RecursiveProperty, recursion.Recursive);
            writer.WriteElement(XmlNamespace, IncludeSelfProperty, recursion.IncludeSelf);
            writer.WriteEndElement();
        }
    }
}
