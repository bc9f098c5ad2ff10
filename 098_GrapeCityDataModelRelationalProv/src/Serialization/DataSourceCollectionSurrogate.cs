/*
 * Configures the generic collection surrogate for the DataSource entries of a DataSourceView by
 * reporting DataSourceCollection as the handled type, "DataSources" as the XML element name and
 * the data source view XML namespace.
 */
using System;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticModeling.Serialization;

namespace GrapeCity.DataModel.RelationalProvider.Serialization
{
    internal class DataSourceCollectionSurrogate : CollectionSurrogate<DataSourceView, DataSource>
    {
        private const string DataSourcesProperty = "DataSources";
        /// <summary>
        /// Passes the serialization manager straight to the base constructor.
        /// </summary>
        public DataSourceCollectionSurrogate(SerializationManager<DataSourceView> serializationManager)
            : base(serializationManager)
        {
        }

        protected override Type ObjectType
        {
            get
            {
                return typeof(DataSourceCollection);
            }
        }

        protected override string ElementName
        {
            get
            {
                return DataSourcesProperty;
            }
        }

        protected override XmlNamespace XmlNamespace
        {
            get
            {
                return XmlNamespace.DataSourceViewNamespace;
            }
        }
	}
}
