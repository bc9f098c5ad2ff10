using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Extension;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Annotations;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Storage.Tests
{
    [TableName("comments"), Versioning]
    public class Comment
    {
        [ForeignKey(typeof(Note))]
        public string NoteId { get; set; }

        public string Text { get; set; }
    }

    [TableName("tags")]
    public class Tag
    {
        public string Name { get; set; }
    }

    public class StorageEngineEdgeCaseTests
    {
        [Fact]
        public void Start_after_a_failed_migration_step_reuses_the_new_tables()
        {
            var database = "storage_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var connectionString = $"Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database={database}";
            void Start(int version, Type[] models, Action<System.Data.Common.DbConnection, StorageEngineDatabaseType> step)
            {
                using var services = new ServiceCollection()
                    .AddStorageServices(
                        dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, connectionString),
                        dataPlugin: (_, c) => c.AddPlugin(new StorageDataPluginConfigItem
                        {
                            PluginName = "test",
                            Version = version,
                            DataModels = models,
                            DataModelMigrators = { new PluginModelsMigrator { FromVersion = 1, ToVersion = 2, Action = step } },
                        }),
                        userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                        executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute))
                    .BuildServiceProvider();
                services.GetRequiredService<IStorageSessionFactory>();
            }

            try
            {
                Start(1, new[] { typeof(Note) }, null);
                // Version 2 adds the tags table; its migration step fails once, then succeeds.
                Assert.ThrowsAny<Exception>(() => Start(2, new[] { typeof(Note), typeof(Tag) }, (_, _) => throw new InvalidOperationException("step failed")));
                Start(2, new[] { typeof(Note), typeof(Tag) }, (_, _) => { });
            }
            finally
            {
                NpgsqlConnection.ClearAllPools();
                using var conn = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres");
                conn.Open();
                using var cmd = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{database}\" WITH (FORCE)", conn);
                cmd.ExecuteNonQuery();
            }
        }

        [Theory]
        [InlineData("postgres")]
        [InlineData("mariadb")]
        public void Versioned_model_with_a_foreign_key_keeps_its_revisions(string kind)
        {
            using var store = new TestStore(kind, false, null, typeof(Comment));
            using var session = store.Open("alice", Roles.Administrator);

            var note = session.Add(new Note { Title = "n" });
            session.ApplyChanges();
            var comment = session.Add(new Comment { NoteId = note.Id, Text = "first" });
            session.ApplyChanges();
            var fetched = session.Fetch<Comment>(comment.Id);
            fetched.Value.Text = "second";
            session.Update(fetched);
            session.ApplyChanges();

            Assert.Equal(new[] { 1, 2 }, session.GetRevisions<Comment>(comment.Id).Select(r => r.Version).OrderBy(v => v));
            Assert.Equal(note.Id, session.Fetch<Comment>(comment.Id, 1).Value.NoteId);
        }

        [Fact]
        public void Cached_attachment_is_refused_through_another_collection()
        {
            using var store = new TestStore("postgres", attachmentCache: true);
            using var session = store.Open("alice", Roles.Administrator);

            var attachmentId = session.UploadAttachment<Note>(stream => stream.Write(new byte[] { 7 }));
            session.Add(new Note { Title = "with attachment" }, attachmentId);
            session.ApplyChanges();

            // The first read puts the single-chunk content into the cache.
            using (var content = session.GetAttachmentContentById<Note>(attachmentId))
            {
                Assert.Equal(7, content.ReadByte());
            }

            Assert.Throws<AttachmentNotBelongToCollectionException<Secret>>(() => session.GetAttachmentContentById<Secret>(attachmentId));
        }
    }
}
