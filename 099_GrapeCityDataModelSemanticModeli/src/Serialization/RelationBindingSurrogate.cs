/*
 * Maps a RelationBinding to an attribute-only element carrying Name and RelationEnd.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class RelationBindingSurrogate : Surrogate<SemanticModel>
    {
        private const string NameProperty = "Name";
        private const string RelationEndProperty = "RelationEnd";

        public RelationBindingSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(RelationBinding);
        /// <summary>
        /// BindingType.Relation.ToString() yields the enum member name Relation, the same name
        /// RoleSurrogate uses to look up its binding surrogate.
        /// </summary>
        protected internal override string ElementName => BindingType.Relation.ToString();
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            // Read checks only the current node's name and namespace, without calling
            // ReadStartElement. It then reads attributes by position: the first becomes Name and
            // the second RelationEnd, whatever they are called. This matches the order Write emits
            // them.
            if (reader.CurrentNodeName == ElementName && reader.CheckCurrentNodeNamespace(XmlNamespace))
            {
                var obj = new RelationBinding();
                reader.MoveToNextAttribute();
                obj.Name = reader.ReadStringValue(XmlNamespace);
                reader.MoveToNextAttribute();
                obj.RelationEnd = (RelationEnd)reader.ReadEnumValue(typeof(RelationEnd), XmlNamespace);
                // Skip moves past the whole element and takes the place of ReadEndElement here.
                reader.Skip();
                return obj;
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var value = (RelationBinding)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            writer.WriteAttribute(XmlNamespace, NameProperty, value.Name);
            writer.WriteAttribute(XmlNamespace, RelationEndProperty, value.RelationEnd);
            writer.WriteEndElement();
        }
    }
}
