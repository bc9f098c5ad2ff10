using System.Threading.Tasks;
using Xunit;

namespace Workers.Tests
{
    public partial class ReportParameterTests
    {
        // As the cascading report above, but Region is multi-value, takes its valid values from a
        // data set and has no default.
        private string CascadingRdlWithoutDefault() => $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition"">
  <DataSources><DataSource Name=""Farms""><ConnectionProperties><DataProvider>Npgsql</DataProvider><ConnectString>{_host.Data}</ConnectString></ConnectionProperties></DataSource></DataSources>
  <DataSets>
    <DataSet Name=""Regions""><Query><DataSourceName>Farms</DataSourceName>
      <CommandText>select distinct region from apiaries order by region</CommandText></Query></DataSet>
    <DataSet Name=""Colonies""><Query><DataSourceName>Farms</DataSourceName>
      <CommandText>select distinct colony from apiaries where region = any(@regions) order by colony</CommandText>
      <QueryParameters><QueryParameter Name=""regions""><Value>=Parameters!Region.Value</Value></QueryParameter></QueryParameters></Query></DataSet>
    <DataSet Name=""Apiaries""><Query><DataSourceName>Farms</DataSourceName>
      <CommandText>select colony, bees from apiaries where colony = any(@colonies) order by bees</CommandText>
      <QueryParameters><QueryParameter Name=""colonies""><Value>=Parameters!Colony.Value</Value></QueryParameter></QueryParameters></Query></DataSet>
  </DataSets>
  <ReportParameters>
    <ReportParameter Name=""Region""><DataType>String</DataType><MultiValue>true</MultiValue>
      <ValidValues><DataSetReference><DataSetName>Regions</DataSetName><ValueField>region</ValueField></DataSetReference></ValidValues></ReportParameter>
    <ReportParameter Name=""Colony""><DataType>String</DataType><MultiValue>true</MultiValue>
      <ValidValues><DataSetReference><DataSetName>Colonies</DataSetName><ValueField>colony</ValueField></DataSetReference></ValidValues></ReportParameter>
  </ReportParameters>
</Report>";

        [Fact]
        public Task Select_all_of_a_parameter_filtered_by_another_that_has_no_default_exports_the_rows_sql_gives()
            => WestColoniesExportAsync("apiaries", CascadingRdlWithoutDefault(), "Apiaries");
    }
}
