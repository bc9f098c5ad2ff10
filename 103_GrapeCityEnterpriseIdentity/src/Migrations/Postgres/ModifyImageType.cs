/*
 * Changes the sys_icon, logo and bg_image columns of the PostgreSQL system_configs table between
 * text and bytea while keeping their contents. Up and Down add nothing to migrationBuilder. Each
 * one opens its own Npgsql connection through GetDbConnection and works inside one transaction. It
 * reads the images from the first row, sets the three columns to NULL, alters their type, converts
 * the saved values with UTF-8 in C# and writes them back, then commits. The helper methods all
 * take that shared transaction and only give the intended result in that order. BuildTargetModel
 * records the entity model as it stands after Up, with the three image properties typed as byte
 * arrays.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using System.Collections.Generic;
using System.Text;
using GrapeCity.Enterprise.Identity.Extensions;
using System.Data.Common;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.Extensions.Configuration;
using Npgsql;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    /// <summary>
    /// The DbContext attribute ties this migration to PostgresISDbContext, so EF applies it only
    /// through that context. The Migration attribute supplies the id that EF sorts migrations by
    /// and writes to its history table once the migration has run.
    /// </summary>
    [DbContext(typeof(PostgresISDbContext))]
    [Migration("20191017093610_ModifyImageType")]
    public class ModifyImageType : Migration
    {
        /// <summary>
        /// Returns an already opened connection, and the caller owns it and disposes it, as Up and
        /// Down do with using. Settings come from the static host builder context and not from the
        /// migration's own connection, so that context has to hold the host's configuration before
        /// EF runs this migration.
        /// </summary>
        private DbConnection GetDbConnection()
        {
            IConfiguration config = IdentityServiceExtensions.HostBuilderContext.Configuration;

            ISDbProviders storageType;
            // Parsing ignores case, so "postgres" and "POSTGRES" both match. A missing key or a
            // value that names no ISDbProviders member falls back to Postgres instead of failing.
            if (!Enum.TryParse(config["IdentityServer:StorageType"], true, out storageType))
                storageType = ISDbProviders.Postgres;
            // Any other configured provider stops the migration here, before a connection is
            // created, because the SQL in the helpers uses PostgreSQL column types and the :: cast
            // syntax.
            if (storageType != ISDbProviders.Postgres)
                throw new Exception($"The required database provider is '{ISDbProviders.Postgres}'.");

            string connString = config["IdentityServer:ConnectionString"];
            // Only a null or empty string is rejected here; a malformed connection string fails
            // later, when Npgsql parses it or opens the connection.
            if (string.IsNullOrEmpty(connString))
                throw new Exception($"Database connection string can not be empty.");

            NpgsqlConnection conn = new NpgsqlConnection(connString);
            // The connection must be open because Up and Down call BeginTransaction on it straight
            // away.
            conn.Open();
            return conn;
        }

        /// <summary>
        /// 获取系统配置表中的三张图片。
        /// </summary>
        /// <param name="trans">数据库连接事务</param>
        /// <param name="sysIcon">系统图标</param>
        /// <param name="logo">企业LOGO</param>
        /// <param name="bgImage">登录背景图片</param>
        /// <returns>系统配置表是否存在</returns>
        private bool GetImagesInSystemConfig(DbTransaction trans, out object sysIcon, out object logo, out object bgImage)
        {
            // ret stays false when system_configs has no rows. The out values are set to null
            // first so every path leaves them assigned; a caller therefore sees null only in that
            // empty case, never for a row that exists.
            bool ret = false;

            sysIcon = null; logo = null; bgImage = null;

            // The command is built on the transaction's own connection and bound to trans, so this
            // read belongs to the same transaction as the later UPDATE and ALTER statements.
            using (DbCommand cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                // The query has no WHERE or ORDER BY. Only the first row PostgreSQL returns is
                // read, and any further rows are ignored by this method.
                cmd.CommandText = @"SELECT sys_icon, logo, bg_image FROM system_configs;";

                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // A true result means at least one row exists. A SQL NULL column comes back as
                    // DBNull.Value rather than null, which is why Up and Down test each value for
                    // DBNull before converting it.
                    if (reader.Read())
                    {
                        ret = true;
                        // GetValue returns a text column as string and a bytea column as byte[].
                        // Up therefore casts to string while the columns are still text, and Down
                        // casts to byte[] while they are still bytea.
                        sysIcon = reader.GetValue(0);
                        logo = reader.GetValue(1);
                        bgImage = reader.GetValue(2);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 删除系统配置表中的图片。
        /// </summary>
        /// <param name="trans">数据库连接事务</param>
        private void DeleteImagesInSystemConfig(DbTransaction trans)
        {
            // Setting the three columns to NULL before the type change means the ALTER's USING
            // casts only ever see NULLs. The stored contents are converted by the UTF-8 code in Up
            // and Down, not by PostgreSQL's own text-to-bytea cast. With no WHERE clause every row
            // is cleared.
            using (DbCommand cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                cmd.CommandText = @"UPDATE system_configs SET sys_icon = NULL, logo = NULL, bg_image = NULL;";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 设置系统配置表中的图片。
        /// </summary>
        /// <param name="trans">数据库连接事务</param>
        /// <param name="sysIcon">系统图标</param>
        /// <param name="logo">企业LOGO</param>
        /// <param name="bgImage">登录背景图片</param>
        private void SetImagesInSystemConfig(DbTransaction trans, object sysIcon, object logo, object bgImage)
        {
            using (DbCommand cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                // No WHERE clause, so every row of system_configs gets the same three values. With
                // more than one row, all of them receive the images that GetImagesInSystemConfig
                // read from the first row.
                cmd.CommandText = @"UPDATE system_configs SET sys_icon = @sysIcon, logo = @logo, bg_image = @bgImage;";

                // A DBNull.Value passed in is sent as SQL NULL, so an image that was NULL stays
                // NULL across the type change. The parameter names leave out the "@" that the SQL
                // text uses, and Npgsql binds each one to the placeholder of the same name.
                var parmSysIcon = cmd.CreateParameter(); parmSysIcon.ParameterName = "sysIcon"; parmSysIcon.Value = sysIcon;
                var parmLogo = cmd.CreateParameter(); parmLogo.ParameterName = "logo"; parmLogo.Value = logo;
                var parmBgImage = cmd.CreateParameter(); parmBgImage.ParameterName = "bgImage"; parmBgImage.Value = bgImage;
                // No DbType is set, so Npgsql infers each parameter's type from its Value. A
                // byte[] is sent as bytea and a string as text, matching the type the columns were
                // just given by AlterImagesDataTypeInSystemConfig.
                cmd.Parameters.AddRange(new DbParameter[] { parmSysIcon, parmLogo, parmBgImage });

                // Runs inside trans, so the new values stay invisible to other sessions until Up
                // or Down commits.
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 修改系统配置表中的图片列类型。
        /// </summary>
        /// <param name="trans">数据库连接事务</param>
        /// <param name="dstType">目标类型</param>
        private void AlterImagesDataTypeInSystemConfig(DbTransaction trans, string dstType)
        {
            using (DbCommand cmd = trans.Connection.CreateCommand())
            {
                cmd.Transaction = trans;
                // dstType is put straight into the SQL text, not bound as a parameter, because
                // PostgreSQL does not accept a type name as a parameter; Up passes "bytea" and
                // Down passes "text". For "bytea" the statement reads ALTER TABLE system_configs
                // ALTER COLUMN sys_icon TYPE bytea USING sys_icon::bytea, with the same clause for
                // logo and bg_image, so all three change in one statement.
                cmd.CommandText = @"ALTER TABLE system_configs " +
                    $"ALTER COLUMN sys_icon TYPE {dstType} USING sys_icon::{dstType}, " +
                    $"ALTER COLUMN logo TYPE {dstType} USING logo::{dstType}, " +
                    $"ALTER COLUMN bg_image TYPE {dstType} USING bg_image::{dstType};";

                // PostgreSQL DDL is transactional. If a later step throws before Commit, this type
                // change is rolled back together with the data changes.
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Turns the three image columns from text into bytea. The order is fixed: read the values,
        /// clear the columns, change the type, then write back the saved strings as UTF-8 bytes.
        /// Changing the type before clearing would let PostgreSQL's cast convert the old contents
        /// instead. migrationBuilder is left untouched, so EF receives no operations from this
        /// method.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The using block disposes the connection even when a step throws.
            using (DbConnection conn = GetDbConnection())
            {
                if (conn != null)
                {
                    // If any step throws, the transaction is disposed without Commit and
                    // PostgreSQL rolls back every change, including the ALTER. The columns are
                    // then left as text with their old contents.
                    using (DbTransaction trans = conn.BeginTransaction())
                    {
                        // sysConfigExisted is false only when system_configs has no rows. In that
                        // case no data is moved and only the column types change.
                        bool sysConfigExisted = GetImagesInSystemConfig(trans, out var sysIcon, out var logo, out var bgImage);

                        if (sysConfigExisted)
                            DeleteImagesInSystemConfig(trans);

                        // Runs whether or not a row exists, so an empty table still ends up with
                        // bytea columns.
                        AlterImagesDataTypeInSystemConfig(trans, "bytea");

                        if (sysConfigExisted)
                        {
                            // Each value is either DBNull, kept so the column stays NULL, or a
                            // string turned into its UTF-8 bytes. For example "abc" becomes the
                            // three bytes 0x61 0x62 0x63, and "é" becomes the two bytes 0xC3 0xA9.
                            // A non-null value that is not a string makes the cast throw
                            // InvalidCastException, which rolls the whole migration back.
                            object b_sysIcon = sysIcon is DBNull ? sysIcon : Encoding.UTF8.GetBytes((string)sysIcon);
                            object b_logo = logo is DBNull ? logo : Encoding.UTF8.GetBytes((string)logo);
                            object b_bgImage = bgImage is DBNull ? bgImage : Encoding.UTF8.GetBytes((string)bgImage);
                            // Writes the converted bytes into the columns, which are now bytea,
                            // within the same transaction.
                            SetImagesInSystemConfig(trans, b_sysIcon, b_logo, b_bgImage);
                        }

                        // Commit is the single point where the read, the clearing, the ALTER and
                        // the write-back all become permanent together.
                        trans.Commit();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reverses Up using the same sequence. The columns go back to text, and the stored bytes
        /// are decoded as UTF-8 strings.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            using (DbConnection conn = GetDbConnection())
            {
                if (conn != null)
                {
                    using (DbTransaction trans = conn.BeginTransaction())
                    {
                        // The underscore-prefixed locals hold the raw byte[] or DBNull values,
                        // read while the columns are still bytea.
                        bool sysConfigExisted = GetImagesInSystemConfig(trans, out var _sysIcon, out var _logo, out var _bgImage);

                        if (sysConfigExisted)
                            DeleteImagesInSystemConfig(trans);

                        // Runs whether or not a row exists, so an empty table also ends up with
                        // text columns.
                        AlterImagesDataTypeInSystemConfig(trans, "text");

                        if (sysConfigExisted)
                        {
                            // Encoding.UTF8.GetString turns bytes written by Up back into the
                            // original string, so 0x61 0x62 0x63 becomes "abc" again. Byte
                            // sequences that are not valid UTF-8 are replaced with U+FFFD
                            // characters instead of raising an error, so such content does not
                            // come back unchanged. A non-null value that is not byte[] throws and
                            // rolls everything back.
                            object sysIcon = _sysIcon is DBNull ? _sysIcon : Encoding.UTF8.GetString((byte[])_sysIcon);
                            object logo = _logo is DBNull ? _logo : Encoding.UTF8.GetString((byte[])_logo);
                            object bgImage = _bgImage is DBNull ? _bgImage : Encoding.UTF8.GetString((byte[])_bgImage);
                            SetImagesInSystemConfig(trans, sysIcon, logo, bgImage);
                        }

                        // As in Up, this is the only point where the changes become permanent.
                        trans.Commit();
                    }
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Describes the entity model as it is once this migration has been applied. Entities are
        /// referred to by their full type names as strings, so this description does not depend on
        /// the current CLR model classes. The image properties of SystemConfigModel are byte[] here
        /// to match what Up does to the columns.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // SerialColumn makes generated integer keys PostgreSQL serial columns.
            // MaxIdentifierLength 63 is PostgreSQL's identifier length limit, which EF keeps
            // generated names within. ProductVersion records the EF Core build that produced this
            // model.
            modelBuilder
                .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.SerialColumn)
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);
            
            // Composite key (ApiResourceName, Type): an API resource can list a given claim type
            // only once. The unique index on the same two columns states that rule again under its
            // own name, and the single-column index serves lookups of all claims of one resource.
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

            // Keyed by Name alone, so two API resources cannot share a name. Description and
            // DisplayName are nullable strings, while Enabled and Required are non-nullable
            // booleans.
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

            // Link table between API resources and API scopes. The pair forms the key, so each
            // resource and scope pair is stored once. Separate indexes on each column serve
            // lookups from either side.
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

            // Same layout as the resource claims, keyed by scope instead: a scope can list each
            // claim type once.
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

            // Keyed by Name alone. Emphasize, Required and ShowInDiscoveryDocument are stored as
            // non-nullable booleans, so each row must carry a value for every flag.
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

            // Key (ApiResourceName, Type) means a resource holds at most one secret per Type.
            // Expiration is DateTime? and so nullable, meaning a secret may have no expiry, while
            // Created must always be present.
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

            // Name and PropName are both required, so they are NOT NULL. Only Name is uniquely
            // indexed, so several claim names may map to the same PropName, but a claim name maps
            // once.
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

            // Key (ClientId, Type) keeps one row per claim type per client; Value is outside the
            // key, so a second value for the same type cannot be added.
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

            // Each origin can appear only once per client, enforced by both the composite key and
            // the unique index.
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

            // Each grant type can appear only once per client. The key and index names are fixed
            // here, so renaming them requires a new migration.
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

            // A client lists each external provider at most once among its allowed identity
            // providers.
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

            // Lifetimes and enumerations are stored as int columns. Only ClientName and
            // ClientSecret are required among the strings, so all other string columns accept
            // NULL.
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

                    // Here the column name is shorter than the property name, as it also is for
                    // abs_refresh_token_lifetime and update_token_claims_on_refresh. Hand-written
                    // SQL must use the column names.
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

            // Stored in table client_logout_redirect_uris. Each post-logout URI is kept once per
            // client.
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

            // Each redirect URI is kept once per client, enforced by the composite key and the
            // unique index on the same pair.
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

            // Each scope is listed once per client.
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

            // Holds the allowed values of a custom property in table custom_property_values. A
            // value can appear once per property.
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

            // Name is uniquely indexed but not required. PostgreSQL treats NULLs as distinct in a
            // unique index, so several rows may have a NULL Name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Keyed by ProviderName. SettingsText holds the provider settings in a single text
            // column.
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

            // An external user can carry each attribute Name only once. The attribute rows are
            // removed with their user through the cascade declared further down.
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

            // ExternalProvider, ExternalUserId and ExternalUserName are NOT NULL. The indexes on
            // ExternalUserId and ExternalUserName are not unique, so the schema does not prevent
            // duplicates of either.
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

            // HasMaxLength(8000) gives Data a character varying(8000) column, so the database
            // rejects longer values. Expiration is nullable, while CreationTime is required.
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

            // Path is uniquely indexed, so no two groups share a path, while Name is not unique.
            // ParentGroupId is indexed for finding child groups, and no foreign key to groups is
            // declared for it in this model.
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

                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_G_path");

                    b.ToTable("groups");
                });

            // An identity resource lists each claim type once, keyed by the pair of columns.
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

            // Keyed by Name. It uses the same flag columns as API scopes, plus Enabled.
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

            // The table and column names differ from the entity's property names and are used
            // exactly as written, including the "$" characters. EF quotes identifiers, and any
            // hand-written SQL must use these exact names.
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

            // The Username index is not unique, so the table can hold several rows for the same
            // user name. ErrorCount and LastTryTimeUTC are non-nullable.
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

            // The column for Order is named "order", a reserved word in SQL. EF quotes it, and
            // hand-written SQL must quote it too.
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

            // The key order is (InnerRoleId, ExternalRole), while the unique index reverses it to
            // (ExternalRole, InnerRoleId). Together with the single-column ExternalRole index,
            // this serves lookups that start from an external role.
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

            // Name is uniquely indexed, so two roles cannot share a name. IsBuiltin and
            // AllowEditPermissions are non-nullable flags.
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

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_R_name");

                    b.ToTable("roles");
                });

            // A role holds each permission name once. The key and the unique index cover the same
            // pair of columns.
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

            // Keyed by ProviderName. Ordinal is a required int, and Enabled a required flag.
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

            // BgImage, Logo and SysIcon are byte[], which is the bytea type Up gives their
            // columns. If these types did not match the database, EF would try to change the
            // columns again in a later migration.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SystemConfigModel", b =>
                {
                    b.Property<string>("CompanyName")
                        .HasColumnName("company_name")
                        .ValueGeneratedOnAdd();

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

            // Name is required and uniquely indexed, so every tenant has a distinct, non-null
            // name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // Name is required and unique. ValueType is stored as an int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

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

            // The TenantPropId index has no HasName, so it gets EF's default index name. The key
            // and the unique index allow one value per property per tenant.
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

            // A user holds one value per claim Name. The rows are removed with the user through
            // the cascade declared further down.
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

            // The key is (GroupId, UserId), and the unique index reverses it to (UserId, GroupId).
            // Both orders are indexed for lookups from either side.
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

            // Keyed by ExternalUserId alone, so each external user maps to exactly one inner user,
            // while one inner user may have several external ids.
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
                        .HasName("IX_UM_iuid_euid");

                    b.ToTable("user_mappings");
                });

            // Email and Username are unique only together with ProviderId, so the same user name
            // may exist once per provider. Their single-column indexes are not unique.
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

            // A user holds one value per custom property. PropertyId has an index with EF's
            // default name.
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

            // A user holds each role once, with indexes on both columns for lookups from either
            // side.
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

            // Keyed by UserId alone, so a user belongs to at most one tenant. TenantId is required
            // and indexed for listing a tenant's users.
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
                        
            // The remaining blocks only add relationships to the entities declared above. Every
            // one uses DeleteBehavior.Cascade, so deleting a principal row also deletes its
            // dependent rows. Here, deleting an API resource removes its claims.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARC_ar_uc");
                });

            // A link row is deleted when either its API resource or its API scope is deleted.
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

            // Deleting an API scope removes its claim rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ASC_as_uc");
                });

            // Deleting an API resource removes its secrets as well as its claims and scope links.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_AS_ar_as");
                });

            // This and the next six blocks hang client data off ClientModel. Deleting a client
            // removes its claims, CORS origins, grant types, provider restrictions, redirect URIs,
            // post-logout URIs and scopes.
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

            // Deleting a custom property removes its available values.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CPAV_cp_av");
                });

            // Deleting an external user removes its attributes.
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

            // Only the role side has a foreign key. PermissionName is not linked to permissions in
            // this model, so deleting a permission leaves these rows in place.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_RP_role_perm");
                });

            // A tenant property value is deleted when either its tenant or its property is
            // deleted.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UC_user_uclm");
                });

            // A membership row is deleted when either its group or its user is deleted.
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

            // Deleting a custom property removes every user's value for it, and deleting a user
            // removes all of that user's values.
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

            // A user-role row is deleted when either the role or the user is deleted.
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

            // Tenant to UserTenant is one-to-many, so a tenant has many user rows. Deleting a
            // tenant deletes those rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_tnt_utnt");

                    // User to UserTenant is one-to-one. HasForeignKey names UserTenantModel as the
                    // side holding the key, which EF needs to tell the two ends of a one-to-one
                    // apart.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserTenant")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_user_utnt");
                });
        }
    }
}
