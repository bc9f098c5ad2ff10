/*
 * Maps a RolePathItem to a RolePathItem element with a single child, RoleID, holding a Guid
 * through the StartsWithG helpers.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class RolePathItemSurrogate : Surrogate<SemanticModel>
    {
        private const string RolePathItemElement = "RolePathItem";
        private const string RoleIdProperty = "RoleID";

        public RolePathItemSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(RolePathItem);
        protected internal override string ElementName => RolePathItemElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var obj = new RolePathItem();
                // Read is positional. It steps to the first child and reads it as RoleID without
                // checking the name, then steps on and closes the element. This relies on the
                // element holding RoleID alone, as Write produces it.
                reader.MoveToNextDescendant();
                obj.RoleId = reader.ReadGuidStartsWithGElement(XmlNamespace, RoleIdProperty);
                reader.MoveToNextDescendant();
                reader.ReadEndElement();
                return obj;
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var rolePathItem = (RolePathItem)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            writer.WriteGuidStartsWithGElement(XmlNamespace, RoleIdProperty, rolePathItem.RoleId);
            writer.WriteEndElement();
        }
    }
}
