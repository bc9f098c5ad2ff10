/*
 * Converts a Grouping to and from a Grouping element. Its Name is stored as an attribute, and its
 * Expression and Details are child elements. Read takes the attributes first, then walks the
 * children and hands each one to a surrogate looked up by element name. Write follows the same
 * order but picks surrogates by the runtime types of the Expression and Details values.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class GroupingSurrogate : Surrogate<SemanticModel>
    {
        private const string GroupingElement = "Grouping";
        private const string NameProperty = "Name";
        private const string ExpressionElement = "Expression";
        private const string DetailsElement = "Details";

        public GroupingSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }

        protected internal override Type ObjectType => typeof(Grouping);
        protected internal override string ElementName => GroupingElement;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;


        public override object Read(LancerXmlReader reader)
        {
            // A null return means the reader was not on a Grouping start element, and no Grouping
            // is created.
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var grouping = new Grouping();
                // Attributes are consumed before any child element. An unknown attribute is only
                // traced, with no Skip call, since an attribute has no nested content to step
                // over.
                while(reader.MoveToNextAttribute())
                {
                    if (reader.CurrentNodeName == NameProperty)
                    {
                        grouping.Name = reader.ReadStringValue(XmlNamespace);
                    }
                    else
                    {
                        DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                    }
                }
                while (reader.MoveToNextDescendant())
                {
                    switch (reader.CurrentNodeName)
                    {
                        case ExpressionElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(ExpressionElement);
                            grouping.Expression = (Expression)surrogate.Read(reader);
                            break;
                        }
                        case DetailsElement:
                        {
                            var surrogate = SerializationManager.GetSurrogate(DetailsElement);
                            // Details are appended to the collection the new Grouping already
                            // holds, so several Details elements would be combined rather than
                            // replaced.
                            grouping.Details.AddRange((IEnumerable<Expression>) surrogate.Read(reader));
                            break;
                        }
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            reader.Skip();
                            break;
                    }
                }

                // Closes the Grouping element once every child has been handled or skipped.
                reader.ReadEndElement();
                return grouping;
            }

            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var grouping = (Grouping) obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // Name is written straight after the start element, because XML attributes belong to
            // the start tag and must come before any child element.
            writer.WriteAttribute(XmlNamespace, NameProperty, grouping.Name);

            // Expression is dereferenced without a null check, so a Grouping passed to Write needs
            // an Expression set.
            var expressionSurrogate = SerializationManager.GetSurrogate(grouping.Expression.GetType());
            expressionSurrogate.Write(grouping.Expression, writer);

            var detailsSurrogate = SerializationManager.GetSurrogate(grouping.Details.GetType());
            detailsSurrogate.Write(grouping.Details, writer);

            writer.WriteEndElement();
        }
    }
}
