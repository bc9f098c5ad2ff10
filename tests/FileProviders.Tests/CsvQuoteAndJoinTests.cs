using System;
using System.IO;
using System.Linq;
using GrapeCity.Enterprise.Data.DataSource.Csv;
using Xunit;

namespace FileProviders.Tests
{
    /// <summary>
    /// A CSV source with a two-character quote mark, and a join of aliased tables
    /// planned by the primitive SQL optimizer.
    /// </summary>
    public class CsvQuoteAndJoinTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "quotedcsv_" + Guid.NewGuid().ToString("N") + ".csv");

        public void Dispose()
        {
            File.Delete(_path);
        }

        [Fact]
        public void DoubledTwoCharacterQuoteStaysInsideTheCell()
        {
            File.WriteAllText(_path, "name,note\nbolt,##a####b##\nnut,plain\n");

            var (_, rows) = FileProviderTests.Query(new GcCsvConnection($"URI={_path};QuoteMark=##"), "SELECT name, note FROM DefaultTable");

            Assert.Equal(new[] { "bolt", "nut" }, rows.Select(r => r[0]));
            Assert.Equal(new[] { "a##b", "plain" }, rows.Select(r => r[1]));
        }

        [Fact]
        public void JoinOfAliasedTablesReturnsMatchedRows()
        {
            File.WriteAllText(_path, "name,qty\nbolt,10\nnut,4\n");

            var (_, rows) = FileProviderTests.Query(new GcCsvConnection($"URI={_path}"),
                "SELECT a.name, b.qty FROM DefaultTable a JOIN DefaultTable b ON a.name = b.name ORDER BY a.name");

            Assert.Equal(new[] { "bolt", "nut" }, rows.Select(r => r[0]));
            Assert.Equal(new object[] { 10d, 4d }, rows.Select(r => r[1]));
        }
    }
}
