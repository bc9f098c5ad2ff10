/*
 * Serializes a CustomProperty as a CustomProperty element with a Name XML attribute and an
 * optional Value child, whose xsi:type names the XML Schema type of the stored value. Write maps
 * the value's .NET type to a schema type name through GetXmlType and writes the value with
 * WriteValue. Read takes the xsi:type local name, and ReadValue turns it back into a typed .NET
 * value. The two switches must stay in step, because a name with no ReadValue case reads back as
 * null.
 */
using System;
using System.Xml;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class CustomPropertySurrogate : Surrogate<SemanticModel>
    {
        private const string CustomPropertyElement = "CustomProperty";
        private const string NameProperty = "Name";
        private const string ValueProperty = "Value";
        /// <summary>
        /// TypeProperty is both the local name of the xsi:type attribute and the parameter name
        /// reported when GetXmlType rejects a type.
        /// </summary>
        private const string TypeProperty = "type";

        public CustomPropertySurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(CustomProperty); }
        }

        protected internal override string ElementName
        {
            get { return CustomPropertyElement; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }

        public override object Read(LancerXmlReader reader)
        {
            if (reader.CurrentNodeName != ElementName
                || !reader.CheckCurrentNodeNamespace(XmlNamespace))
            {
                return null;
            }

            // Emptiness is captured before the attribute loop moves the reader onto attributes. It
            // later decides between looking for a Value child and simply skipping the element.
            var isEmptyElement = reader.IsEmptyElement;
            var customProperty = new CustomProperty();
            while (reader.MoveToNextAttribute())
            {
                if (reader.CurrentNodeName == NameProperty)
                {
                    XmlNamespace nspace;
                    // Name is read through the namespace-aware attribute reader because Write
                    // emits it either plain or qualified with the property's own XmlNamespace.
                    customProperty.Name = reader.ReadStringAttributeValueLookupNamespace(out nspace);
                }
                else
                {
                    DiagContext.SemanticModeling.TraceError(
                        "Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                }
            }

            if (isEmptyElement)
            {
                reader.Skip();
            }
            else
            {
                // Only the first child element is examined. If it is not Value it is traced, and
                // ReadEndElement then closes the CustomProperty element.
                if (reader.MoveToNextElement())
                {
                    if (reader.CurrentNodeName == ValueProperty)
                    {
                        if (reader.IsEmptyElement)
                        {
                            // An empty Value element aborts the whole read with
                            // SerializationException, unlike other unexpected shapes, which are
                            // only traced.
                            throw new SerializationException("Value element can not be empty.");
                        }
                        // The reader moves to the Value element's first XML attribute, which Write
                        // makes the xsi:type. Its value becomes the local name of a qualified name
                        // in the XSD namespace, and ReadValue uses only that local name.
                        reader.MoveToNextAttribute();
                        var xmlType = new XmlQualifiedName(
                            reader.ReadAnotherNamespaceStringValue(XmlNamespace.Xsi, XmlNamespace.Xsd),
                            XmlNamespace.Xsd.Uri);
                        customProperty.Value = ReadValue(xmlType, reader);
                        reader.MoveToNextNode();
                    }
                    else
                    {
                        DiagContext.SemanticModeling.TraceError(
                            "Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                    }
                }
                reader.ReadEndElement();
            }

            return customProperty;
        }

        /// <summary>
        /// Chooses a typed reader from the schema type name, and a name with no case yields null.
        /// When a typed reader returns no value, most cases fall back to the type's default, but
        /// dateTime falls back to DateTime.MinValue, double and float to their Epsilon, and
        /// duration to TimeSpan.Zero.
        /// </summary>
        private object ReadValue(XmlQualifiedName xmlType, LancerXmlReader reader)
        {
            var typeName = xmlType.Name;
            switch (typeName)
            {
                case "boolean":
                    return reader.ReadBooleanElement(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "unsignedByte":
                    return reader.ReadByteElement(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "dateTime":
                    return reader.ReadDateTimeElement(XmlNamespace, ValueProperty) ?? DateTime.MinValue;
                case "decimal":
                    return reader.ReadDecimalElement(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "double":
                    return reader.ReadDoubleElement(XmlNamespace, ValueProperty) ?? double.Epsilon;
                case "short":
                    return reader.ReadInt16Element(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "int":
                    return reader.ReadInt32Element(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "long":
                    return reader.ReadInt64Element(XmlNamespace, ValueProperty).GetValueOrDefault();
                // Types without a reader of their own are read with a wider signed reader and then
                // cast down, so each type's full range parses. For example, unsignedInt 4294967295
                // does not fit Int32 but fits Int64 before the uint cast, and unsignedLong
                // 18446744073709551615 passes through decimal.
                case "byte":
                    return (sbyte)reader.ReadInt16Element(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "unsignedShort":
                    return (ushort)reader.ReadInt32Element(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "unsignedInt":
                    return (uint)reader.ReadInt64Element(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "unsignedLong":
                    return (ulong)reader.ReadDecimalElement(XmlNamespace, ValueProperty).GetValueOrDefault();
                case "float":
                    return reader.ReadFloatElement(XmlNamespace, ValueProperty) ?? float.Epsilon;
                case "string":
                    return reader.ReadStringElement(XmlNamespace, ValueProperty);
                case "base64Binary":
                    // base64Binary, anyURI and QName return whatever their readers give, with no
                    // fallback value.
                    return reader.ReadBinaryElement(XmlNamespace, ValueProperty);
                case "duration":
                    return reader.ReadTimeSpanElement(XmlNamespace, ValueProperty) ?? TimeSpan.Zero;
                case "anyURI":
                    return reader.ReadUriElement(XmlNamespace, ValueProperty);
                case "QName":
                    return reader.ReadXmlQualifiedNameElement(XmlNamespace, ValueProperty);
                default:
                    return null;
            }
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var customProperty = (CustomProperty)obj;

            writer.WriteStartElement(XmlNamespace, ElementName);

            // The Name attribute is written plain when the property's XmlNamespace is null, and
            // namespace-qualified otherwise.
            if (customProperty.XmlNamespace == null)
            {
                writer.WriteAttribute(XmlNamespace, NameProperty, customProperty.Name);
            }
            else
            {
                writer.WriteQualifiedAttribute(customProperty.XmlNamespace, NameProperty, customProperty.Name);
            }
            
            // A null Value writes no Value child, so on read the Value property is not assigned.
            if (customProperty.Value != null)
            {
                // The schema type is resolved before Value is opened. An unsupported value type
                // therefore throws ArgumentOutOfRangeException after the CustomProperty start tag
                // and Name attribute are already written.
                var xmlType = GetXmlType(customProperty.Value.GetType());
                writer.WriteStartElement(XmlNamespace, ValueProperty);
                // The xsi:type is the first and only attribute of Value, which is what lets Read
                // take the first attribute as the type without checking its name.
                writer.WriteAttributeWithAnotherNamespaceValue(XmlNamespace.Xsi, TypeProperty, XmlNamespace.Xsd,
                    xmlType.Name);
                writer.WriteValue(customProperty.Value);
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Maps a .NET type to the XML Schema type name that Write puts in xsi:type, and Write uses
        /// only the returned Name. Every name returned here has a matching case in ReadValue.
        /// </summary>
        private static XmlQualifiedName GetXmlType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    return new XmlQualifiedName("boolean", XmlNamespace.Xsi.Uri);
                case TypeCode.Byte:
                    return new XmlQualifiedName("unsignedByte", XmlNamespace.Xsi.Uri);
                // Char is labeled string, and on read it comes back as a string.
                case TypeCode.Char:
                    return new XmlQualifiedName("string", XmlNamespace.Xsi.Uri);
                case TypeCode.DateTime:
                    return new XmlQualifiedName("dateTime", XmlNamespace.Xsi.Uri);
                case TypeCode.Decimal:
                    return new XmlQualifiedName("decimal", XmlNamespace.Xsi.Uri);
                case TypeCode.Double:
                    return new XmlQualifiedName("double", XmlNamespace.Xsi.Uri);
                case TypeCode.Int16:
                    return new XmlQualifiedName("short", XmlNamespace.Xsi.Uri);
                case TypeCode.Int32:
                    return new XmlQualifiedName("int", XmlNamespace.Xsi.Uri);
                case TypeCode.Int64:
                    return new XmlQualifiedName("long", XmlNamespace.Xsi.Uri);
                case TypeCode.SByte:
                    // The names byte, unsignedShort, unsignedInt and unsignedLong are read back by
                    // their own cases in ReadValue.
                    return new XmlQualifiedName("byte", XmlNamespace.Xsi.Uri);
                case TypeCode.Single:
                    return new XmlQualifiedName("float", XmlNamespace.Xsi.Uri);
                case TypeCode.String:
                    return new XmlQualifiedName("string", XmlNamespace.Xsi.Uri);
                case TypeCode.UInt16:
                    return new XmlQualifiedName("unsignedShort", XmlNamespace.Xsi.Uri);
                case TypeCode.UInt32:
                    return new XmlQualifiedName("unsignedInt", XmlNamespace.Xsi.Uri);
                case TypeCode.UInt64:
                    return new XmlQualifiedName("unsignedLong", XmlNamespace.Xsi.Uri);
                default:
                {
                    // Byte arrays, TimeSpan, Uri and XmlQualifiedName have no TypeCode of their
                    // own, so they are told apart by FullName. For example, a byte[] value gives
                    // System.Byte[] and becomes base64Binary.
                    switch (type.FullName)
                    {
                        case "System.Byte[]":
                            return new XmlQualifiedName("base64Binary", XmlNamespace.Xsi.Uri);
                        case "System.TimeSpan":
                            return new XmlQualifiedName("duration", XmlNamespace.Xsi.Uri);
                        case "System.Uri":
                            return new XmlQualifiedName("anyURI", XmlNamespace.Xsi.Uri);
                        case "System.Xml.XmlQualifiedName":
                            return new XmlQualifiedName("QName", XmlNamespace.Xsi.Uri);
                        default:
                            // Any other type, such as Guid, ends here, and the exception's
                            // parameter name is the string in TypeProperty.
                            throw new ArgumentOutOfRangeException(TypeProperty);
                    }
                }
            }
        }
    }
}
