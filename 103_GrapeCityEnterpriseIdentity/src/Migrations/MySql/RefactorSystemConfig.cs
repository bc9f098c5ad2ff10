/*
 * Moves the system settings and SMTP settings out of their own MySQL tables and into generic JSON
 * rows of tenant_settings, then drops the old tables. Up first makes tenant_id nullable. It then
 * reads the first row of each old table straight from the database while it is still building its
 * operation list, splits that row into model objects and queues one InsertData per settings group
 * with a null tenant_id. Down deletes those null-tenant rows, makes tenant_id required again and
 * recreates both old tables empty. BuildTargetModel records the entity model as it stands once
 * this migration has been applied.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    /// <summary>
    /// The DbContext attribute ties this migration to MySqlISDbContext, so the tooling only picks
    /// it up for that context. The Migration attribute supplies the identifier that orders it among
    /// the other migrations of that context.
    /// </summary>
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20200724054329_RefactorSystemConfig")]
    public class RefactorSystemConfig : Migration
    {
        #region System config

        /// <summary>
        /// Reads the first row of system_configs and splits it into the four groups of a
        /// SystemConfigModel. Returns null when the table has no rows, and MigrateSystemConfigs
        /// then writes nothing for it. ShowGlobalTenant is set to false because the old table has
        /// no column for it.
        /// </summary>
        private SystemConfigModel GetSystemConfig(DbConnection dbConnection)
        {
            // The command and the reader are both disposed before this method returns. That frees
            // the shared connection for the query GetSMTPSettins runs next.
            using (DbCommand cmd = dbConnection.CreateCommand())
            {
                // Columns are read by name below, so their order in the table does not matter. Any
                // rows after the first are read by nobody.
                cmd.CommandText = "SELECT * FROM system_configs";
                using (DbDataReader r = cmd.ExecuteReader())
                {
                    // Only one Read call is made. An empty table skips the whole block and reaches
                    // the null return.
                    if (r.Read())
                    {
                        // The as-cast turns a DBNull into null instead of throwing, so nullable
                        // text columns come through as null strings.
                        string companyName = r["company_name"] as string;
                        // Blob columns come back as byte arrays, and DBNull becomes null through
                        // the as-cast. The non-null arrays are decoded as UTF-8 text when the
                        // model is built below.
                        byte[] sysIcon = r["sys_icon"] as byte[];
                        byte[] logo = r["logo"] as byte[];
                        byte[] bgImage = r["bg_image"] as byte[];
                        // This unboxing cast needs a non-null value boxed exactly as Int32. A
                        // DBNull or another numeric type throws InvalidCastException, and Up then
                        // fails before it returns any operations.
                        int passwordPolicy = (int)r["password_policy"];
                        int lockedTime = (int)r["locked_time"];
                        string loginPageTip = r["login_page_tip"] as string;
                        byte[] css = r["css"] as byte[];
                        byte[] html = r["html"] as byte[];
                        // The cast expects the reader to box this column as UInt64. When the model
                        // is built, 1 becomes true and any other value, such as 0, becomes false.
                        ulong allowUserResetPassword = (ulong)r["allow_user_reset_password"];
                        // Each byte array becomes a string through UTF-8. For example, the bytes
                        // 0x61 0x62 give "ab", and null stays null. The cast to PasswordPolicy
                        // does no range check: a stored 3 becomes the enum value 3 whether or not
                        // a member with that value is defined.
                        return new SystemConfigModel()
                        {
                            Preferences = new SystemConfigPreferences
                            {
                                CompanyName = companyName,
                                SysIcon = sysIcon == null ? null : Encoding.UTF8.GetString(sysIcon),
                                ShowGlobalTenant = false
                            },
                            ViewDecorations = new SystemConfigViewDecorations
                            {
                                Logo = logo == null ? null : Encoding.UTF8.GetString(logo),
                                BgImage = bgImage == null ? null : Encoding.UTF8.GetString(bgImage)
                            },
                            CustomView = new SystemConfigCustomView
                            {
                                LoginPageTip = loginPageTip,
                                Css = css == null ? null : Encoding.UTF8.GetString(css),
                                Html = html == null ? null : Encoding.UTF8.GetString(html)
                            },
                            SecuritySettings = new SystemConfigSecuritySettings
                            {
                                AllowUserResetPassword = allowUserResetPassword == 1 ? true : false,
                                PasswordPolicy = (PasswordPolicy)passwordPolicy,
                                LockedTime = lockedTime
                            }
                        };
                    }
                }
            }
            // Reached only when Read found no row.
            return null;
        }

        #endregion

        #region SMTP setting

        /// <summary>
        /// Reads the first row of email_settings into one EmailSettingSMTPSettings, using the same
        /// pattern as GetSystemConfig. Returns null when the table is empty. The old id column is
        /// never read; SetSMTPSettings gives the new row a fresh GUID instead.
        /// </summary>
        private EmailSettingSMTPSettings GetSMTPSettins(DbConnection dbConnection)
        {
            // The reader is closed when this block ends, so the connection is free again when
            // MigrateSystemConfigs disposes it.
            using (DbCommand cmd = dbConnection.CreateCommand())
            {
                // Text columns and the two numeric columns are picked out by name below. The
                // column order of the table has no effect.
                cmd.CommandText = "SELECT * FROM email_settings";
                using (DbDataReader r = cmd.ExecuteReader())
                {
                    // Like the system config read, this is a single Read, so only the first row is
                    // migrated.
                    if (r.Read())
                    {
                        // DBNull in any of the text columns read with as becomes a null property
                        // in the result.
                        string serverAddress = r["server_address"] as string;
                        // The port must be a non-null Int32 value. Anything else makes the
                        // unboxing cast throw InvalidCastException.
                        int serverPort = (int)r["server_port"];
                        // Read as UInt64, like allow_user_reset_password. The model maps 1 to true
                        // and every other value to false.
                        ulong enableSSL = (ulong)r["enable_ssl"];
                        string userName = r["user_name"] as string;
                        string password = r["password"] as string;
                        string senderName = r["sender_name"] as string;
                        string senderEmail = r["sender_email"] as string;
                        // The integer is cast to EmailSenderType without a range check, so a
                        // stored number with no enum member still passes through.
                        int emailSenderType = (int)r["email_sender_type"];
                        string googleClientId = r["google_client_id"] as string;
                        string googleClientSecret = r["google_client_secret"] as string;
                        // Every value read above is copied into the object unchanged. The object
                        // is later serialized whole into a single JSON settings blob.
                        return new EmailSettingSMTPSettings()
                        {
                            ServerAddress = serverAddress,
                            ServerPort = serverPort,
                            EnableSSL = enableSSL == 1 ? true : false,
                            UserName = userName,
                            Password = password,
                            SenderName = senderName,
                            SenderEmail = senderEmail,
                            EmailSenderType = (EmailSenderType)emailSenderType,
                            GoogleClientId = googleClientId,
                            GoogleClientSecret = googleClientSecret
                        };
                    }
                }
            }
            // Null tells MigrateSystemConfigs there is no SMTP row to write.
            return null;
        }

        #endregion

        #region Migration 

        /// <summary>
        /// Builds the value array for one SystemConfig group row, in the same order as the column
        /// array in SetSystemConfig: id, tenant_id, plugin_key, settings_group_key, settings. For
        /// example, ("Preferences", prefs) gives a new GUID, null, "SystemConfig", "Preferences"
        /// and the UTF-8 bytes of prefs serialized to JSON. A null model stores a null settings
        /// value.
        /// </summary>
        private object[] GetSystemConfigData(string settingsGroupKey, object dataModel)
        {
            // Guid.NewGuid().ToString() uses the default hyphenated 36-character form, which
            // becomes the string id. The null in the second slot makes the row global, not tied to
            // any tenant.
            return new object[]
            {
                Guid.NewGuid().ToString(),
                null,
                "SystemConfig",
                settingsGroupKey,
                dataModel == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dataModel))
            };
        }

        /// <summary>
        /// Queues four inserts, one per group of the model, all under plugin key "SystemConfig".
        /// nameof makes the group keys the property names Preferences, ViewDecorations, CustomView
        /// and SecuritySettings, so renaming one of those properties changes the key this migration
        /// writes. Because the four group keys differ, the rows do not collide on the unique index
        /// over tenant, plugin and group keys.
        /// </summary>
        private void SetSystemConfig(MigrationBuilder migrationBuilder, SystemConfigModel sysConfig)
        {
            // The table and column names must match tenant_settings as it stands after the
            // AlterColumn in Up. The values from GetSystemConfigData are matched to these columns
            // by position.
            var tName = "tenant_settings";
            var columns = new string[] { "id", "tenant_id", "plugin_key", "settings_group_key", "settings" };
            // Preferences
            var data = GetSystemConfigData(nameof(SystemConfigModel.Preferences), sysConfig.Preferences);
            // InsertData only records an operation on the builder. The serialized bytes are fixed
            // at this point and are not read again from the model.
            migrationBuilder.InsertData(tName, columns, data);
            // ViewDecorations
            data = GetSystemConfigData(nameof(SystemConfigModel.ViewDecorations), sysConfig.ViewDecorations);
            migrationBuilder.InsertData(tName, columns, data);
            // CustomView
            data = GetSystemConfigData(nameof(SystemConfigModel.CustomView), sysConfig.CustomView);
            migrationBuilder.InsertData(tName, columns, data);
            // SecuritySettings
            data = GetSystemConfigData(nameof(SystemConfigModel.SecuritySettings), sysConfig.SecuritySettings);
            migrationBuilder.InsertData(tName, columns, data);
        }

        /// <summary>
        /// Queues a single global row under plugin key "EmailSetting" and group key "SMTPSettings".
        /// Unlike the system config rows, both keys are literal strings here. The values follow the
        /// same column order as GetSystemConfigData.
        /// </summary>
        private void SetSMTPSettings(MigrationBuilder migrationBuilder, EmailSettingSMTPSettings smtpSettings)
        {
            var tName = "tenant_settings";
            var columns = new string[] { "id", "tenant_id", "plugin_key", "settings_group_key", "settings" };
            // The five values line up with the column array by position: a new GUID id, a null
            // tenant_id, the two keys, then the JSON bytes of the whole SMTP model.
            var data = new object[]
            {
                Guid.NewGuid().ToString(),
                null,
                "EmailSetting",
                "SMTPSettings",
                smtpSettings == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(smtpSettings))
            };
            // Recorded after the four SystemConfig inserts when both reads found a row, so it runs
            // last of the five.
            migrationBuilder.InsertData(tName, columns, data);
        }

        /// <summary>
        /// Reads both old tables first and only then queues any writes. The reads run right away,
        /// through a context and connection of their own, while Up is still building its
        /// operations. The old tables therefore still exist when they are read, since the drops
        /// queued afterwards run later.
        /// </summary>
        private void MigrateSystemConfigs(MigrationBuilder migrationBuilder)
        {
            // Both stay null unless their table has a row, and each later write depends on that.
            SystemConfigModel sysConfig = null;
            EmailSettingSMTPSettings smtpSettings = null;
            // The connection settings come from the host configuration on
            // IdentityServiceExtensions.HostBuilderContext, so that configuration must be
            // reachable when the migration is built.
            var isDb = new ISDbHelper(IdentityServiceExtensions.HostBuilderContext.Configuration);
            // The context and its connection are disposed once both reads are done, before any
            // insert is queued.
            using (var context = isDb.GetISDbContext())
            {
                using (var dbConnection = context.Database.GetDbConnection())
                {
                    // A connection that is already open is used as it is. Only a closed one is
                    // opened here.
                    if (dbConnection.State != ConnectionState.Open)
                        dbConnection.Open();
                    // Both reads use the same connection one after another. Each method closes its
                    // reader before it returns, and that is what lets the second query run.
                    sysConfig = GetSystemConfig(dbConnection);
                    smtpSettings = GetSMTPSettins(dbConnection);
                }
            }
            // A missing row simply leaves out its inserts, so an empty system_configs table
            // produces no SystemConfig rows at all.
            if (sysConfig != null)
                SetSystemConfig(migrationBuilder, sysConfig);
            if (smtpSettings != null)
                SetSMTPSettings(migrationBuilder, smtpSettings);
        }
        #endregion
        /// <summary>
        /// The order of operations matters. tenant_id becomes nullable, then the global rows are
        /// inserted, then the old tables are dropped. The inserts would break the NOT NULL rule if
        /// they came first, and the data read for them would be gone if the drops ran earlier.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Makes tenant_id accept NULL so that the global rows from MigrateSystemConfigs can be
            // stored. oldClrType describes the column's current type for the provider.
            migrationBuilder.AlterColumn<string>(
                name: "tenant_id",
                table: "tenant_settings",
                nullable: true,
                oldClrType: typeof(string));
            // This is the point where the old tables are read and the inserts are queued after the
            // column change.
            MigrateSystemConfigs(migrationBuilder);
            // Dropped only after the inserts are queued. By then the rows have already been
            // captured into those operations.
            migrationBuilder.DropTable(
                name: "email_settings");

            // system_configs is dropped last. Up has already read its row.
            migrationBuilder.DropTable(
                name: "system_configs");
        }

        /// <summary>
        /// Recreates both old tables empty. The rows in tenant_settings are not copied back, and
        /// the global rows added by Up are removed here.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Making tenant_id required again only succeeds when no tenant_settings row still has
            // a null tenant_id, such as the global rows written by Up, so those are removed first.
            migrationBuilder.Sql("DELETE FROM tenant_settings WHERE tenant_id IS NULL");
            // oldNullable: true describes the column as Up left it. The DELETE above has to run
            // before this change.
            migrationBuilder.AlterColumn<string>(
                name: "tenant_id",
                table: "tenant_settings",
                nullable: false,
                oldClrType: typeof(string),
                oldNullable: true);

            // Recreates email_settings with the columns GetSMTPSettins reads by name, plus its id
            // key. Since Up reads by name, these names must stay in step with those reads for the
            // migration to run again after a rollback.
            migrationBuilder.CreateTable(
                name: "email_settings",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    email_sender_type = table.Column<int>(nullable: false),
                    enable_ssl = table.Column<bool>(nullable: false),
                    google_client_id = table.Column<string>(nullable: true),
                    google_client_secret = table.Column<string>(nullable: true),
                    password = table.Column<string>(nullable: true),
                    sender_email = table.Column<string>(nullable: true),
                    sender_name = table.Column<string>(nullable: true),
                    server_address = table.Column<string>(nullable: true),
                    server_port = table.Column<int>(nullable: false),
                    user_name = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The old table is keyed by the string id. Up never copies that id into
                    // tenant_settings.
                    table.PrimaryKey("PK_email_settings", x => x.id);
                });

            // Recreates system_configs with the columns GetSystemConfig reads. company_name is
            // required here because it is the primary key.
            migrationBuilder.CreateTable(
                name: "system_configs",
                columns: table => new
                {
                    company_name = table.Column<string>(nullable: false),
                    allow_user_reset_password = table.Column<bool>(nullable: false),
                    bg_image = table.Column<byte[]>(nullable: true),
                    css = table.Column<byte[]>(nullable: true),
                    html = table.Column<byte[]>(nullable: true),
                    locked_time = table.Column<int>(nullable: false),
                    login_page_tip = table.Column<string>(nullable: true),
                    logo = table.Column<byte[]>(nullable: true),
                    password_policy = table.Column<int>(nullable: false),
                    sys_icon = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    // Keying on company_name allows one row per company name, but GetSystemConfig
                    // only reads the first row it gets back.
                    table.PrimaryKey("PK_system_configs", x => x.company_name);
                });
        }

        /// <summary>
        /// Describes the whole entity model as it stands after this migration. The migrations
        /// tooling compares this model with the one for the next migration. It has to agree with
        /// the real schema, so an edit here without a matching schema change makes later diffs
        /// wrong.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MySQL caps identifiers at 64 characters. That is why the key, index and constraint
            // names below are short codes such as IX_TS_tid_pkey_grpkey.
            modelBuilder
                   .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                   .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // The composite key (ApiResourceName, Type) lets a resource list each claim type once.
            // The single-column index serves lookups by resource. The unique index repeats the key
            // columns under its own name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            // Name is the only key, and the claim, scope and secret tables below refer to it
            // through their ApiResourceName columns.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.HasKey("Name");

                    b.ToTable("api_resources");
                });

            // A join table between API resources and API scopes. The composite key stops the same
            // pair from being stored twice, and the two single-column indexes serve lookups from
            // either side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name");

                    b.HasKey("ApiResourceName", "ApiScopeName")
                        .HasName("PK_ARS_arname_asname");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARS_arname");

                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ARS_asname");

                    b.HasIndex("ApiResourceName", "ApiScopeName")
                        .IsUnique()
                        .HasName("IX_ARS_arname_asname");

                    b.ToTable("api_resource_scopes");
                });

            // Same shape as the resource claims table: one row per claim type per scope, keyed on
            // (ApiScopeName, Type).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims");
                });

            // The scope name is the key that api_resource_scopes and api_scope_claims refer to.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("api_scopes");
                });

            // The key (ApiResourceName, Type) allows one secret per type for each resource, so a
            // second secret of the same type needs a different Type. Expiration is a nullable
            // DateTime, so a row can be stored with no expiry.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.Property<DateTime>("Created")
                        .HasColumnName("created");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_AS_arname_type");

                    b.ToTable("api_secrets");
                });

            // Name and PropName are both required. Only Name has a unique index, so several claim
            // names may map to the same PropName.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnName("is_built_in");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnName("prop_name");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // Value is left out of the key, so each client holds at most one value per claim type.
            // Adding a second value for the same type means changing the key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasName("IX_CC_cid_type");

                    b.ToTable("client_claims");
                });

            // Each origin is stored at most once per client because of the composite key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Origin")
                        .HasColumnName("origin");

                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            // One row per grant type for each client. The key name and the index names use
            // different short codes, and each must match the database exactly as written.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("GrantType")
                        .HasColumnName("grant_type");

                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types");
                });

            // Lists the providers allowed for a client, one row per (ClientId, Provider) pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Provider")
                        .HasColumnName("provider");

                    b.HasKey("ClientId", "Provider")
                        .HasName("PK_CIR_cid_provd");

                    b.HasIndex("ClientId")
                        .HasName("IX_CIR_cid");

                    b.HasIndex("ClientId", "Provider")
                        .IsUnique()
                        .HasName("IX_CIR_cid_provd");

                    b.ToTable("client_idp_restrictions");
                });

            // Column names are shortened in places; for example, AbsoluteRefreshTokenLifetime maps
            // to abs_refresh_token_lifetime. Raw SQL must use the column names, not the property
            // names. ClientName and ClientSecret are the only required strings, and every int,
            // bool and DateTime property maps to a non-null column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("client_id");

                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnName("abs_refresh_token_lifetime");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnName("access_token_lifetime");

                    b.Property<int>("AccessTokenType")
                        .HasColumnName("access_token_type");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnName("allow_access_token_via_browser");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnName("allow_offline_access");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnName("allow_plain_text_pkce");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnName("allow_remember_consent");

                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnName("always_include_user_claims");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnName("always_send_client_claims");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnName("auth_code_lifetime");

                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnName("client_name");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnName("client_secret");

                    b.Property<string>("ClientUri")
                        .HasColumnName("client_uri");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnName("enable_local_login");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnName("identity_token_lifetime");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnName("include_jwt_id");

                    b.Property<string>("LogoUri")
                        .HasColumnName("logo_uri");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnName("logout_session_required");

                    b.Property<string>("LogoutUri")
                        .HasColumnName("logout_uri");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnName("prefix_client_claims");

                    b.Property<string>("ProtocolType")
                        .HasColumnName("protocol_type");

                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnName("refresh_token_expiration_type");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnName("refresh_token_usage");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnName("require_client_secret");

                    b.Property<bool>("RequireConsent")
                        .HasColumnName("require_consent");

                    b.Property<bool>("RequirePkce")
                        .HasColumnName("require_pkce");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnName("sliding_refresh_token_lifetime");

                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnName("update_token_claims_on_refresh");

                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            // The table name client_logout_redirect_uris differs from the entity name. Each URI is
            // stored once per client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnName("post_logout_redirect_uri");

                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris");
                });

            // Keyed on (ClientId, RedirectUri), so a client cannot list the same redirect URI
            // twice.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("RedirectUri")
                        .HasColumnName("redirect_uri");

                    b.HasKey("ClientId", "RedirectUri")
                        .HasName("PK_CRU_cid_reuri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CRU_cid");

                    b.HasIndex("ClientId", "RedirectUri")
                        .IsUnique()
                        .HasName("IX_CRU_cid_ruri");

                    b.ToTable("client_redirect_uris");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Scope")
                        .HasColumnName("scope");

                    b.HasKey("ClientId", "Scope")
                        .HasName("PK_CS_cid_scope");

                    b.HasIndex("ClientId")
                        .HasName("IX_CS_cid");

                    b.HasIndex("ClientId", "Scope")
                        .IsUnique()
                        .HasName("IX_CS_cid_scope");

                    b.ToTable("client_scopes");
                });

            // Holds the allowed values of a customizable property. The table name
            // custom_property_values is shorter than the entity name. Each value appears once per
            // property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnName("customize_property_id");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values");
                });

            // Name has a unique index, so two properties cannot share a name. User values refer to
            // the Id through user_properties.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<bool>("AllowUserEdit")
                        .HasColumnName("allow_user_edit");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<bool>("ShowInList")
                        .HasColumnName("show_in_list");

                    b.Property<bool>("ShowInProfile")
                        .HasColumnName("show_in_profile");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CP_name");

                    b.ToTable("customize_properties");
                });

            // ProviderName is the key. SettingsText holds that provider's settings as a single
            // string.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("provider_name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes");
                });

            // ExternalProvider, ExternalUserId and ExternalUserName are required. Their indexes
            // are not unique, so the same external id can appear under more than one row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnName("external_provider");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnName("external_user_email");

                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnName("external_user_id");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnName("external_user_mobile");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnName("external_user_name");

                    b.HasKey("Id");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasName("IX_EU_euname");

                    b.ToTable("external_users");
                });

            // Token and custom data are stored as byte arrays. The model declares no foreign key
            // from UserId to users, so these rows are not removed when a user is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time");

                    b.Property<byte[]>("CustomData")
                        .HasColumnName("custom_data");

                    b.Property<string>("Provider")
                        .HasColumnName("provider");

                    b.Property<byte[]>("TokenData")
                        .HasColumnName("token_data");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("external_user_tokens");
                });

            // HasMaxLength(8000) on Data limits the column length the provider creates for it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("key");

                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasMaxLength(8000);

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Key is the only key. Expiration is nullable, and Data is capped at 8000 characters
            // like the Google data table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("key");

                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasMaxLength(8000);

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration");

                    b.Property<string>("SubjectId")
                        .HasColumnName("subject_id");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // Path is unique across all groups. ParentGroupId is only indexed and has no declared
            // relationship, so the database does not check it against groups.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<string>("ParentGroupId")
                        .HasColumnName("parent_group_id");

                    b.Property<string>("Path")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_G_name");

                    b.HasIndex("ParentGroupId")
                        .HasName("IX_G_pgid");

                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_G_path");

                    b.ToTable("groups");
                });

            // One row per claim type per identity resource, with the same key-and-index pattern as
            // the API claim tables.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnName("identity_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("IdentityResourceName", "Type")
                        .HasName("PK_IRC_irname_type");

                    b.HasIndex("IdentityResourceName")
                        .HasName("IX_IRC_irname");

                    b.HasIndex("IdentityResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_IRC_irname_type");

                    b.ToTable("identity_resource_claims");
                });

            // Identity resources are keyed by name, and identity_resource_claims refers to that
            // name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("identity_resources");
                });

            // Key, Content and CreationDateStr map to the column and table names exactly as
            // written here. Any change to them must be made in the database as well.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("ffz");

                    b.Property<string>("Content")
                        .HasColumnName("$$cas245");

                    b.Property<string>("CreationDateStr")
                        .HasColumnName("vew3x");

                    b.HasKey("Key");

                    b.ToTable("$$zz_z");
                });

            // Records failed login attempts through ErrorCount and LastTryTimeUTC. Username has a
            // non-unique index, so the same name can appear in several rows, for example under
            // different providers.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<int>("ErrorCount")
                        .HasColumnName("error_count");

                    b.Property<DateTime>("LastTryTimeUTC")
                        .HasColumnName("last_try_time_utc");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Username")
                        .HasName("IX_LL_name");

                    b.ToTable("login_logs");
                });

            // The column name order is an SQL keyword, so raw SQL that touches this column must
            // quote it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Code and Email are required. ConfirmTime is nullable, so an unconfirmed request
            // keeps it null. UserId has no declared relationship to users.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnName("code");

                    b.Property<DateTime?>("ConfirmTime")
                        .HasColumnName("confirm_time");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnName("email");

                    b.Property<DateTime>("ExpireTime")
                        .HasColumnName("expire_time");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("reset_password_histories");
                });

            // The key runs (InnerRoleId, ExternalRole), while the unique index puts ExternalRole
            // first, which serves lookups that start from the external role.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnName("inner_role_id");

                    b.Property<string>("ExternalRole")
                        .HasColumnName("external_role");

                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasName("IX_RM_er");

                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            // The unique index on (Name, TenantId) keeps role names distinct within a tenant. In
            // MySQL, NULLs count as distinct in a unique index, so rows with a null TenantId are
            // not checked against each other.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnName("allow_edit_permissions");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnName("is_builtin");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_R_name");

                    b.HasIndex("TenantId")
                        .HasName("IX_R_tntid");

                    b.HasIndex("Name", "TenantId")
                        .IsUnique()
                        .HasName("IX_R_rname_tntid");

                    b.ToTable("roles");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnName("role_id");

                    b.Property<string>("PermissionName")
                        .HasColumnName("permission_name");

                    b.HasKey("RoleId", "PermissionName")
                        .HasName("PK_RP_rid_pname");

                    b.HasIndex("RoleId")
                        .HasName("IX_RP_rid");

                    b.HasIndex("RoleId", "PermissionName")
                        .IsUnique()
                        .HasName("IX_RP_rid_pname");

                    b.ToTable("role_permissions");
                });

            // Ordinal is a plain int column alongside Enabled and SettingsText. Nothing in the
            // model makes it unique.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("provider_name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("Ordinal")
                        .HasColumnName("ordinal");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers");
                });

            // Path is unique across all tenants, while Name is unique only among siblings through
            // (ParentTenantId, Name). For example, two tenants named Sales may exist under
            // different parents but not under the same one.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name");

                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.Property<string>("ParentTenantId")
                        .HasColumnName("parent_tenant_id");

                    b.Property<string>("Path")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_T_name");

                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_T_path");

                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasName("IX_T_ptid_tname");

                    b.ToTable("tenants");
                });

            // Name is required and unique across all tenant properties. ValueType is stored as an
            // int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name");

                    b.Property<bool>("Required")
                        .HasColumnName("required");

                    b.Property<int>("ValueType")
                        .HasColumnName("value_type");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_TP_name");

                    b.ToTable("tenant_props");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .HasColumnName("tenant_prop_id");

                    b.Property<bool>("AllowSubTenantEditing")
                        .HasColumnName("allow_sub_tenant_editing");

                    b.Property<bool>("AllowSubTenantViewing")
                        .HasColumnName("allow_sub_tenant_viewing");

                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPR_tid_pid");

                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // The (TenantId, TenantPropId) index is not unique, so one tenant can hold several
            // value rows for the same property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .IsRequired()
                        .HasColumnName("tenant_prop_id");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId")
                        .HasName("IX_TPV_tid");

                    b.HasIndex("TenantPropId")
                        .HasName("IX_TPV_tpid");

                    b.HasIndex("TenantId", "TenantPropId")
                        .HasName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // TenantId carries no IsRequired, which matches the nullable column Up creates for the
            // global rows. Because MySQL counts NULLs as distinct in a unique index, rows with a
            // null TenantId are not made unique on plugin and group keys by this index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("PluginKey")
                        .HasColumnName("plugin_key");

                    b.Property<byte[]>("Settings")
                        .HasColumnName("settings");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnName("settings_group_key");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasName("IX_TS_tid_pkey_grpkey");

                    b.ToTable("tenant_settings");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<byte[]>("Image")
                        .HasColumnName("image");

                    b.Property<DateTime>("LastModified")
                        .HasColumnName("last_modified");

                    b.HasKey("UserId");

                    b.ToTable("user_avatar");
                });

            // Keyed on (UserId, Name), so each claim name holds one value per user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<string>("Name")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    b.HasKey("UserId", "Name")
                        .HasName("PK_UC_uid_cname");

                    b.HasIndex("UserId")
                        .HasName("IX_UC_uid");

                    b.HasIndex("UserId", "Name")
                        .IsUnique()
                        .HasName("IX_UC_uid_name");

                    b.ToTable("user_claims");
                });

            // The key (UserId, UserProvider) allows one default tenant per user for each provider.
            // TenantId has no declared relationship here.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserDefaultTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<string>("UserProvider")
                        .HasColumnName("user_provider");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.HasKey("UserId", "UserProvider")
                        .HasName("PK_UDT_uid_uidp");

                    b.HasIndex("UserId", "UserProvider")
                        .IsUnique()
                        .HasName("IX_UDT_uid_uidp");

                    b.ToTable("user_default_tenants");
                });

            // The key puts GroupId first and the unique index puts UserId first, so both
            // directions have a composite index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnName("group_id");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.HasKey("GroupId", "UserId")
                        .HasName("PK_UG_gid_uid");

                    b.HasIndex("GroupId")
                        .HasName("IX_UG_gid");

                    b.HasIndex("UserId")
                        .HasName("IX_UG_uid");

                    b.HasIndex("UserId", "GroupId")
                        .IsUnique()
                        .HasName("IX_UG_uid_gid");

                    b.ToTable("user_groups");
                });

            // ExternalUserId is the key and also has its own index, IX_UM_euid. The unique index
            // pairs it with InnerUserId, so one inner user can be mapped from several external
            // ids.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("external_user_id");

                    b.Property<string>("InnerUserId")
                        .HasColumnName("inner_user_id");

                    b.HasKey("ExternalUserId");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasName("IX_UM_iuid");

                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasName("IX_UM_iuid_euid");

                    b.ToTable("user_mappings");
                });

            // Email and Username are unique only together with ProviderId. For example, the
            // username admin may exist once under each provider. The single-column indexes serve
            // lookups that do not give a provider.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("Avatar")
                        .HasColumnName("avatar");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .HasColumnName("email");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<string>("FirstName")
                        .HasColumnName("first_name");

                    b.Property<string>("FullName")
                        .HasColumnName("full_name");

                    b.Property<string>("LastName")
                        .HasColumnName("last_name");

                    b.Property<string>("Mobile")
                        .HasColumnName("mobile");

                    b.Property<string>("PasswordHash")
                        .HasColumnName("password_hash");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Email")
                        .HasName("IX_U_email");

                    b.HasIndex("Username")
                        .HasName("IX_U_name");

                    b.HasIndex("Email", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_email_pid");

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // PropertyId and UserId are required. Their pair has an index that is not unique, so a
            // user can hold several values for one property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("PropertyId")
                        .IsRequired()
                        .HasColumnName("property_id");

                    b.Property<string>("PropertyValue")
                        .HasColumnName("property_value");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("PropertyId")
                        .HasName("IX_UP_pid");

                    b.HasIndex("UserId")
                        .HasName("IX_UP_uid");

                    b.HasIndex("UserId", "PropertyId")
                        .HasName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<string>("RoleId")
                        .HasColumnName("role_id");

                    b.HasKey("UserId", "RoleId")
                        .HasName("PK_UR_uid_rid");

                    b.HasIndex("RoleId")
                        .HasName("IX_UR_rid");

                    b.HasIndex("UserId")
                        .HasName("IX_UR_uid");

                    b.HasIndex("UserId", "RoleId")
                        .IsUnique()
                        .HasName("IX_UR_uid_rid");

                    b.ToTable("user_roles");
                });

            // Keyed on (TenantId, UserId), with a separate index on each column for lookups from
            // either side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.HasKey("TenantId", "UserId")
                        .HasName("PK_UT_tid_uid");

                    b.HasIndex("TenantId")
                        .HasName("IX_UT_tid");

                    b.HasIndex("UserId")
                        .HasName("IX_UT_uid");

                    b.ToTable("user_tenants");
                });

            // Relationships start here. Each one names its constraint and cascades deletes from
            // the principal row to these dependent rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARC_ar_uc");
                });

            // Both sides cascade, so deleting either the resource or the scope removes the link
            // row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARS_ar_ars");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARS_as_ar");
                });

            // Deleting a scope removes its claim rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ASC_as_uc");
                });

            // Deleting an API resource removes its secrets, as well as its claims and scope links
            // above.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_AS_ar_as");
                });

            // The client relationships that follow all use ClientId against the client key.
            // Deleting a client clears its claims, origins, grant types, restrictions, redirect
            // URIs and scopes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CC_clt_clm");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CCO_clt_aco");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CGT_clt_agt");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CIR_clt_ipr");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CPLRU_clt_plruri");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CRU_clt_ruri");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CS_clt_as");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CPAV_cp_av");
                });

            // The foreign key points at ExternalUserModel's primary key Id, because no principal
            // key is named.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_EUA_eu_ea");
                });

            // Identity resource claims are removed along with their resource.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_IRC_ir_uc");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_R_tntroles");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_RP_role_perm");
                });

            // A restriction row is removed when either its tenant or its property is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPR_tnt_tpr");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPR_tprop_tpr");
                });

            // Same pattern as the restrictions: deleting either a tenant or a property clears the
            // matching values.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPV_tnt_tpv");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPV_tp_tpv");
                });

            // The cascade reaches only rows whose TenantId matches a tenant. The global rows from
            // Up have a null TenantId and are untouched by tenant deletes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TS_tnt_tsets");
                });

            // For a one-to-one relationship the dependent type has to be named, so it is passed
            // here along with UserId.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UA_user_uatr");
                });

            // A user's extra claims are deleted with the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UC_user_uclm");
                });

            // Group membership rows go when either the group or the user is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UG_grp_ugrp");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UG_user_ugrp");
                });

            // Property values are removed along with either the property definition or the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UP_prop_uprop");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UP_user_uprop");
                });

            // Deleting a role or a user removes the matching user-role rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UR_role_urole");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UR_user_urole");
                });

            // Tenant membership rows are removed when either the tenant or the user is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_tnt_utnt");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserTenants")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_user_utnt");
                });
        }
    }
}
