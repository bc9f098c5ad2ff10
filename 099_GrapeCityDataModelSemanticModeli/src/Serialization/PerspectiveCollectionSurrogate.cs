/*
 * Declares the collection surrogate for PerspectiveCollection, whose items are Perspective
 * objects, under the Perspectives element in the semantic model namespace. All reading and writing
 * is inherited from CollectionSurrogate.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class PerspectiveCollectionSurrogate :
        CollectionSurrogate<SemanticModel, Perspective>
    {
        private const string PerspectivesElement = "Perspectives";

        public PerspectiveCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(PerspectiveCollection);
        protected internal override string ElementName => PerspectivesElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;
    }
}
