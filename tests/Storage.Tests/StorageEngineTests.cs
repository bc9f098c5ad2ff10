using GrapeCity.Enterprise.Storage;
using Grapecity.Enterprise.Server.Account.Model;
using Grapecity.Enterprise.Server.Account.Services;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MySqlConnector;
using Npgsql;
using Xunit;

namespace Storage.Tests
{
    [TableName("notes"), Versioning]
    public class Note
    {
        public string Title { get; set; }
        public int Stars { get; set; }
    }

    [TableName("secrets"), CollectionAccessControl]
    public class Secret
    {
        public string Text { get; set; }
    }

    [TableName("memos"), CollectionAccessControl, RowAccessControl]
    public class Memo
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// A logger factory that keeps every message at Information and above.
    /// </summary>
    internal sealed class ListLogger : ILoggerFactory, ILogger
    {
        public List<string> Lines { get; } = new();
        public ILogger CreateLogger(string categoryName) => this;
        public void AddProvider(ILoggerProvider provider) { }
        public void Dispose() { }
        public IDisposable BeginScope<TState>(TState state) => null;
        public bool IsEnabled(LogLevel logLevel) => logLevel >= LogLevel.Information;
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (IsEnabled(logLevel)) lock (Lines) Lines.Add(formatter(state, exception));
        }
    }

    /// <summary>
    /// A store on a fresh database of its own, dropped again on dispose.
    /// </summary>
    internal sealed class TestStore : IDisposable
    {
        private readonly string _kind;
        private readonly string _database = "storage_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly ServiceProvider _services;

        public IStorageSessionFactory Factory { get; }

        public TestStore(string kind, bool attachmentCache = false, ILoggerFactory loggerFactory = null, params Type[] extraModels)
        {
            _kind = kind;
            var (type, connectionString) = kind == "postgres"
                ? (StorageEngineDatabaseType.Postgres, $"Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database={_database}")
                : (StorageEngineDatabaseType.MySql, $"Server=127.0.0.1;Port=3306;User ID=root;Password=root;Database={_database}");
            _services = new ServiceCollection()
                .AddStorageServices(
                    dataStore: (_, c) =>
                    {
                        c.UseDataStore(type, connectionString).SetMaxAttachmentChunkSize(2);
                        if (attachmentCache)
                            c.UseAttachmentCache(10485760, TimeSpan.FromMinutes(5));
                    },
                    dataPlugin: (_, c) => c.AddPlugin(new StorageDataPluginConfigItem
                    {
                        PluginName = "test",
                        Version = 1,
                        DataModels = new[] { typeof(Note), typeof(Secret), typeof(RoleDocumentColumn) }.Concat(extraModels).ToArray(),
                    }),
                    userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                    logger: loggerFactory == null ? null : (_, c) => c.UseLoggerFactory(loggerFactory),
                    executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute),
                    deletionPolicy: (_, c) => c.EnableSoftDeletion<Note>())
                .BuildServiceProvider();
            Factory = _services.GetRequiredService<IStorageSessionFactory>();
        }

        public IStorageSession Open(string user, params string[] roles)
            => Factory.OpenSession(new UserBuilder().SetKey(user).SetRoles(roles).Build());

        public void Dispose()
        {
            _services.Dispose();
            if (_kind == "postgres")
            {
                NpgsqlConnection.ClearAllPools();
                using var conn = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres");
                conn.Open();
                using var cmd = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{_database}\" WITH (FORCE)", conn);
                cmd.ExecuteNonQuery();
            }
            else
            {
                MySqlConnection.ClearAllPools();
                using var conn = new MySqlConnection("Server=127.0.0.1;Port=3306;User ID=root;Password=root");
                conn.Open();
                using var cmd = new MySqlCommand($"DROP DATABASE IF EXISTS `{_database}`", conn);
                cmd.ExecuteNonQuery();
            }
        }
    }

    public class StorageEngineTests
    {
        [Theory]
        [InlineData("postgres")]
        [InlineData("mariadb")]
        public void Document_lifecycle_with_revisions_attachment_and_soft_delete(string kind)
        {
            using var store = new TestStore(kind);
            using var session = store.Open("alice", Roles.Administrator);

            // Written through a stream with 2-byte chunks, so the content is stored as a chain of two.
            var attachmentId = session.UploadAttachment<Note>(stream => stream.Write(new byte[] { 1, 2, 3 }));
            var added = session.Add(new Note { Title = "first", Stars = 1 }, attachmentId, "created");
            var appliedAfterCommit = false;
            session.RegisterForApplyChanges(() => appliedAfterCommit = true);
            session.ApplyChanges();
            Assert.True(appliedAfterCommit);

            var fetched = session.Fetch<Note>(added.Id);
            Assert.Equal("first", fetched.Value.Title);
            Assert.Equal(1, fetched.Version);
            Assert.Equal(attachmentId, fetched.AttachmentId);
            using (var content = session.GetAttachmentContent(fetched))
            using (var copy = new MemoryStream())
            {
                content.CopyTo(copy);
                Assert.Equal(new byte[] { 1, 2, 3 }, copy.ToArray());
            }

            fetched.Value.Title = "second";
            fetched.Value.Stars = 5;
            var updated = session.Update(fetched, attachmentId, "edited");
            session.ApplyChanges();
            Assert.Equal(2, updated.Version);
            Assert.Equal(new[] { 1, 2 }, session.GetRevisions<Note>(added.Id).Select(r => r.Version).OrderBy(v => v));
            Assert.Equal("first", session.Fetch<Note>(added.Id, 1).Value.Title);
            Assert.Single(session.Query<Note>().Where(e => e.Value.Stars > 3).ToList());

            session.Delete<Note>(added.Id);
            session.ApplyChanges();
            Assert.False(session.Exists<Note>(added.Id));
            Assert.Null(session.Fetch<Note>(added.Id));
            Assert.Single(session.QuerySoftDeleted<Note>().Where(e => e.Id == added.Id).ToList());

            session.RestoreSoftDeleted<Note>(added.Id);
            session.ApplyChanges();
            Assert.True(session.Exists<Note>(added.Id));
            Assert.Equal("second", session.Fetch<Note>(added.Id).Value.Title);
        }

        [Theory]
        [InlineData("postgres")]
        [InlineData("mariadb")]
        public void Collection_access_follows_the_roles_granted(string kind)
        {
            using var store = new TestStore(kind);
            using (var admin = store.Open("admin", Roles.Administrator))
            {
                admin.Add(new Secret { Text = "s" });
                admin.ChangeCollectionPermission<Secret>("Readers", Operations.Read);
                admin.ApplyChanges();
            }

            using (var reader = store.Open("bob", "Readers"))
            {
                Assert.Single(reader.Query<Secret>().ToList());
                Assert.Throws<NoCollectionPermissionException<Secret>>(() => reader.Add(new Secret { Text = "t" }));
            }

            using (var outsider = store.Open("eve", "Guests"))
            {
                Assert.False(outsider.HasCollectionPermissions<Secret>(Operations.Read));
                Assert.Throws<NoCollectionPermissionException<Secret>>(() => outsider.Query<Secret>());
            }
        }

        [Theory]
        [InlineData("postgres")]
        [InlineData("mariadb")]
        public async Task Restoring_a_live_record_needs_its_row_rights(string kind)
        {
            using var store = new TestStore(kind, false, null, typeof(Memo));
            string id;
            using (var admin = store.Open("admin", Roles.Administrator))
            {
                id = admin.Add(new Memo { Text = "private" }).Id;
                admin.ChangeCollectionPermission<Memo>("Writers", Operations.Read | Operations.Update);
                admin.ApplyChanges();
            }

            using var writer = store.Open("bob", "Writers");
            Assert.Throws<NoEntityPermissionException<Memo>>(() => writer.Get<Memo>(id));
            Assert.Throws<NoEntityPermissionException<Memo>>(() => writer.RestoreSoftDeleted<Memo>(id));
            await Assert.ThrowsAsync<NoEntityPermissionException<Memo>>(() => writer.RestoreSoftDeletedAsync<Memo>(id));
        }

        [Fact]
        public void Written_values_stay_out_of_the_log_when_debug_is_off()
        {
            var log = new ListLogger();
            using var store = new TestStore("postgres", false, log);
            using var session = store.Open("alice", Roles.Administrator);
            session.Add(new Note { Title = "kept-out-of-the-log" });
            session.ApplyChanges();

            Assert.Contains(log.Lines, l => l.Contains("INSERT INTO"));
            Assert.DoesNotContain(log.Lines, l => l.Contains("kept-out-of-the-log"));
        }

        [Theory]
        [InlineData("postgres")]
        [InlineData("mariadb")]
        public async Task Role_document_columns_keep_only_allowed_columns(string kind)
        {
            using var store = new TestStore(kind);
            using var session = store.Open("admin", Roles.Administrator);
            var service = new RoleDocumentColumnServices(null);

            Assert.True(await service.UpdateRoleDocumentColumnsAsync(session, "Readers", new List<string> { "type", "created", "secret" }));
            Assert.True(await service.UpdateRoleDocumentColumnsAsync(session, "Readers", new List<string> { "created", "updated" }));

            Assert.Equal(new[] { "created", "updated" }, (await service.GetRoleDocumentColumnByRoleAsync(session, "Readers")).OrderBy(c => c));
        }
    }
}
