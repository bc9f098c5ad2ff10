/*
 * View shapes for data sources, column definitions and cache settings. The data-source view can be
 * built from a stored document, copying its provider, advanced-config flag and mapping configs,
 * and passing the connection string through a text encoder before exposing it. Members marked
 * internal stay out of the public surface.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System;
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    public class DataSourceViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        public string Provider { get; set; }

        public bool UseAdvancedConfig { get; set; }

        public string ConnectionString { get; set; }

        public List<TableMappingInfo> MappingConfigs { get; set; }

        public bool UseUserContext { get; set; }

        public bool UseMultiTenant { get; set; }

        public bool IsExtracted { get; set; }

        internal DateTime Modified { get; set; }

        internal bool AllowProcedure { get; set; }

        internal bool SupportNativeQuery { get; set; }

        /// <summary>
        /// attachment must not be null, since its members are read directly; UseUserContext,
        /// UseMultiTenant, IsExtracted and the internal flags keep their defaults and must be set
        /// by the caller.
        /// </summary>
        public DataSourceViewModel(
            string id, string name, DataSourceDocument attachment, string filename = null)
        {
            Id = id;
            Name = name;
            FileName = filename;
            Provider = attachment.Provider;
            UseAdvancedConfig = attachment.UseAdvancedConfig;
            // The view holds only the encoded form of the connection string, not the document's
            // raw value.
            ConnectionString = Grapecity.Enterprise.Server.Utils.DataProtector.TextEncode(attachment.ConnectionString);
            MappingConfigs = attachment.MappingConfigs;
        }

        /// <summary>
        /// Leaves every member at its default value.
        /// </summary>
        public DataSourceViewModel()
        {
        }
    }

    public class ColDefinition
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public bool AllowDBNull { get; set; }
    }

    public class DatasourceCacheSettings
    {
        public bool Enabled { get; set; }

        public int ExpirationScanFrequence { get; set; }

        public string ExpirationMode { get; set; }

        public int Expiration { get; set; }
    }
}
