/*
 * Registers the server itself as a plugin, with its settings groups, API endpoints and stored
 * entity types declared in the constructor. InitializeDataStore seeds a storage session with
 * default users, the "$untagged" and Favorites tags, the two base roles, collection permissions
 * and settings-entry updates. It also publishes the untagged tag id through a static property and
 * writes an IsBrandNewInstallation flag into configuration. Configure registers custom envelope
 * cache keys and reloads locale records once, guarded by a plugin-meta flag. It then appends one
 * settings group per non-email notification channel to the groups built in the constructor, and
 * resets an invalid IntegrationTokenName to "token".
 */
using System;
using Grapecity.Enterprise.Server.Plugins;
using Grapecity.Enterprise.Server.Helpers;
using System.Collections.Generic;
using Grapecity.Enterprise.Server.Storage;
using Grapecity.Enterprise.Server.Services;
using GrapeCity.Enterprise.Storage.Facade;
using GrapeCity.Enterprise.Storage.Extension;
using Microsoft.Extensions.Logging;
using System.Linq;
using Grapecity.Enterprise.Server.Services.NotificationCenter;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using System.Text.RegularExpressions;

namespace Grapecity.Enterprise.Server
{
    /// <summary>
    /// The static UNTAGGED_TAG_ID is the only state shared outside an instance; the Settings array
    /// is replaced later by AddNotificationCenterSetting, so readers see the extra channel groups
    /// only after Configure has run.
    /// </summary>
    public class ServerAsPlugin : ServerPlugin
    {
        /// <summary>
        /// Static and set only inside InitializeDataStore, so it stays null until the data store
        /// has been initialised at least once in the process.
        /// </summary>
        public static string UNTAGGED_TAG_ID { get; private set; }
        
        /// <summary>
        /// User key for a second seeded UserInfo record that becomes the owner of the Favorites tag
        /// created alongside it in InitializeDataStore.
        /// </summary>
        public const string USER_ID_FOR_ADMIN = "user_id_for_admin";

