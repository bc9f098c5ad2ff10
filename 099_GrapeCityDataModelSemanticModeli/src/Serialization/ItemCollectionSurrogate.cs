/*
 * Links the ItemCollection type, which holds ModelItem objects, to a ModelItems element in the
 * semantic model namespace. The CollectionSurrogate base carries out the reading and writing, and
 * this class only names the type, element and namespace.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class ItemCollectionSurrogate : CollectionSurrogate<SemanticModel, ModelItem>
    {
        private const string ItemsElement = "ModelItems";

        public ItemCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }

        protected internal override Type ObjectType => typeof(ItemCollection);
        protected internal override string ElementName => ItemsElement;
        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
