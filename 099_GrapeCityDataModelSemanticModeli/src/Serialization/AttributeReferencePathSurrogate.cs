/*
 * Maps AttributeReferencePath to a Path element in the semantic model namespace. The
 * CollectionSurrogate base reads and writes its RolePathItem children, and its Read returns a
 * plain list that AttributeReferenceSurrogate appends into an existing path.
 */
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class AttributeReferencePathSurrogate : CollectionSurrogate<SemanticModel, RolePathItem>
    {
        private const string PathElement = "Path";

        public AttributeReferencePathSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override System.Type ObjectType
        {
            get { return typeof(AttributeReferencePath); }
        }

        protected internal override string ElementName
        {
            get { return PathElement; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.SemanticModelNamespace; }
        }
    }
}
