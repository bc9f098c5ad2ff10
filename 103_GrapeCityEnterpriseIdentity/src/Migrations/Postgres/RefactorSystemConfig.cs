/*
 * Moves the single-row system configuration and email settings out of their own tables into
 * generic tenant_settings rows, then drops the old tables; Down reverses the schema change. Up
 * first makes tenant_settings.tenant_id nullable. MigrateSystemConfigs then reads the old rows at
 * once through a separate context's open connection, and GetSystemConfig and GetSMTPSettins map
 * them into settings models. SetSystemConfig and SetSMTPSettings queue one InsertData per settings
 * group, each serialized to UTF-8 JSON. Because those reads run while Up is still building its
 * operation list, the queued DropTable calls cannot have run yet. The inserts are queued after the
 * column change they depend on and before the drops. BuildTargetModel records the full EF Core
 * model after this step, including the tenant_settings unique index and the cascade relationships
 * among users, roles, tenants and clients.
 */
using System;
using System.Data.Common;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Newtonsoft.Json;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    /// <summary>
    /// DbContext ties this migration to PostgresISDbContext, so it is only applied for that
    /// context. EF Core orders migrations by the Migration id string, so the id fixes where this
    /// one runs in the history.
    /// </summary>
    [DbContext(typeof(PostgresISDbContext))]
    [Migration("20200724020437_RefactorSystemConfig")]
    public class RefactorSystemConfig : Migration
    {
        /// <summary>
        /// Reads the first row of system_configs on an already open connection and maps its columns
        /// into a SystemConfigModel with four sub-objects. Returns null when the table has no rows.
        /// Read is called once, so any further rows are ignored. The connection must be open before
        /// the call, which MigrateSystemConfigs ensures.
        /// </summary>
        private SystemConfigModel GetSystemConfig(DbConnection dbConnection)
        {
            // The command and reader are declared with using var, so both are disposed when the
            // method returns. MigrateSystemConfigs runs the email_settings query next on the same
            // connection, and Npgsql allows only one open reader per connection at a time.
            using var command = dbConnection.CreateCommand();
            // Columns are read by name below, so the order SELECT * returns them in does not
            // matter. Every named column must exist, though, or the reader's string indexer
            // throws.
            command.CommandText = "SELECT * FROM system_configs";
            using var reader = command.ExecuteReader();
            // Only the first row is used. With an empty table Read returns false and control falls
            // through to return null.
            if (reader.Read())
            {
                // as string turns a DBNull value into null instead of throwing, so the nullable
                // text columns company_name and login_page_tip arrive as null when empty.
                string companyName = reader["company_name"] as string;
                // The image and markup columns are bytea and are read as byte arrays. A DBNull
                // becomes null here and stays null through the ternary conversions below.
                byte[] SysIcon = reader["sys_icon"] as byte[];
                byte[] logo = reader["logo"] as byte[];
                byte[] bgImage = reader["bg_image"] as byte[];
                // Direct casts, unlike the as reads, throw InvalidCastException on DBNull or on a
                // different numeric type. So password_policy, locked_time and
                // allow_user_reset_password must hold non-null int and bool values. Down recreates
                // exactly those columns as non-nullable int and bool.
                int passwordPolicy = (int)reader["password_policy"];
                int lockedTime = (int)reader["locked_time"];
                string loginPageTip = reader["login_page_tip"] as string;
                byte[] css = reader["css"] as byte[];
                byte[] html = reader["html"] as byte[];
                bool allowUserResetPassword = (bool)reader["allow_user_reset_password"];
                // Builds the nested model whose Preferences, ViewDecorations, CustomView and
                // SecuritySettings parts each become their own tenant_settings row later. Each
                // byte array is decoded as UTF-8 text into a string property: bytes 0x61 0x62
                // become "ab", an empty array becomes an empty string, and null stays null. The
                // #nullable directives around Css and Html only change compile-time nullability
                // warnings and do not affect the values.
                return new SystemConfigModel
                {
                    Preferences = new SystemConfigPreferences
                    {
                        CompanyName = companyName,
                        SysIcon = SysIcon == null ? null : Encoding.UTF8.GetString(SysIcon),
                        ShowGlobalTenant = false //v.4.0.60 不迁移旧配置
                    },
                    ViewDecorations = new SystemConfigViewDecorations
                    {
                        Logo = logo == null ? null : Encoding.UTF8.GetString(logo),
                        BgImage = bgImage == null ? null : Encoding.UTF8.GetString(bgImage)
                    },
                    CustomView = new SystemConfigCustomView
                    {
                        LoginPageTip = loginPageTip,
#nullable enable
                        Css = css == null ? null : Encoding.UTF8.GetString(css),
                        Html = html == null ? null : Encoding.UTF8.GetString(html)
#nullable disable
                    },
                    SecuritySettings = new SystemConfigSecuritySettings
                    {
                        AllowUserResetPassword = allowUserResetPassword,
                        PasswordPolicy = (PasswordPolicy)passwordPolicy,
                        LockedTime = lockedTime
                    }
                };
            }
            // Reached only when system_configs is empty. MigrateSystemConfigs then queues no
            // SystemConfig rows at all.
            return null;
        }

        /// <summary>
        /// Follows the same pattern as GetSystemConfig for email_settings: reads only the first row
        /// and maps the ten mail columns into an EmailSettingSMTPSettings. Returns null for an
        /// empty table. The old id column is not read; the new tenant_settings row gets a fresh
        /// GUID instead.
        /// </summary>
        private EmailSettingSMTPSettings GetSMTPSettins(DbConnection dbConnection)
        {
            // Disposed on return like the system_configs command, so no reader is left open when
            // MigrateSystemConfigs disposes the connection.
            using var command = dbConnection.CreateCommand();
            command.CommandText = "SELECT * FROM email_settings";
            using var reader = command.ExecuteReader();
            if (reader.Read())
            {
                string serverAddress = reader["server_address"] as string;
                // server_port, enable_ssl and email_sender_type are cast directly, so they must be
                // non-null int and bool values. The string columns use as and come through as null
                // on DBNull.
                int serverPort = (int)reader["server_port"];
                bool enableSSL = (bool)reader["enable_ssl"];
                string userName = reader["user_name"] as string;
                string password = reader["password"] as string;
                string senderName = reader["sender_name"] as string;
                string senderEmail = reader["sender_email"] as string;
                // Casting the int to EmailSenderType never throws, because C# keeps any int value
                // in an enum even when it matches no named member. An unknown sender type number
                // is therefore carried over unchanged.
                int emailSenderType = (int)reader["email_sender_type"];
                string googleClientId = reader["google_client_id"] as string;
                string googleClientSecret = reader["google_client_secret"] as string;
                return new EmailSettingSMTPSettings
                {
                    ServerAddress = serverAddress,
                    ServerPort = serverPort,
                    EnableSSL = enableSSL,
                    UserName = userName,
                    Password = password,
                    SenderName = senderName,
                    SenderEmail = senderEmail,
                    EmailSenderType = (EmailSenderType)emailSenderType,
                    GoogleClientId = googleClientId,
                    GoogleClientSecret = googleClientSecret
                };
            }
            // An empty email_settings table makes MigrateSystemConfigs skip the SMTP insert while
            // the system settings are still migrated.
            return null;
        }

        /// <summary>
        /// Builds one row's values for tenant_settings, in the same order as the columns array in
        /// SetSystemConfig. The values are a new GUID id, a null tenant_id so the row belongs to no
        /// tenant, the fixed plugin key SystemConfig, the group key passed in, and the model
        /// serialized with Newtonsoft.Json and encoded as UTF-8 bytes. For example, a Preferences
        /// object with CompanyName Demo becomes JSON text containing "CompanyName":"Demo", stored
        /// as bytes. A null model stores null.
        /// </summary>
        private object[] GetSystemConfigData(string settingsGroupKey, object dataModel)
        {
            // Guid.NewGuid().ToString() gives the 36-character hyphenated form, which fits the
            // string Id key of TenantSettingModel. A new id on each call keeps the four rows
            // inserted by SetSystemConfig distinct.
            object[] data = new object[] {
                Guid.NewGuid().ToString(), null, "SystemConfig", settingsGroupKey,
                dataModel == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dataModel))
            };
            return data;
        }

        /// <summary>
        /// Queues four InsertData operations, one per settings group, all under plugin key
        /// SystemConfig with a null tenant_id. These rows cannot collide on the unique index over
        /// tenant_id, plugin_key and settings_group_key, because their group keys differ and
        /// PostgreSQL treats nulls in a unique index as distinct anyway. sysConfig must be
        /// non-null, which the caller checks.
        /// </summary>
        private void SetSystemConfig(MigrationBuilder migrationBuilder, SystemConfigModel sysConfig)
        {
            var tableName = "tenant_settings";
            // InsertData pairs columns and values by position, so this order must match the order
            // of the array built by GetSystemConfigData.
            var columns = new[] { "id", "tenant_id", "plugin_key", "settings_group_key", "settings" };
            // The literal group keys Preferences, ViewDecorations, CustomView and SecuritySettings
            // are what identify each part inside tenant_settings once the old table is gone.
            object[] data = GetSystemConfigData("Preferences", sysConfig.Preferences);
            // InsertData only adds an operation to the builder. The row is written when the
            // operations execute, after the AlterColumn in Up has made tenant_id nullable.
            migrationBuilder.InsertData(tableName, columns, data);
            data = GetSystemConfigData("ViewDecorations", sysConfig.ViewDecorations);
            migrationBuilder.InsertData(tableName, columns, data);
            data = GetSystemConfigData("CustomView", sysConfig.CustomView);
            migrationBuilder.InsertData(tableName, columns, data);
            data = GetSystemConfigData("SecuritySettings", sysConfig.SecuritySettings);
            migrationBuilder.InsertData(tableName, columns, data);
        }

        /// <summary>
        /// Queues a single tenant_settings row with plugin key EmailSetting and group key
        /// SMTPSettings, holding the SMTP model as UTF-8 JSON. GetSystemConfigData cannot be reused
        /// here because it fixes the plugin key to SystemConfig, so the same value layout is
        /// written out inline.
        /// </summary>
        private void SetSMTPSettings(MigrationBuilder migrationBuilder, EmailSettingSMTPSettings smtpSettings)
        {
            var tableName = "tenant_settings";
            var columns = new[] { "id", "tenant_id", "plugin_key", "settings_group_key", "settings" };
            // Values follow the column order id, tenant_id, plugin_key, settings_group_key,
            // settings. tenant_id is null, as for the system config rows, so this row also belongs
            // to no tenant.
            object[] data = new object[]
            {
                Guid.NewGuid().ToString(), null, "EmailSetting", "SMTPSettings",
                smtpSettings == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(smtpSettings))
            };
            migrationBuilder.InsertData(tableName, columns, data);
        }

        /// <summary>
        /// Reads both old configurations immediately, while Up is still building operations and the
        /// old tables therefore still exist. It then queues inserts only for the parts that were
        /// found. The reads go through a fresh context built by ISDbHelper from the host
        /// configuration, so IdentityServiceExtensions.HostBuilderContext must already be set when
        /// this runs; otherwise accessing its Configuration throws.
        /// </summary>
        private void MigrateSystemConfigs(MigrationBuilder migrationBuilder)
        {
            ISDbHelper dbHelper = new ISDbHelper(IdentityServiceExtensions.HostBuilderContext.Configuration);
            SystemConfigModel sysConfig;
            EmailSettingSMTPSettings smtpSettings;
            // The context and its connection are both disposed at the end of these using blocks,
            // before any queued operation executes. Only the two mapped models outlive them.
            using (var isDbContext = dbHelper.GetISDbContext())
            {
                using (var dbConnection = isDbContext.Database.GetDbConnection())
                {
                    // GetDbConnection can hand back a connection that is not open yet, and the
                    // helper methods execute commands directly, so it is opened here. The state
                    // check avoids calling Open on a connection that is already open, which would
                    // throw.
                    if (dbConnection.State != System.Data.ConnectionState.Open)
                        dbConnection.Open();
                    // The two reads run one after the other on the same connection.
                    // GetSystemConfig has disposed its reader before GetSMTPSettins opens its own.
                    sysConfig = GetSystemConfig(dbConnection);
                    smtpSettings = GetSMTPSettins(dbConnection);
                }
            }
            // Each part is migrated on its own. An empty system_configs table still lets the SMTP
            // row be inserted, and the reverse.
            if (sysConfig != null)
                SetSystemConfig(migrationBuilder, sysConfig);
            if (smtpSettings != null)
                SetSMTPSettings(migrationBuilder, smtpSettings);
        }

        /// <summary>
        /// Order matters here, and queued operations run in the order they are added. tenant_id is
        /// made nullable first, because every migrated row is inserted with a null tenant_id. The
        /// inserts are queued next. The drops come last, and the reads inside MigrateSystemConfigs
        /// happen at the moment it is called, so they see the old tables.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only nullability changes; the column stays a string. oldClrType describes the prior
            // column, and oldNullable is left at its default of false, recording that the column
            // was NOT NULL before.
            migrationBuilder.AlterColumn<string>(
                name: "tenant_id",
                table: "tenant_settings",
                nullable: true,
                oldClrType: typeof(string));

            //此处数据迁移，尽量在drop table前操作
            MigrateSystemConfigs(migrationBuilder);

            // Dropping email_settings and system_configs removes the only source of the migrated
            // values. Down can recreate these tables but not their contents.
            migrationBuilder.DropTable(
                name: "email_settings");

            migrationBuilder.DropTable(
                name: "system_configs");
        }

        /// <summary>
        /// Reverses the schema side of Up in three steps: it removes rows with a null tenant_id,
        /// restores NOT NULL on tenant_id, and recreates the two old tables. The settings Up moved
        /// are deleted and not written back, so after Down, system_configs and email_settings have
        /// no rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Must run before the AlterColumn below, because PostgreSQL refuses to set NOT NULL
            // while any row still holds null. It deletes every tenant-less settings row, not only
            // those inserted by Up.
            migrationBuilder.Sql("DELETE FROM tenant_settings WHERE tenant_id IS NULL");
            // oldNullable true records that the column currently allows null, matching the state
            // Up left behind.
            migrationBuilder.AlterColumn<string>(
                name: "tenant_id",
                table: "tenant_settings",
                nullable: false,
                oldClrType: typeof(string),
                oldNullable: true);

            // Recreates email_settings with a string id primary key; the table starts empty. The
            // value-type columns email_sender_type, enable_ssl and server_port are NOT NULL, which
            // the direct casts in GetSMTPSettins depend on if Up reads this table again.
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
                    table.PrimaryKey("PK_email_settings", x => x.id);
                });

            // Recreates system_configs keyed by company_name, so company_name is NOT NULL and at
            // most one row per company name can exist. GetSystemConfig reads only the first row
            // the query returns. The value-type columns are NOT NULL, matching the direct casts
            // there.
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
                    table.PrimaryKey("PK_system_configs", x => x.company_name);
                });
        }

        /// <summary>
        /// Describes the complete EF Core model as it stands after this migration. EF Core compares
        /// against it when it computes the changes for the next migration; it is not run against
        /// the database. Entity types are referred to by name strings, so a renamed model class is
        /// not followed here automatically.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.SerialColumn)
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // The composite key (ApiResourceName, Type) already lets each claim type appear once
            // per API resource: resource orders with claim type email can have only one row. The
            // unique index repeats that pair under its own name, and IX_ARC_arname serves lookups
            // by resource alone.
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

            // Keyed by Name alone, so API resource names are unique across the table. The claim,
            // scope-link and secret tables refer to this name through their ApiResourceName
            // foreign keys.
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

            // Join table between API resources and API scopes. The pair forms the key, and there
            // is an index on each side so lookups from either direction are indexed. The
            // relationships at the end of this method cascade deletes from both sides.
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

            // Same shape as the resource claims: one row per claim type per scope, keyed by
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

            // Scopes are keyed by name only. Bool columns such as emphasize and
            // show_in_discovery_document are NOT NULL because bool is a value type, while the
            // description strings may be null.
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

            // Secrets are keyed by (ApiResourceName, Type), so a resource holds at most one secret
            // of each type; a second secret needs a different type string. Expiration is DateTime?
            // and therefore nullable, while Created is a required timestamp.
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

            // Name is both required and uniquely indexed, so each claim name has one mapping.
            // PropName has only a non-unique index, so two claim names may map to the same
            // property name.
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

            // One value per claim type per client. The key covers ClientId and Type but not Value,
            // so a second value for the same type collides with the first.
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

            // Each origin appears once per client, and the same origin string may be allowed for
            // many different clients.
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

            // Each grant type appears once per client through the (ClientId, GrantType) key, with
            // a non-unique index for listing a client's grant types.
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

            // Restricts a client to named identity providers, one row per provider per client.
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

            // Only ClientName and ClientSecret are marked required, so they and the int and bool
            // columns are NOT NULL. The other strings, such as ClientUri, LogoUri and Description,
            // may be null. The lifetime columns are plain ints with no range set here.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("client_id");

                    // Several column names are shorter than their property names:
                    // AbsoluteRefreshTokenLifetime maps to abs_refresh_token_lifetime,
                    // AlwaysIncludeUserClaimsInIdToken to always_include_user_claims, and
                    // UpdateAccessTokenClaimsOnRefresh to update_token_claims_on_refresh. Raw SQL
                    // must use the column names.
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

            // Stored in client_logout_redirect_uris, a table name different from the entity name.
            // The whole URI is part of the key, so one client cannot register the same URI twice.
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

            // Redirect URIs follow the same rule: the URI is part of the key, so it is unique per
            // client but may repeat across clients.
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

            // Lists the allowed values of a customize property, keyed by (CustomizePropertyId,
            // Value), so each value appears once per property. The table is named
            // custom_property_values.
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

            // Name has a unique index but is not marked required, so it maps to a nullable column.
            // PostgreSQL lets several rows hold null there, because nulls are distinct in a unique
            // index.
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

            // Keyed by provider name. SettingsText holds the provider's settings as unbounded text
            // with no length limit set here.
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

            // One value per attribute name per external user, keyed by (ExternalUserId, Name). The
            // relationship declared near the end gives no principal key, so ExternalUserId here
            // refers to the Id key of external_users, not to its external_user_id column.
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

            // ExternalProvider, ExternalUserId and ExternalUserName are required, but neither
            // index is unique, so several rows may share an external user id or name.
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

            // Token and custom data are stored as byte arrays. No index besides the Id key is
            // declared, so nothing here indexes user_id or provider.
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

            // HasMaxLength(8000) makes Npgsql map Data to character varying(8000), so PostgreSQL
            // rejects longer strings.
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

            // Grants use the same 8000-character limit on Data. Expiration is nullable, and
            // SubjectId, ClientId and Type carry no index in this model.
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

            // Path has a unique index while Name does not, so two groups can share a name as long
            // as their paths differ. ParentGroupId is indexed, but no relationship to a parent
            // group is declared.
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

            // One row per claim type per identity resource, the same shape as the API resource
            // claims.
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

            // Same layout as ApiScopeModel plus an Enabled flag, keyed by name.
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

            // Maps Key, Content and CreationDateStr to the table and column names given here
            // exactly as written. EF Core quotes identifiers in the SQL it generates, so these
            // names are used unchanged.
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

            // ErrorCount and LastTryTimeUTC are NOT NULL. Username is indexed without uniqueness,
            // so more than one log row may exist for a username.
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

            // The Order property maps to a column named order, a reserved word in SQL. EF Core
            // quotes it in generated SQL, and hand-written SQL must quote it too.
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

            // Code and Email are required. ConfirmTime is nullable, while CreationTime and
            // ExpireTime are not. The table is named reset_password_histories.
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

            // The key is (InnerRoleId, ExternalRole), and the unique index lists the same two
            // columns in reverse order, so lookups that start from ExternalRole can use an index.
            // External role Sales mapped to inner role r1 can exist only once.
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

            // Role names are unique per tenant through the (Name, TenantId) index: two roles named
            // admin in one tenant collide, while the same name in two tenants is allowed. TenantId
            // is not required, and nulls are distinct in PostgreSQL unique indexes, so roles
            // without a tenant are not held to unique names by this index.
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

            // Each permission name appears once per role. No relationship from PermissionName to
            // the permissions table is declared in this model.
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

            // Ordinal is a plain int column, and nothing here makes ordinals unique across
            // providers.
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

            // Tenant names are unique among siblings through (ParentTenantId, Name), and Path is
            // unique across all tenants. Two tenants named Sales may exist under different parents
            // but not under the same one. A null ParentTenantId counts as distinct in the unique
            // index, so top-level tenants are not held to unique names by it.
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

            // Name is required and unique. ValueType is stored as a plain int.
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

            // Keyed by (TenantId, TenantPropId). The index on TenantPropId has no explicit name,
            // so EF Core derives one from the table and column names.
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
            // value rows for the same property. The restriction table differs here, because its
            // key covers that pair.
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

            // This is the table the migrated settings go into. TenantId, PluginKey and
            // SettingsGroupKey are all nullable, and their combination has a unique index. Because
            // PostgreSQL treats nulls as distinct, this index does not keep the rows Up inserts
            // with a null tenant_id unique, whereas rows for a real tenant are held unique.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<string>("PluginKey")
                        .HasColumnName("plugin_key");

                    // Holds the UTF-8 JSON bytes written by GetSystemConfigData and
                    // SetSMTPSettings, or null for a null model.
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

            // UserId is both the key and the foreign key, so each user has at most one avatar row.
            // The one-to-one relationship is declared near the end.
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

            // One value per claim name per user, keyed by (UserId, Name).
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

            // One default tenant per user per provider, keyed by (UserId, UserProvider). No
            // relationship ties TenantId to tenants in this model, so deleting a tenant does not
            // cascade here.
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

            // Join table of users and groups, with an index on each side and a unique index on the
            // reversed pair.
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

            // ExternalUserId is the key, so each external id maps to exactly one inner user.
            // Through the non-unique InnerUserId index, one inner user may be reached from many
            // external ids.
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

            // Usernames and emails are unique per provider: (Username, ProviderId) and (Email,
            // ProviderId) are unique, so the same username under two providers is allowed. These
            // columns are nullable, and nulls are distinct in unique indexes, so users with a null
            // email do not conflict.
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

            // PropertyId and UserId are required. The (UserId, PropertyId) index is not unique, so
            // a user can hold several values for one property.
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

            // Each role is assigned once per user through the (UserId, RoleId) key, with indexes
            // on both sides.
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

            // The composite key alone makes each user-tenant pair unique; this join table has no
            // separate unique index.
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

            // From here on, relationships are configured apart from the properties. Every one of
            // them uses cascade delete, so removing a principal row removes its dependent rows in
            // the database.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // An API resource-scope link is removed when either its resource or its scope is
            // deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARS_ar_ars")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ARS_as_ar")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ASC_as_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a client cascades to its claims here and, through the following blocks, to
            // its CORS origins, grant types, IdP restrictions, post-logout redirect URIs, redirect
            // URIs and scopes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CC_clt_clm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CCO_clt_aco")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CGT_clt_agt")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CIR_clt_ipr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CPLRU_clt_plruri")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CRU_clt_ruri")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CS_clt_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Attributes go with their external user. The foreign key targets that user's Id key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .HasConstraintName("FK_EUA_eu_ea")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .HasConstraintName("FK_IRC_ir_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Tenant deletion cascades through roles: deleting tenant T removes its roles, and
            // each removed role then removes its role_permissions and user_roles rows through the
            // cascades declared below.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_R_tntroles")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_RP_role_perm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting either the tenant or the tenant prop removes the restriction row. The
            // navigation name TenantpropRestrictions is a string here and has to match the
            // collection on TenantPropModel exactly.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPR_tnt_tpr")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPR_tprop_tpr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Property values are removed when their tenant or their property definition is
            // deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPV_tnt_tpv")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPV_tp_tpv")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // tenant_id is nullable, so the settings rows inserted by Up reference no tenant. A
            // null foreign key is not checked against tenants, and such rows are not removed when
            // a tenant is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TS_tnt_tsets")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // One-to-one: WithOne together with a foreign key on UserAvatarModel.UserId, so a
            // user's avatar is deleted with the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // A membership row disappears when either its group or its user is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .HasConstraintName("FK_UG_grp_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UG_user_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a customize property removes every user's value for it, and deleting a user
            // removes all of that user's property values.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .HasConstraintName("FK_UP_prop_uprop")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UP_user_uprop")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Role assignments are removed when either the role or the user is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_UR_role_urole")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UR_user_urole")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting a tenant removes its user_tenants rows while the users themselves remain;
            // deleting a user removes their tenant links.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserTenants")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UT_user_utnt")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
