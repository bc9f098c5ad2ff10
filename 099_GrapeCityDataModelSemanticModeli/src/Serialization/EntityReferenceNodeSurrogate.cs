/*
 * Reads and writes an EntityReferenceNode as an EntityRef element holding one EntityID child. Read
 * assigns only EntityId. Write adds the referenced entity's name as an XML comment before the id
 * whenever that entity can be reached.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    using GrapeCity.DataModel.SemanticModeling.Diagnostics;
    internal class EntityReferenceNodeSurrogate : Surrogate<SemanticModel>
    {
        private const string EntityReferenceElement = "EntityRef";
        private const string EntityIdProperty = "EntityID";
        public EntityReferenceNodeSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(EntityReferenceNode);
        protected internal override string ElementName => EntityReferenceElement;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            if (reader.ReadStartElement(XmlNamespace, ElementName))
            {
                var entityReferenceNode = new EntityReferenceNode();

                // Any child other than EntityID is traced and skipped with its subtree; if
                // EntityID is missing, EntityId keeps the value of a new node.
                while (reader.MoveToNextDescendant())
                {
                    if (reader.CurrentNodeName == EntityIdProperty)
                        entityReferenceNode.EntityId = reader.ReadGuidStartsWithGElement(XmlNamespace, EntityIdProperty);
                    else
                    {
                        DiagContext.SemanticModeling.TraceError("Unrecognized element: {0} into the processing element: {1}.", reader.CurrentNodeName, ElementName);
                        reader.Skip();
                    }
                }

                reader.ReadEndElement();
                return entityReferenceNode;
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var entityReferenceNode = (EntityReferenceNode)obj;
            writer.WriteStartElement(XmlNamespace, ElementName);
            // The comment is only a readable hint: if the node's Entity is null, the
            // NullReferenceException is caught and the element is written with just the id.
            try
            {
                writer.WriteComment(entityReferenceNode.Entity.Name);
            }
            catch (NullReferenceException)
            {

            }
            // The id is the only data Read uses to rebuild the reference.
            writer.WriteGuidStartsWithGElement(XmlNamespace, EntityIdProperty, entityReferenceNode.EntityId);
            writer.WriteEndElement();
        }
    }
}
