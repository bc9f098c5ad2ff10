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
    /// A report whose multi-value parameter takes its valid values from a data set and whose Date
    /// parameter has a default, through the server, the reporting plug-in and the worker.
    /// </summary>
    public partial class ReportParameterTests : IClassFixture<ServerWithReportingWorker>
    {
        private readonly ServerWithReportingWorker _host;

        public ReportParameterTests(ServerWithReportingWorker host) => _host = host;

        private string Rdl() => $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition"">
  <DataSources><DataSource Name=""Sales""><ConnectionProperties><DataProvider>Npgsql</DataProvider><ConnectString>{_host.Data}</ConnectString></ConnectionProperties></DataSource></DataSources>
  <DataSets>
    <DataSet Name=""Regions""><Query><DataSourceName>Sales</DataSourceName>
      <CommandText>select region, count(*) as shipments from shipments group by region order by region</CommandText></Query></DataSet>
    <DataSet Name=""Shipped""><Query><DataSourceName>Sales</DataSourceName>
      <CommandText>select region, amount from shipments where region = any(@regions) and day &gt;= @since order by amount</CommandText>
      <QueryParameters><QueryParameter Name=""regions""><Value>=Parameters!Region.Value</Value></QueryParameter>
        <QueryParameter Name=""since""><Value>=Parameters!Since.Value</Value></QueryParameter></QueryParameters></Query></DataSet>
  </DataSets>
  <ReportParameters>
    <ReportParameter Name=""Since""><DataType>DateTime</DataType><DefaultValue><Values><Value>2024-02-01</Value></Values></DefaultValue></ReportParameter>
    <ReportParameter Name=""Region""><DataType>String</DataType><MultiValue>true</MultiValue>
      <ValidValues><DataSetReference><DataSetName>Regions</DataSetName><ValueField>region</ValueField><LabelField>region</LabelField></DataSetReference></ValidValues>
      <DefaultValue><Values><Value>North</Value></Values></DefaultValue></ReportParameter>
  </ReportParameters>
</Report>";

        private async Task<JsonElement> Post(string path, string body)
        {
            var response = await _host.Admin.PostAsync(path, new StringContent(body, Encoding.UTF8, "application/json"));
            var text = await response.Content.ReadAsStringAsync();
            Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {text}");
            return JsonDocument.Parse(text).RootElement;
        }

        // Exports the report as JSON with the parameters and reads the exported data sets.
        private async Task<JsonElement> ExportJson(string id, string parameters)
        {
            var started = await Post($"api/reporting/export/{id}/json", "{\"Parameters\":" + parameters + "}");
            return JsonDocument.Parse(await _host.Admin.GetStringAsync(started.EnumerateObject().Single(p => p.Name.Equals("resultUrl", StringComparison.OrdinalIgnoreCase)).Value.GetString())).RootElement;
        }

        private async Task<List<object[]>> Sql(string sql)
        {
            await using var db = new NpgsqlConnection(_host.Data);
            await db.OpenAsync();
            await using var reader = await new NpgsqlCommand(sql, db).ExecuteReaderAsync();
            var rows = new List<object[]>();
            while (await reader.ReadAsync()) rows.Add(new object[] { reader.GetValue(0), reader.GetValue(1) });
            return rows;
        }

        [Fact]
        public async Task Valid_values_come_from_their_data_set_and_select_all_with_the_date_default_exports_the_rows_sql_gives()
        {
            await using (var db = new NpgsqlConnection(_host.Data))
            {
                await db.OpenAsync();
                await new NpgsqlCommand("create table shipments(region text, day date, amount int); insert into shipments values " +
                    "('North', '2024-01-15', 7), ('North', '2024-02-10', 20), ('South', '2024-03-01', 5), ('West', '2024-02-20', 9)", db).ExecuteNonQueryAsync();
            }
            var id = await _host.StoreReport("Shipments.rdlx", Encoding.UTF8.GetBytes(Rdl()));
            var regions = await Sql("select region, count(*) from shipments group by region order by region");

            var values = (await Post($"api/reporting/reports/{id}/values", "{\"Values\":{},\"Request\":[\"Region\"]}")).GetProperty("Region");
            Assert.Equal(regions.Select(r => (string)r[0]), values.GetProperty("validValues").EnumerateArray().Select(v => v.GetProperty("value").GetString()));
            var fields = (await Post($"api/reporting/reports/{id}/values2", "{\"Values\":{},\"Request\":{\"Region\":{\"Fields\":[\"region\",\"shipments\"]}}}")).GetProperty("Region");
            Assert.Equal(regions.Select(r => $"{r[0]}:{r[1]}"), fields.GetProperty("validValues").EnumerateArray()
                .Select(v => $"{v.GetProperty("fields")[0].GetString()}:{v.GetProperty("fields")[1].GetInt64()}"));

            var exported = await ExportJson(id, "{\"Region\":[{\"selectAll\":\"$selectAll\"}]}");
            var expected = await Sql("select region, amount from shipments where day >= date '2024-02-01' order by amount");
            Assert.Equal(expected.Select(r => $"{r[0]}:{r[1]}"), exported.GetProperty("Shipped").EnumerateArray()
                .Select(r => $"{r.GetProperty("region").GetString()}:{r.GetProperty("amount").GetInt32()}"));
        }

        // A report whose Colony parameter takes its valid values from a data set filtered by the
        // Region parameter, exported with Region set and Colony select-all.
        private string CascadingRdl() => $@"<?xml version=""1.0"" encoding=""utf-8""?>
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
        public Task Select_all_of_a_parameter_whose_valid_values_are_filtered_by_another_exports_the_rows_sql_gives()
            => WestColoniesExportAsync("hives", CascadingRdl(), "Hives");

        // Stores a cascading report over a table of colonies, exports it with Region West and Colony
        // select-all, and compares the rows of its data set with SQL.
        private async Task WestColoniesExportAsync(string table, string rdl, string dataSet)
        {
            await using (var db = new NpgsqlConnection(_host.Data))
            {
                await db.OpenAsync();
                await new NpgsqlCommand($"create table {table}(region text, colony text, bees int); insert into {table} values " +
                    "('North', 'Ash', 40), ('North', 'Birch', 15), ('West', 'Cedar', 30), ('West', 'Dune', 10), ('West', 'Cedar', 25)", db).ExecuteNonQueryAsync();
            }
            var id = await _host.StoreReport(dataSet + ".rdlx", Encoding.UTF8.GetBytes(rdl));

            var exported = await ExportJson(id, "{\"Region\":[\"West\"],\"Colony\":[{\"selectAll\":\"$selectAll\"}]}");
            var expected = await Sql($"select colony, bees from {table} where region = 'West' order by bees");
            Assert.Equal(expected.Select(r => $"{r[0]}:{r[1]}"), exported.GetProperty(dataSet).EnumerateArray()
                .Select(r => $"{r.GetProperty("colony").GetString()}:{r.GetProperty("bees").GetInt32()}"));
        }
    }
}
