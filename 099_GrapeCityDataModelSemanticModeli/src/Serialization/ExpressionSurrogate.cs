/*
 * Converts an Expression to and from an Expression XML element. Read takes an optional Name
 * attribute, fills the expression's Path list, sets Node from whichever of six node elements
 * appears, and appends custom properties. It asks the shared SerializationManager for each nested
 * surrogate. Write emits the Path and custom properties through their collections' runtime types,
 * and the Node, if any, through the surrogate for its runtime type.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using System.Collections.Generic;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    using GrapeCity.DataModel.SemanticModeling.Diagnostics;
    internal class ExpressionSurrogate : Surrogate<SemanticModel>
    {
        private const string ExpressionElement = "Expression";
        private const string NameProperty = "Name";
        private const string PathElement = "Path";
        private const string AttributeReferenceElement = "AttributeRef";
        private const string EntityReferenceElement = "EntityRef";
        private const string FunctionElement = "Function";
        private const string LiteralElement = "Literal";
        private const string NullElement = "Null";
        private const string ParameterReferenceElement = "ParameterRef";
        private const string CustomPropertiesElement = "CustomProperties";

        public ExpressionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(Expression);
        protected internal override string ElementName => ExpressionElement;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            // Returns null without reading when the reader is not on an Expression start element
            // in the semantic model namespace.
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                Expression expression = new Expression();
                // Name is the only known attribute; others are traced and left unread.
                while (reader.MoveToNextAttribute())
                {
                    if (reader.CurrentNodeName == NameProperty)
                        expression.Name = reader.ReadStringValue(XmlNamespace);
                    else
                        DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                }

                while (reader.MoveToNextDescendant())
                {
                    Surrogate<SemanticModel> surrogate;
                    switch (reader.CurrentNodeName)
                    {
                        case PathElement:
                            // Path's surrogate is found by the runtime type of expression.Path, so
                            // a new Expression must already hold a Path collection; its items are
                            // appended, not replaced.
                            surrogate = SerializationManager.GetSurrogate(expression.Path.GetType());
                            expression.Path.AddRange((IEnumerable<RolePathItem>)surrogate.Read(reader));
                            break;
                        case AttributeReferenceElement:
                            // Each node case sets the single Node property, so if several node
                            // elements appear, the last one read wins. AttributeRef, EntityRef,
                            // Function, Literal, Null and ParameterRef are all looked up by
                            // element name.
                            surrogate = SerializationManager.GetSurrogate(AttributeReferenceElement);
                            expression.Node = (ExpressionNode)surrogate.Read(reader);
                            break;
                        case EntityReferenceElement:
                            surrogate = SerializationManager.GetSurrogate(EntityReferenceElement);
                            expression.Node = (ExpressionNode)surrogate.Read(reader);
                            break;
                        case FunctionElement:
                            surrogate = SerializationManager.GetSurrogate(FunctionElement);
                            expression.Node = (ExpressionNode)surrogate.Read(reader);
                            break;
                        case LiteralElement:
                            surrogate = SerializationManager.GetSurrogate(LiteralElement);
                            expression.Node = (ExpressionNode)surrogate.Read(reader);
                            break;
                        case NullElement:
                            surrogate = SerializationManager.GetSurrogate(NullElement);
                            expression.Node = (ExpressionNode)surrogate.Read(reader);
                            break;
                        case ParameterReferenceElement:
                            surrogate = SerializationManager.GetSurrogate(ParameterReferenceElement);
                            expression.Node = (ExpressionNode)surrogate.Read(reader);
                            break;
                        case CustomPropertiesElement:
                            surrogate = SerializationManager.GetSurrogate(CustomPropertiesElement);
                            // Custom properties are appended to the expression's existing list.
                            expression.CustomProperties.AddRange((IEnumerable<CustomProperty>)surrogate.Read(reader));
                            break;
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                            // Unrecognized children are traced and skipped with their subtree so
                            // reading can continue.
                            reader.Skip();
                            break;
                    }
                }

                reader.ReadEndElement();
                return expression;
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            // Expects an Expression. Name is written only when it differs from its default, and
            // Path and CustomProperties are passed to their surrogates even when empty.
            var expression = (Expression)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            writer.WriteAttributeIfNotDefault(XmlNamespace, NameProperty, expression.Name);

            var expressionPathSurrogate = SerializationManager.GetSurrogate(expression.Path.GetType());
            expressionPathSurrogate.Write(expression.Path, writer);

            // Node is optional; when it is null the expression carries only a path and custom
            // properties, and Read leaves Node as the new Expression holds it.
            if (expression.Node != null)
            {
                var expressionSurrogate = SerializationManager.GetSurrogate(expression.Node.GetType());
                expressionSurrogate.Write(expression.Node, writer);
            }

            var customPropertiesSurrogate = SerializationManager.GetSurrogate(expression.CustomProperties.GetType());
            customPropertiesSurrogate.Write(expression.CustomProperties, writer);

            // Closes the Expression element that Read's ReadEndElement expects.
            writer.WriteEndElement();
        }
    }
}
