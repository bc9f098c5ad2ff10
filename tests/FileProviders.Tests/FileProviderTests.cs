using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using GrapeCity.Enterprise.Data.DataSource.Csv;
using GrapeCity.Enterprise.Data.DataSource.Excel;
using GrapeCity.Enterprise.Data.DataSource.Excel.Internal;
using GrapeCity.Enterprise.Data.DataSource.Json;
using GrapeCity.Enterprise.Data.DataSource.Xml;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// CSV, JSON, XML and Excel sources read from a file and over HTTP, then queried in memory; the
    /// licensed Excel connection refused by its licence check.
    /// </summary>
    public class FileProviderTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fileproviders_" + Guid.NewGuid().ToString("N"));
        private readonly LoopbackServer _server = new LoopbackServer();

        public FileProviderTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_folder, true);
        }

        private string WriteFile(string name, string content)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        internal static (Type[] Types, List<object[]> Rows) Query(DbConnection connection, string sql)
        {
            using (connection)
            {
                connection.Open();
                using var command = connection.CreateCommand();
                command.CommandText = sql;
                using var reader = command.ExecuteReader();
                var types = Enumerable.Range(0, reader.FieldCount).Select(reader.GetFieldType).ToArray();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    rows.Add(row);
                }
                return (types, rows);
            }
        }

        private const string Csv = "name,qty,price,sold\nbolt,10,0.5,2024-01-02\nnut,4,0.25,2024-03-04\nglue,7,3,2024-05-06\n";

        [Fact]
        public void CsvFileAndHttpSourceGiveTypedRows()
        {
            _server.Add("/items.csv", "text/csv", Csv);
            foreach (var uri in new[] { WriteFile("items.csv", Csv), _server.BaseUrl + "items.csv" })
            {
                var (types, rows) = Query(new GcCsvConnection("URI=" + uri),
                    "SELECT name, qty, sold FROM DefaultTable WHERE qty > 5 ORDER BY qty");

                Assert.Equal(new[] { typeof(string), typeof(double), typeof(DateTime) }, types);
                Assert.Equal(new object[] { "glue", 7d, new DateTime(2024, 5, 6) }, rows[0]);
                Assert.Equal(new object[] { "bolt", 10d, new DateTime(2024, 1, 2) }, rows[1]);
                Assert.Equal(2, rows.Count);
            }
        }

        private const string Json = "{\"items\":[{\"name\":\"bolt\",\"qty\":10,\"price\":0.5},{\"name\":\"nut\",\"qty\":4,\"price\":0.25},"
            + "{\"name\":\"glue\",\"qty\":7,\"price\":3.5},{\"name\":\"oil\",\"qty\":1,\"price\":2.0},{\"name\":\"tape\",\"qty\":9,\"price\":1.5}]}";

        [Fact]
        public void JsonFileReadsRowsPastTheInferenceSample()
        {
            // SIP=2: the open reads two records to infer the types, the query loads the rest.
            var (types, rows) = Query(new GcJsonConnection($"URI={WriteFile("items.json", Json)};JSONPATH=$.items[*];SIP=2"),
                "SELECT name, qty FROM DefaultTable WHERE qty > 5 ORDER BY name");

            Assert.Equal(new[] { typeof(string), typeof(long) }, types);
            Assert.Equal(new[] { "bolt", "glue", "tape" }, rows.Select(r => (string)r[0]));
            Assert.Equal(new object[] { 10L, 7L, 9L }, rows.Select(r => r[1]));
        }

        [Fact]
        public void JsonHttpSourceGivesOneTablePerPath()
        {
            _server.Add("/items.json", "application/json", Json);

            var (types, rows) = Query(new GcJsonConnection($"URI={_server.BaseUrl}items.json;JSONPATH=stock:$.items[*]"),
                "SELECT SUM(qty) AS total FROM stock WHERE price >= 1.5");

            Assert.Equal(new object[] { 17L }, rows.Single().Select(v => (object)Convert.ToInt64(v)));
            Assert.Single(types);
        }

        [Fact]
        public void JsonHttpCommandRunsOnTheConnectionAssignedToIt()
        {
            // ADO.NET callers often set the command's connection before running it.
            _server.Add("/items.json", "application/json", Json);
            using var connection = new GcJsonConnection($"URI={_server.BaseUrl}items.json;JSONPATH=$.items[*]");
            connection.Open();
            using var command = connection.CreateCommand();
            command.Connection = connection;
            command.CommandText = "SELECT COUNT(*) FROM DefaultTable";

            Assert.Equal(5L, Convert.ToInt64(command.ExecuteScalar()));
            // A query that matches no row gives no value.
            command.CommandText = "SELECT name FROM DefaultTable WHERE qty > 100";
            Assert.Null(command.ExecuteScalar());
        }

        private const string Xml = "<stock><item sku=\"b1\"><name>bolt</name><qty>10</qty></item>"
            + "<item sku=\"n1\"><name>nut</name><qty>4</qty></item><item sku=\"g1\"><name>glue</name><qty>7</qty></item></stock>";

        [Fact]
        public void XmlFileAndHttpSourceGiveTypedRows()
        {
            _server.Add("/stock.xml", "application/xml", Xml);
            foreach (var uri in new[] { WriteFile("stock.xml", Xml), _server.BaseUrl + "stock.xml" })
            {
                var (types, rows) = Query(new GcXmlConnection($"URI={uri};XPATH=/stock/item"),
                    "SELECT sku, name, qty FROM DefaultTable WHERE qty > 5 ORDER BY qty DESC");

                Assert.Equal(typeof(double), types[2]);
                Assert.Equal(new object[] { "b1", "bolt", 10d }, rows[0]);
                Assert.Equal(new object[] { "g1", "glue", 7d }, rows[1]);
                Assert.Equal(2, rows.Count);
            }
        }

        private string WriteWorkbook()
        {
            var path = Path.Combine(_folder, "stock.xlsx");
            using var workbook = new XLWorkbook();
            var sheet = workbook.AddWorksheet("Stock");
            sheet.Cell(1, 1).Value = "Name";
            sheet.Cell(1, 2).Value = "Qty";
            sheet.Cell(1, 3).Value = "Received";
            var names = new[] { "bolt", "nut", "glue", "oil", "tape" };
            for (var i = 0; i < names.Length; i++)
            {
                sheet.Cell(i + 2, 1).Value = names[i];
                sheet.Cell(i + 2, 2).Value = (i + 1) * 3;
                sheet.Cell(i + 2, 3).Value = new DateTime(2024, i + 1, 1);
            }
            workbook.SaveAs(path);
            return path;
        }

        [Fact]
        public void ExcelSheetRowsAreReadPastTheInferenceSample()
        {
            // The workbook connection behind the licence check: five data rows, of which the open
            // reads three (the default inference sample) and the query the other two.
            var (types, rows) = Query(new ExcelConnectionImpl($"URI={WriteWorkbook()}"), "SELECT Name, Qty, Received FROM Stock WHERE Qty > 4 ORDER BY Qty");

            Assert.Equal(new[] { typeof(string), typeof(double), typeof(DateTime) }, types);
            Assert.Equal(new[] { "nut", "glue", "oil", "tape" }, rows.Select(r => (string)r[0]));
            Assert.Equal(new object[] { 6d, 9d, 12d, 15d }, rows.Select(r => r[1]));
            Assert.Equal(new DateTime(2024, 5, 1), rows[3][2]);
        }

        [Fact]
        public void ExcelConnectionRequiresAValidSpreadLicence()
        {
            var error = Assert.Throws<GcException>(() => new GcExcelConnection($"URI={WriteWorkbook()}"));
            Assert.Equal(GcErrorCode.LicenseCheckFailed, error.ErrorCode);
        }

        [Fact]
        public void MalformedFilesGiveTheProviderErrors()
        {
            var emptyCsv = Assert.Throws<GcException>(() => Query(new GcCsvConnection($"URI={WriteFile("empty.csv", "")}"), "SELECT * FROM DefaultTable"));
            Assert.Equal(GcErrorCode.EmptyCsvFileLoaded, emptyCsv.ErrorCode);

            var badJson = Assert.Throws<GcException>(() => Query(new GcJsonConnection($"URI={WriteFile("bad.json", "{\"items\":[{\"name\":")};JSONPATH=$.items[*]"), "SELECT * FROM DefaultTable"));
            Assert.Equal(GcErrorCode.InvalidJsonText, badJson.ErrorCode);

        }
    }
}
