/*
 * Maps an EntityCollection to an Entities element in the semantic model namespace. It declares no
 * Read or Write, so its Entity items are handled by the inherited
 * CollectionSurrogate<SemanticModel, Entity> logic.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    internal class EntityCollectionSurrogate : CollectionSurrogate<SemanticModel, Entity>
    {
        private const string EntitiesProperty = "Entities";
        public EntityCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(EntityCollection);
        protected internal override string ElementName => EntitiesProperty;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
