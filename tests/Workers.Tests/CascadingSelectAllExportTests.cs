using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Npgsql;
using Xunit;

namespace Workers.Tests
{
    /// <summary>
    /// A report whose Colony parameter takes its valid values from a data set filtered by the
    /// Region parameter, exported through the server with Region set and Colony select-all.
    /// </summary>
    public class CascadingSelectAllExportTests : IClassFixture<ServerWithReportingWorker>
    {
        private readonly ServerWithReportingWorker _host;

        public CascadingSelectAllExportTests(ServerWithReportingWorker host) => _host = host;

        private string Rdl() => $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition"">
  <DataSources><DataSource Name=""Farms""><ConnectionProperties><DataProvider>Npgsql</DataProvider><ConnectString>{_host.Data}</ConnectString></ConnectionProperties></DataSource></DataSources>
  <DataSets>
    <DataSet Name=""Colonies""><Query><DataSourceName>Farms</DataSourceName>
      <CommandText>select distinct colony from hives where region = @region order by colony</CommandText>
      <QueryParameters><QueryParameter Name=""region""><Value>=Parameters!Region.Value</Value></QueryParameter></QueryParameters></Query></DataSet>
    <DataSet Name=""Hives""><Query><DataSourceName>Farms</DataSourceName>
      <CommandText>select colony, bees from hives where colony = any(@colonies) order by bees</CommandText>
      <QueryParameters><QueryParameter Name=""colonies""><Value>=Parameters!Colony.Value</Value></QueryParameter></QueryParameters></Query></DataSet>
  </DataSets>
  <ReportParameters>
    <ReportParameter Name=""Region""><DataType>String</DataType><DefaultValue><Values><Value>North</Value></Values></DefaultValue></ReportParameter>
    <ReportParameter Name=""Colony""><DataType>String</DataType><MultiValue>true</MultiValue>
      <ValidValues><DataSetReference><DataSetName>Colonies</DataSetName><ValueField>colony</ValueField></DataSetReference></ValidValues></ReportParameter>
  </ReportParameters>
</Report>";

        [Fact]
        public async Task Select_all_of_a_parameter_whose_valid_values_are_filtered_by_another_exports_the_rows_sql_gives()
        {
            var expected = new List<string>();
            await using (var db = new NpgsqlConnection(_host.Data))
            {
                await db.OpenAsync();
                await new NpgsqlCommand("create table hives(region text, colony text, bees int); insert into hives values " +
                    "('North', 'Ash', 40), ('North', 'Birch', 15), ('West', 'Cedar', 30), ('West', 'Dune', 10), ('West', 'Cedar', 25)", db).ExecuteNonQueryAsync();
                await using var reader = await new NpgsqlCommand("select colony, bees from hives where region = 'West' order by bees", db).ExecuteReaderAsync();
                while (await reader.ReadAsync()) expected.Add($"{reader.GetString(0)}:{reader.GetInt32(1)}");
            }
            var id = await _host.StoreReport("Hives.rdlx", Encoding.UTF8.GetBytes(Rdl()));

            var response = await _host.Admin.PostAsync($"api/reporting/export/{id}/json", new StringContent(
                "{\"Parameters\":{\"Region\":[\"West\"],\"Colony\":[{\"selectAll\":\"$selectAll\"}]}}", Encoding.UTF8, "application/json"));
            var started = JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
            var exported = JsonDocument.Parse(await _host.Admin.GetStringAsync(started.EnumerateObject().Single(p => p.Name.Equals("resultUrl", StringComparison.OrdinalIgnoreCase)).Value.GetString())).RootElement;
            Assert.Equal(expected, exported.GetProperty("Hives").EnumerateArray()
                .Select(r => $"{r.GetProperty("colony").GetString()}:{r.GetProperty("bees").GetInt32()}"));
        }
    }
}
