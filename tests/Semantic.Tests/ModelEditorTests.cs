using System.Security.Claims;
using GrapeCity.DataModel.SemanticModeling.RelationalModel.Definition;
using GrapeCity.Enterprise.Server.Semantic.Extensibility.Documents;
using GrapeCity.Enterprise.Server.Semantic.Migration;
using GrapeCity.Enterprise.Server.Semantic.RestApi.DataContracts;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using Grapecity.Enterprise.Server.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Semantic.Tests;

/// <summary>
/// The semantic server library's model editor (085) over models stored as documents in the
/// storage engine (048) on a PostgreSQL database made for the test.
/// </summary>
public class ModelEditorTests : IClassFixture<ShopDatabase>
{
    private const string Server = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Pooling=false";
    private readonly ShopDatabase _db;

    public ModelEditorTests(ShopDatabase db)
    {
        _db = db;
    }

    [Fact]
    public void ModelIsCreatedEditedSavedLoadedAndValidatedThroughTheEditor()
    {
        var database = "semantic_editor_" + Guid.NewGuid().ToString("N");
        Execute($"CREATE DATABASE {database}");
        try
        {
            // Created as the dataset plug-in stores a model: a document with the model as attachment.
            string modelId;
            using (var services = Services(database))
            using (var session = services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin))
            {
                var attachmentId = session.UploadAttachment<Document>(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(_db.Shop.ModelXml())));
                modelId = session.Add(new Document { Title = "Shop", DocumentType = "SemanticModel" }, attachmentId).Id;
                session.ApplyChanges();
            }

            Guid customersId;
            using (var services = Services(database))
            using (var scope = services.CreateScope())
            {
                var editor = scope.ServiceProvider.GetRequiredService<IModelEditorApi>();
                var customers = editor.GetEntities(modelId).Single(e => e.Binding.EndsWith("Customers", StringComparison.OrdinalIgnoreCase));
                customersId = customers.Id;

                var clients = editor.AddEntity(modelId, new NewEntityContract { Name = "Clients", BindingType = TableType.Table, Binding = customers.Binding });
                Assert.Contains(editor.GetAttributes(modelId, Guid.Parse(clients.Id)), a => a.Name == "City");

                var created = editor.AddAttribute(modelId, customersId, new NewAttributeContract
                {
                    Name = "Label",
                    Expression = "Name || '-' || City",
                    AttributeType = AttributeType.Expression
                });
                Assert.Equal("Label", editor.GetAttribute(modelId, customersId, Guid.Parse(created.Id)).Name);
                editor.SaveDraft(modelId);
            }

            // A new process reads the saved draft back from storage.
            using (var services = Services(database))
            using (var scope = services.CreateScope())
            {
                var editor = scope.ServiceProvider.GetRequiredService<IModelEditorApi>();
                Assert.Contains(editor.GetAttributes(modelId, customersId), a => a.Name == "Label");
                var validation = editor.ValidateDraft(modelId);
                Assert.True(validation.Status == ValidationStatus.Success, string.Join("; ", validation.Messages.Select(m => m.Text)));
            }
        }
        finally
        {
            NpgsqlConnection.ClearAllPools();
            Execute($"DROP DATABASE IF EXISTS {database} WITH (FORCE)");
        }
    }

    [Fact]
    public void OnlyOneDraftIsStoredForAModelAndUser()
    {
        var database = "semantic_drafts_" + Guid.NewGuid().ToString("N");
        Execute($"CREATE DATABASE {database}");
        try
        {
            using var services = Services(database);
            using var session = services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin);
            session.Add(new ModelDraft { ModelId = "m1", User = "admin", Title = "Shop" });
            session.Add(new ModelDraft { ModelId = "m1", User = "bob", Title = "Shop" });
            Assert.Throws<DatabaseAccessException>(() => session.Add(new ModelDraft { ModelId = "m1", User = "admin", Title = "Shop" }));
        }
        finally
        {
            NpgsqlConnection.ClearAllPools();
            Execute($"DROP DATABASE IF EXISTS {database} WITH (FORCE)");
        }
    }

    [Fact]
    public void OnlyOneSaveOfAModelForAUserRunsAtATime()
    {
        var database = "semantic_saves_" + Guid.NewGuid().ToString("N");
        Execute($"CREATE DATABASE {database}");
        try
        {
            using var services = Services(database);
            var storage = services.GetRequiredService<GrapeCity.Enterprise.Server.Semantic.RestApi.Servicing.IModelDraftStorage>();
            using var session = services.GetRequiredService<IStorageSessionFactory>().OpenSession(Users.LocalAdmin);
            // Each round eight savers of the same model for the same user start together.
            var saving = 0;
            var overlapped = false;
            for (var i = 0; i < 25 && !overlapped; i++)
            {
                using var barrier = new Barrier(8);
                var savers = Enumerable.Range(0, 8).Select(_ => new Thread(() =>
                {
                    barrier.SignalAndWait();
                    storage.BeginSave("m1", session);
                    if (Interlocked.Increment(ref saving) > 1)
                        overlapped = true;
                    Thread.Sleep(1);
                    Interlocked.Decrement(ref saving);
                    storage.EndSave("m1", session);
                })).ToList();
                savers.ForEach(t => t.Start());
                savers.ForEach(t => t.Join());
            }

            Assert.False(overlapped);
        }
        finally
        {
            NpgsqlConnection.ClearAllPools();
            Execute($"DROP DATABASE IF EXISTS {database} WITH (FORCE)");
        }
    }

    private static ServiceProvider Services(string database)
    {
        var services = new ServiceCollection()
            .AddSingleton<IConfiguration>(new ConfigurationBuilder().Build())
            .AddStorageServices(
                dataStore: (_, c) => c.UseDataStore(StorageEngineDatabaseType.Postgres, $"{Server};Database={database}"),
                dataPlugin: (_, c) => c.AddPlugin(new StorageDataPluginConfigItem
                {
                    PluginName = "semantic",
                    Version = 1,
                    DataModels = new[] { typeof(Document), typeof(ModelDraft) },
                }),
                userProvider: (_, c) => c.SetUserProvider(_ => Users.LocalAdmin),
                executeSession: (_, c) => c.UseAlternativeReadPermission(Operations.Execute))
            .AddModelDraftStorage(5, 60)
            .AddModelEditor(_ => new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "admin") }, "test")));
        return services.BuildServiceProvider();
    }

    private static void Execute(string sql)
    {
        using var connection = new NpgsqlConnection(Server + ";Database=postgres");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }
}
