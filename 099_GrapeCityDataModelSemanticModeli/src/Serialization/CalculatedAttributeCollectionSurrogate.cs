/*
 * Maps CalculatedAttributeCollection to a CalculatedAttributes element in the semantic model
 * namespace, with Expression items. All reading and writing comes from CollectionSurrogate, which
 * picks each child's surrogate by element name on read and by runtime type on write.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class CalculatedAttributeCollectionSurrogate : CollectionSurrogate<SemanticModel, Expression>
    {
        private const string CalculatedAttributesElement = "CalculatedAttributes";

        public CalculatedAttributeCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(CalculatedAttributeCollection); }
        }

        protected internal override string ElementName
        {
            get { return CalculatedAttributesElement; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }
    }
}
