/*
 * Declares the collection surrogate for ParameterValueCollection, whose items are ParameterValue
 * objects, under the ParameterValues element in the semantic model namespace. Reading and writing
 * come from CollectionSurrogate; this class only supplies the type and element name.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class ParameterValueCollectionSurrogate :
        CollectionSurrogate<SemanticModel, ParameterValue>
    {
        private const string ParameterValueCollectionElement = "ParameterValues";

        public ParameterValueCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(ParameterValueCollection);
        protected internal override string ElementName => ParameterValueCollectionElement;
        protected override XmlNamespace XmlNamespace => XmlNamespace.SemanticModelNamespace;
    }
}
