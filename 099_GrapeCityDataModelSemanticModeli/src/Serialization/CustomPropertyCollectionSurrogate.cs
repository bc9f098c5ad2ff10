/*
 * Maps CustomPropertyCollection to a CustomProperties element in the semantic model namespace,
 * with CustomProperty items. The CollectionSurrogate base does the work, so an empty collection
 * writes nothing and Read returns a list that the caller appends.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class CustomPropertyCollectionSurrogate : CollectionSurrogate<SemanticModel, CustomProperty>
    {
        private const string CustomPropertiesElement = "CustomProperties";

        public CustomPropertyCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(CustomPropertyCollection); }
        }

        protected internal override string ElementName
        {
            get { return CustomPropertiesElement; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }
    }
}
