/*
 * Reads and writes a FieldFolderItem as one FieldFolderItemID element whose content is the field's
 * id, with no wrapper element around it.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    internal class FieldFolderItemSurrogate : Surrogate<SemanticModel>
    {
        private const string FieldFolderItemIdProperty = "FieldFolderItemID";
        public FieldFolderItemSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(FieldFolderItem);

        protected internal override string ElementName => FieldFolderItemIdProperty;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;

        public override object Read(LancerXmlReader reader)
        {
            // Unlike the other surrogates shown, this one does not call ReadStartElement first. It
            // checks the current node's name and namespace, and on a mismatch returns null without
            // reading further.
            if (reader.CurrentNodeName == ElementName && reader.CheckCurrentNodeNamespace(XmlNamespace))
            {
                return new FieldFolderItem
                {
                    FieldId = reader.ReadGuidStartsWithGElement(XmlNamespace, FieldFolderItemIdProperty)
                };
            }
            return null;
        }

        public override void Write(object obj, LancerXmlWriter writer)
        {
            var fieldFolderItem = (FieldFolderItem)obj;
            // Writes only the FieldId, so that id is all Read can restore.
            writer.WriteGuidStartsWithGElement(XmlNamespace, FieldFolderItemIdProperty, fieldFolderItem.FieldId);
        }
    }
}
