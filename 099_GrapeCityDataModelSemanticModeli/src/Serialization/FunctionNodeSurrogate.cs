/*
 * Converts a FunctionNode to and from a Function element in the semantic model namespace. A
 * FunctionName child holds the name, and an Arguments child holds the argument expressions. Both
 * Read and Write pass the arguments to another surrogate from the shared SerializationManager.
 * Read looks that surrogate up by element name, and Write looks it up by the runtime type of the
 * Arguments collection.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class FunctionNodeSurrogate : Surrogate<SemanticModel>
    {
        private const string FunctionElement = "Function";
        private const string FunctionNameProperty = "FunctionName";
        private const string ArgumentsElement = "Arguments";

        public FunctionNodeSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }

        protected internal override Type ObjectType => typeof(FunctionNode);
        protected internal override string ElementName => FunctionElement;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;


        public override object Read(LancerXmlReader reader)
        {
            // When ReadStartElement reports false, no node is built and the method returns null,
            // so callers must be ready for a null result.
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var functionNode = new FunctionNode();
                // Children are matched by name on each pass, so FunctionName and Arguments may
                // come in either order. Arguments are appended with AddRange, so repeated
                // Arguments elements add up in one list.
                while (reader.MoveToNextDescendant())
                {
                    switch (reader.CurrentNodeName)
                    {
                        case FunctionNameProperty:
                            functionNode.FunctionName = reader.ReadStringElement(XmlNamespace, FunctionNameProperty);
                            break;
                        case ArgumentsElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(ArgumentsElement);
                            functionNode.Arguments.AddRange((IEnumerable<Expression>)surrogate.Read(reader));
                            break;
                        }
                        default:
                            // An unknown child is traced as an error and skipped rather than
                            // ending the read, so the known children that follow are still loaded.
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            reader.Skip();
                            break;
                    }
                }
                // The Function element is closed only once the loop finds no further children, and
                // then the finished node is returned.
                reader.ReadEndElement();
                return functionNode;
            }

            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            // obj must be a FunctionNode, otherwise this cast throws InvalidCastException.
            var functionNode = (FunctionNode) obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            writer.WriteElement(XmlNamespace, FunctionNameProperty, functionNode.FunctionName);
            // The argument surrogate is chosen from the collection's runtime type and writes its
            // own element after the name, inside the open Function element.
            var surrogate = SerializationManager.GetSurrogate(functionNode.Arguments.GetType());
            surrogate.Write(functionNode.Arguments, writer);
            writer.WriteEndElement();
        }
    }
}
