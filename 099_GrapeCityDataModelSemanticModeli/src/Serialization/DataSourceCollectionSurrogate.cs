/*
 * Maps DataSourceCollection to a DataSources element, and the CollectionSurrogate base handles its
 * DataSource items. Unlike the semantic model collections it uses the data source view namespace,
 * so the start element check on read matches only that namespace.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;

namespace GrapeCity.DataModel.SemanticModeling.Serialization
{
    internal class DataSourceCollectionSurrogate : CollectionSurrogate<SemanticModel, DataSource>
    {
        private const string DataSourcesProperty = "DataSources";

        public DataSourceCollectionSurrogate(SerializationManager<SemanticModel> serializationManager)
            : base(serializationManager) { }

        protected internal override Type ObjectType
        {
            get { return typeof(DataSourceCollection); }
        }

        protected internal override string ElementName
        {
            get { return DataSourcesProperty; }
        }

        protected override XmlNamespace XmlNamespace
        {
            get { return XmlNamespace.DataSourceViewNamespace; }
        }
    }
}
