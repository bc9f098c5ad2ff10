/*
 * Adds an id and a version to a data source document. Clone builds a new instance with the same
 * property values, clones each mapping config, and keeps MappingConfigs null when the source list
 * is null.
 */
using GrapeCity.Enterprise.Data.Abstraction;
using System.Linq;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    public class DataSourceInfo : DataSourceDocument
    {
        public string Id { get; set; }
        public int Version { get; set; }

        public override object Clone()
        {
            var info = new DataSourceInfo()
            {
                Id = this.Id,
                Version = this.Version,
                Name = this.Name,
                Provider = this.Provider,
                ConnectionString = this.ConnectionString,
                UseAdvancedConfig = this.UseAdvancedConfig,
                IsMultiTenant = IsMultiTenant,
                MappingConfigs = this.MappingConfigs?.Select(m => m.Clone()).Cast<TableMappingInfo>().ToList()
            };
            return info;
        }
    }
}
