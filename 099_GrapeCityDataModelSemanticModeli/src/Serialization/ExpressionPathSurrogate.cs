/*
 * Maps an ExpressionPath, a collection of RolePathItem, to a Path element in the semantic model
 * namespace. It has no Read or Write of its own, so reading and writing are inherited from
 * CollectionSurrogate.
 */
namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    using System;
    using GrapeCity.DataModel.SemanticModeling.Definition;
    internal class ExpressionPathSurrogate : CollectionSurrogate<SemanticModel, RolePathItem>
    {
        private const string PathElement = "Path";
        public ExpressionPathSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager) { }

        protected internal override Type ObjectType => typeof(ExpressionPath);
        protected internal override string ElementName => PathElement;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
