/*
 * Converts the three image columns of system_configs in a MySQL store between LONGTEXT and
 * LONGBLOB, and records the EF Core model as it stands after that change. Up and Down queue
 * nothing on the MigrationBuilder. Each opens its own connection from the host configuration,
 * reads the first row's images, alters the column types, and writes the values back re-encoded as
 * UTF-8 bytes or text. The helpers each take a transaction and run one SQL statement on its
 * connection, so the caller decides how statements are grouped into transactions. When no host
 * configuration is available, both directions return without touching the database.
 * BuildTargetModel describes every entity, key, index and cascade relationship of the context.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using MySqlConnector;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Extensions;
using System.Data.Common;
using System.Text;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    /// <summary>
    /// The DbContext attribute ties this migration to MySqlISDbContext, so it only runs when that
    /// context is migrated. EF Core orders migrations by their id string, and the leading timestamp
    /// in the id sets where this step falls in the sequence.
    /// </summary>
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20191018011505_ModifyImageType")]
    public class ModifyImageType : Migration
    {
        /// <summary>
        /// Builds and opens a MySQL connection from the static host configuration, or returns null
        /// when there is none. The caller owns the returned connection and must dispose it, which
        /// Up and Down do with a using block. It throws instead of returning null when
        /// configuration exists but names another provider or has no connection string.
        /// </summary>
        private DbConnection GetDbConnection()
        {
            // Both the context and its Configuration must be set. If either is null, the method
            // skips every check and returns null, and the callers treat that as "nothing to
            // migrate".
            if (IdentityServiceExtensions.HostBuilderContext != null && IdentityServiceExtensions.HostBuilderContext.Configuration != null)
            {
                var conf = IdentityServiceExtensions.HostBuilderContext.Configuration;
                // StorageType is parsed case-insensitively, so "mysql" and "MYSQL" both give
                // ISDbProviders.MySql. A missing or unrecognised value fails TryParse and falls
                // back to Postgres.
                string dbType = conf["IdentityServer:StorageType"];
                if (!Enum.TryParse<ISDbProviders>(dbType, true, out var providerType))
                    providerType = ISDbProviders.Postgres;
                // Because of the Postgres fallback above, an absent StorageType also ends up here
                // and throws. Only an explicit MySql setting gets past this check.
                if (providerType != ISDbProviders.MySql)
                    throw new Exception("The required database provider is 'MySql'.");
                // Null and empty strings are rejected alike before a connection object is created,
                // so MySqlConnection never sees an empty connection string from this path.
                string cstr = conf["IdentityServer:ConnectionString"];
                if (string.IsNullOrEmpty(cstr))
                    throw new Exception("Database connection string can not be empty.");
                // The connection is opened before it is returned because the callers start a
                // transaction on it straight away, and BeginTransaction needs an open connection.
                var conn = new MySqlConnection(cstr);
                conn.Open();
                return conn;
            }
            // A null return is the only way this method signals "no configuration". Up and Down
            // check for it before they use the connection.
            return null;
        }
        /// <summary>
        /// Reads the three image columns from system_configs inside the given transaction and
        /// returns true only if at least one row exists. On an empty table it returns false, and
        /// all three out values stay null.
        /// </summary>
        private bool GetImagesInSystemConfig(DbTransaction trans, out object sysIcon, out object logo, out object bgImage)
        {
            // Starts false so an empty result set leaves the caller's done flag off, which skips
            // the delete and write-back steps in Up and Down.
            var done = false;
            sysIcon = null;
            logo = null;
            bgImage = null;
            using (var cmd = trans.Connection.CreateCommand())
            {
                // The command is bound to the caller's transaction so the read joins the same unit
                // of work as the later UPDATE and ALTER statements on this connection.
                cmd.Transaction = trans;
                // There is no WHERE or ORDER BY clause. Only the first row the server returns is
                // read, so with several rows the choice of row depends on server order.
                cmd.CommandText = "SELECT sys_icon, logo, bg_image FROM system_configs;";
                using (var reader = cmd.ExecuteReader())
                {
                    // Read is called once. Any further rows are not visited, and the reader is
                    // disposed when the using block ends.
                    if (reader.Read())
                    {
                        done = true;
                        // GetValue returns DBNull.Value for a SQL NULL, not a C# null. Callers
                        // test each value with "is string" or "is byte[]", so NULL columns fall
                        // through to DBNull.Value again when written back.
                        sysIcon = reader.GetValue(0);
                        logo = reader.GetValue(1);
                        bgImage = reader.GetValue(2);
                    }
                }
            }
            return done;
        }
        /// <summary>
        /// Sets the three image columns to NULL on every row of system_configs, since the UPDATE
        /// has no WHERE clause. It runs within the caller's transaction and ignores the
        /// affected-row count.
        /// </summary>
        private void DeleteImagesInSystemConfig(DbTransaction trans)
        {
            using (var cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                // The columns are cleared while keeping the rest of each row. For this to work the
                // columns must allow NULL, which AlterImagesDataTypeInSystemConfig keeps by
                // declaring each column NULL.
                cmd.CommandText = "UPDATE system_configs SET sys_icon = NULL, logo = NULL, bg_image = NULL;";
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Writes one set of three values into every row of system_configs through a parameterised
        /// UPDATE with no WHERE clause. Callers pass either converted byte arrays, strings or
        /// DBNull.Value, and DBNull.Value stores SQL NULL.
        /// </summary>
        private void SetImagesInSystemConfig(DbTransaction trans, object sysIcon, object logo, object bgImage)
        {
            using (var cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                // The values travel as parameters rather than being spliced into the SQL text.
                // This lets byte arrays and long strings go through without any escaping in this
                // code.
                cmd.CommandText = "UPDATE system_configs SET sys_icon = @sysIcon, logo = @logo, bg_image = @bgImage;";
                var p1 = cmd.CreateParameter();
                p1.ParameterName = "sysIcon";
                p1.Value = sysIcon;
                var p2 = cmd.CreateParameter();
                p2.ParameterName = "logo";
                p2.Value = logo;
                var p3 = cmd.CreateParameter();
                p3.ParameterName = "bgImage";
                p3.Value = bgImage;
                // All three parameters must be added before ExecuteNonQuery. A placeholder with no
                // matching parameter would make the statement fail when it runs.
                cmd.Parameters.AddRange(new DbParameter[] { p1, p2, p3 });
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Changes the type of sys_icon, logo and bg_image to dstType in one ALTER TABLE statement
        /// and keeps each column nullable. In this class the only values passed are LONGBLOB from
        /// Up and LONGTEXT from Down.
        /// </summary>
        private void AlterImagesDataTypeInSystemConfig(DbTransaction trans, string dstType)
        {
            using (var cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                // dstType is placed into the SQL text as it stands, because a column type cannot
                // be bound as a parameter. Leaving out NULL in a MODIFY clause would make the
                // column NOT NULL by default, and the earlier clearing to NULL would then fail.
                cmd.CommandText = $"ALTER TABLE system_configs MODIFY sys_icon {dstType} NULL, MODIFY logo {dstType} NULL, MODIFY bg_image {dstType} NULL;";
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Moves the image columns from text to binary. The first transaction reads the existing
        /// values and runs the ALTER. A second transaction, opened only if a row was found, clears
        /// the columns and writes the UTF-8 bytes of the saved text. The migrationBuilder argument
        /// is not used, so EF Core records none of this as migration operations.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The using block disposes the connection on every path, including the early return
            // and any exception thrown by the SQL commands.
            using (var conn = GetDbConnection())
            {
                // A null connection means GetDbConnection found no host configuration. Returning
                // here lets the migration count as applied without changing any data or column
                // types.
                if (conn == null)
                    return;
                using (var trans = conn.BeginTransaction())
                {
                    // The values must be read before the ALTER. The locals sysIcon, logo and
                    // bgImage are the only copy the write-back step has to work from.
                    var done = GetImagesInSystemConfig(trans, out var sysIcon, out var logo, out var bgImage);
                    // LONGTEXT and LONGBLOB share the same 4 GB byte limit, so the encoded bytes
                    // of any stored text fit the new column. MySQL commits implicitly around
                    // ALTER TABLE, so the type change runs while the stored values are still in
                    // place, and they are never cleared outside a transaction.
                    AlterImagesDataTypeInSystemConfig(trans, "LONGBLOB");
                    // Committing ends the first transaction so a fresh one can be started on the
                    // same connection. A MySQL connection supports only one open transaction at a
                    // time.
                    trans.Commit();
                    // When system_configs had no rows, there is nothing to write back, and the
                    // migration ends with only the type change.
                    if (done)
                    {
                        using (var writeTrans = conn.BeginTransaction())
                        {
                            // The originals stay in the locals read above and are written back,
                            // encoded as UTF-8 by this code. That way the stored bytes do not
                            // depend on how MySQL converts between text and binary types.
                            DeleteImagesInSystemConfig(writeTrans);
                            // A text value such as "ab" becomes the two bytes 0x61 0x62, and "é"
                            // becomes the two bytes 0xC3 0xA9. Anything that is not a string,
                            // including DBNull.Value read from a NULL column, becomes DBNull.Value
                            // and is stored as NULL.
                            var sysIconBytes = sysIcon is string sysIconText ? Encoding.UTF8.GetBytes(sysIconText) : (object)DBNull.Value;
                            var logoBytes = logo is string logoText ? Encoding.UTF8.GetBytes(logoText) : (object)DBNull.Value;
                            var bgImageBytes = bgImage is string bgImageText ? Encoding.UTF8.GetBytes(bgImageText) : (object)DBNull.Value;
                            // Runs after the clearing UPDATE in the same transaction, so the final
                            // state of every row is the converted first-row values, or NULL where
                            // the original was not text.
                            SetImagesInSystemConfig(writeTrans, sysIconBytes, logoBytes, bgImageBytes);
                            // Nothing in writeTrans is kept unless this commit is reached. An
                            // exception before it disposes the transaction uncommitted, and the
                            // using block then disposes it.
                            writeTrans.Commit();
                        }
                    }
                }
                // Close runs only on the normal path. If an exception is thrown, the enclosing
                // using still disposes the connection, which closes it.
                conn.Close();
            }
        }

        /// <summary>
        /// Reverses Up by turning the binary image columns back into text. It reads the first row,
        /// clears the columns when a row exists, changes the type to LONGTEXT, and writes back the
        /// bytes decoded as UTF-8 strings, all within one transaction object. Like Up, it does not
        /// use migrationBuilder.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            using (var conn = GetDbConnection())
            {
                if (conn == null)
                    return;
                using (var trans = conn.BeginTransaction())
                {
                    // As in Up, the values are captured before any change, because the clearing
                    // step and the type change come next.
                    var done = GetImagesInSystemConfig(trans, out var sysIcon, out var logo, out var bgImage);
                    if (done)
                    {
                        // The columns are set to NULL before their type changes, so the ALTER acts
                        // on empty columns rather than converting binary data itself.
                        DeleteImagesInSystemConfig(trans);
                    }
                    // This step runs whether or not a row was found, so an empty table still ends
                    // up with LONGTEXT columns.
                    AlterImagesDataTypeInSystemConfig(trans, "LONGTEXT");
                    if (done)
                    {
                        // The bytes 0x61 0x62 decode to "ab". Byte sequences that are not valid
                        // UTF-8 become U+FFFD replacement characters under Encoding.UTF8's default
                        // fallback, so arbitrary binary content does not round-trip. Values that
                        // are not byte[] become NULL.
                        var sysIconStr = sysIcon is byte[] sysIconData ? Encoding.UTF8.GetString(sysIconData) : (object)DBNull.Value;
                        var logoStr = logo is byte[] logoData ? Encoding.UTF8.GetString(logoData) : (object)DBNull.Value;
                        var bgImageStr = bgImage is byte[] bgImageData ? Encoding.UTF8.GetString(bgImageData) : (object)DBNull.Value;
                        // Writes the decoded strings into every row of system_configs, using the
                        // same all-rows UPDATE as Up.
                        SetImagesInSystemConfig(trans, sysIconStr, logoStr, bgImageStr);
                    }
                    // A single commit covers the read, the clearing, the ALTER and the write-back
                    // issued through this transaction object.
                    trans.Commit();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Describes the full model as EF Core sees it once this migration is applied. EF uses it
        /// to compare against the next model change. Entity types are named by string rather than
        /// by CLR type, so this snapshot compiles even if the model classes change later.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Sets the product version annotation and a 64-character identifier limit for
            // generated names. The limit matches MySQL's maximum length for table, column and
            // index names.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Each API resource has claim types keyed by the pair (ApiResourceName, Type), so one
            // resource cannot list the same claim type twice. A separate single-column index
            // serves lookups by resource alone.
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

                // This unique index covers the same two columns as the primary key. It gives the
                // pair a named unique constraint that can be referred to apart from the key.
                b.HasIndex("ApiResourceName", "Type")
                    .IsUnique()
                    .HasName("IX_ARC_arname_type");

                b.ToTable("api_resource_claims");
            });

            // API resources are keyed by Name. ValueGeneratedOnAdd marks the key as a value EF may
            // treat as generated when a row is inserted.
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

            // Join table linking API resources to API scopes. Its composite key allows each
            // resource and scope pair once, and the one-column indexes on each side support
            // lookups from either direction.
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

            // Claim types per API scope, built like the resource claim table: a composite key on
            // (ApiScopeName, Type), a single-column index and a unique index on the pair.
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

            // API scopes are keyed by Name and hold several flags, including whether the scope is
            // emphasised, required and shown in the discovery document.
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

            // An API resource's secrets are keyed by (ApiResourceName, Type), so a resource holds
            // at most one secret per type. Expiration is a nullable DateTime, so a secret may have
            // no expiry, while Created is always set.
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

            // Claim mappings have a generated Id. The mapping Name must be unique, while PropName
            // is indexed but not unique, so several mappings may point at the same property. Both
            // strings are required.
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

            // Client claims are keyed by (ClientId, Type), so each client carries at most one
            // value per claim type, and Value is an ordinary column.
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

            // Allowed CORS origins per client. The key on (ClientId, Origin) prevents the same
            // origin being listed twice for one client.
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

            // Allowed grant types per client, one row per (ClientId, GrantType) pair, with a
            // single-column index on ClientId for loading a client's list.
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

            // Identity-provider restrictions per client, keyed by (ClientId, Provider), so each
            // provider appears at most once for a client.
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

            // The main client row is keyed by ClientId. Lifetimes are stored as int columns, and
            // enum-like settings such as AccessTokenType, RefreshTokenUsage and
            // RefreshTokenExpirationType are stored as plain ints rather than strings.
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

                // ClientName and ClientSecret are the only required strings on a client. The other
                // string columns, such as the URIs and Description, may be NULL.
                b.Property<string>("ClientName")
                    .IsRequired()
                    .HasColumnName("client_name");

                b.Property<string>("ClientSecret")
                    .IsRequired()
                    .HasColumnName("client_secret");

                b.Property<string>("ClientUri")
                    .HasColumnName("client_uri");

                // CreationTime is a non-nullable DateTime, so every client row must carry a
                // creation time, and CreatorId may be left NULL.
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

            // Post-logout redirect URIs per client. The full URI is part of the composite key, so
            // the same URI cannot be registered twice for one client.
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

            // Redirect URIs per client follow the same pattern: the composite key on (ClientId,
            // RedirectUri) plus a single-column index and a unique index on the pair.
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

            // Allowed scopes per client, keyed by (ClientId, Scope). A client lists each scope
            // name at most once.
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

            // Allowed values of a custom property. The key on (CustomizePropertyId, Value) keeps
            // each value listed once per property, and the rows are stored in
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

            // Custom properties have a generated Id, and a unique index on Name means no two
            // properties can share a name. ShowInList is a plain flag column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
            {
                b.Property<string>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnName("id");

                b.Property<string>("Name")
                    .HasColumnName("name");

                b.Property<bool>("ShowInList")
                    .HasColumnName("show_in_list");

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique()
                    .HasName("IX_CP_name");

                b.ToTable("customize_properties");
            });

            // External login providers are keyed by ProviderName, and their configuration is kept
            // as one settings_text column rather than separate columns.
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

            // Name and value attributes of an external user, keyed by (ExternalUserId, Name), so
            // each attribute name holds one value per external user.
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

            // External users have a generated Id. ExternalProvider, ExternalUserId and
            // ExternalUserName are required. The id and name are indexed but not unique here, so
            // the same external id may appear under different providers.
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

            // Grants are keyed by Key. Data is the only property in this model with an explicit
            // maximum length of 8000, and Expiration is nullable for grants that do not expire.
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
                    .HasMaxLength(8000)
                    .HasColumnName("data");

                b.Property<DateTime?>("Expiration")
                    .HasColumnName("expiration");

                b.Property<string>("SubjectId")
                    .HasColumnName("subject_id");

                b.Property<string>("Type")
                    .HasColumnName("type");

                b.HasKey("Key");

                b.ToTable("grants");
            });

            // Groups have a generated Id and an optional ParentGroupId, which is indexed for child
            // lookups. Path must be unique across all groups, while Name is indexed but may
            // repeat.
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

            // Claim types per identity resource, keyed by (IdentityResourceName, Type), with the
            // same index pattern as the API resource claims.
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

            // Identity resources are keyed by Name and carry the same display flags as API scopes,
            // plus Enabled.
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

            // A three-column entity keyed by Key, mapped to the table and column names given here
            // exactly as written. These names must match the existing table for the mapping to
            // hold.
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

            // Login log rows have a generated Id, an int ErrorCount and a LastTryTimeUTC
            // timestamp, and are indexed by Username, which is not unique.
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

            // Permissions are keyed by Name. Order is an int column that is mapped to a column
            // literally named "order", a reserved word in SQL, which the provider must quote in
            // generated SQL.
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

            // Maps an inner role to external role names. The key is (InnerRoleId, ExternalRole),
            // while the unique index lists ExternalRole first, which also serves lookups by
            // external role.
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

            // Roles have a generated Id and a unique Name. IsBuiltin and AllowEditPermissions are
            // flag columns, and CreatorId may be NULL.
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

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique()
                    .HasName("IX_R_name");

                b.ToTable("roles");
            });

            // Role to permission join rows keyed by (RoleId, PermissionName), so each permission
            // is granted to a role once.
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

            // Security providers are keyed by ProviderName, with an int Ordinal, an Enabled flag
            // and their configuration as settings_text.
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

            // The system configuration row is keyed by CompanyName. BgImage, Logo and SysIcon are
            // byte[] properties, which matches the LONGBLOB columns that Up produces.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SystemConfigModel", b =>
            {
                b.Property<string>("CompanyName")
                    .ValueGeneratedOnAdd()
                    .HasColumnName("company_name");

                b.Property<byte[]>("BgImage")
                    .HasColumnName("bg_image");

                b.Property<int>("LockedTime")
                    .HasColumnName("locked_time");

                b.Property<string>("LoginPageTip")
                    .HasColumnName("login_page_tip");

                b.Property<byte[]>("Logo")
                    .HasColumnName("logo");

                b.Property<int>("PasswordPolicy")
                    .HasColumnName("password_policy");

                b.Property<byte[]>("SysIcon")
                    .HasColumnName("sys_icon");

                b.HasKey("CompanyName");

                b.ToTable("system_configs");
            });

            // Tenants have a generated Id and a required, unique Name, with optional Description
            // and FromEmail.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
            {
                b.Property<string>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnName("id");

                b.Property<string>("Description")
                    .HasColumnName("description");

                b.Property<bool>("Enabled")
                    .HasColumnName("enabled");

                b.Property<string>("FromEmail")
                    .HasColumnName("from_email");

                b.Property<string>("Name")
                    .IsRequired()
                    .HasColumnName("name");

                b.HasKey("Id");

                b.HasIndex("Name")
                    .IsUnique()
                    .HasName("IX_T_name");

                b.ToTable("tenants");
            });

            // Tenant property definitions have a generated Id and a required, unique Name.
            // ValueType is stored as an int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
            {
                b.Property<string>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnName("id");

                b.Property<string>("Description")
                    .HasColumnName("description");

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

            // Property values per tenant, keyed by (TenantId, TenantPropId). The index on
            // TenantPropId has no explicit name, so EF Core's default naming applies to it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
            {
                b.Property<string>("TenantId")
                    .HasColumnName("tenant_id");

                b.Property<string>("TenantPropId")
                    .HasColumnName("tenant_prop_id");

                b.Property<string>("Value")
                    .HasColumnName("value");

                b.HasKey("TenantId", "TenantPropId")
                    .HasName("PK_TPV_tid_tpid");

                b.HasIndex("TenantPropId");

                b.HasIndex("TenantId", "TenantPropId")
                    .IsUnique()
                    .HasName("IX_TPV_tid_tpid");

                b.ToTable("tenant_prop_values");
            });

            // Extra claims per user, keyed by (UserId, Name), so each claim name carries one value
            // per user.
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

            // User to group membership, keyed by (GroupId, UserId) and indexed from both sides.
            // The unique index lists UserId first for lookups by user.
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

            // User mappings are keyed by ExternalUserId alone, so each external user maps to at
            // most one inner user. One inner user may have several external ids.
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

            // Users have a generated Id. Email and Username are each unique only together with
            // ProviderId, so the same username or email can exist once per provider.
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

                b.Property<string>("LastName")
                    .HasColumnName("last_name");

                b.Property<string>("Mobile")
                    .HasColumnName("mobile");

                // PasswordHash is a plain string column. The model sets no length or required rule
                // on it, so it may be NULL, for example for users from an external provider.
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

            // Custom property values per user, keyed by (UserId, PropertyId). PropertyId has an
            // unnamed index, so it takes EF Core's default name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
            {
                b.Property<string>("UserId")
                    .HasColumnName("user_id");

                b.Property<string>("PropertyId")
                    .HasColumnName("property_id");

                b.Property<string>("PropertyValue")
                    .HasColumnName("property_value");

                b.HasKey("UserId", "PropertyId")
                    .HasName("PK_UP_uid_pid");

                b.HasIndex("PropertyId");

                b.HasIndex("UserId")
                    .HasName("IX_UP_uid");

                b.HasIndex("UserId", "PropertyId")
                    .IsUnique()
                    .HasName("IX_UP_uid_pid");

                b.ToTable("user_properties");
            });

            // User to role assignments keyed by (UserId, RoleId), with separate indexes on each
            // column and a unique index on the pair.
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

            // Each user row holds at most one tenant, because UserId alone is the key. TenantId is
            // required and indexed for listing a tenant's users.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
            {
                b.Property<string>("UserId")
                    .HasColumnName("user_id");

                b.Property<string>("TenantId")
                    .IsRequired()
                    .HasColumnName("tenant_id");

                b.HasKey("UserId");

                b.HasIndex("TenantId")
                    .HasName("IX_UT_tid");

                b.ToTable("user_tenants");
            });

            // From here on, the relationships are declared. Each dependent row points to its
            // principal through a foreign key with cascade delete, so deleting the principal row
            // deletes its dependents too.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
            {
                // Deleting an API resource removes its claim rows. The dependents appear in the
                // resource's UserClaims collection.
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                    .WithMany("UserClaims")
                    .HasForeignKey("ApiResourceName")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_ARC_ar_uc");
            });

            // A resource and scope link depends on both sides. Deleting either the resource or the
            // scope cascades and removes the link row.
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

            // Deleting an API scope removes its claim rows through FK_ASC_as_uc.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                    .WithMany("UserClaims")
                    .HasForeignKey("ApiScopeName")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_ASC_as_uc");
            });

            // Deleting an API resource also removes its secrets, reached through the ApiSecrets
            // navigation.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                    .WithMany("ApiSecrets")
                    .HasForeignKey("ApiResourceName")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_AS_ar_as");
            });

            // Each client child table in the next several entries cascades from clients.client_id.
            // Deleting a client removes its claims, origins, grant types, restrictions, URIs and
            // scopes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                    .WithMany("Claims")
                    .HasForeignKey("ClientId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CC_clt_clm");
            });

            // CORS origins belong to a client through AllowedCorsOrigins and are deleted with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                    .WithMany("AllowedCorsOrigins")
                    .HasForeignKey("ClientId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CCO_clt_aco");
            });

            // Grant types belong to a client through AllowedGrantTypes and are deleted with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                    .WithMany("AllowedGrantTypes")
                    .HasForeignKey("ClientId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CGT_clt_agt");
            });

            // Provider restrictions belong to a client through IdentityProviderRestrictions and
            // are deleted with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                    .WithMany("IdentityProviderRestrictions")
                    .HasForeignKey("ClientId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CIR_clt_ipr");
            });

            // Post-logout redirect URIs belong to a client through PostLogoutRedirectUris and are
            // deleted with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                    .WithMany("PostLogoutRedirectUris")
                    .HasForeignKey("ClientId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CPLRU_clt_plruri");
            });

            // Redirect URIs belong to a client through RedirectUris and are deleted with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                    .WithMany("RedirectUris")
                    .HasForeignKey("ClientId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CRU_clt_ruri");
            });

            // Allowed scopes belong to a client through AllowedScopes and are deleted with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                    .WithMany("AllowedScopes")
                    .HasForeignKey("ClientId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CS_clt_as");
            });

            // Deleting a custom property removes its list of allowed values.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                    .WithMany("AvailableValues")
                    .HasForeignKey("CustomizePropertyId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_CPAV_cp_av");
            });

            // Deleting an external user removes its attribute rows, reached through ExternalAttrs.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                    .WithMany("ExternalAttrs")
                    .HasForeignKey("ExternalUserId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_EUA_eu_ea");
            });

            // Deleting an identity resource removes its claim rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                    .WithMany("UserClaims")
                    .HasForeignKey("IdentityResourceName")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_IRC_ir_uc");
            });

            // Deleting a role removes its permission grants. The permissions table itself has no
            // relationship declared in this model, so permission names here are not tied to it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                    .WithMany("Permissions")
                    .HasForeignKey("RoleId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_RP_role_perm");
            });

            // Tenant property values depend on both the tenant and the property definition.
            // Removing either one deletes the value rows.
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

            // Deleting a user removes that user's extra claims, exposed as ExtraClaims.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                    .WithMany("ExtraClaims")
                    .HasForeignKey("UserId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_UC_user_uclm");
            });

            // Group membership rows cascade from both the group and the user, so removing either
            // one removes the membership.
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

            // User property values cascade from both the custom property and the user.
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

            // Role assignments cascade from both the role and the user, so deleting a role clears
            // it from every user.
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

            // The tenant side is one-to-many, and the user side is one-to-one through WithOne,
            // because UserId is the key of user_tenants. Deleting either the tenant or the user
            // removes the link row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
            {
                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                    .WithMany("UserTenants")
                    .HasForeignKey("TenantId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_UT_tnt_utnt");

                b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                    .WithOne("UserTenant")
                    .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", "UserId")
                    .OnDelete(DeleteBehavior.Cascade)
                    .HasConstraintName("FK_UT_user_utnt");
            });
#pragma warning restore 612, 618
        }
    }
}
