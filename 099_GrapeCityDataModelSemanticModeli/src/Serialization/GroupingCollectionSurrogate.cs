/*
 * Maps a GroupingCollection of Grouping items to a Groupings element in the semantic model
 * namespace. The CollectionSurrogate base does all the reading and writing. HierarchySurrogate
 * passes this same element name to GetSurrogate when it reads groupings.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class GroupingCollectionSurrogate : CollectionSurrogate<SemanticModel, Grouping>
    {
        private const string GroupingsElement = "Groupings";

        public GroupingCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }

        protected internal override Type ObjectType => typeof(GroupingCollection);
        protected internal override string ElementName => GroupingsElement;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
