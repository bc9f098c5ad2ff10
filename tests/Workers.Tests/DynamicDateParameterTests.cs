using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Npgsql;
using Xunit;

namespace Workers.Tests
{
    public partial class ReportParameterTests
    {
        private string LedgerRdl() => $@"<?xml version=""1.0"" encoding=""utf-8""?>
<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2005/01/reportdefinition"">
  <DataSources><DataSource Name=""Books""><ConnectionProperties><DataProvider>Npgsql</DataProvider><ConnectString>{_host.Data}</ConnectString></ConnectionProperties></DataSource></DataSources>
  <DataSets>
    <DataSet Name=""Ledger""><Query><DataSourceName>Books</DataSourceName>
      <CommandText>select label, day from ledger where day &gt;= @since order by day, label</CommandText>
      <QueryParameters><QueryParameter Name=""since""><Value>=Parameters!Since.Value</Value></QueryParameter></QueryParameters></Query></DataSet>
  </DataSets>
  <ReportParameters>
    <ReportParameter Name=""Since""><DataType>DateTime</DataType><DefaultValue><Values><Value>2000-01-01</Value></Values></DefaultValue></ReportParameter>
  </ReportParameters>
</Report>";

        // "@-24m" and "@-8q" are the month and quarter two years back, several year boundaries away.
        [Fact]
        public async Task A_dynamic_date_that_shifts_across_several_years_exports_the_rows_from_that_month_and_quarter()
        {
            var today = DateTime.Now;
            var month = new DateTime(today.Year - 2, today.Month, 1);
            var quarter = new DateTime(today.Year - 2, (today.Month - 1) / 3 * 3 + 1, 1);
            await using (var db = new NpgsqlConnection(_host.Data))
            {
                await db.OpenAsync();
                var insert = new NpgsqlCommand("create table ledger(label text, day date); insert into ledger values " +
                    "('month', @m), ('before month', @m - 1), ('quarter', @q), ('before quarter', @q - 1)", db);
                insert.Parameters.AddWithValue("m", DateOnly.FromDateTime(month));
                insert.Parameters.AddWithValue("q", DateOnly.FromDateTime(quarter));
                await insert.ExecuteNonQueryAsync();
            }
            var id = await _host.StoreReport("Ledger.rdlx", Encoding.UTF8.GetBytes(LedgerRdl()));

            foreach (var (expression, since) in new[] { ("@-24m", "month"), ("@-8q", "quarter") })
            {
                var exported = await ExportJson(id, "{\"Since\":[\"" + expression + "\"]}");
                var expected = await Sql($"select label, day from ledger where day >= (select day from ledger where label = '{since}') order by day, label");
                Assert.Equal(expected.Select(r => (string)r[0]), exported.GetProperty("Ledger").EnumerateArray().Select(r => r.GetProperty("label").GetString()));
            }
        }
    }
}
