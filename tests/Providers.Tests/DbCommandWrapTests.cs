using System;
using System.IO;
using GrapeCity.Enterprise.Data.DataSource.Common.Parameter;
using GrapeCity.Enterprise.Data.DataSource.SQLite;
using Xunit;

namespace Providers.Tests
{
    /// <summary>
    /// A provider command reused with a new CommandText runs the new query.
    /// </summary>
    public class DbCommandWrapTests
    {
        [Fact]
        public void ReusedCommandRunsItsNewText()
        {
            var file = Path.Combine(Path.GetTempPath(), "prov_" + Guid.NewGuid().ToString("N").Substring(0, 12) + ".db");
            try
            {
                using var conn = new GcSqliteConnection($"Data Source={file}");
                conn.Open();
                using (var setup = conn.CreateCommand())
                {
                    setup.CommandText = "create table items(id integer primary key, name text not null); insert into items values (1,'one'),(2,'two')";
                    setup.ExecuteNonQuery();
                }

                using var cmd = conn.CreateCommand();
                cmd.Parameters.Add(new GCDbParameter("@id", 2));
                cmd.CommandText = "select name from items where id = @id";
                Assert.Equal("two", cmd.ExecuteScalar());

                cmd.CommandText = "select upper(name) from items where id = @id";
                Assert.Equal("TWO", cmd.ExecuteScalar());
            }
            finally
            {
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                File.Delete(file);
            }
        }
    }
}
