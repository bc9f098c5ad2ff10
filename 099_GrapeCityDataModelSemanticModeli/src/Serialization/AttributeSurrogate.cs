/*
 * Converts an Attribute to and from an Attribute element. Its Guid identity travels as an ID XML
 * attribute and its scalar settings as child elements, while nested parts (expression, variations,
 * column binding and custom properties) go to surrogates fetched from the SerializationManager.
 * Read starts from a new Attribute and overwrites only the properties whose elements appear, in
 * any order, so anything absent keeps the value a new Attribute starts with. Write emits a fixed
 * order and writes some values unconditionally and others only through WriteElementIfNotDefault or
 * null checks. Changing what a new Attribute starts with therefore changes how omitted elements
 * come back.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;
using Attribute = GrapeCity.DataModel.SemanticModeling.Definition.Attribute;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class AttributeSurrogate : Surrogate<SemanticModel>
    {
        /// <summary>
        /// Read's switch matches child names by exact string comparison, so each constant must
        /// equal the name Write emits. ExpressionElement, VariationsElement, ColumnElement and
        /// CustomPropertiesElement are also the keys used to look up nested surrogates while
        /// reading.
        /// </summary>
        private const string AttributeElement = "Attribute";
        private const string IdProperty = "ID";
        private const string NameProperty = "Name";
        private const string DescriptionProperty = "Description";
        private const string HiddenProperty = "Hidden";
        private const string DataTypeProperty = "DataType";
        private const string LogicalDataTypeProperty = "LogicalDataType";
        private const string NullableProperty = "Nullable";
        private const string SupportsNullProperty = "SupportsNull";
        private const string SupportsBlankProperty = "SupportsBlank";
        private const string ExpressionElement = "Expression";
        private const string IsAggregateProperty = "IsAggregate";
        private const string IsFilterProperty = "IsFilter";
        private const string SortDirectionProperty = "SortDirection";
        private const string WidthProperty = "Width";
        private const string AlignmentProperty = "Alignment";
        private const string FormatProperty = "Format";
        private const string DataCultureProperty = "DataCulture";
        private const string DiscourageGroupingProperty = "DiscourageGrouping";
        private const string EnableDrillthroughProperty = "EnableDrillthrough";
        private const string ContextualNameProperty = "ContextualName";
        private const string OmitSecurityFiltersProperty = "OmitSecurityFilters";
        private const string ValueSelectionProperty = "ValueSelection";
        private const string DefaultAggregateAttributeIdProperty = "DefaultAggregateAttributeID";
        private const string VariationsElement = "Variations";
        private const string ColumnElement = "Column";
        private const string CustomPropertiesElement = "CustomProperties";

        public AttributeSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(Attribute); }
        }

        protected internal override string ElementName
        {
            get { return AttributeElement; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }

        public override object Read(LancerXmlReader reader)
        {
            if (!reader.ReadStartElement(XmlNamespace, ElementName))
            {
                return null;
            }

            var attribute = new Attribute();
            // XML attributes are scanned before child elements. Only ID is understood, and any
            // other attribute is traced and otherwise ignored.
            while (reader.MoveToNextAttribute())
            {
                if (reader.CurrentNodeName == IdProperty)
                {
                    attribute.Id = reader.ReadGuidStartsWithGValue(XmlNamespace);
                }
                else
                {
                    DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                }
            }
            // Children are dispatched by name, and their order does not matter because each case
            // assigns a separate property.
            while (reader.MoveToNextDescendant())
            {
                switch (reader.CurrentNodeName)
                {
                    case NameProperty:
                        attribute.Name = reader.ReadStringElement(XmlNamespace, NameProperty);
                        break;
                    case DescriptionProperty:
                        attribute.Description = reader.ReadStringElement(XmlNamespace, DescriptionProperty);
                        break;
                    case HiddenProperty:
                        // Boolean settings use ReadBooleanElementWithDefault and enum settings use
                        // ReadEnumElement with the target enum type. Each assignment replaces the
                        // starting value only when its element is present.
                        attribute.Hidden = reader.ReadBooleanElementWithDefault(XmlNamespace, HiddenProperty);
                        break;
                    case DataTypeProperty:
                        attribute.DataType = reader.ReadEnumElement<DataType>(XmlNamespace, DataTypeProperty);
                        break;
                    case LogicalDataTypeProperty:
                        attribute.LogicalDataType = reader.ReadEnumElement<LogicalDataType>(XmlNamespace, LogicalDataTypeProperty);
                        break;
                    case NullableProperty:
                        attribute.Nullable = reader.ReadBooleanElementWithDefault(XmlNamespace, NullableProperty);
                        break;
                    case SupportsNullProperty:
                        attribute.SupportsNull = reader.ReadBooleanElementWithDefault(XmlNamespace, SupportsNullProperty);
                        break;
                    case SupportsBlankProperty:
                        attribute.SupportsBlank = reader.ReadBooleanElementWithDefault(XmlNamespace, SupportsBlankProperty);
                        break;
                    case ExpressionElement:
                        // On read the expression surrogate is looked up by the element name
                        // Expression, whereas Write looks it up by the expression's runtime type.
                        // The surrogate registered under that name must therefore be able to read
                        // whatever Write produces for any expression type.
                        var expressionSurrogate = SerializationManager.GetSurrogate(ExpressionElement);
                        attribute.Expression = (Expression)expressionSurrogate.Read(reader);
                        break;
                    case IsAggregateProperty:
                        attribute.IsAggregate = reader.ReadBooleanElementWithDefault(XmlNamespace, IsAggregateProperty);
                        break;
                    case IsFilterProperty:
                        attribute.IsFilter = reader.ReadBooleanElementWithDefault(XmlNamespace, IsFilterProperty);
                        break;
                    case SortDirectionProperty:
                        attribute.SortDirection = reader.ReadEnumElement<SortDirection>(XmlNamespace, SortDirectionProperty);
                        break;
                    case WidthProperty:
                        // ReadInt32Element yields a nullable int, and GetValueOrDefault turns a
                        // null result into 0, so Width becomes 0 rather than keeping its starting
                        // value.
                        attribute.Width = reader.ReadInt32Element(XmlNamespace, WidthProperty).GetValueOrDefault();
                        break;
                    case AlignmentProperty:
                        attribute.Alignment = reader.ReadEnumElement<Alignment>(XmlNamespace, AlignmentProperty);
                        break;
                    case FormatProperty:
                        attribute.Format = reader.ReadStringElement(XmlNamespace, FormatProperty);
                        break;
                    case DataCultureProperty:
                        attribute.DataCulture = reader.ReadCultureInfoElement(XmlNamespace, DataCultureProperty);
                        break;
                    case DiscourageGroupingProperty:
                        attribute.DiscourageGrouping = reader.ReadBooleanElementWithDefault(XmlNamespace, DiscourageGroupingProperty);
                        break;
                    case EnableDrillthroughProperty:
                        attribute.EnableDrillthrough = reader.ReadBooleanElementWithDefault(XmlNamespace, EnableDrillthroughProperty);
                        break;
                    case ContextualNameProperty:
                        attribute.ContextualName = reader.ReadEnumElement<AttributeContextualName>(XmlNamespace, ContextualNameProperty);
                        break;
                    case OmitSecurityFiltersProperty:
                        attribute.OmitSecurityFilters = reader.ReadBooleanElementWithDefault(XmlNamespace, OmitSecurityFiltersProperty);
                        break;
                    case DefaultAggregateAttributeIdProperty:
                        attribute.DefaultAggregateAttributeId = reader.ReadGuidStartsWithGElement(XmlNamespace, DefaultAggregateAttributeIdProperty);
                        break;
                    case ValueSelectionProperty:
                        attribute.ValueSelection = reader.ReadEnumElement<ValueSelection>(XmlNamespace, ValueSelectionProperty);
                        break;
                    case VariationsElement:
                        var variationCollectionSurrogate = SerializationManager.GetSurrogate(VariationsElement);
                        // The surrogate returns a list of Attribute, which is appended to the
                        // Variations collection the new Attribute already has rather than
                        // replacing it.
                        attribute.Variations.AddRange((System.Collections.Generic.IEnumerable<Attribute>)variationCollectionSurrogate.Read(reader));
                        break;
                    case ColumnElement:
                        var bindingSurrogate = SerializationManager.GetSurrogate(ColumnElement);
                        // Column is the name ColumnBindingSurrogate reports through
                        // BindingType.Column, and the object it returns is cast to Binding.
                        attribute.Binding = (Binding)bindingSurrogate.Read(reader);
                        break;
                    case CustomPropertiesElement:
                        var customPropertyCollectionSurrogate = SerializationManager.GetSurrogate(CustomPropertiesElement);
                        attribute.CustomProperties.AddRange((System.Collections.Generic.IEnumerable<CustomProperty>)customPropertyCollectionSurrogate.Read(reader));
                        break;
                    default:
                        // Unrecognized children are traced and skipped, so foreign elements do not
                        // stop the attribute from loading.
                        DiagContext.SemanticModeling.TraceError(
                            "Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                        reader.Skip();
                        break;
                }
            }

            // Closes the Attribute element once the child loop ends. Read returns null earlier if
            // the reader was not on an Attribute start element.
            reader.ReadEndElement();

            return attribute;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var attribute = (Attribute)obj;

            writer.WriteStartElement(XmlNamespace, ElementName);

            // ID is written first because XML attributes go into the still-open start tag, before
            // any child element. Name, DataType and LogicalDataType are then always emitted, while
            // most other settings go through WriteElementIfNotDefault.
            writer.WriteGuidStartsWithGAttribute(XmlNamespace, IdProperty, attribute.Id);
            writer.WriteElement(XmlNamespace, NameProperty, attribute.Name);
            writer.WriteElementIfNotDefault(XmlNamespace, DescriptionProperty, attribute.Description);
            writer.WriteElementIfNotDefault(XmlNamespace, HiddenProperty, attribute.Hidden);
            writer.WriteElement(XmlNamespace, DataTypeProperty, attribute.DataType);
            writer.WriteElement(XmlNamespace, LogicalDataTypeProperty, attribute.LogicalDataType);
            writer.WriteElementIfNotDefault(XmlNamespace, NullableProperty, attribute.Nullable);
            writer.WriteElementIfNotDefault(XmlNamespace, SupportsNullProperty, attribute.SupportsNull);
            writer.WriteElementIfNotDefault(XmlNamespace, SupportsBlankProperty, attribute.SupportsBlank);
            // A null Expression writes nothing, so on read Expression keeps its starting value.
            // Otherwise the surrogate is chosen by the expression's runtime type.
            if (attribute.Expression != null)
            {
                var expressionSurrogate = SerializationManager.GetSurrogate(attribute.Expression.GetType());
                expressionSurrogate.Write(attribute.Expression, writer);
            }
            writer.WriteElementIfNotDefault(XmlNamespace, IsAggregateProperty, attribute.IsAggregate);
            writer.WriteElementIfNotDefault(XmlNamespace, IsFilterProperty, attribute.IsFilter);
            writer.WriteElementIfNotDefault(XmlNamespace, SortDirectionProperty, attribute.SortDirection);
            writer.WriteElementIfNotDefault(XmlNamespace, WidthProperty, attribute.Width);
            writer.WriteElementIfNotDefault(XmlNamespace, AlignmentProperty, attribute.Alignment);
            writer.WriteElementIfNotDefault(XmlNamespace, FormatProperty, attribute.Format);
            writer.WriteElementIfNotDefault(XmlNamespace, DataCultureProperty, attribute.DataCulture);
            writer.WriteElementIfNotDefault(XmlNamespace, DiscourageGroupingProperty, attribute.DiscourageGrouping);
            writer.WriteElementIfNotDefault(XmlNamespace, EnableDrillthroughProperty, attribute.EnableDrillthrough);
            writer.WriteElementIfNotDefault(XmlNamespace, ContextualNameProperty, attribute.ContextualName);
            writer.WriteElementIfNotDefault(XmlNamespace, OmitSecurityFiltersProperty, attribute.OmitSecurityFilters);
            // The DefaultAggregateAttributeID element carries DefaultAggregateAttributeId, but it
            // is written only when DefaultAggregateAttribute is non-null.
            if (attribute.DefaultAggregateAttribute != null)
            {
                writer.WriteGuidStartsWithGElement(XmlNamespace, DefaultAggregateAttributeIdProperty, attribute.DefaultAggregateAttributeId);
            }
            writer.WriteElementIfNotDefault(XmlNamespace, ValueSelectionProperty, attribute.ValueSelection);
            // Variations and CustomProperties always go to their collection surrogates.
            // CollectionSurrogate.Write emits nothing for an empty collection, so those elements
            // appear only when they hold items.
            var variationCollectionSurrogate = SerializationManager.GetSurrogate(attribute.Variations.GetType());
            variationCollectionSurrogate.Write(attribute.Variations, writer);
            // A null Binding writes no binding element. Otherwise the surrogate is chosen by the
            // binding's runtime type.
            if (attribute.Binding != null)
            {
                var bindingSurrogate = SerializationManager.GetSurrogate(attribute.Binding.GetType());
                bindingSurrogate.Write(attribute.Binding, writer);
            }
            var customPropertyCollectionSurrogate = SerializationManager.GetSurrogate(attribute.CustomProperties.GetType());
            customPropertyCollectionSurrogate.Write(attribute.CustomProperties, writer);

            writer.WriteEndElement();
        }
    }
}
