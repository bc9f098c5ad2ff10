using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.Enterprise.Data.Abstraction;
using GrapeCity.Enterprise.Storage.Facade;
using Grapecity.Enterprise.Server.Dataset;
using Grapecity.Enterprise.Server.Dataset.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Document = Grapecity.Enterprise.Server.Storage.Document;

namespace DatasetPlugins.Tests
{
    public partial class BehindTheLicenceTests
    {
        [Fact]
        public async Task A_web_JSON_data_source_whose_stored_content_cannot_be_read_leaves_the_others_to_the_start_migration()
        {
            // Two web JSON data sources; the stored content of one is no data source document.
            var services = _host.InProcess.Services;
            var sessions = services.GetRequiredService<IStorageSessionFactory>();
            string migrated;
            using (var session = sessions.OpenSession(Users.LocalAdmin))
            {
                var sources = services.GetRequiredService<IOperativeDataSourceService>();
                var unreadable = (await sources.AddDataSourceAsync(session, "Unreadable json",
                    new DataSourceDocument { Provider = "Json", ConnectionString = "SourceType=web;URI=http://127.0.0.1/shop/orders.json" }, false)).Id;
                migrated = (await sources.AddDataSourceAsync(session, "Orders json",
                    new DataSourceDocument { Provider = "Json", ConnectionString = "SourceType=web;URI=http://127.0.0.1/shop/orders.json" }, false)).Id;
                await session.ApplyChangesAsync();
                session.Update<Document>(unreadable, null, session.UploadAttachment<Document>(new MemoryStream(Encoding.UTF8.GetBytes("orders"))));
                session.ApplyChanges();
            }

            // The start's migration of web JSON data sources, as the plug-in runs it on a store that has not had it.
            typeof(DatasetPlugin).GetMethod("WebJsonDataSourceMigration", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new DatasetPlugin(), new object[] { sessions });

            using (var session = sessions.OpenSession(Users.LocalAdmin))
            {
                Assert.Equal("5.1.1", session.Get<Document>(migrated).Value.SchemaVersion);
            }
        }
    }
}
