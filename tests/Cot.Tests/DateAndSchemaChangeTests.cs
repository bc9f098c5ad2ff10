using System.Reflection;
using Belrovan.CotManager.Facade;
using GrapeCity.Enterprise.CotManager;
using GrapeCity.Enterprise.CotManager.Abstractions;
using GrapeCity.Enterprise.CotManager.Internal.Writers;
using Grapecity.Enterprise.CotWorker.Services;
using Grapecity.Enterprise.MonetDb.Cluster.Client;

namespace Cot.Tests;

public class DateAndSchemaChangeTests
{
    [Fact]
    public void A_date_column_fed_from_text_keeps_only_the_date()
    {
        var date = CotDataTypeConversion.MakeValueConverter(typeof(string), "date");
        Assert.Equal(new DateTime(2021, 3, 4), date.Converter("2021-03-04 17:30"));
        Assert.Equal(new DateTime(2021, 3, 4), CotDataTypeConversion.MakeValueConverter(typeof(char[]), "date").Converter("2021-03-04 17:30".ToCharArray()));
    }

    [Fact]
    public void A_date_with_an_offset_is_written_as_its_own_day()
    {
        // Ten hours off the server's zone, half an hour from midnight: the server's local day differs.
        var local = TimeZoneInfo.Local.GetUtcOffset(new DateTime(2021, 3, 4));
        var value = local >= TimeSpan.Zero
            ? new DateTimeOffset(2021, 3, 4, 23, 30, 0, local - TimeSpan.FromHours(10))
            : new DateTimeOffset(2021, 3, 4, 0, 30, 0, local + TimeSpan.FromHours(10));
        using var bytes = new MemoryStream();
        using (var writer = new BinaryWriter(bytes, System.Text.Encoding.UTF8, leaveOpen: true))
        {
            new DateWriter().Write(writer, value);
        }
        var written = bytes.ToArray();
        Assert.Equal(new DateTime(2021, 3, 4), new DateTime(BitConverter.ToInt16(written, 2), written[1], written[0]));
    }

    [Fact]
    public void A_null_row_id_takes_the_width_of_a_row_id()
    {
        using var bytes = new MemoryStream();
        using (var writer = new BinaryWriter(bytes, System.Text.Encoding.UTF8, leaveOpen: true))
        {
            var rowIds = new RowIdWriter();
            rowIds.Write(writer, DBNull.Value);
            rowIds.Write(writer, 7L);
        }
        var written = bytes.ToArray();
        Assert.Equal(16, written.Length);
        Assert.Equal(long.MinValue, BitConverter.ToInt64(written, 0));
        Assert.Equal(7L, BitConverter.ToInt64(written, 8));
    }

    /// <summary>A cluster whose every schema change meets a concurrency conflict.</summary>
    public class ConflictingCluster : DispatchProxy
    {
        public int Attempts;

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            Attempts++;
            return Task.FromException(new Exception("40000 transaction aborted because of concurrency conflicts"));
        }
    }

    [Fact]
    public async Task A_schema_change_that_conflicts_on_every_attempt_fails()
    {
        var cluster = DispatchProxy.Create<IMonetDbClusterClient, ConflictingCluster>();
        var redirector = new DefaultCUDSqlRedirector(null, cluster);

        await Assert.ThrowsAnyAsync<Exception>(() => redirector.Redirect(new AnalysisDbInfo(AnalysisDatabaseType.MonetDB, "Host=node1", "node1"), "CREATE SCHEMA s1", 3));
        Assert.Equal(3, ((ConflictingCluster)(object)cluster).Attempts);
    }
}
