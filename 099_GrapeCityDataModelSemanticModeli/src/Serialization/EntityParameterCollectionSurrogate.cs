/*
 * Maps an EntityParameterCollection to an EntityParameters element in the semantic model
 * namespace. It has no Read or Write of its own, so its EntityParameter items go through the
 * inherited CollectionSurrogate<SemanticModel, EntityParameter> handling. EntitySurrogate asks for
 * its parameters surrogate under this same name.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    internal class EntityParameterCollectionSurrogate : CollectionSurrogate<SemanticModel, EntityParameter>
    {
        private const string EntityParametersProperty = "EntityParameters";
        public EntityParameterCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(EntityParameterCollection);
        protected internal override string ElementName => EntityParametersProperty;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
