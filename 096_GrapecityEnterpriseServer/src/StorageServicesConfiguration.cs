/*
 * Registers the storage services with dependency injection and supplies every configuration
 * callback they take: the data store and attachment cache, an in-process or Redis envelope cache,
 * the current-user provider, envelope triggers, logging, session-factory events and the deletion
 * policy. AddStorage is the entry point. Each callback receives a service provider and reads its
 * settings from IConfiguration. The triggers stamp creator, modifier, deleter and organization
 * fields and grant permissions on inserted documents. On session-factory initialization, a marker
 * file can start a one-time run of an external data migration tool.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Claims;
using Grapecity.Enterprise.Server;
using Grapecity.Enterprise.Server.Storage;
using GrapeCity.Enterprise.Storage;
using GrapeCity.Enterprise.Storage.Configuration;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Facade.Exceptions;
using GrapeCity.Enterprise.Storage.Servicing;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using NewLife;
using System.IO;
using System.Text.RegularExpressions;
using Serilog;

namespace Grapecity.Enterprise.Server
{
    internal static partial class StorageServicesConfiguration
    {
        /// <summary>
        /// Captures everything after the key on the marker file. Because `.` stops at a line break,
        /// only the rest of that line is taken. It is static and compiled so that every run of the
        /// Initialized handler shares it.
        /// </summary>
        private static readonly Regex _serverStorageConnectionStringRegex =
            new Regex("Server_Storage_ConnectionString:(.+)", RegexOptions.Compiled);

        /// <summary>
        /// The callbacks are passed by position, so their order must match the parameters of
        /// AddStorageServices. The empty lambda fills a slot with no configuration.
        /// </summary>
        internal static void AddStorage(IServiceCollection serviceCollection, IConfiguration Configuration)
        {
            // Set before the storage services are registered, so the switch is already in place
            // when Npgsql first reads it. Without it, Npgsql applies its newer timestamp mapping
            // to DateTime values.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
            
            GrapeCity
                .Enterprise
                .Storage
                .ServiceConfiguration
                .AddStorageServices(serviceCollection,
                                    DataStoreAction,
                                    DataPluginAction,
                                    UserProviderAction,
                                    (_, config) => { },
                                    TriggerAction,
                                    LoggerAction,
                                    (serviceProvider,config) =>
                                    {
                                        config.UseAlternativeReadPermission(Operations.Execute);
                                    },
                                    EventsAction(Configuration),
                                    (serviceProvider, conf) => DeletionPolicyAction(serviceProvider, conf));
        }

        private static void DataStoreAction(IServiceProvider serviceProvider,
                                            IStorageDataStoreConfigurator config)
        {
            var configuration = serviceProvider.GetRequiredService<IConfiguration>();
            // Parsing ignores case, so the setting matches enum names in any letter case. A
            // missing or unknown value fails the parse and stops setup with an exception.
            if (!Enum.TryParse(configuration[ConfigurationKeys.Storage_StorageType],
                               true,
                               out StorageEngineDatabaseType databaseType))
            {
                throw new StorageInternalException(
                    $"Configuration[{ConfigurationKeys.Storage_StorageType}] is invalid.");
            }

            var connectionString = configuration[ConfigurationKeys.Storage_ConnectionString];
            config.UseDataStore(databaseType, connectionString);
            // The attachment cache stays on unless the setting parses as a boolean and is false.
            // "false" disables it, while a missing value or text such as "no" leaves it enabled.
            if (!(bool.TryParse(configuration[ConfigurationKeys.AttachmentCache_Enabled], out var attachmentCacheEnabled) &&
                  !attachmentCacheEnabled))
            {
                // The setting is in megabytes and is converted to bytes: 50 gives 50 * 1024 * 1024
                // = 52428800. The fallback 209715200 is what a setting of 200 would yield.
                uint cacheSize =
                    uint.TryParse(configuration[ConfigurationKeys.AttachmentCache_Size], out var size)
                               ? size * 1024 * 1024
                               : 209715200;
                // Minutes. An unset or unparsable value, or a negative one (uint rejects it),
                // falls back to 15. A value of 0 parses and gives a zero TimeSpan.
                TimeSpan cacheExpiration =
                    uint.TryParse(configuration[ConfigurationKeys.AttachmentCache_Expiration], out var expiration)
                        ? TimeSpan.FromMinutes(expiration)
                        : TimeSpan.FromMinutes(15);
                config.UseAttachmentCache(cacheSize, cacheExpiration);
            }

            // Falls back to a no-op logger when no ILoggerFactory is registered, so both cache
            // builders receive a non-null logger from here.
            var logger = serviceProvider.GetService<ILoggerFactory>()?.CreateLogger<IEnvelopeCache>() ??
                         NullLogger<IEnvelopeCache>.Instance;
            // Multiple-server mode is on only when the setting parses to true. Any other value
            // selects the in-process cache.
            var enableMultipleServers = bool.TryParse(configuration[ConfigurationKeys.EnableMultipleServers], out var enableServers) && enableServers;
            // Only a positive whole number of minutes sets a sliding expiry. A value of 0, a
            // negative value or a missing value gives null, and both cache builders then skip
            // setting an expiry.
            TimeSpan? slideExpiry = int.TryParse(configuration[ConfigurationKeys.DocumentRecordCache_Expiration],
                                          out int expiry) && expiry > 0
                ? TimeSpan.FromMinutes(expiry)
                : null;
            
            if (enableMultipleServers)
            {
                // In multiple-server mode the envelope cache goes through Redis, so a connection
                // string is required and an empty one aborts setup.
                string connectionStringString = configuration[ConfigurationKeys.DistributedMemoryCache_ConfigString];
                if (string.IsNullOrEmpty(connectionStringString))
                {
                    throw new StorageInternalException($"Configuration[{ConfigurationKeys.DistributedMemoryCache_ConfigString}] is empty.");
                }
                config.UseEnvelopeCacheProvider(ConfigRedisEnvelopeCache(connectionStringString, slideExpiry, logger));
            }
            else
            {
                // ushort limits the value to 0–65535 MB. A value such as 70000 fails to parse and
                // leaves the size null, so SetMaxMemoryUsage is never called.
                ushort? inMemorySize = ushort.TryParse(configuration[ConfigurationKeys.DocumentRecordCache_Size],
                                                       out var inMemorySizeInMb)
                                           ? inMemorySizeInMb
                                           : null;
                config.UseEnvelopeCacheProvider(
                    ConfigInMemoryEnvelopeCache(inMemorySize, slideExpiry, logger));
            }
        }

        /// <summary>
        /// Builds the in-process envelope cache. For some types a copy factory is given; it
        /// constructs a new instance from the listed properties only, so any property not listed
        /// keeps its default in the copy. This builder and ConfigRedisEnvelopeCache register the
        /// same types with the same custom keys.
        /// </summary>
        private static IEnvelopeCacheProvider ConfigInMemoryEnvelopeCache(ushort? sizeLimitInMb, TimeSpan? slidingExpiry, ILogger<IEnvelopeCache> logger)
        {
            return PresetEnvelopeCacheProviders.CreateInMemoryEnvelopeCacheProvider(options =>
            {
                if (logger != null)
                {
                    options.SetLogger(logger);
                }
                if (sizeLimitInMb.HasValue)
                {
                    options.SetMaxMemoryUsage(sizeLimitInMb.Value);
                }

                if (slidingExpiry.HasValue)
                {
                    options.SetSlidingExpiryTimeout(slidingExpiry.Value);
                }

                // Document and DocumentDraft copy the same property list. A property added to
                // Document is carried through this cache only after it is added to both factories.
                options
                    .For<Document>(source => new Document
                    {
                        ContentType = source.ContentType,
                        CreatorName = source.CreatorName,
                        DeleterName = source.DeleterName,
                        Description = source.Description,
                        DocumentType = source.DocumentType,
                        FileExt = source.FileExt,
                        HideInDocumentPortal = source.HideInDocumentPortal,
                        HideOnMobile = source.HideOnMobile,
                        IsResource = source.IsResource,
                        IsSystemReserved = source.IsSystemReserved,
                        Meta = source.Meta,
                        ModifierName = source.ModifierName,
                        OrganizationId = source.OrganizationId,
                        OrganizationIdPath = source.OrganizationIdPath,
                        SchemaVersion = source.SchemaVersion,
                        Thumbnail = source.Thumbnail,
                        Title = source.Title
                    })
                    .RegisterStandardCache();


                options.For<Tag>(source => new Tag
                {
                    Color = source.Color,
                    IconCssClass = source.IconCssClass,
                    IsFavorites = source.IsFavorites,
                    IsPersonal = source.IsPersonal,
                    Name = source.Name,
                    Order = source.Order,
                    OrganizationId = source.OrganizationId,
                    ParentId = source.ParentId,
                    UrlName = source.UrlName
                })
                    .RegisterStandardCache();
                
                // UserInfo has no copy factory and is registered only under a custom key taken
                // from UserKey.
                options.For<UserInfo>()
                .RegisterCustomCache(nameof(UserInfo.UserKey),
                                        env => env.Value.UserKey);
            
                options.For<DocumentDraft>(source => new DocumentDraft
                {
                    ContentType = source.ContentType,
                    CreatorName = source.CreatorName,
                    DeleterName = source.DeleterName,
                    Description = source.Description,
                    DocumentType = source.DocumentType,
                    FileExt = source.FileExt,
                    HideInDocumentPortal = source.HideInDocumentPortal,
                    HideOnMobile = source.HideOnMobile,
                    IsResource = source.IsResource,
                    IsSystemReserved = source.IsSystemReserved,
                    Meta = source.Meta,
                    ModifierName = source.ModifierName,
                    OrganizationId = source.OrganizationId,
                    OrganizationIdPath = source.OrganizationIdPath,
                    SchemaVersion = source.SchemaVersion,
                    Thumbnail = source.Thumbnail,
                    Title = source.Title
                })
                    .RegisterStandardCache();

                // The key is upper-cased, so display names that differ only in letter case map to
                // one entry.
                options.For<Theme>()
                    .RegisterCustomCache(nameof(Theme.DisplayName),
                                         env => env.Value.DisplayName.ToUpper());
                // A two-part key: ThemeId plus the upper-cased CssName. Files of one theme are
                // told apart by CSS name regardless of letter case.
                options.For<ThemeFile>()
                    .RegisterCustomCache("ThemdIdAndCssName",
                                         env => env.Value.ThemeId,
                                         env => env.Value.CssName.ToUpper());

                // Registered under two keys, so a reference can be found from either its document
                // id or its draft id.
                options.For<DocumentToDraftRef>(source => new DocumentToDraftRef
                {
                    DocumentId = source.DocumentId,
                    DraftId = source.DraftId,
                    DocumentRevision = source.DocumentRevision
                })
                    .RegisterCustomCache(nameof(DocumentToDraftRef.DocumentId), env => env.Value.DocumentId)
                    .RegisterCustomCache(nameof(DocumentToDraftRef.DraftId), env => env.Value.DraftId);

                options.For<ResourceModel>()
                       .RegisterStandardCache();
            });
        }

        /// <summary>
        /// Parses the Redis connection string into server, user, password, database number and
        /// port, then builds the Redis-backed envelope cache. Unlike the in-process builder, it
        /// registers no copy factories. Values are serialized to JSON through
        /// AllDatabaseFieldsContractResolver.
        /// </summary>
        private static IEnvelopeCacheProvider ConfigRedisEnvelopeCache(string connectionString, TimeSpan? slidingExpiry,
                                                                       ILogger<IEnvelopeCache> logger)
        {
            System.Collections.Generic.IDictionary<string, string> cfg;
            // Example: "Server=cache,Port=6379" is split on commas. "Server=cache;Port=6379", and
            // any string that contains a semicolon, is split on semicolons.
            if (connectionString.Contains(",") && !connectionString.Contains(";")) //用逗号的情况说明是老的格式 那么逗号分割
            {
                cfg = connectionString.SplitAsDictionary("=", ",", true);
            }
            else
            {
                cfg = connectionString.SplitAsDictionary("=", ";", true);
            }
            
            var server = cfg["Server"]?.Trim();
            var user = cfg["UserName"]?.Trim();
            var pwd = cfg["Password"]?.Trim();
            var dbNo = cfg["Db"].ToInt();
            var port = cfg["Port"].ToInt();
            // The port is appended only when it is positive and the server has no colon.
            // Server=cache with Port=6379 becomes cache:6379, while Server=cache:6380 keeps its
            // own port.
            if (port > 0 && !server.Contains(":")) server += ":" + port;
            
            return PresetEnvelopeCacheProviders.CreateInRedisEnvelopeCacheProvider(options =>
            {
                options.UseDatabase(server, user, pwd, dbNo);
                if (logger != null)
                {
                    options.SetLogger(logger);
                }
                if (slidingExpiry.HasValue)
                {
                    // The Redis options take seconds, so a 15-minute sliding expiry becomes 900.
                    options.SetSlidingExpiryTimeout((int)slidingExpiry.Value.TotalSeconds);
                }
                options.For<Document>()
                    .RegisterStandardCache();

                options.For<Tag>()
                    .RegisterStandardCache();
                options.For<UserInfo>().RegisterCustomCache(nameof(UserInfo.UserKey),env => env.Value.UserKey);
                
                options.For<DocumentDraft>()
                    .RegisterStandardCache();

                options.For<Theme>()
                    .RegisterCustomCache(nameof(Theme.DisplayName),
                                         env => env.Value.DisplayName.ToUpper());
                options.For<ThemeFile>()
                    .RegisterCustomCache("ThemdIdAndCssName",
                                         env => env.Value.ThemeId,
                                         env => env.Value.CssName.ToUpper());

                options.For<DocumentToDraftRef>()
                    .RegisterCustomCache(nameof(DocumentToDraftRef.DocumentId), env => env.Value.DocumentId)
                    .RegisterCustomCache(nameof(DocumentToDraftRef.DraftId), env => env.Value.DraftId);

                options.For<ResourceModel>().RegisterStandardCache();
                // One resolver instance is shared by both delegates, so Newtonsoft.Json builds and
                // caches each type's contract once.
                var contractResolver = new AllDatabaseFieldsContractResolver();
                // Serializing and deserializing use the same resolver, so the set of members
                // written is the set read back.
                options.SetDefaultSerializer(source => JsonConvert.SerializeObject(source,new JsonSerializerSettings() {ContractResolver = contractResolver}), (json, type) => JsonConvert.DeserializeObject(json, type, new JsonSerializerSettings() { ContractResolver = contractResolver }));
            });
        }

        private static void LoggerAction(IServiceProvider serviceProvider,
                                         IStorageLoggerConfigurator config)
        {
            // GetService returns null when no ILoggerFactory is registered, and that null is
            // passed on as it is.
            config.UseLoggerFactory(serviceProvider.GetService<ILoggerFactory>());
        }


        private static void UserProviderAction(IServiceProvider serviceProvider,
                                               IStorageUserProviderConfigurator config)
        {
            // The delegate resolves IHttpContextAccessor from the provider it is given and reads
            // the user of the current HttpContext. If there is no accessor, no request or no user,
            // the delegate throws instead of returning a user.
            config.SetUserProvider(svc =>
            {
                var httpContextAccess = svc.GetService<IHttpContextAccessor>()?.HttpContext?.User;
                if (httpContextAccess == null)
                {
                    throw new StorageInternalException("Can not get current user from HttpContext.");
                }

                // A principal with an empty name but a client_id claim is treated as the local
                // admin. Any other principal is wrapped as a DbUser.
                if (string.IsNullOrEmpty(httpContextAccess.Identity.Name) &&
                    httpContextAccess.Claims.Any(c => c.Type == "client_id"))
                {
                    return Users.LocalAdmin;
                }

                return new DbUser(httpContextAccess);
            });
        }

        /// <summary>
        /// Generic, so one handler serves both Document and DocumentDraft. On insert it sets
        /// creator and modifier to the same name and copies the current user's organization id and
        /// path. The name "$local_admin" is stored as "admin", and the same mapping repeats in the
        /// updating, soft-deleting and publish-request handlers.
        /// </summary>
        private static void DocumentOnInserting<T>(InsertingEnvelopeTriggerArg<T> arg)
            where T : Document
        {
            var user = arg.Session.CurrentUser.FriendlyName;
            if (user == "$local_admin")
            {
                user = "admin";
            }

            arg.Envelope.Value.CreatorName = user;
            arg.Envelope.Value.ModifierName = user;
            arg.Envelope.Value.OrganizationId = arg.Session.CurrentUser.GetOrganizationId();
            arg.Envelope.Value.OrganizationIdPath = arg.Session.CurrentUser.GetOrganizationIdPath();
        }

        /// <summary>
        /// Grants permissions by document type after insert. The checks are case-sensitive: "theme"
        /// matches but "Theme" does not. The prefix tests accept any type that starts with "image"
        /// or "font". No listed type falls into both groups, so at most one Everyone grant is made.
        /// </summary>
        private static void DocumentOnInserted(InsertedEnvelopeTriggerArg<Document> arg)
        {
            if (new[] { "theme", "floorPlan","lr"}.Contains(arg.EnvelopeSnapshot.Value.DocumentType) ||
                arg.EnvelopeSnapshot.Value.DocumentType.StartsWith("image") ||
                arg.EnvelopeSnapshot.Value.DocumentType.StartsWith("font"))
            {
                arg.Session.ChangePermission(arg.EnvelopeSnapshot, "Everyone", Operations.Execute);
            }
            if (new[] { "geoJson", "visual","hierarchy" }.Contains(arg.EnvelopeSnapshot.Value.DocumentType))
            {
                arg.Session.ChangePermission(arg.EnvelopeSnapshot, "Everyone", Operations.Use);
            }
            //添加组织角色管理员权限
            arg.Session.CurrentUser.GetOrgAdminRolesInTheOrgPath().ForEach(orgAdminRole =>
            {
                // Runs for every inserted document whatever its type. Each role returned for the
                // user's organization path gets all operations.
                arg.Session.ChangePermission(arg.EnvelopeSnapshot, orgAdminRole, Operations.All);
            });
        }
        /// <summary>
        /// Registered only in the ZH edition, in addition to DocumentOnInserted. It grants Everyone
        /// execute on the three listed types.
        /// </summary>
        private static void ZH_DocumentOnInserted(InsertedEnvelopeTriggerArg<Document> arg)
        {
            if (new[] {"dsc", "smdsc", "dataset" }.Contains(arg.EnvelopeSnapshot.Value.DocumentType) )
            {
                arg.Session.ChangePermission(arg.EnvelopeSnapshot, "Everyone", Operations.Execute);
            }
        }

        /// <summary>
        /// Only the modifier is restamped on update. The creator and organization fields set at
        /// insert are left as they are.
        /// </summary>
        private static void DocumentOnUpdating<T>(UpdatingEnvelopeTriggerArg<T> arg)
            where T : Document
        {
            var user = arg.Session.CurrentUser.FriendlyName;
            if (user == "$local_admin")
            {
                user = "admin";
            }

            arg.Envelope.Value.ModifierName = user;
        }

        /// <summary>
        /// Before a document is deleted, every DocumentReference whose RefId points to it is
        /// annotated with a removal record and saved. The references themselves are updated, not
        /// deleted.
        /// </summary>
        private static void DocumentOnDeleting(DeletingEnvelopeTriggerArg<Document> arg)
        {
            IStorageSession session = arg.Session;
            //删除该文档被引用的文档引用
            var query = session.Query<DocumentReference>()
                               .Where(p => p.Value.RefId == arg.Envelope.Id);

            var documentVersions = session.QueryRevision<Document>();

            // The join matches on both id and version, so a reference to a version with no
            // revision record is left untouched. ToList runs the query before the loop starts
            // updating references.
            var joinedResult = query.Join(documentVersions,
                                          dr => new
                                          {
                                              Id = dr.Value.RefId,
                                              Version = dr.Value.RefVersion
                                          },
                                          ds => new
                                          {
                                              Id = ds.RefId,
                                              Version = ds.Version
                                          },
                                          (dr, ds) => new
                                          {
                                              dr,
                                              ds
                                          }).ToList();
            // Taken once, in local time, so every reference touched by this deletion gets the same
            // Removed value.
            var removeTime = DateTime.Now;
            foreach (var q in joinedResult)
            {
                // The cast requires each revision record to be a Remove<Document>. Any other type
                // throws InvalidCastException and ends the loop.
                var removed = (Remove<Document>)q.ds;
                removed.Removed = removeTime;
                removed.RemovedBy = arg.Session.CurrentUser.Key;
                q.dr.Value.SetRemovedRefDocument(removed);
                session.Update(q.dr);
            }
        }

        private static void DocumentOnSoftDeleting(SoftDeletingEnvelopeTriggerArg<Document> arg)
        {
            var user = arg.Session.CurrentUser.FriendlyName;
            if (user == "$local_admin")
            {
                user = "admin";
            }

            // Records the name of the user who soft-deleted the document, with "$local_admin"
            // stored as "admin".
            arg.Envelope.Value.DeleterName = user;
        }

        /// <summary>
        /// Publish requests are stamped the same way as documents, with the creator written to
        /// CreaterName.
        /// </summary>
        private static void PublishRequestOnInserting(InsertingEnvelopeTriggerArg<PublishRequest> arg)
        {
            var user = arg.Session.CurrentUser.FriendlyName;
            if (user == "$local_admin")
            {
                user = "admin";
            }

            arg.Envelope.Value.ModifierName = user;
            arg.Envelope.Value.CreaterName = user;
        }

        private static void PublishRequestOnUpdating(UpdatingEnvelopeTriggerArg<PublishRequest> arg)
        {
            var user = arg.Session.CurrentUser.FriendlyName;
            if (user == "$local_admin")
            {
                user = "admin";
            }

            arg.Envelope.Value.ModifierName = user;
        }

        private static void TriggerAction(IServiceProvider serviceProvider,
                                          IStorageTriggerConfigurator config)
        {
            // ProductEdition is compared exactly, so only "ZH" adds the second insert handler;
            // "zh" does not.
            var productEdition = serviceProvider.GetService<IConfiguration>()["ProductEdition"];

            config.AddEnvelopeTrigger(reg =>
            {
                reg.OnInserting<Document>(DocumentOnInserting);
                reg.OnInserting<DocumentDraft>(DocumentOnInserting);
                reg.OnUpdating<Document>(DocumentOnUpdating);
                reg.OnUpdating<DocumentDraft>(DocumentOnUpdating);
                reg.OnInserted<Document>(DocumentOnInserted);
                reg.OnDeleting<Document>(DocumentOnDeleting);
                reg.OnInserting<PublishRequest>(PublishRequestOnInserting);
                reg.OnUpdating<PublishRequest>(PublishRequestOnUpdating);
                reg.OnSoftDeleting<Document>(DocumentOnSoftDeleting);
                if (productEdition == "ZH")
                {
                    reg.OnInserted<Document>(ZH_DocumentOnInserted);
                }
            });
        }

        /// <summary>
        /// Returns the subscription delegate instead of being one, so that it can close over the
        /// IConfiguration passed to AddStorage.
        /// </summary>
        private static Action<IServiceProvider, IStorageSessionFactoryEventConfigurator> EventsAction(
            IConfiguration Configuration)
        {
            return (serviceProvider, config) =>
            {
                config.Subscribe(StorageSessionFactoryEvent.Initialized, (factory) =>
                {
                    // Both paths are relative to the process working directory, one level up. The
                    // marker file's presence is what requests a migration; without it,
                    // initialization goes on unchanged.
                    var migrationToolTargetPath = Path.Combine("..", "Tools", "TeslaMigrationTool",
                                                        "Belrovan.Storage.Migration.dll");
                    var lockFile = Path.Combine("..", "Monitor", ".old_storage.server");
                    if (!File.Exists(lockFile))
                    {
                        return;
                    }
                    if (!File.Exists(migrationToolTargetPath))
                    {
                        // A missing tool skips the run but leaves the marker in place, so the
                        // migration is attempted again on the next start.
                        Log.Warning($"Tesla migration tool not found, migration skipped.");
                        return;
                    }
                    var lockFileContent = File.ReadAllText(lockFile);
                    // The old connection string is read from the marker's
                    // Server_Storage_ConnectionString line and trimmed.
                    var oldStorageConnectionString =
                        _serverStorageConnectionStringRegex.Match(lockFileContent).Groups[1].Value.Trim();
                    var storeType = Configuration[ConfigurationKeys.Storage_StorageType];
                    var connectionString = Configuration[ConfigurationKeys.Storage_ConnectionString];
                    Console.WriteLine($"Migration data from tesla....");
                    // The tool receives the old connection string, the current one and the store
                    // type. The marker is deleted only after this call returns, so if the call
                    // throws, the marker remains and the run is tried again at the next
                    // initialization.
                    Utils.ExecuteDotnetCoreProcess(migrationToolTargetPath, oldStorageConnectionString, connectionString, storeType);
                    Console.WriteLine($"Migration data from tesla finished.");
                    File.Delete(lockFile);
                });
            };
        }

        private static void DeletionPolicyAction(IServiceProvider serviceProvider, IStorageDeletionPolicyConfigurator conf)
        {
            var configuration = serviceProvider.GetRequiredService<IConfiguration>();
            // Soft deletion is enabled for Document only when the setting equals "true", ignoring
            // case. Values such as "1" or "yes" leave it disabled.
            if (String.Equals(configuration[ConfigurationKeys.SoftDelete_Enable], "true", StringComparison.OrdinalIgnoreCase))
            {
                conf.EnableSoftDeletion<Document>();
            }
        }

        /// <summary>
        /// Lets Newtonsoft.Json round-trip cached values. It serializes readable-and-writable
        /// instance properties of any visibility that lack NotMapped, plus instance fields marked
        /// Mapped.
        /// </summary>
        private class AllDatabaseFieldsContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var result = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(p => p.CanRead && p.CanWrite && p.GetCustomAttribute<GrapeCity.Enterprise.Storage.Facade.Annotations.NotMappedAttribute>() == null)
                    .Select(p => this.CreateProperty(p, memberSerialization))
                    .Union(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.GetCustomAttribute<GrapeCity.Enterprise.Storage.Facade.Annotations.MappedAttribute>() != null)
                    .Select(f => this.CreateProperty(f, memberSerialization)))
                    .ToList();
                // Forcing both flags makes Newtonsoft.Json use non-public getters and setters, so
                // private members are written and restored too.
                result.ForEach(p =>
                {
                    p.Readable = true;
                    p.Writable = true;
                });
                return result;
            }
        }
    }
}
