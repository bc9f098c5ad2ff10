/*
 * Maps a FieldCollection to a Fields element in the semantic model namespace. It has no Read or
 * Write of its own, so its Field items go through the inherited CollectionSurrogate<SemanticModel,
 * Field> handling.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    internal class FieldCollectionSurrogate : CollectionSurrogate<SemanticModel, Field>
    {
        private const string FieldsElement = "Fields";
        public FieldCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(FieldCollection);
        protected internal override string ElementName => FieldsElement;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
