/*
 * Binds the HiddenFieldCollection type, whose items are FieldFolderItem objects, to a HiddenFields
 * element in the semantic model namespace. This class supplies only the type, element name and
 * namespace, and the CollectionSurrogate base does the reading and writing.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class HiddenFieldCollectionSurrogate : CollectionSurrogate<SemanticModel, FieldFolderItem>
    {
        private const string HiddenFieldsElement = "HiddenFields";

        public HiddenFieldCollectionSurrogate(SerializationManager<SemanticModel> serializationManager) : base(serializationManager)
        {
        }

        protected internal override Type ObjectType => typeof(HiddenFieldCollection);
        protected internal override string ElementName => HiddenFieldsElement;

        protected override XmlNamespace XmlNamespace => Serialization.XmlNamespace.SemanticModelNamespace;
    }
}
