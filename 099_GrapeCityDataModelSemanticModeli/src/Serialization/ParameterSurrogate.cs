/*
 * Maps a Parameter to and from a Parameter element in the semantic model namespace. Write emits
 * Name as an attribute, then DataType, Nullable, AllowBlank and Cardinality as child elements. It
 * then writes an optional default-value expression and an optional Value wrapper, each through the
 * surrogate found for that value's runtime type. Read reverses this and accepts children in any
 * order. It hands every nested expression to the surrogate registered under the Expression element
 * name.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class ParameterSurrogate : Surrogate<SemanticModel>
    {
        private const string ParameterElement = "Parameter";
        private const string NameProperty = "Name";
        private const string DataTypeProperty = "DataType";
        private const string NullableProperty = "Nullable";
        private const string AllowBlankProperty = "AllowBlank";
        private const string CardinalityProperty = "Cardinality";
        private const string ExpressionElement = "Expression";
        private const string ValueProperty = "Value";

        public ParameterSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        /// <summary>
        /// ObjectType and ElementName are the Type and element name this surrogate stands for. The
        /// surrogates here look others up by one or the other: Write by runtime type, Read by
        /// element name.
        /// </summary>
        protected internal override Type ObjectType => typeof(Parameter);
        protected internal override string ElementName => ParameterElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            // A false result means the reader is not on a Parameter start element in this
            // namespace. Read then returns null, and callers that cast the result must allow for
            // that.
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var obj = new Parameter();
                // read attributes
                while (reader.MoveToNextAttribute())
                {
                    // Only Name is recognized as an attribute. Any other attribute is traced and
                    // ignored, and the loop simply moves to the next attribute.
                    if (reader.CurrentNodeName == NameProperty)
                        obj.Name = reader.ReadStringValue(XmlNamespace);
                    else
                        DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.",
                        reader.CurrentNodeName, ElementName);
                }
                // read elements
                while (reader.MoveToNextDescendant())
                {
                    // Children are matched by name, so their order is free. A repeated element
                    // overwrites the earlier value, and a missing one leaves the property as new
                    // Parameter() set it.
                    switch (reader.CurrentNodeName)
                    {
                        case DataTypeProperty:
                            obj.DataType = reader.ReadEnumElement<DataType>(XmlNamespace, DataTypeProperty);
                            break;
                        case NullableProperty:
                            obj.Nullable = reader.ReadBooleanElementWithDefault(XmlNamespace, NullableProperty);
                            break;
                        case AllowBlankProperty:
                            obj.AllowBlank = reader.ReadBooleanElementWithDefault(XmlNamespace, AllowBlankProperty);
                            break;
                        case CardinalityProperty:
                            obj.Cardinality = reader.ReadEnumElement<Cardinality>(XmlNamespace, CardinalityProperty);
                            break;
                        case ExpressionElement:
                            // Here the expression element is itself the child, so it is read
                            // directly. The lookup is by the name Expression while Write picks by
                            // runtime type, so a default value only reads back if its element is
                            // named Expression.
                            Surrogate<SemanticModel> surrogate = SerializationManager.GetSurrogate(ExpressionElement);
                            obj.DefaultValueExpression = (Expression)surrogate.Read(reader);
                            break;
                        case ValueProperty:
                            // Value has a wrapper element. Read enters it, steps to its single
                            // child, reads that child through the Expression surrogate, then steps
                            // on and closes the wrapper. The result is stored uncast, unlike
                            // DefaultValueExpression.
                            reader.ReadStartElement(XmlNamespace, ValueProperty);
                            reader.MoveToNextDescendant();
                            surrogate = SerializationManager.GetSurrogate(ExpressionElement);
                            obj.Value = surrogate.Read(reader);
                            reader.MoveToNextDescendant();
                            reader.ReadEndElement();
                            break;
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.",
                                reader.CurrentNodeName, ElementName);
                            // Skip steps over the unknown element's content so the next
                            // MoveToNextDescendant does not treat its inner nodes as Parameter
                            // children.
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
            // The cast throws InvalidCastException if anything other than a Parameter is passed
            // in.
            var parameter = (Parameter)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // write attributes
            writer.WriteAttribute(XmlNamespace, NameProperty, parameter.Name);
            // write elements
            writer.WriteElement(XmlNamespace, DataTypeProperty, parameter.DataType);
            // Nullable, AllowBlank and Cardinality go through WriteElementIfNotDefault while
            // DataType always goes through WriteElement. Read copes with any of them being absent,
            // since each case runs only if its element appears.
            writer.WriteElementIfNotDefault(XmlNamespace, NullableProperty, parameter.Nullable);
            writer.WriteElementIfNotDefault(XmlNamespace, AllowBlankProperty, parameter.AllowBlank);
            writer.WriteElementIfNotDefault(XmlNamespace, CardinalityProperty, parameter.Cardinality);
            if (parameter.DefaultValueExpression != null)
                SerializationManager.GetSurrogate(parameter.DefaultValueExpression.GetType())
                    .Write(parameter.DefaultValueExpression, writer);
            if (parameter.Value != null)
            {
                // Value is wrapped in its own element so Read can tell it apart from the
                // default-value expression, which is written bare.
                writer.WriteStartElement(XmlNamespace, ValueProperty);
                SerializationManager.GetSurrogate(parameter.Value.GetType()).Write(parameter.Value, writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
