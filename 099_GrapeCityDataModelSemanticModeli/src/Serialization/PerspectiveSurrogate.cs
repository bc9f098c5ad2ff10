/*
 * Maps a Perspective to a Perspective element. The element carries its Guid ID as an attribute
 * through the StartsWithG helpers, then Name, Description and two nested collections, ModelItems
 * and CustomProperties. Write always passes both collections to the surrogate found for each
 * collection's runtime type. Read accepts children in any order and delegates each collection
 * element to the surrogate registered under its element name. It appends the returned items to the
 * Perspective's existing collections.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Diagnostics;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class PerspectiveSurrogate : Surrogate<SemanticModel>
    {
        private const string PerspectiveElement = "Perspective";
        private const string IdProperty = "ID";
        private const string NameProperty = "Name";
        private const string DescriptionProperty = "Description";
        private const string ItemsElement = "ModelItems";
        private const string CustomPropertiesElement = "CustomProperties";

        public PerspectiveSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(Perspective);
        protected internal override string ElementName => PerspectiveElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var obj = new Perspective();
                // read attributes
                while (reader.MoveToNextAttribute())
                {
                    // ID is the only attribute read; any other attribute is traced and left
                    // unread.
                    if (reader.CurrentNodeName == IdProperty)
                        obj.Id = reader.ReadGuidStartsWithGValue(XmlNamespace);
                    else
                        DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.",
                        reader.CurrentNodeName, ElementName);
                }
                // read elements
                while (reader.MoveToNextDescendant())
                {
                    // Name and Description overwrite on a repeat. ModelItems and CustomProperties
                    // append, so a second occurrence of either adds to the items already read
                    // instead of replacing them.
                    switch (reader.CurrentNodeName)
                    {
                        case NameProperty:
                            obj.Name = reader.ReadStringElement(XmlNamespace, NameProperty);
                            break;
                        case DescriptionProperty:
                            obj.Description = reader.ReadStringElement(XmlNamespace, DescriptionProperty);
                            break;
                        case ItemsElement:
                            Surrogate<SemanticModel> surrogate = SerializationManager.GetSurrogate(ItemsElement);
                            // The collection surrogate's result is cast to IEnumerable<ModelItem>
                            // and appended. Items itself is never assigned here, only added to.
                            obj.Items.AddRange((IEnumerable<ModelItem>)surrogate.Read(reader));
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
            var perspective = (Perspective)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // write attributes
            writer.WriteGuidStartsWithGAttribute(XmlNamespace, IdProperty, perspective.Id);
            // write elements
            writer.WriteElement(XmlNamespace, NameProperty, perspective.Name);
            // Name just above is written unconditionally, while Description goes through
            // WriteElementIfNotDefault. Read handles either being absent.
            writer.WriteElementIfNotDefault(XmlNamespace, DescriptionProperty, perspective.Description);
            // Both collection surrogates are called on every write, whatever the item count.
            // Read's switch does not depend on their order.
            SerializationManager.GetSurrogate(perspective.Items.GetType())
                .Write(perspective.Items, writer);
            SerializationManager.GetSurrogate(perspective.CustomProperties.GetType())
                .Write(perspective.CustomProperties, writer);
            writer.WriteEndElement();
        }
    }

}
