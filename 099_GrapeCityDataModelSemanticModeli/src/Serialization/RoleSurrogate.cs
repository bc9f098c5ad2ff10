/*
 * Maps a Role to a Role element: its Guid ID as an attribute, then scalar settings, optional
 * nested Linguistics, Recursion and relation binding, and two nested collections. Write hands each
 * nested object to the surrogate found for its runtime type, skips null ones, and always calls the
 * HiddenFields and CustomProperties surrogates. Read accepts children in any order and reads
 * nested objects through surrogates looked up by element name. It appends collection results to
 * the Role's existing lists.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class RoleSurrogate : Surrogate<SemanticModel>
    {
        private const string RoleElement = "Role";
        private const string IdProperty = "ID";
        private const string NameProperty = "Name";
        private const string DescriptionProperty = "Description";
        private const string HiddenProperty = "Hidden";
        private const string LinguisticsElement = "Linguistics";
        private const string RelatedRoleIdProperty = "RelatedRoleID";
        private const string CardinalityProperty = "Cardinality";
        private const string ContextualNameProperty = "ContextualName";
        private const string HiddenFieldsElement = "HiddenFields";
        private const string PreferredProperty = "Preferred";
        private const string RecursionElement = "Recursion";
        private const string PromoteLookupProperty = "PromoteLookup";
        private const string ExpandInlineProperty = "ExpandInline";
        private const string RelationElement = "Relation";
        private const string CustomPropertiesElement = "CustomProperties";

        public RoleSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(Role);
        protected internal override string ElementName => RoleElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var obj = new Role();
                // read attributes
                while (reader.MoveToNextAttribute())
                {
                    // ID is the only attribute read; any other attribute is traced and ignored.
                    if (reader.CurrentNodeName == IdProperty)
                        obj.Id = reader.ReadGuidStartsWithGValue(XmlNamespace);
                    else
                        DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.",
                        reader.CurrentNodeName, ElementName);
                }
                // read elements
                while (reader.MoveToNextDescendant())
                {
                    // Scalars and nested objects overwrite on a repeat. HiddenFields and
                    // CustomProperties append, so repeated collection elements accumulate. A child
                    // that never appears keeps the value new Role() gave it.
                    switch (reader.CurrentNodeName)
                    {
                        case NameProperty:
                            obj.Name = reader.ReadStringElement(XmlNamespace, NameProperty);
                            break;
                        case DescriptionProperty:
                            obj.Description = reader.ReadStringElement(XmlNamespace, DescriptionProperty);
                            break;
                        case HiddenProperty:
                            obj.Hidden = reader.ReadBooleanElementWithDefault(XmlNamespace, HiddenProperty);
                            break;
                        case LinguisticsElement:
                            // The nested element is handed to its own surrogate while the reader
                            // sits on its start tag. As with the surrogates shown here, that
                            // surrogate consumes through the end tag so this loop can continue.
                            Surrogate<SemanticModel> surrogate = SerializationManager.GetSurrogate(LinguisticsElement);
                            obj.Linguistics = (Linguistics)surrogate.Read(reader);
                            break;
                        case RelatedRoleIdProperty:
                            obj.RelatedRoleId = reader.ReadGuidStartsWithGElement(XmlNamespace, RelatedRoleIdProperty);
                            break;
                        case CardinalityProperty:
                            obj.Cardinality = reader.ReadEnumElement<Cardinality>(XmlNamespace, CardinalityProperty);
                            break;
                        case ContextualNameProperty:
                            obj.ContextualName = reader.ReadEnumElement<RoleContextualName>(XmlNamespace, ContextualNameProperty);
                            break;
                        case HiddenFieldsElement:
                            surrogate = SerializationManager.GetSurrogate(HiddenFieldsElement);
                            // Hidden fields come back as FieldFolderItem values and are appended
                            // to HiddenFields, which is never replaced.
                            obj.HiddenFields.AddRange((IEnumerable<FieldFolderItem>)surrogate.Read(reader));
                            break;
                        case PreferredProperty:
                            obj.Preferred = reader.ReadBooleanElementWithDefault(XmlNamespace, PreferredProperty);
                            break;
                        case PromoteLookupProperty:
                            obj.PromoteLookup = reader.ReadBooleanElementWithDefault(XmlNamespace, PromoteLookupProperty);
                            break;
                        case ExpandInlineProperty:
                            obj.ExpandInline = reader.ReadBooleanElementWithDefault(XmlNamespace, ExpandInlineProperty);
                            break;
                        case RecursionElement:
                            surrogate = SerializationManager.GetSurrogate(RecursionElement);
                            obj.Recursion = (Recursion)surrogate.Read(reader);
                            break;
                        case RelationElement:
                            surrogate = SerializationManager.GetSurrogate(RelationElement);
                            // The Relation element is read by the surrogate registered under that
                            // name and stored in the general Binding property.
                            obj.Binding = (Binding)surrogate.Read(reader);
                            break;
                        case CustomPropertiesElement:
                            surrogate = SerializationManager.GetSurrogate(CustomPropertiesElement);
                            obj.CustomProperties.AddRange((IEnumerable<CustomProperty>)surrogate.Read(reader));
                            break;
                        default:
                            DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.",
                                reader.CurrentNodeName, ElementName);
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
            var role = (Role)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // write attributes
            writer.WriteGuidStartsWithGAttribute(XmlNamespace, IdProperty, role.Id);
            // write elements
            if (!role.IsDefaultName(role.Name))
            {
                writer.WriteElement(XmlNamespace, NameProperty, role.Name);
            }
            writer.WriteElementIfNotDefault(XmlNamespace, DescriptionProperty, role.Description);
            writer.WriteElementIfNotDefault(XmlNamespace, HiddenProperty, role.Hidden);
            if (role.Linguistics != null)
                SerializationManager.GetSurrogate(role.Linguistics.GetType()).Write(role.Linguistics, writer);
            // RelatedRoleID here and Cardinality on the next line are always written. Their
            // neighbours go through WriteElementIfNotDefault or null checks instead.
            writer.WriteGuidStartsWithGElement(XmlNamespace, RelatedRoleIdProperty, role.RelatedRoleId);
            writer.WriteElement(XmlNamespace, CardinalityProperty, role.Cardinality);
            writer.WriteElementIfNotDefault(XmlNamespace, ContextualNameProperty, role.ContextualName);
            // The HiddenFields surrogate is called on every write and sits between ContextualName
            // and Preferred. Read does not rely on this order.
            SerializationManager.GetSurrogate(role.HiddenFields.GetType()).Write(role.HiddenFields, writer);
            writer.WriteElementIfNotDefault(XmlNamespace, PreferredProperty, role.Preferred);
            writer.WriteElementIfNotDefault(XmlNamespace, PromoteLookupProperty, role.PromoteLookup);
            writer.WriteElementIfNotDefault(XmlNamespace, ExpandInlineProperty, role.ExpandInline);
            // Recursion and Binding are optional: a null value produces no element, and Read then
            // leaves the property as new Role() set it.
            if (role.Recursion != null)
                SerializationManager.GetSurrogate(role.Recursion.GetType()).Write(role.Recursion, writer);
            if (role.Binding != null)
                SerializationManager.GetSurrogate(role.Binding.GetType()).Write(role.Binding, writer);
            // CustomProperties are written last, always through their collection surrogate. Read
            // appends them to Role.CustomProperties.
            SerializationManager.GetSurrogate(role.CustomProperties.GetType()).Write(role.CustomProperties, writer);
            writer.WriteEndElement();
        }
    }
}
