/*
 * Renames one MySQL table and one of its columns, then re-creates that table's primary key under a
 * name that matches the new table name; Down runs the mirror image to undo it. Up and Down each
 * run four schema operations in a fixed order: drop the key, rename the table, rename the column
 * on whichever table name holds at that point, then add the key back on column ffz.
 * BuildTargetModel describes the whole schema as it should stand once Up has run, and it maps
 * LicenseStorageModel onto the renamed table and column. EF Core finds the class through its
 * attributes and calls Up or Down from its own migration pipeline, and no other code calls these
 * methods.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GrapeCity.Enterprise.Identity.Database;

#nullable disable

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    /// <summary>
    /// DbContext ties the migration to MySqlISDbContext, so EF Core only finds it when it migrates
    /// that context. The Migration attribute supplies the ID that EF Core sorts on to order
    /// migrations, and the ID it writes to its history table once Up succeeds. Changing that string
    /// makes EF treat this as a new migration that has not been applied.
    /// </summary>
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20211112034521_RenameTableNameZzz")]
    public class RenameTableNameZzz : Migration
    {
        /// <summary>
        /// Drops the old primary key first because that constraint's name refers to the old table
        /// name. Next it renames the table, then renames the column on stnfc, because after the
        /// table rename nothing is left under $$zz_z. Calling the column rename before the table
        /// rename would target a table that does not exist yet. The key comes back last on the
        /// unchanged column ffz, so every row keeps its key value. Between the drop and the add,
        /// the table has no primary key.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The name follows the PK_ plus table name pattern that EF Core uses when a key is
            // given no explicit name. It has to equal the name the key carries in the database, or
            // the drop cannot find the constraint.
            migrationBuilder.DropPrimaryKey(
                name: "PK_$$zz_z",
                table: "$$zz_z");

            // A rename rather than a drop and a create, so the rows carry over. Columns that Up
            // does not name, such as ffz and vew3x, keep their current names.
            migrationBuilder.RenameTable(
                name: "$$zz_z",
                newName: "stnfc");

            // The table argument is stnfc, not $$zz_z, because the RenameTable call above has
            // already run by this point. Only the column's name changes, and its stored values
            // stay in place.
            migrationBuilder.RenameColumn(
                name: "$$cas245",
                table: "stnfc",
                newName: "c2a4s5");

            // The key comes back as PK_stnfc, which is the name the unnamed HasKey for
            // LicenseStorageModel in the target model gets by convention. That keeps the key name
            // in the model and in the database the same. The key values in ffz were unique under
            // the old key and were not touched, so adding the key meets no duplicates.
            migrationBuilder.AddPrimaryKey(
                name: "PK_stnfc",
                table: "stnfc",
                column: "ffz");
        }

        /// <summary>
        /// Reverses Up in mirrored order: drop PK_stnfc, rename the table back, rename the column
        /// on the restored name, then re-add PK_$$zz_z on ffz. The ordering rule from Up applies
        /// here too. Running Up and then Down restores the original table, column and key names and
        /// keeps the rows.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropped before the rename so that no constraint named after stnfc stays attached to
            // the table once it is called $$zz_z again.
            migrationBuilder.DropPrimaryKey(
                name: "PK_stnfc",
                table: "stnfc");

            migrationBuilder.RenameTable(
                name: "stnfc",
                newName: "$$zz_z");

            // Brings back the column name $$cas245 that Up replaced. The table argument has to be
            // $$zz_z, because the rename on the previous step has already put that name back.
            migrationBuilder.RenameColumn(
                name: "c2a4s5",
                table: "$$zz_z",
                newName: "$$cas245");

            // Puts the key back on ffz under the name it had before Up ran. Rows written while
            // PK_stnfc was in force had unique ffz values, so re-adding the key meets no
            // duplicates.
            migrationBuilder.AddPrimaryKey(
                name: "PK_$$zz_z",
                table: "$$zz_z",
                column: "ffz");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // A MaxIdentifierLength of 64 matches MySQL's limit on identifier length, and EF Core
            // shortens any generated key, index or constraint name that would run longer. Every
            // explicit name in this model, such as IX_TS_tid_pkey_grpkey, stays well under that
            // limit.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.20")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // The composite key (ApiResourceName, Type) lets a resource list each claim type only
            // once. Both parts are varchar(255) rather than longtext because MySQL cannot index a
            // longtext column without a prefix length. With utf8mb4 at up to 4 bytes per
            // character, the key takes 2 × 255 × 4 = 2040 bytes. That fits inside the 3072-byte
            // key limit InnoDB applies to DYNAMIC rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // Both indexes cover columns the primary key already spans. The unique index
                    // repeats the key's rule under its own name, so a repeated (ApiResourceName,
                    // Type) pair breaks the key and this index alike.
                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            // Keyed by Name alone. The key has no HasName, so it takes EF Core's conventional name
            // PK_api_resources, built from the table name. Description and DisplayName are
            // unindexed longtext. The two bool properties map to tinyint(1) and are NOT NULL
            // because their CLR type is a non-nullable bool.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("Name");

                    b.ToTable("api_resources");
                });

            // A many-to-many join between api_resources and api_scopes. Each column has its own
            // index so lookups can start from either side, and the composite key allows only one
            // row per resource and scope pair. Both foreign keys are declared in the relationship
            // pass further down.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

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

            // Same layout as the api resource claim table, keyed on (ApiScopeName, Type). A scope
            // can therefore list a claim type only once, and deleting its scope removes the rows
            // through the cascade declared below.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims");
                });

            // Keyed by Name, with Emphasize, Required and ShowInDiscoveryDocument stored as
            // non-null tinyint(1) flags. Description and DisplayName are optional longtext with no
            // index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("Name");

                    b.ToTable("api_scopes");
                });

            // The key (ApiResourceName, Type) allows one secret per type per resource, so a second
            // secret of the same type for that resource is rejected. Created is a non-nullable
            // DateTime and therefore NOT NULL. Expiration is DateTime? and may be NULL. Both use
            // datetime(6), which keeps microseconds.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    // datetime(6) keeps six fractional digits, so a value such as 12:00:00.123456
                    // survives a round trip. A plain datetime would drop the fraction.
                    b.Property<DateTime>("Created")
                        .HasColumnName("created")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_AS_arname_type");

                    b.ToTable("api_secrets");
                });

            // Name and PropName are both IsRequired, which makes them NOT NULL. Name carries a
            // unique index, so no two mappings share a name. PropName is only indexed, not unique,
            // so several mappings may point at the same PropName value. IsBuiltIn is a non-null
            // flag.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnName("is_built_in")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnName("prop_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // The key (ClientId, Type) allows one claim row per type per client. Value is longtext
            // and unindexed, so it is never part of a lookup by key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasName("IX_CC_cid_type");

                    b.ToTable("client_claims");
                });

            // Origin is part of the primary key and is therefore varchar(255) rather than
            // longtext. An origin string longer than 255 characters cannot be stored in this
            // table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Origin")
                        .HasColumnName("origin")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            // The key allows each grant type once per client. The single-column index on ClientId
            // serves lookups by client, and the unique composite index repeats the key's rule
            // under its own name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("GrantType")
                        .HasColumnName("grant_type")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types");
                });

            // Keyed on (ClientId, Provider), so a client lists each provider at most once. The
            // indexes follow the same pattern as the other client child tables.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ClientId", "Provider")
                        .HasName("PK_CIR_cid_provd");

                    b.HasIndex("ClientId")
                        .HasName("IX_CIR_cid");

                    b.HasIndex("ClientId", "Provider")
                        .IsUnique()
                        .HasName("IX_CIR_cid_provd");

                    b.ToTable("client_idp_restrictions");
                });

            // Holds one row per client, keyed by ClientId. Among its string properties, only
            // ClientName and ClientSecret are IsRequired and therefore NOT NULL; the other strings
            // may be NULL. The int columns are plain integers, and the model records no unit or
            // range for them. Every bool maps to a non-null tinyint(1). Its child tables for
            // claims, CORS origins, grant types, provider restrictions, redirect URIs and scopes
            // all point back here through ClientId.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnName("abs_refresh_token_lifetime")
                        .HasColumnType("int");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnName("access_token_lifetime")
                        .HasColumnType("int");

                    b.Property<int>("AccessTokenType")
                        .HasColumnName("access_token_type")
                        .HasColumnType("int");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnName("allow_access_token_via_browser")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnName("allow_offline_access")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnName("allow_plain_text_pkce")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnName("allow_remember_consent")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnName("always_include_user_claims")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnName("always_send_client_claims")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnName("auth_code_lifetime")
                        .HasColumnType("int");

                    // IsRequired turns this into a NOT NULL longtext column. An empty string still
                    // satisfies that constraint, while a null does not.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnName("client_name")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnName("client_secret")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("ClientUri")
                        .HasColumnName("client_uri")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    // CreationTime is a non-nullable DateTime, so every client row must carry a
                    // value here.
                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnName("enable_local_login")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnName("identity_token_lifetime")
                        .HasColumnType("int");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnName("include_jwt_id")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("LogoUri")
                        .HasColumnName("logo_uri")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnName("logout_session_required")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("LogoutUri")
                        .HasColumnName("logout_uri")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnName("prefix_client_claims")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("ProtocolType")
                        .HasColumnName("protocol_type")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnName("refresh_token_expiration_type")
                        .HasColumnType("int");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnName("refresh_token_usage")
                        .HasColumnType("int");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnName("require_client_secret")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("RequireConsent")
                        .HasColumnName("require_consent")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("RequirePkce")
                        .HasColumnName("require_pkce")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnName("sliding_refresh_token_lifetime")
                        .HasColumnType("int");

                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnName("update_token_claims_on_refresh")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            // The key pairs the client with one URI, so the same URI is stored once per client.
            // The URI is part of the key and is therefore capped at varchar(255).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnName("post_logout_redirect_uri")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris");
                });

            // The layout matches the post-logout table: a (ClientId, RedirectUri) key, a lookup
            // index on ClientId and a unique composite index. Redirect URIs are capped at 255
            // characters because they are part of the key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("RedirectUri")
                        .HasColumnName("redirect_uri")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ClientId", "RedirectUri")
                        .HasName("PK_CRU_cid_reuri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CRU_cid");

                    b.HasIndex("ClientId", "RedirectUri")
                        .IsUnique()
                        .HasName("IX_CRU_cid_ruri");

                    b.ToTable("client_redirect_uris");
                });

            // A client can list each scope only once. Scope is a plain string with no foreign key
            // to api_scopes in this model, so nothing here checks it against the scopes table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Scope")
                        .HasColumnName("scope")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("ClientId", "Scope")
                        .HasName("PK_CS_cid_scope");

                    b.HasIndex("ClientId")
                        .HasName("IX_CS_cid");

                    b.HasIndex("ClientId", "Scope")
                        .IsUnique()
                        .HasName("IX_CS_cid_scope");

                    b.ToTable("client_scopes");
                });

            // Lists the allowed values of a customize property, one row per distinct value. The
            // key (CustomizePropertyId, Value) rejects the same value twice for one property, and
            // the values are capped at 255 characters because they are part of the key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnName("customize_property_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values");
                });

            // Name has a unique index but no IsRequired, so it may be NULL. A MySQL unique index
            // accepts any number of NULLs, so several properties without a name can exist side by
            // side, while two properties with the same non-null name cannot. The four bools are
            // non-null flags.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<bool>("AllowUserEdit")
                        .HasColumnName("allow_user_edit")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<bool>("ShowInList")
                        .HasColumnName("show_in_list")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("ShowInProfile")
                        .HasColumnName("show_in_profile")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CP_name");

                    b.ToTable("customize_properties");
                });

            // Keyed by ProviderName. DataSyncingTime is DateTime?, so it stays NULL until a value
            // is written. SettingsText is an unindexed longtext.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<DateTime?>("DataSyncingTime")
                        .HasColumnName("data_syncing_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // Stores name and value pairs for an external user. The key (ExternalUserId, Name)
            // allows one value per attribute name per user. The foreign key declared below points
            // ExternalUserId at external_users.id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes");
                });

            // The primary key is Id. ExternalUserId and ExternalUserName are both required and
            // indexed, but neither index is unique, so two rows may share either value.
            // ExternalProvider is required but longtext, so it cannot join those indexes without a
            // prefix length.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnName("external_provider")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnName("external_user_email")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnName("external_user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnName("external_user_mobile")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnName("external_user_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasName("IX_EU_euname");

                    b.ToTable("external_users");
                });

            // CustomData and TokenData are byte arrays stored as longblob, and they may be NULL.
            // Provider and UserId are unindexed longtext, so only Id supports a lookup by key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("datetime(6)");

                    b.Property<byte[]>("CustomData")
                        .HasColumnName("custom_data")
                        .HasColumnType("longblob");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<byte[]>("TokenData")
                        .HasColumnName("token_data")
                        .HasColumnType("longblob");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.ToTable("external_user_tokens");
                });

            // HasMaxLength(8000) sits next to an explicit longtext column type. The explicit type
            // decides the column, and the length stays in the model as metadata only, so the
            // column itself does not reject longer text.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasColumnType("longtext CHARACTER SET utf8mb4")
                        .HasMaxLength(8000);

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Data carries HasMaxLength(1048576), which is 1024 × 1024. As with google_data, the
            // explicit longtext type decides the column. ClientId, SubjectId and Type are
            // unindexed longtext, so only Key supports a lookup by key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasColumnType("longtext CHARACTER SET utf8mb4")
                        .HasMaxLength(1048576);

                    // Expiration is DateTime? and may be NULL, while CreationTime is always set.
                    // Both keep microsecond precision.
                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("SubjectId")
                        .HasColumnName("subject_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // Path has a unique index, so no two groups share a path. Name and ParentGroupId are
            // indexed but not unique. No relationship in this model ties ParentGroupId to
            // groups.id, so the database does not check that a parent group exists.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("ParentGroupId")
                        .HasColumnName("parent_group_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Path")
                        .HasColumnName("path")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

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

            // Keyed on (IdentityResourceName, Type), so each claim type appears once per identity
            // resource. The cascade declared below removes these rows together with their
            // resource.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnName("identity_resource_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("IdentityResourceName", "Type")
                        .HasName("PK_IRC_irname_type");

                    b.HasIndex("IdentityResourceName")
                        .HasName("IX_IRC_irname");

                    b.HasIndex("IdentityResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_IRC_irname_type");

                    b.ToTable("identity_resource_claims");
                });

            // Keyed by Name, and every column besides the key and the two text fields is a
            // non-null tinyint(1) flag.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("Name");

                    b.ToTable("identity_resources");
                });

            // Data is a nullable longblob. ExpirationTime is a non-nullable DateTime, so every row
            // carries an expiry. Rows are looked up only through Key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<byte[]>("Data")
                        .HasColumnName("data")
                        .HasColumnType("longblob");

                    b.Property<DateTime>("ExpirationTime")
                        .HasColumnName("expiration_time")
                        .HasColumnType("datetime(6)");

                    b.HasKey("Key");

                    b.ToTable("identity_temp_data");
                });

            // This is the entity whose table Up renames. The table name stnfc and the column names
            // ffz and c2a4s5 here must match what Up leaves in the database, so that the target
            // model describes the schema Up produces. Column vew3x is not touched by Up or Down.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("ffz")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    // The column name c2a4s5 is the newName that Up's RenameColumn gives to
                    // $$cas245.
                    b.Property<string>("Content")
                        .HasColumnName("c2a4s5")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    // CreationDateStr is stored as longtext, not datetime, so the database applies
                    // no date check or date ordering to it.
                    b.Property<string>("CreationDateStr")
                        .HasColumnName("vew3x")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    // The key has no HasName, so by convention it is named PK_stnfc, which is the
                    // name Up's AddPrimaryKey uses.
                    b.HasKey("Key");

                    b.ToTable("stnfc");
                });

            // Username has an index that is not unique, so several rows may hold the same
            // username. ErrorCount is a non-null int and LastTryTimeUTC a non-null datetime(6).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<int>("ErrorCount")
                        .HasColumnName("error_count")
                        .HasColumnType("int");

                    b.Property<DateTime>("LastTryTimeUTC")
                        .HasColumnName("last_try_time_utc")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("Username")
                        .HasName("IX_LL_name");

                    b.ToTable("login_logs");
                });

            // The column names key in other tables and order here are MySQL reserved words. The
            // provider wraps identifiers in backquotes, which lets them serve as column names.
            // Order is a non-null int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Category")
                        .HasColumnName("category")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("IsCustomPermission")
                        .HasColumnName("is_custom_permission")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Module")
                        .HasColumnName("module")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<int>("Order")
                        .HasColumnName("order")
                        .HasColumnType("int");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Code and Email are IsRequired and therefore NOT NULL. ConfirmTime is DateTime? and
            // stays NULL until it is set, while CreationTime and ExpireTime are always present.
            // UserId has no index and no foreign key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnName("code")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<DateTime?>("ConfirmTime")
                        .HasColumnName("confirm_time")
                        .HasColumnType("datetime(6)");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnName("email")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<DateTime>("ExpireTime")
                        .HasColumnName("expire_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.ToTable("reset_password_histories");
                });

            // The key (InnerRoleId, ExternalRole) allows each pair only once. The unique index
            // lists the same columns with ExternalRole first, which lets lookups by ExternalRole
            // use it. The model declares no foreign key from InnerRoleId to roles.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnName("inner_role_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("ExternalRole")
                        .HasColumnName("external_role")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasName("IX_RM_er");

                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            // The unique index on (Name, TenantId) keeps role names distinct within a tenant.
            // TenantId is nullable, because its relationship below is not IsRequired. MySQL treats
            // NULLs as distinct in a unique index, so roles with no tenant can share a name
            // without hitting the index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnName("allow_edit_permissions")
                        .HasColumnType("tinyint(1)");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnName("is_builtin")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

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

            // The key (RoleId, PermissionName) allows each permission once per role. Only RoleId
            // has a foreign key. PermissionName is not linked to permissions.name in this model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnName("role_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("PermissionName")
                        .HasColumnName("permission_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("RoleId", "PermissionName")
                        .HasName("PK_RP_rid_pname");

                    b.HasIndex("RoleId")
                        .HasName("IX_RP_rid");

                    b.HasIndex("RoleId", "PermissionName")
                        .IsUnique()
                        .HasName("IX_RP_rid_pname");

                    b.ToTable("role_permissions");
                });

            // Keyed by ProviderName. Ordinal is a non-null int and Enabled a non-null flag.
            // SettingsText is an unindexed longtext.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("Ordinal")
                        .HasColumnName("ordinal")
                        .HasColumnType("int");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers");
                });

            // Name is required. Path is unique across all tenants. The unique index on
            // (ParentTenantId, Name) keeps names distinct among tenants with the same parent. No
            // relationship here ties ParentTenantId to tenants.id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<int>("Order")
                        .HasColumnName("order")
                        .HasColumnType("int");

                    b.Property<string>("ParentTenantId")
                        .HasColumnName("parent_tenant_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Path")
                        .HasColumnName("path")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_T_name");

                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_T_path");

                    // ParentTenantId may be NULL, and MySQL treats NULLs as distinct in a unique
                    // index. Two top-level tenants both named A with no parent therefore pass this
                    // index. Two tenants named A under the same parent fail it.
                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasName("IX_T_ptid_tname");

                    b.ToTable("tenants");
                });

            // Name is required and unique. Multivalued and Required are non-null flags, and
            // ValueType is a non-null int.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("tinyint(1)");

                    b.Property<int>("ValueType")
                        .HasColumnName("value_type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_TP_name");

                    b.ToTable("tenant_props");
                });

            // The composite key allows one restriction row per tenant and property. The two
            // AllowSubTenant flags are non-null.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("TenantPropId")
                        .HasColumnName("tenant_prop_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<bool>("AllowSubTenantEditing")
                        .HasColumnName("allow_sub_tenant_editing")
                        .HasColumnType("tinyint(1)");

                    b.Property<bool>("AllowSubTenantViewing")
                        .HasColumnName("allow_sub_tenant_viewing")
                        .HasColumnType("tinyint(1)");

                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPR_tid_pid");

                    // This index has no HasName, so EF Core names it by its convention from the
                    // table and column names.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // The primary key is a separate Id. The index on (TenantId, TenantPropId) is not
            // unique, so several value rows may share one tenant and property pair. Both columns
            // are required.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnName("tenant_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("TenantPropId")
                        .IsRequired()
                        .HasColumnName("tenant_prop_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("TenantId")
                        .HasName("IX_TPV_tid");

                    b.HasIndex("TenantPropId")
                        .HasName("IX_TPV_tpid");

                    b.HasIndex("TenantId", "TenantPropId")
                        .HasName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // The primary key is Id. The unique index allows one row per (TenantId, PluginKey,
            // SettingsGroupKey) combination. Three varchar(255) utf8mb4 columns take 3 × 1020 =
            // 3060 bytes, just inside InnoDB's 3072-byte index key limit. Making any of them wider
            // would push the index past that limit.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("PluginKey")
                        .HasColumnName("plugin_key")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<byte[]>("Settings")
                        .HasColumnName("settings")
                        .HasColumnType("longblob");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnName("settings_group_key")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    // TenantId is nullable here, because the tenant relationship below is not
                    // IsRequired. The three-column unique index treats rows with a NULL TenantId
                    // as distinct from each other.
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasName("IX_TS_tid_pkey_grpkey");

                    b.ToTable("tenant_settings");
                });

            // The unique index on (Username, Provider, TenantId) allows one token row per user,
            // provider and tenant combination. Like tenant_settings, it uses three varchar(255)
            // columns at 3060 bytes. If any of the three is NULL, MySQL does not count that row as
            // a duplicate.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.Token", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<DateTime>("Creation")
                        .HasColumnName("creation")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("Username", "Provider", "TenantId")
                        .IsUnique()
                        .HasName("IX_TK_U_P_T");

                    b.ToTable("tokens");
                });

            // UserId is both the primary key and the foreign key to users, so each user has at
            // most one avatar row. Image is a nullable longblob and LastModified a non-null
            // datetime(6).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<byte[]>("Image")
                        .HasColumnName("image")
                        .HasColumnType("longblob");

                    b.Property<DateTime>("LastModified")
                        .HasColumnName("last_modified")
                        .HasColumnType("datetime(6)");

                    b.HasKey("UserId");

                    b.ToTable("user_avatar");
                });

            // The key (UserId, Name) allows each extra claim name once per user. Value is
            // unindexed longtext.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("UserId", "Name")
                        .HasName("PK_UC_uid_cname");

                    b.HasIndex("UserId")
                        .HasName("IX_UC_uid");

                    b.HasIndex("UserId", "Name")
                        .IsUnique()
                        .HasName("IX_UC_uid_name");

                    b.ToTable("user_claims");
                });

            // Keyed on (UserId, UserProvider), so each user and provider pair has one default
            // tenant. TenantId is longtext with no index and no foreign key, so the database does
            // not check it against tenants.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserDefaultTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("UserProvider")
                        .HasColumnName("user_provider")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.HasKey("UserId", "UserProvider")
                        .HasName("PK_UDT_uid_uidp");

                    b.HasIndex("UserId", "UserProvider")
                        .IsUnique()
                        .HasName("IX_UDT_uid_uidp");

                    b.ToTable("user_default_tenants");
                });

            // The key (GroupId, UserId) stores each membership once. The unique index lists the
            // same columns with UserId first, which lets lookups by user use it. Both columns are
            // also indexed on their own.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnName("group_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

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

            // The key is ExternalUserId alone, so an external user maps to at most one inner user,
            // while several external users may map to the same inner user. The extra index on
            // ExternalUserId covers the key column again.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("InnerUserId")
                        .HasColumnName("inner_user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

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

            // The unique index on (Username, ProviderId) keeps usernames distinct per provider.
            // The same username may therefore appear once under each ProviderId. Email is indexed
            // but not unique. PasswordHash and the name fields are unindexed longtext.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Avatar")
                        .HasColumnName("avatar")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime(6)");

                    b.Property<string>("Email")
                        .HasColumnName("email")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("tinyint(1)");

                    b.Property<string>("FirstName")
                        .HasColumnName("first_name")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("FullName")
                        .HasColumnName("full_name")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("LastName")
                        .HasColumnName("last_name")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("Mobile")
                        .HasColumnName("mobile")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("OrganizationIdPath")
                        .HasColumnName("organization_id_path")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("PasswordHash")
                        .HasColumnName("password_hash")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("Email")
                        .HasName("IX_U_email");

                    b.HasIndex("Username")
                        .HasName("IX_U_name");

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // The primary key is Id. PropertyId and UserId are required. The index on (UserId,
            // PropertyId) is not unique, so a user may hold several values for one property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("PropertyId")
                        .IsRequired()
                        .HasColumnName("property_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("PropertyValue")
                        .HasColumnName("property_value")
                        .HasColumnType("longtext CHARACTER SET utf8mb4");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnName("user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("Id");

                    b.HasIndex("PropertyId")
                        .HasName("IX_UP_pid");

                    b.HasIndex("UserId")
                        .HasName("IX_UP_uid");

                    b.HasIndex("UserId", "PropertyId")
                        .HasName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            // The key (UserId, RoleId) stores each role assignment once. Both columns also have
            // their own index, so lookups can start from the user or the role.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("RoleId")
                        .HasColumnName("role_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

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

            // The key (TenantId, UserId) stores each membership once. Unlike most join tables
            // here, it has no extra unique index, only the key and the two single-column indexes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("varchar(255) CHARACTER SET utf8mb4");

                    b.HasKey("TenantId", "UserId")
                        .HasName("PK_UT_tid_uid");

                    b.HasIndex("TenantId")
                        .HasName("IX_UT_tid");

                    b.HasIndex("UserId")
                        .HasName("IX_UT_uid");

                    b.ToTable("user_tenants");
                });

            // The relationship pass starts here. Each block reopens an entity declared above and
            // adds its foreign keys. In this pass, IsRequired makes the foreign key column
            // non-nullable. Cascade means deleting the principal row removes these dependents, so
            // deleting an api resource removes its claim rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARC_ar_uc")
                        .IsRequired();
                });

            // The join row depends on both sides, and each side cascades. Deleting either the api
            // resource or the api scope removes the rows that link them.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARS_ar_ars")
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ARS_as_ar")
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_ASC_as_uc")
                        .IsRequired();
                });

            // Secrets cascade with their api resource, so deleting a resource removes every secret
            // stored under its name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_AS_ar_as")
                        .IsRequired();
                });

            // The client claim and CORS origin tables below both follow the same rule. Deleting a
            // client cascades to its rows, and each foreign key column is required.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CC_clt_clm")
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CCO_clt_aco")
                        .IsRequired();
                });

            // Grant types and provider restrictions cascade with the client in the same way.
            // Constraint names are given explicitly so they do not depend on EF Core's naming
            // convention.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CGT_clt_agt")
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CIR_clt_ipr")
                        .IsRequired();
                });

            // Post-logout URIs, redirect URIs and scopes also cascade with their client. As a
            // result, deleting one clients row removes its rows in all seven client child tables
            // shown here.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CPLRU_clt_plruri")
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CRU_clt_ruri")
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CS_clt_as")
                        .IsRequired();
                });

            // Deleting a customize property removes its allowed values. The same property also
            // cascades to user properties, as declared further down.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_CPAV_cp_av")
                        .IsRequired();
                });

            // No principal key is named, so ExternalUserId in the attribute table refers to the
            // primary key external_users.id, not to external_users.external_user_id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_EUA_eu_ea")
                        .IsRequired();
                });

            // Identity resource claims cascade with their identity resource, in the same way as
            // api resource claims.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_IRC_ir_uc")
                        .IsRequired();
                });

            // This relationship has no IsRequired, so TenantId stays nullable and a role may
            // belong to no tenant. Deleting a tenant still cascades to its roles. Through the
            // role_permissions and user_roles cascades declared below, it then also removes those
            // roles' permission and user rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_R_tntroles");
                });

            // Role permissions cascade with their role. PermissionName has no relationship of its
            // own, so deleting a permission leaves these rows in place.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_RP_role_perm")
                        .IsRequired();
                });

            // A restriction row depends on both its tenant and its tenant property. Deleting
            // either one removes the row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPR_tnt_tpr")
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPR_tprop_tpr")
                        .IsRequired();
                });

            // Tenant property values also cascade from both the tenant and the property. The index
            // names used here were declared in the property pass above.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPV_tnt_tpv")
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TPV_tp_tpv")
                        .IsRequired();
                });

            // This relationship is optional like the role relationship, so a setting row may carry
            // no tenant. Rows that do name a tenant are deleted with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TS_tnt_tsets");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // One-to-one, so the dependent type is named in HasForeignKey to mark avatars
                    // as the side that holds the foreign key. Deleting a user removes the avatar.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UA_user_uatr")
                        .IsRequired();
                });

            // Extra claims cascade with their user, so deleting a user removes every user_claims
            // row under that user id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UC_user_uclm")
                        .IsRequired();
                });

            // A membership row depends on both the group and the user. Deleting either one removes
            // it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UG_grp_ugrp")
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UG_user_ugrp")
                        .IsRequired();
                });

            // A user property row depends on both the customize property and the user. Deleting
            // either one removes it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UP_prop_uprop")
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UP_user_uprop")
                        .IsRequired();
                });

            // Role assignments cascade from both the role and the user. Deleting a tenant
            // therefore reaches user_roles through the tenant's roles as well.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UR_role_urole")
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UR_user_urole")
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserTenants")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_UT_user_utnt")
                        .IsRequired();
                });
#pragma warning restore 612, 618
        }
    }
}
