/*
 * Moves the global system configuration and SMTP email settings from their own tables into
 * `tenant_settings` rows that have no tenant, as one SQL Server migration. `Up` first makes
 * `tenant_id` nullable and rebuilds the unique index around it. It then calls
 * `MigrateSystemConfigs`, which reads the single row of each old table through a separate live
 * connection. The data is turned into JSON rows for `tenant_settings`, and the old tables are
 * dropped. `Down` restores the old schema with empty tables. `BuildTargetModel` records the full
 * model as it stands after this migration.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using GrapeCity.Enterprise.Identity.Global;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Newtonsoft.Json;
using System;
using System.Data.Common;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    /// <summary>
    /// These attributes bind the migration to `SqlServerISDbContext`, so only that context's
    /// migration run picks it up. EF Core orders migrations by comparing the id strings in
    /// `Migration`, so this id fixes its place among the other migrations of that context.
    /// </summary>
    [DbContext(typeof(SqlServerISDbContext))]
    [Migration("20200724042309_RefactorSystemConfig")]
    public class RefactorSystemConfig : Migration
    {
        /// <summary>
        /// Reads the legacy `system_configs` row and regroups its columns into the four sections of
        /// `SystemConfigModel`. It returns null when the table has no row. The caller must pass a
        /// connection that is already open. The command and reader are disposed before return, so
        /// the same connection can run the next query straight after.
        /// </summary>
        private SystemConfigModel GetSystemConfig(DbConnection dbConnection)
        {
            // The command is created on the caller's connection and inherits its state. This
            // method neither opens nor closes the connection.
            using (var cmd = dbConnection.CreateCommand())
            {
                // There is no `WHERE` or `ORDER BY`, and only the first `Read` is used below. If
                // the table held several rows, only the one the server returns first would be
                // migrated, and the rest would be dropped with the table.
                cmd.CommandText = "SELECT * FROM system_configs";
                using (var dr = cmd.ExecuteReader())
                {
                    // On an empty table, `Read` returns false. Control falls through to `return
                    // null`, and `MigrateSystemConfigs` then inserts no `SystemConfig` rows at
                    // all.
                    if (dr.Read())
                    {
                        // An `as` cast turns a database NULL (a `DBNull` value) into a C# null
                        // rather than throwing. So optional text columns such as `company_name`
                        // and `login_page_tip` come through as null.
                        var companyName = dr["company_name"] as string;
                        // The image, CSS and HTML columns are binary in the old table. The `as
                        // byte[]` casts give null for NULL cells. Non-null arrays are decoded to
                        // text when the model is built below.
                        var sysIcon = dr["sys_icon"] as byte[];
                        var logo = dr["logo"] as byte[];
                        var bgImage = dr["bg_image"] as byte[];
                        // Unlike the `as` casts, these direct casts throw `InvalidCastException`
                        // if the cell holds `DBNull`. `Down` creates `password_policy`,
                        // `locked_time` and `allow_user_reset_password` as non-nullable, which is
                        // the shape these casts expect.
                        var passwordPolicy = (int)dr["password_policy"];
                        var lockedTime = (int)dr["locked_time"];
                        var loginPageTip = dr["login_page_tip"] as string;
                        var css = dr["css"] as byte[];
                        var html = dr["html"] as byte[];
                        var allowUserResetPassword = (bool)dr["allow_user_reset_password"];
                        // Builds the model in four groups, and `SetSystemConfig` writes each group
                        // as its own `tenant_settings` row. Every byte column is decoded as UTF-8,
                        // so bytes 0x61 0x62 become the string "ab". `ShowGlobalTenant` is forced
                        // to false for every migrated configuration. The `(PasswordPolicy)` cast
                        // is a plain C# enum conversion, so any stored integer is accepted, even
                        // one with no named member.
                        return new SystemConfigModel()
                        {
                            Preferences = new SystemConfigPreferences
                            {
                                CompanyName = companyName,
                                SysIcon = sysIcon == null ? null : Encoding.UTF8.GetString(sysIcon),
                                ShowGlobalTenant = false,
                            },
                            ViewDecorations = new SystemConfigViewDecorations
                            {
                                Logo = logo == null ? null : Encoding.UTF8.GetString(logo),
                                BgImage = bgImage == null ? null : Encoding.UTF8.GetString(bgImage),
                            },
                            CustomView = new SystemConfigCustomView
                            {
                                LoginPageTip = loginPageTip,
                                Css = css == null ? null : Encoding.UTF8.GetString(css),
                                Html = html == null ? null : Encoding.UTF8.GetString(html),
                            },
                            SecuritySettings = new SystemConfigSecuritySettings
                            {
                                AllowUserResetPassword = allowUserResetPassword,
                                PasswordPolicy = (PasswordPolicy)passwordPolicy,
                                LockedTime = lockedTime,
                            }
                        };
                    }
                }
            }
            // This is reached only when the table had no row to read. A null here tells
            // `MigrateSystemConfigs` to skip the system config inserts.
            return null;
        }
        /// <summary>
        /// Reads the first `email_settings` row into an `EmailSettingSMTPSettings`, following the
        /// same steps as `GetSystemConfig`. It returns null when the table is empty. It reuses the
        /// caller's open connection and disposes its own command and reader before returning.
        /// </summary>
        private EmailSettingSMTPSettings GetSMTPSettins(DbConnection dbConnection)
        {
            using (var cmd = dbConnection.CreateCommand())
            {
                // As with `system_configs`, only the first returned row is read, with no ordering.
                // Any further rows are not carried into `tenant_settings`.
                cmd.CommandText = "SELECT * FROM email_settings";
                using (var dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        var serverAddress = dr["server_address"] as string;
                        // `server_port`, `enable_ssl` and `email_sender_type` use direct casts, so
                        // a NULL in any of them throws here. The table that `Down` creates
                        // declares those three columns non-nullable.
                        var serverPort = (int)dr["server_port"];
                        var enableSSL = (bool)dr["enable_ssl"];
                        var userName = dr["user_name"] as string;
                        // The password text is copied unchanged into the model. `SetSMTPSettings`
                        // later writes it unchanged into the JSON payload.
                        var password = dr["password"] as string;
                        var senderName = dr["sender_name"] as string;
                        var senderEmail = dr["sender_email"] as string;
                        // The integer is cast to `EmailSenderType` without a range check, so any
                        // stored value passes, even one with no named member.
                        var emailSenderType = (int)dr["email_sender_type"];
                        var googleClientId = dr["google_client_id"] as string;
                        var googleClientSecret = dr["google_client_secret"] as string;
                        // This object is serialized whole by `SetSMTPSettings`. Every property set
                        // here, including the Google client id and secret, ends up in one JSON
                        // document.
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
                            GoogleClientSecret = googleClientSecret,
                        };
                    }
                }
            }
            // This null tells `MigrateSystemConfigs` to skip the `EmailSetting` insert.
            return null;
        }
        /// <summary>
        /// Builds one row of values for `tenant_settings`. The array's order must match the column
        /// list in `SetSystemConfig`: a fresh GUID string as `id`, null `tenant_id`, plugin key
        /// `SystemConfig`, the group key, and the UTF-8 bytes of the model's JSON. For example,
        /// group "Preferences" gives a row with null tenant, `SystemConfig`, "Preferences" and a
        /// JSON payload. A null model yields a null `settings` cell, not the bytes of "null".
        /// </summary>
        private object[] GetSystemConfigData(string settingsGroupKey, object dataModel) => new object[]
        {
            Guid.NewGuid().ToString(), null, "SystemConfig", settingsGroupKey,
            dataModel == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(dataModel)),
        };
        /// <summary>
        /// Queues four inserts, one per section of `sysConfig`. The group keys are literal strings
        /// and must match whatever later reads these rows. The caller guarantees `sysConfig` is
        /// non-null, and each section is serialized separately.
        /// </summary>
        private void SetSystemConfig(MigrationBuilder migrationBuilder, SystemConfigModel sysConfig)
        {
            var tableName = "tenant_settings";
            // This column order is the contract with `GetSystemConfigData`. Values are matched to
            // columns by position, so reordering one array without the other would put values into
            // the wrong columns.
            var columns = new[] { "id", "tenant_id", "plugin_key", "settings_group_key", "settings" };
            var value = GetSystemConfigData("Preferences", sysConfig.Preferences);
            // `InsertData` only records an operation on the builder. The row is written when EF
            // executes the operation list, in the order `Up` queued it. So these inserts run after
            // `tenant_id` becomes nullable and before the old tables are dropped.
            migrationBuilder.InsertData(tableName, columns, value);
            value = GetSystemConfigData("ViewDecorations", sysConfig.ViewDecorations);
            migrationBuilder.InsertData(tableName, columns, value);
            value = GetSystemConfigData("CustomView", sysConfig.CustomView);
            migrationBuilder.InsertData(tableName, columns, value);
            value = GetSystemConfigData("SecuritySettings", sysConfig.SecuritySettings);
            migrationBuilder.InsertData(tableName, columns, value);
        }
        /// <summary>
        /// Queues a single `tenant_settings` row under plugin key `EmailSetting` and group
        /// `SMTPSettings`, with a null tenant. It uses the same column layout as the system config
        /// rows.
        /// </summary>
        private void SetSMTPSettings(MigrationBuilder migrationBuilder, EmailSettingSMTPSettings smtpSettings)
        {
            var tableName = "tenant_settings";
            var columns = new[] { "id", "tenant_id", "plugin_key", "settings_group_key", "settings" };
            // The values are in the same positional order as `columns`. A fresh GUID string is the
            // id, and the JSON of the whole SMTP object is stored as UTF-8 bytes. A null argument
            // would store a null `settings` cell.
            var value = new object[]
            {
                Guid.NewGuid().ToString(), null, "EmailSetting", "SMTPSettings",
                smtpSettings == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(smtpSettings))
            };
            migrationBuilder.InsertData(tableName, columns, value);
        }
        /// <summary>
        /// Reads the legacy data and queues its inserts. It must run while `Up` is building
        /// operations, because the reads happen immediately against the live database, before any
        /// queued operation has run. At that moment `system_configs` and `email_settings` still
        /// exist. Only the inserts are deferred to the migration's execution.
        /// </summary>
        private void MigrateSystemConfigs(MigrationBuilder migrationBuilder)
        {
            // The connection settings come from the static
            // `IdentityServiceExtensions.HostBuilderContext`. That host context must be populated
            // before this migration's `Up` is invoked.
            var dbHelper = new ISDbHelper(IdentityServiceExtensions.HostBuilderContext.Configuration);
            SystemConfigModel sysConfig = null;
            EmailSettingSMTPSettings smtpSettings = null;
            // This is a separate context from the one running the migration. Disposing it at the
            // end of the block releases the connection used for the reads.
            using (var isDbContext = dbHelper.GetISDbContext())
            {
                using (var dbConnection = isDbContext.Database.GetDbConnection())
                {
                    // The connection is opened only if it is not already open, so a connection the
                    // context opened earlier is reused as is.
                    if (dbConnection.State != System.Data.ConnectionState.Open)
                    {
                        dbConnection.Open();
                    }

                    // The two reads run one after the other on the same connection. Each method
                    // disposes its reader before returning, so there is never more than one open
                    // reader on the connection at a time.
                    sysConfig = GetSystemConfig(dbConnection);
                    smtpSettings = GetSMTPSettins(dbConnection);
                }
            }
            // Each source is handled independently. An empty `system_configs` table still lets the
            // SMTP settings migrate, and the reverse also holds.
            if (sysConfig != null)
            {
                SetSystemConfig(migrationBuilder, sysConfig);
            }
            if (smtpSettings != null)
            {
                SetSMTPSettings(migrationBuilder, smtpSettings);
            }
        }

        /// <summary>
        /// Runs in this order: drop the unique index, make `tenant_id` nullable, recreate the
        /// index, queue the data inserts, then drop the two legacy tables. Each step relies on the
        /// one before it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQL Server refuses to alter a column that an index depends on. So the index covering
            // `tenant_id` must be dropped before the `AlterColumn` below.
            migrationBuilder.DropIndex(
                name: "IX_TS_tid_pkey_grpkey",
                table: "tenant_settings");

            // After this change, rows can have a null `tenant_id`. The global settings rows
            // inserted later in `Up` depend on that.
            migrationBuilder.AlterColumn<string>(
                name: "tenant_id",
                table: "tenant_settings",
                nullable: true,
                oldClrType: typeof(string),
                oldNullable: false);

            // The new filter adds `[tenant_id] IS NOT NULL`, so rows with a null tenant are left
            // out of the index. The uniqueness of tenant, plugin key and group key is therefore
            // enforced only for rows that have a tenant. This filter must match the one recorded
            // for `TenantSettingModel` in `BuildTargetModel`.
            migrationBuilder.CreateIndex(
                name: "IX_TS_tid_pkey_grpkey",
                table: "tenant_settings",
                columns: new[] { "tenant_id", "plugin_key", "settings_group_key" },
                unique: true,
                filter: "[tenant_id] IS NOT NULL AND [plugin_key] IS NOT NULL AND [settings_group_key] IS NOT NULL");

            // This must sit after the column becomes nullable, because its rows carry a null
            // `tenant_id`. It must also sit before the drops, because the reads need both legacy
            // tables. The reads themselves run at this call.
            MigrateSystemConfigs(migrationBuilder);

            // The email settings exist only in the queued `tenant_settings` insert from this point
            // on.
            migrationBuilder.DropTable(
                name: "email_settings");

            // The system configuration exists only in the four queued `SystemConfig` rows from
            // this point on.
            migrationBuilder.DropTable(
                name: "system_configs");
        }

        /// <summary>
        /// Reverses the schema changes. Rows with a null tenant are deleted, and the two legacy
        /// tables are recreated empty. Nothing here reads `tenant_settings` back into them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The index is dropped first for the same reason as in `Up`: `tenant_id` is about to
            // be altered.
            migrationBuilder.DropIndex(
                name: "IX_TS_tid_pkey_grpkey",
                table: "tenant_settings");

            // Global rows have no tenant and cannot be kept once tenant_id is non-null again.
            migrationBuilder.Sql("DELETE FROM [tenant_settings] WHERE [tenant_id] IS NULL");

            // Making tenant_id non-null again fails in SQL Server if any row still has a null
            // tenant_id, such as the global rows written by Up, so those are removed above.
            migrationBuilder.AlterColumn<string>(
                name: "tenant_id",
                table: "tenant_settings",
                nullable: false,
                oldClrType: typeof(string),
                oldNullable: true);

            // Recreates the legacy `email_settings` table with its original columns. Only
            // `email_sender_type`, `enable_ssl` and `server_port` are non-nullable, matching the
            // direct casts in `GetSMTPSettins`.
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
                    user_name = table.Column<string>(nullable: true),
                },
                constraints: table =>
                {
                    // The restored table uses the `id` string column as its primary key.
                    table.PrimaryKey("PK_email_settings", x => x.id);
                });

            // Recreates `system_configs`. Image, CSS and HTML return as binary columns. The three
            // numeric and boolean columns are non-nullable, matching the direct casts in
            // `GetSystemConfig`.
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
                    // `company_name` is the primary key, so each company name can appear in at
                    // most one row.
                    table.PrimaryKey("PK_system_configs", x => x.company_name);
                });

            // Restores the earlier index. Its filter has no `tenant_id` condition, because
            // `tenant_id` is non-nullable again at this point.
            migrationBuilder.CreateIndex(
                name: "IX_TS_tid_pkey_grpkey",
                table: "tenant_settings",
                columns: new[] { "tenant_id", "plugin_key", "settings_group_key" },
                unique: true,
                filter: "[plugin_key] IS NOT NULL AND [settings_group_key] IS NOT NULL");
        }

        /// <summary>
        /// Describes the entire model as it is after this migration. EF Core uses it as the
        /// starting point for comparison when the next migration is generated, so it must agree
        /// with what `Up` leaves in the database. It builds nothing at run time, and every entity
        /// is named by string rather than by type.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // These annotations fix the identifier length limit at 128 and set identity columns as
            // the value generation strategy. Tooling reads them from this snapshot.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Claims of an API resource. The composite key allows a claim type only once per
            // resource. The separate single-column index on `ApiResourceName` serves lookups of
            // all claims for one resource. The cascading link to `ApiResourceModel` is declared in
            // the relationship section near the end of this method.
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

            // API resources are keyed by `Name` itself, with no separate id column. So claims,
            // scopes and secrets refer to a resource by its name string.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .ValueGeneratedOnAdd();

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

            // Join table between API resources and API scopes. The pair forms the key, so a scope
            // can be attached to a resource only once. Separate indexes on each side support
            // lookups from either end. Both links cascade on delete.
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

            // Claim types of an API scope. They are keyed by scope name plus type, which allows
            // one row per type per scope, and they are removed with the scope.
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

            // API scopes are also keyed by their `Name` string, which `ApiResourceScopeModel` and
            // `ApiScopeClaimModel` use as a foreign key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .ValueGeneratedOnAdd();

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

            // Secrets of an API resource. Because the key is resource name plus `Type`, each
            // resource can hold at most one secret of a given type, and a second secret of the
            // same type would collide on the key.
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

                    // `Expiration` is declared as `DateTime?`, so the column accepts null.
                    // `Created` is a plain `DateTime` and must always have a value.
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

            // Claim mappings pair a claim `Name` with a `PropName`. Both are required. `Name`
            // carries a unique index, while `PropName` is indexed without uniqueness, so several
            // claim names may map to the same property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Client claims use `ClientId` and `Type` as the key, so a client holds a single
            // `Value` for each claim type. Rows cascade away with their client.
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

            // Allowed CORS origins per client. The pair key rejects a duplicate origin for the
            // same client.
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

            // Allowed grant types per client. Each client and grant type pair is stored once, and
            // the rows are removed when the client is deleted.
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

            // Identity provider restrictions per client, keyed by client and provider name so that
            // a provider is listed at most once per client.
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

            // The central client record. `ClientId` is its key, and every `client_*` child table
            // links to it with cascading delete. Lifetimes are stored as plain `int` columns, and
            // token type, expiration and usage modes also travel as integers.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .ValueGeneratedOnAdd();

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

                    // `IsRequired` makes `client_name` and `client_secret` non-nullable in the
                    // database, unlike the other string columns of this entity.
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

            // Post-logout redirect URIs per client. The key is client plus URI, so the same URI
            // cannot be registered twice for one client.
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

            // Redirect URIs per client, with the same composite key and cascading delete as the
            // other client child tables.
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

            // Allowed scopes per client. Scope names here are plain strings with no foreign key to
            // `ApiScopeModel` in this model.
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

            // Allowed values for a custom property. A value can be listed only once per property,
            // and the list is deleted together with its property.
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

            // Definitions of custom user properties. Their ids are string keys, and the flags
            // control editing, listing and profile display.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

                    // The filter leaves rows with a null `name` out of the index. So any number of
                    // unnamed properties may exist, while non-null names must be distinct.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CP_name")
                        .HasFilter("[name] IS NOT NULL");

                    b.ToTable("customize_properties");
                });

            // External login providers, keyed by their provider name. Their configuration is kept
            // as free text in `settings_text`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // Attributes of an external user, keyed by external user id and attribute name. So
            // each name holds one value per user, and the rows cascade with the
            // `ExternalUserModel` they belong to.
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

            // External user records. Provider, external id and name are required. Their indexes
            // are not unique, so the same external id or name may appear on several rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Tokens of external users, stored as binary `TokenData` and `CustomData`. This model
            // declares no relationship for `UserId`, so no foreign key ties it to `users`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Key-value storage whose `Data` property is declared in the model with a maximum
            // length of 8000.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasMaxLength(8000);

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Grant records keyed by `Key`, with client, subject, type and timestamps. `Data`
            // carries the same 8000 length limit as `GoogleDataModel`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .ValueGeneratedOnAdd();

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

            // User groups. `Path` is unique among non-null values. `ParentGroupId` is indexed, but
            // this model declares no foreign key from it back to `groups`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

                    // Because of the filter, several groups may have a null `path`, while any two
                    // non-null paths must differ.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_G_path")
                        .HasFilter("[path] IS NOT NULL");

                    b.ToTable("groups");
                });

            // Claim types of an identity resource. The composite key allows each type once per
            // resource, and the rows cascade with `IdentityResourceModel`.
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

            // Identity resources keyed by `Name`. The name serves as the foreign key value in
            // `identity_resource_claims`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .ValueGeneratedOnAdd();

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

            // The table and column names here are the literal strings this entity maps to. Any raw
            // SQL or later migration must use exactly these names, and `Key` is the primary key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("ffz")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Content")
                        .HasColumnName("$$cas245");

                    b.Property<string>("CreationDateStr")
                        .HasColumnName("vew3x");

                    b.HasKey("Key");

                    b.ToTable("$$zz_z");
                });

            // Login attempt records, with an error counter and a UTC timestamp of the last try.
            // `username` is indexed without uniqueness, so one name can have many rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Permissions are keyed by `Name`, and their `Order` property maps to a column
            // literally named `order`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Password reset records. `code` and `email` are required. `confirm_time` is nullable,
            // while the creation and expiry times are non-nullable.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Maps inner roles to external role names. The key is ordered inner role first, while
            // the unique index lists the external role first and so serves lookups by external
            // role. This model gives it no foreign key to `roles`.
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

            // Roles may belong to a tenant through `TenantId`. The relationship section links them
            // to `TenantModel` with cascading delete, so deleting a tenant removes its roles.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

                    // Role names must be unique within a tenant, but only when both name and
                    // tenant are non-null. Roles with a null tenant are left out of this check.
                    b.HasIndex("Name", "TenantId")
                        .IsUnique()
                        .HasName("IX_R_rname_tntid")
                        .HasFilter("[name] IS NOT NULL AND [tenant_id] IS NOT NULL");

                    b.ToTable("roles");
                });

            // Permissions granted to a role. Only the link to `RoleModel` is declared, so
            // `permission_name` has no foreign key to `permissions` here.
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

            // Security providers keyed by name, with an `ordinal` integer for ordering and
            // free-text settings like `ExternalLoginProviderModel`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .ValueGeneratedOnAdd();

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

            // Tenants form a tree through `ParentTenantId` and `Path`. Roles, property values,
            // restrictions, settings and user memberships all cascade from a tenant.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

                    // The unique filtered index lets many tenants have a null `path`. Any non-null
                    // paths must be distinct.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_T_path")
                        .HasFilter("[path] IS NOT NULL");

                    // Sibling tenants under one parent must have distinct names. Rows with a null
                    // `parent_tenant_id` are left out, so top-level tenant names are not checked
                    // against each other by this index.
                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasName("IX_T_ptid_tname")
                        .HasFilter("[parent_tenant_id] IS NOT NULL");

                    b.ToTable("tenants");
                });

            // Definitions of tenant properties. `name` is required and unique, and `value_type` is
            // stored as an integer.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Per-tenant viewing and editing rules for a tenant property, keyed by the tenant and
            // property pair. The index on `TenantPropId` has no explicit name, so EF Core's
            // default naming applies to it.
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

            // Values of tenant properties. Tenant and property ids are required, but the composite
            // index on them is not unique, so a tenant may hold several values for one property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // `TenantSettingModel` is the target of the data `Up` moves. `tenant_id` is declared
            // here without `IsRequired`, which matches the nullable column created by `Up`.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("PluginKey")
                        .HasColumnName("plugin_key");

                    b.Property<byte[]>("Settings")
                        .HasColumnName("settings");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnName("settings_group_key");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // This filter must stay identical to the one in `Up`'s `CreateIndex`.
                    // Otherwise the next generated migration would try to rebuild the index.
                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasName("IX_TS_tid_pkey_grpkey")
                        .HasFilter("[tenant_id] IS NOT NULL AND [plugin_key] IS NOT NULL AND [settings_group_key] IS NOT NULL");

                    b.ToTable("tenant_settings");
                });

            // User avatars are keyed by `UserId` alone, so each user has at most one image. The
            // relationship section declares this one-to-one link with cascading delete.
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

            // Extra claims per user. Name and user form the key, so one value is kept per claim
            // name per user, and the rows cascade with the user.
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

            // Stores the default tenant of each user and provider pair. `TenantId` is a plain
            // column with no foreign key declared in this model.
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

            // Group membership of users. Both sides are indexed, and both links cascade, so
            // deleting either a group or a user removes the membership row.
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

            // Links external user ids to inner user ids, with the external id as the key. The pair
            // index is unique only for rows whose `inner_user_id` is not null.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("InnerUserId")
                        .HasColumnName("inner_user_id");

                    b.HasKey("ExternalUserId");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasName("IX_UM_iuid");

                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasName("IX_UM_iuid_euid")
                        .HasFilter("[inner_user_id] IS NOT NULL");

                    b.ToTable("user_mappings");
                });

            // The local user record. Email and username are each unique within a provider, but the
            // filters only enforce this when both parts of the pair are non-null.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

                    // Two users from different providers may share an email. Users with a null
                    // email or provider are left out of this uniqueness check.
                    b.HasIndex("Email", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_email_pid")
                        .HasFilter("[email] IS NOT NULL AND [provider_id] IS NOT NULL");

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid")
                        .HasFilter("[username] IS NOT NULL AND [provider_id] IS NOT NULL");

                    b.ToTable("users");
                });

            // Values of custom properties per user. The `(UserId, PropertyId)` index is not
            // unique, so several values can be stored for one property. This allows multivalued
            // properties.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Role assignments of users. Both links cascade, so removing a role or a user deletes
            // the matching assignment rows.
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

            // Tenant membership of users, keyed by tenant and user together. Besides the key there
            // is no unique composite index, only the two single-column indexes.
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

            // From here on the entities are revisited only to declare relationships. Each `HasOne`
            // names the dependent's foreign key, its constraint name and the delete behavior.
            // `Cascade` means that deleting the principal row also deletes the dependent rows in
            // the database.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // An API resource exposes its claims as `UserClaims`, and these rows are
                    // removed when the resource is deleted.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // A join row of this table is removed when either its API resource or its API
                    // scope is deleted, because both links cascade.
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
                    // Scope claims are tied to their API scope by name and vanish with it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ASC_as_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    // Secrets are removed together with their API resource.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    // Each client-side child relationship follows this pattern: a foreign key on
                    // `ClientId` with cascading delete, so deleting a client clears all of its
                    // listed settings.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CC_clt_clm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    // CORS origins appear on the client as `AllowedCorsOrigins`.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CCO_clt_aco")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    // Grant types appear on the client as `AllowedGrantTypes`.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CGT_clt_agt")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    // Identity provider restrictions appear on the client as
                    // `IdentityProviderRestrictions`.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CIR_clt_ipr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    // Post-logout redirect URIs appear on the client as `PostLogoutRedirectUris`.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CPLRU_clt_plruri")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    // Redirect URIs appear on the client as `RedirectUris`.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CRU_clt_ruri")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    // Scopes appear on the client as `AllowedScopes`.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CS_clt_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    // The allowed values of a custom property are deleted along with that
                    // property.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // The attributes of an external user are deleted along with that user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .HasConstraintName("FK_EUA_eu_ea")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    // Identity resource claims are deleted along with their identity resource.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .HasConstraintName("FK_IRC_ir_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    // A role with a null `TenantId` references no tenant. SQL Server does not
                    // check foreign keys on null values, so such roles exist without a tenant row.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_R_tntroles")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    // The permissions of a role are deleted with the role.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_RP_role_perm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    // A restriction row cascades from its tenant and, through the next link, also
                    // from its tenant property. Deleting either one removes it.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    // Tenant property values likewise cascade from both the tenant and the
                    // property definition.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    // A foreign key does not check a null value. So the global rows `Up` inserts
                    // with a null `tenant_id` satisfy this constraint, while rows that have a
                    // tenant still cascade away with it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TS_tnt_tsets")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // For a one-to-one link, the dependent entity's name is passed to
                    // `HasForeignKey` to mark `UserAvatarModel` as the side that holds `UserId`.
                    // Deleting the user removes the avatar.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    // Extra claims appear on the user as `ExtraClaims` and are removed with the
                    // user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // Membership rows are removed when their group is deleted, and by the next
                    // link also when their user is deleted.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    // User property values cascade from both the property definition and the user.
                    // So dropping a custom property deletes every user's value for it.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    // A role assignment disappears when either its role or its user is deleted.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    // A membership row disappears when either its tenant or its user is deleted.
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
        }
    }
}
