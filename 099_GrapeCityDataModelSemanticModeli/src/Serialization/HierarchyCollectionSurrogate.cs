/*
 * Associates the HierarchyCollection type and its Hierarchy items with a Hierarchies element in
 * the semantic model namespace. Only the type, element name and namespace are given here, and the
 * CollectionSurrogate base performs the reading and writing.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class HierarchyCollectionSurrogate : CollectionSurrogate<SemanticModel, Hierarchy>
    {
        private const string HierarchiesElement = "Hierarchies";

        public HierarchyCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }

        protected internal override Type ObjectType => typeof(HierarchyCollection);
        protected internal override string ElementName => HierarchiesElement;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
