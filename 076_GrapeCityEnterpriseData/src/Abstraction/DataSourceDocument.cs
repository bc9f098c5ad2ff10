/*
 * Describes a data source connection: name, provider, connection string, advanced-config and
 * multi-tenant flags, and optional mappings from original table and column names to display names.
 * Clone works down the mapping tree: the data source clones each table mapping, and each table
 * mapping clones each column mapping. Null lists at any level stay null in the copy.
 */
namespace GrapeCity.Enterprise.Data.Abstraction
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DataSourceDocument : ICloneable
    {
        public string Name { get; set; }

        public string Provider { get; set; }

        public string ConnectionString { get; set; }
        public bool UseAdvancedConfig { get; set; }
        public bool IsMultiTenant { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until it is set, and Clone does not turn null into an
        /// empty list.
        /// </summary>
        public List<TableMappingInfo> MappingConfigs { get; set; }

        public virtual object Clone()
        {
            var result = new DataSourceDocument()
            {
                Name = Name,
                Provider = Provider,
                ConnectionString = ConnectionString,
                UseAdvancedConfig = UseAdvancedConfig,
                IsMultiTenant = IsMultiTenant,
                MappingConfigs = MappingConfigs?.Select(m => m.Clone()).Cast<TableMappingInfo>().ToList(),
            };
            return result;
        }
    }

    public class TableMappingInfo : ICloneable
    {
        public string TableOriginalName { get; set; }
        public string TableDisplayName { get; set; }
        /// <summary>
        /// Like MappingConfigs, a null list stays null in a clone, and each column mapping is
        /// copied through ColumnMappingInfo.Clone.
        /// </summary>
        public List<ColumnMappingInfo> Columns { get; set; }

        public virtual object Clone()
        {
            var result = new TableMappingInfo()
            {
                TableOriginalName = TableOriginalName,
                TableDisplayName = TableDisplayName,
                Columns = Columns?.Select(c => c.Clone()).Cast<ColumnMappingInfo>().ToList(),
            };
            return result;
        }
    }

    public class ColumnMappingInfo : ICloneable
    {
        public string ColumnOriginalName { get; set; }
        public string ColumnDisplayName { get; set; }

        public virtual object Clone()
        {
            var result = new ColumnMappingInfo()
            {
                ColumnOriginalName = ColumnOriginalName,
                ColumnDisplayName = ColumnDisplayName,
            };
            return result;
        }
    }
}
