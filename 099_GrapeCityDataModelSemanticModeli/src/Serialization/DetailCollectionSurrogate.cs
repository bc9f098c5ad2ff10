/*
 * Maps DetailCollection to a Details element in the semantic model namespace, holding Expression
 * items. CollectionSurrogate looks up their surrogates by element name on read and by runtime type
 * on write, and an empty collection writes no Details element.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class DetailCollectionSurrogate : CollectionSurrogate<SemanticModel, Expression>
    {
        private const string DetailsElement = "Details";

        public DetailCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(DetailCollection); }
        }

        protected internal override string ElementName
        {
            get { return DetailsElement; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }
    }
}