        public ServerAsPlugin() : base("server", "Server plugin")
        {
            Description = "Plugin representation of server";
            // Only the smtp, emailDomainValidation and queue groups set RequiresRestart to true;
            // the schedule and auth token groups leave it unset.
            Settings = new[]
            {
                new SettingsGroup
                {
                    Key = "smtp",
                    IconCssClass = "mdi mdi-email",
                    Name = "Email Settings",
                    Description = "Settings for the server mailing service",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Mail Protocol", "enum", "mailProtocol")
                        {
                            // Each entry maps the label shown to the user to the value stored, so
                            // the default "smtp" matches the stored value of the "SMTP" entry.
                            AvailableValues = new Dictionary<string, string>()
                            {
                                {"SMTP", "smtp"},
                                {"GoogleAPI", "googleAPI"}
                            },
                            DefaultValue = "smtp"
                        },
                        new PropertyDescriptor("Google OAuth2.0 Client ID", "string", "googleClientID")
                        {
                            IsRequired = true
                        },
                        new PropertyDescriptor("Google OAuth2.0 Client Secret", "string", "googleClientSecret")
                        {
                            IsRequired = true
                        },
                        new PropertyDescriptor("Google OAuth2.0 Tokens", "string", "googleTokens")
                        {
                            IsRequired = true
                        },
                        new PropertyDescriptor("SMTP Server Address", "string", "serverAddress")
                        {
                            IsRequired = true
                        },
                        new PropertyDescriptor("SMTP Server Port", "int", "serverPort")
                        {
                            IsRequired = true,
                            DefaultValue = 2525,
                            MinValue = 1,
                            MaxValue = 65535
                        },
                        new PropertyDescriptor("Enable SSL", "bool", "enableSsl"),
                        new PropertyDescriptor("Login", "string", "login"),
                        new PropertyDescriptor("Password", "password", "password")
                        {
                            DefaultValue = ""
                        },
                        new PropertyDescriptor("Sender name", "string", "senderName"),
                        new PropertyDescriptor("Sender e-mail", "email", "senderEmail")
                        {
                            IsRequired = true,
                            DefaultValue = ""
                        }
                    },
                    RequiresRestart = true
                },
                new SettingsGroup()
                {
                    Key = "emailDomainValidation",
                    IconCssClass = "",
                    Name = "Email Domain Validation",
                    Description = "Settings for email domain validation",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Enable email domain validation", "bool", "emailDomainValidation")
                        {
                            // Validation is off by default, and the domain list below defaults to
                            // an empty string.
                            DefaultValue = false
                        },
                        new PropertyDescriptor("Valid email domains", "string", "emailDomains")
                        {
                            DefaultValue = ""
                        }
                    },
                    RequiresRestart = true
                },
                new SettingsGroup
                {
                    Key = "queue",
                    IconCssClass = "mdi mdi-link-variant",
                    Name = "Worker queue settings",
                    Description = "Settings for the worker queue",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Max tasks per worker", "int", "maxWorkerTasks")
                        {
                            // Both queue limits accept 0 as their lowest value; the Min and Max
                            // bounds constrain what can be entered for each property.
                            DefaultValue = 5,
                            MinValue = 0,
                            MaxValue = 100
                        },
                        new PropertyDescriptor("Maximal exec time (s)", "int", "maxExecLimit")
                        {
                            DefaultValue = 3600,
                            MinValue = 0,
                            MaxValue = 2147481
                        }
                    },
                    RequiresRestart = true
                },
                new SettingsGroup
                {
                    Key = "scheduleSettings",
                    IconCssClass = "mdi mdi-timelapse",
                    Name = "Schedule Settings",
                    Description = "Schedule Settings",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Don't deliver the empty document", "bool", "ignoreEmptyContent"),
                        new PropertyDescriptor("Disable Manual and One-time task", "bool", "disableManualAndOneTimeTask"),
                        new PropertyDescriptor("Hide Local Storage in Scheduler Task", "bool", "hideLocalStorageInSchedulerTask")
                        {
                            DefaultValue = false
                        },
                        new PropertyDescriptor("Disable \"File Share\" delivery", "bool", "disableFileShare"),
                        new PropertyDescriptor("Max. storage interval", "duration", "storageIntervalSettings")
                        {
                            DefaultValue = new { unit = "Forever", value = 1 }
                        }
                    }
                },
                new SettingsGroup()
                {
                    Key = "authTokenSettings",
                    IconCssClass = "mdi mdi-settings",
                    Name = "Auth Token Settings",
                    Description = "Auth Token Settings",
                    Properties = new[]
                    {
                        new PropertyDescriptor("Global lifetime. (seconds)", "int", "lifetime")
                        {
                            // Default, minimum and maximum are read from the AuthTokenController
                            // constants, so this setting and the controller use one shared range.
                            DefaultValue = Controllers.AuthTokenController.DefaultLifetime,
                            MinValue = Controllers.AuthTokenController.MinLifetime,
                            MaxValue = Controllers.AuthTokenController.MaxLifetime,
                        }
                    },
                },
            };
            // Only /api/store/auth is marked IsApp; "/api/store" and "/api/authtoken" are declared
            // with AuthorizationRequired false, the other two with true.
            EndPoints = new[]
            {
                new EndPoint {Url = "/api/store/auth", AuthorizationRequired = true, IsApp = true},
                new EndPoint {Url = "/api/store", AuthorizationRequired = false},
                new EndPoint {Url = "/api/token", AuthorizationRequired = true},
                new EndPoint {Url = "/api/authtoken", AuthorizationRequired = false}
            };
            // An empty array rather than null, since the plugin declares no assets.
            Assets = new Asset[0];
            // Entity types declared as this plugin's storage collections; Document, UserInfo,
            // Role, Tag, PluginSettingsGroupEntry, DocTypeLocale, DocExtLocale and the theme and
            // language package types are the ones this class reads, writes or caches.
            StorageCollections = new[]
            {
                typeof(Document),
                typeof(UserInfo),
                typeof(Role),
                typeof(SystemRecord),
                typeof(PluginSettingsGroupEntry),
                typeof(LocalStoreIndexEntry),
                typeof(Tag),
                typeof(DocumentTag),
                typeof(DocumentReference),
                typeof(PluginMeta),
                typeof(Theme),
                typeof(ThemeFile),
                typeof(SkippedVersion),
                typeof(ResourceModel),
                typeof(ResourceReference),
                typeof(AuthToken),
                typeof(DocTypeLocale),
                typeof(DocExtLocale),
                typeof(DocumentCustomPermission),
                typeof(UploadSessionInfo),
                typeof(UploadSessionFileInfo),
                typeof(UploadSessionValidatedFileInfo),
                typeof(DocumentDraft),
                typeof(DocumentToDraftRef),
                typeof(DocumentDraftReference),
                typeof(PublishRequest),
                typeof(CustomLanguagePackage),
                typeof(OfficialLanguagePackage),
                typeof(LanguagePackageFile)
            };
        }

        /// <summary>
        /// Highest ToVersion among the migrators, so migrators reaching versions 3, 5 and 7 give 7;
        /// Max throws if the list is empty.
        /// </summary>
        public override int DataModelVersion => Migrators.Max(m => m.ToVersion);

        /// <summary>
        /// GetMigrators is called again on every access, including each time DataModelVersion is
        /// read.
        /// </summary>
        public override IList<ModelMigrator> Migrators => Migration.MigrationEntrance.GetMigrators();

        /// <summary>
        /// Each seed step checks for an existing record first, so repeated runs add no duplicates;
        /// the permission grants and the settings-entry update run on every call.
        /// </summary>
        public override void InitializeDataStore(IStorageSession documentSession)
        {
            // The LocalAdmin record is committed at once, before the cache flag is set and the
            // rest of the seeding runs.
            if (!documentSession.Query<UserInfo>().Any(u => u.Value.UserKey == Users.LocalAdmin.Key))
            {
                documentSession.Add(new UserInfo
                {
                    UserKey = Users.LocalAdmin.Key,
                    ShowWelcomeOnStartup = true
                });
                documentSession.ApplyChanges();
            }
            // Set on every run whether or not the record was just created, under the key
            // "user.<LocalAdmin key>.ini", with no expiration options passed.
            documentSession.Services.GetRequiredService<IMemoryCache>().Set($"user.{Users.LocalAdmin.Key}.ini", true);

            // Default tags added when missing by name; at present only "$untagged".
            var defaultTags = new[]
            {
                new Tag
                {
                    Name = "$untagged",
                    IconCssClass = "mdi mdi-bookmark-outline",
                    Order = 5
                }
            };

            // Existing tag names are read once into a list, so the Contains checks below run in
            // memory.
            var existingTags = documentSession.Query<Tag>().Select(t => t.Value.Name).ToList();

            // Becomes true only when at least one default tag was missing and had to be added.
            bool isBrandNewInstallation = false;

            foreach (var tag in defaultTags.Where(t => !existingTags.Contains(t.Name)))
            {
                isBrandNewInstallation = true;
                var tagFromDb = documentSession.Add(tag);
                // Each newly added default tag is made readable by the Everyone role.
                documentSession.ChangePermission<Tag>(tagFromDb.Id, "Everyone", Operations.Read);
            }
            // The id is looked up by the tag name, so it is found whether the tag was just added
            // or already existed.
            UNTAGGED_TAG_ID = documentSession.Query<Tag>().Where(t => t.Value.Name == "$untagged").FirstOrDefault().Id;

            // bool.ToString gives "True" or "False", so ToLower stores "true" or "false".
            documentSession.Services.GetRequiredService<IConfiguration>()["IsBrandNewInstallation"] = isBrandNewInstallation.ToString().ToLower();

            // The Favorites tag is created only together with this user, so if the user already
            // exists no Favorites tag is added here.
            if (!documentSession.Query<UserInfo>().Any(u => u.Value.UserKey == USER_ID_FOR_ADMIN))
            {
                documentSession.Add(new UserInfo
                {
                    UserKey = USER_ID_FOR_ADMIN,
                    ShowWelcomeOnStartup = true
                });

                var favTag = documentSession.Add(new Tag()
                {
                    Name = "Favorites",
                    IconCssClass = null,
                    Color = null,
                    IsFavorites = true,
                    Order = 1
                });
                // The Favorites tag is owned by the USER_ID_FOR_ADMIN key rather than by the
                // session's user.
                documentSession.ChangeOwner(favTag, USER_ID_FOR_ADMIN);
            }


            // Roles are matched by name, so each of "Administrator" and "Everyone" is added at
            // most once.
            if (!documentSession.Query<Role>().Any(r => r.Value.Name == "Administrator"))
            {
                documentSession.Add(new Role
                {
                    Name = "Administrator"
                });
            }

            if (!documentSession.Query<Role>().Any(r => r.Value.Name == "Everyone"))
            {
                documentSession.Add(new Role
                {
                    Name = "Everyone"
                });
            }

            //AOR:AllowAll on permission -> all users can see & share all documents 
            documentSession.ChangeCollectionPermission<UserInfo>("Everyone", Operations.Read);
            // Everyone gets read access to UserInfo and Role, and the full set of document
            // operations listed below, on every call.
            documentSession.ChangeCollectionPermission<Role>("Everyone", Operations.Read);
            documentSession.ChangeCollectionPermission<Document>("Everyone",
                Operations.Create | Operations.Read | Operations.Update | Operations.Delete | Operations.Share | Operations.Export);
            // UseParentSettings != false selects entries where it is true or null, so both become
            // false, while entries already false are skipped; only entries with no TenantId are
            // considered.
            var pluginSettingsEntries =
                documentSession.Query<PluginSettingsGroupEntry>().Where(p => p.Value.TenantId == null && p.Value.UseParentSettings != false);
            if (pluginSettingsEntries.Any())
            {
                // Compatible with upgrade
                foreach (var pluginSetting in pluginSettingsEntries)
                {
                    // Each change is only staged with Update; the final ApplyChanges commits it.
                    pluginSetting.Value.UseParentSettings = false;
                    documentSession.Update(pluginSetting);
                }
            }

            // One commit covers the tags, second user, roles, permission changes and settings
            // updates made after the first ApplyChanges.
            documentSession.ApplyChanges();
        }

        /// <summary>
        /// Runs the cache registrations first, then the locale reload, then the notification
        /// settings and the token name check.
        /// </summary>
        public void Configure(IStorageSessionFactory documentEngine, ILogger<ServerAsPlugin> logger,
            IPluginMeta<ServerAsPlugin> pluginMeta, IConfiguration config, INotificationChannelProviderFactory factory)
        {
            // The cache key is the upper-cased DisplayName, so two themes whose names differ only
            // by case share one key.
            documentEngine.EnvelopeCacheConfig()
                .For<Theme>()
                .RegisterCustomCache(nameof(Theme.DisplayName), env => env.Value.DisplayName.ToUpper());
            // Composite key of ThemeId plus upper-cased CssName.
            documentEngine.EnvelopeCacheConfig()
                .For<ThemeFile>()
                .RegisterCustomCache("ThemeIdAndCssName", env => env.Value.ThemeId, env => env.Value.CssName.ToUpper());
            documentEngine.EnvelopeCacheConfig()
                .For<CustomLanguagePackage>()
                .RegisterCustomCache(nameof(CustomLanguagePackage.LanguageCode), env => env.Value.LanguageCode.ToUpper());
            // The cache is named nameof(OfficialLanguagePackage), which is
            // "OfficialLanguagePackage", and is keyed on the upper-cased LanguageCode plus
            // CyravexVersion.
            documentEngine.EnvelopeCacheConfig()
                .For<OfficialLanguagePackage>()
                .RegisterCustomCache(nameof(OfficialLanguagePackage),
                env => env.Value.LanguageCode.ToUpper(), env => env.Value.CyravexVersion);
            // Errors inside the locale reload are caught and logged, so the remaining steps still
            // run.
            DocTypeAndExtLocaleMigrate(documentEngine, pluginMeta, logger);
            AddNotificationCenterSetting(factory);
            CheckIntegrationTokenName(config, logger);
        }

        private void DocTypeAndExtLocaleMigrate(IStorageSessionFactory documentEngine, IPluginMeta<ServerAsPlugin> pluginMeta,
            ILogger<ServerAsPlugin> logger)
        {
            // Counts as done only when the stored value parses as true; a missing, empty, "False"
            // or unparsable value makes the reload run again.
            bool isMigrated = pluginMeta.TryGet("DocTypeAndExtLocaleMigrated-2", out string dataString) &&
                              !string.IsNullOrEmpty(dataString) && bool.TryParse(dataString, out bool val) && val;
            if (!isMigrated)
            {
                try
                {
                    // The session is opened as LocalAdmin, under whose rights the deletes and adds
                    // below run.
                    using (var session = documentEngine.OpenSession(Users.LocalAdmin))
                    {
                        // Both lists are read into memory with ToList before deleting, so the
                        // deletes do not run against a live query.
                        var exitedDocTypeLocales = session.Query<DocTypeLocale>().ToList();
                        if (exitedDocTypeLocales.Any())
                        {
                            exitedDocTypeLocales.ForEach(x => session.Delete(x));
                        }

                        var existedDocExtLocales = session.Query<DocExtLocale>().ToList();
                        if (existedDocExtLocales.Any())
                        {
                            existedDocExtLocales.ForEach(x => session.Delete(x));
                        }

                        // The deletions are committed on their own first; if adding the new
                        // records then fails, the flag is not written and the next start deletes
                        // and reloads again.
                        if (exitedDocTypeLocales.Any() || existedDocExtLocales.Any())
                        {
                            session.ApplyChanges();
                        }

                        var docTypeLocales = LocaleMigrateHelper.GetDocTypeLocales();
                        var docExtLocales = LocaleMigrateHelper.GetDocExtLocales();
                        // New records come from LocaleMigrateHelper, one per entry, built from its
                        // Locale, DocType and FriendlyName.
                        docTypeLocales.ForEach(t => session.Add(new DocTypeLocale(t.Locale, t.DocType, t.FriendlyName)));
                        docExtLocales.ForEach(t => session.Add(new DocExtLocale(t.Locale, t.DocType, t.FriendlyName)));
                        session.ApplyChanges();
                        // Written only after the adds commit; true.ToString() gives "True", which
                        // bool.TryParse accepts on the next check.
                        pluginMeta.AddOrUpdate("DocTypeAndExtLocaleMigrated-2", true.ToString());
                    }
                }
                catch (Exception e)
                {
                    // logger is null-checked here, so a missing logger does not turn the caught
                    // error into a second exception.
                    logger?.LogError(e, "DocTypeAndExtLocaleMigrate failed.");
                }
            }
        }

        private void AddNotificationCenterSetting(INotificationChannelProviderFactory factory)
        {
            // Channels whose ChannelType equals EmailChannel.Instance are left out of the
            // notification settings groups.
            var providerNames = factory.GetChannelNames(c => c.ChannelType != EmailChannel.Instance);
            var providerSettingGrps = new List<SettingsGroup>();
            foreach (var name in providerNames)
            {
                var provider = factory.GetChannel(name);
                var s = provider.GetSettings();
                // The group key is the provider's StoreName, and a property counts as required
                // only when its Restriction equals 0.
                var g = new SettingsGroup
                {
                    Key = provider.StoreName,
                    Properties = s.Select(p => new PropertyDescriptor(p.DisplayName, ConvertChannelTypeToString(p.ValueType), p.Name)
                    {
                        IsRequired = p.Restriction == 0
                    }).ToList(),

                    RequiresRestart = false
                };
                providerSettingGrps.Add(g);
            }
            // Builds a new list from the current groups plus the channel groups, so each call
            // appends another set of them.
            Settings = Settings.Concat(providerSettingGrps).ToList();
        }

        /// <summary>
        /// Any value type without its own case, including unknown ones, maps to "string".
        /// </summary>
        private string ConvertChannelTypeToString(ChannelConfigurationValueType channelType)
        {
            switch (channelType)
            {
                case ChannelConfigurationValueType.String: return "string";
                case ChannelConfigurationValueType.Bool: return "bool";
                case ChannelConfigurationValueType.Int: return "int";
                case ChannelConfigurationValueType.Password: return "password";
                default: return "string";
            }
        }

        /// <summary>
        /// A missing or empty setting is left unchanged; otherwise the trimmed name must not be
        /// reserved and must pass the pattern check.
        /// </summary>
        private void CheckIntegrationTokenName(IConfiguration config, ILogger<ServerAsPlugin> logger)
        {
            string integrationTokenName = config["IntegrationTokenName"];
            if (string.IsNullOrEmpty(integrationTokenName))
            {
                return;
            }
            // Reserved names are compared with the trimmed value, ignoring case, so "THEME" is
            // rejected like "theme".
            var usedNames = new List<string>()
            {
                "theme",
                "lng",
                "devServer",
                "ReturnUrl"
            };
            integrationTokenName = integrationTokenName.Trim();
            // The pattern needs a leading letter and then 2 to 29 letters, digits, "_" or "-", so
            // 3 to 30 characters: "ab" fails, "my_token" passes.
            if (usedNames.Any(item => item.Equals(integrationTokenName, StringComparison.OrdinalIgnoreCase)) ||
                !Regex.IsMatch(integrationTokenName, @"^[a-zA-Z][a-zA-Z0-9_-]{2,29}$"))
            {
                logger.LogWarning("Integration token name {0} is illegal, use the default value \"token\", please enter letters, numbers, _ or - , starts with a letter, do not enter special characters and input length is 3-30.", integrationTokenName);
                // The bad value is overwritten with "token" in configuration after the warning is
                // logged.
                config["IntegrationTokenName"] = "token";
            }
        }
    }
}
