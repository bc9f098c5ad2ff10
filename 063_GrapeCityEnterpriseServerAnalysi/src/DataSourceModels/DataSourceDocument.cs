/*
 * Data shape for a data source: name, provider, connection string and two flags. It also holds
 * optional table mappings that pair each table's original name with a display name, and do the
 * same per column. No list is initialized, so each defaults to null.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.AnalysisModel.Provider.Facade;
namespace GrapeCity.Enterprise.Server.AnalysisModel.DataSourceModels
{
  public class DataSourceDocument
  {
    public string Name { get; set; }
    public string Provider { get; set; }
    public string ConnectionString { get; set; }
    public bool UseAdvancedConfig { get; set; }
    public bool IsMultiTenant { get; set; }
    public List<TableMappingInfo> MappingConfigs { get; set; }
  }
  public class TableMappingInfo
  {
    public string TableOriginalName { get; set; }
    public string TableDisplayName { get; set; }
    public List<ColumnMappingInfo> Columns { get; set; }
  }
  public class ColumnMappingInfo
  {
    public string ColumnOriginalName { get; set; }
    public string ColumnDisplayName { get; set; }
  }
}
