/*
 * Renames one Oracle table and one of its columns, rebuilding the table's primary key under a
 * matching name, and records the whole relational model as it stands afterwards. Up drops the old
 * key constraint, renames table "$$zz_z" to "stnfc", renames column "$$cas245" to "c2a4s5" on the
 * renamed table, and re-creates the key as "PK_stnfc" on "ffz". Down runs the same four kinds of
 * step in mirror order. BuildTargetModel sends nothing to the database: it rebuilds in memory the
 * entities, column types, keys, indexes and foreign keys that exist once Up has run, with
 * LicenseStorageModel now mapped to "stnfc". EF Core chooses between Up and Down by comparing this
 * migration's id with the ids recorded in the database.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using GrapeCity.Enterprise.Identity.Database;

#nullable disable

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    /// <summary>
    /// The DbContext attribute ties the migration to OracleISDbContext, so only migrations run for
    /// that context pick it up. The Migration attribute supplies the id that EF Core sorts
    /// migrations by and writes to its history table once Up succeeds. If the id string is changed,
    /// a database that already ran this step treats it as new and pending, and Up then fails
    /// because "$$zz_z" no longer exists.
    /// </summary>
    [DbContext(typeof(OracleISDbContext))]
    [Migration("20211112041046_RenameTableNameZzz")]
    public class RenameTableNameZzz : Migration
    {
        /// <summary>
        /// The order of the four steps matters. The constraint is dropped before the rename, and
        /// the column rename names the table by its new name. Only the table name, one column name
        /// and the key constraint name change; "ffz" and "vew3x" keep their names. Because renames
        /// are used rather than drop and create, the rows stored in the table carry over unchanged.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The key is dropped first so that it can be re-created under a name that follows the
            // new table name. If it stayed, the renamed table would keep a constraint called
            // "PK_$$zz_z", and AddPrimaryKey below would fail, because a table can hold only one
            // primary key.
            migrationBuilder.DropPrimaryKey(
                name: "PK_$$zz_z",
                table: "$$zz_z");

            // A rename keeps the table's rows and its remaining indexes and constraints in place.
            // Dropping and re-creating the table would lose the data. After this step the name
            // "$$zz_z" no longer refers to anything, so later steps in Up have to use "stnfc".
            migrationBuilder.RenameTable(
                name: "$$zz_z",
                newName: "stnfc");

            // The table argument is "stnfc" because RenameTable has already run. If the two steps
            // were swapped, this argument would have to become "$$zz_z". The column keeps its type
            // and contents; only its name changes, to the "c2a4s5" that
            // LicenseStorageModel.Content maps to in the target model.
            migrationBuilder.RenameColumn(
                name: "$$cas245",
                table: "stnfc",
                newName: "c2a4s5");

            // The key goes back on "ffz", the column that Down also keys the old table on, so key
            // uniqueness carries over without a gap in meaning. "PK_stnfc" is also the name EF
            // Core's convention gives to a primary key on table "stnfc" when HasKey sets no name,
            // which keeps the schema and the target model below in agreement.
            migrationBuilder.AddPrimaryKey(
                name: "PK_stnfc",
                table: "stnfc",
                column: "ffz");
        }

        /// <summary>
        /// Down returns the database to the names that Up started from. It drops "PK_stnfc",
        /// renames the table back, renames the column back on the restored table name, then
        /// re-creates "PK_$$zz_z". Once Down has run, the schema no longer matches the
        /// LicenseStorageModel mapping that BuildTargetModel records, so that mapping is only valid
        /// while this migration is applied.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // As in Up, the constraint name follows the table name. It is removed before the
            // rename so that it can be rebuilt under the old name afterwards; otherwise the later
            // AddPrimaryKey would collide with the existing key.
            migrationBuilder.DropPrimaryKey(
                name: "PK_stnfc",
                table: "stnfc");

            // Restores the old table name. The table's rows, and the "ffz" and "vew3x" columns,
            // come back unchanged because only the name changes.
            migrationBuilder.RenameTable(
                name: "stnfc",
                newName: "$$zz_z");

            // The table argument is "$$zz_z" because the rename just before has already moved the
            // table back. Using "stnfc" here would fail, since no table has that name any more.
            migrationBuilder.RenameColumn(
                name: "c2a4s5",
                table: "$$zz_z",
                newName: "$$cas245");

            // Both sides key the table on the same column, "ffz". Values that were unique under
            // "PK_stnfc" are therefore unique under this key too, and re-creating the key cannot
            // hit duplicates left behind by Up.
            migrationBuilder.AddPrimaryKey(
                name: "PK_$$zz_z",
                table: "$$zz_z",
                column: "ffz");
        }

        /// <summary>
        /// Builds the model snapshot that EF Core exposes as this migration's TargetModel. When
        /// later migrations are added or removed, the tooling compares against this description.
        /// Editing it changes what EF Core believes the schema looks like after this step; it does
        /// not change the schema. The entity blocks come first, and the relationship blocks that
        /// follow extend the same entity types.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("Oracle:ValueGenerationStrategy", global::Oracle.EntityFrameworkCore.Metadata.OracleValueGenerationStrategy.IdentityColumn)
                .HasAnnotation("ProductVersion", "3.1.20")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Claim types attached to an API resource. The composite key means one resource can
            // list a claim type only once. For example, ("orders", "email") and ("orders", "role")
            // can both exist, but a second ("orders", "email") is rejected. The link to
            // ApiResourceModel is set up in the relationship blocks further down.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Key and indexed string columns in this model use NVARCHAR2(450), while
                    // free-text columns use NVARCHAR2(2000). A key column and the foreign-key
                    // columns that point at it are declared separately, so if one's type is
                    // changed, the others must be changed to match.
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // The single-column index serves lookups of every claim for one resource name.
                    // IX_ARC_arname_type below covers the same two columns as the key, in the same
                    // order, and also rejects duplicate pairs.
                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    b.HasIndex("ApiResourceName", "Type").IsUnique().HasName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            // API resources are keyed by Name alone. A resource is the principal for its claim
            // rows, its scope link rows and its secrets. All three relationships cascade, so
            // deleting a resource removes those rows with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("NVARCHAR2(2000)");

                    // Booleans are stored as NUMBER(1), holding 0 or 1. Enabled and Required are
                    // non-nullable bool properties, so the columns do not accept null.
                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("NUMBER(1)");

                    b.HasKey("Name");

                    b.ToTable("api_resources");
                });

            // Join rows linking an API resource to an API scope. The key is the pair
            // (ApiResourceName, ApiScopeName), and a separate index on each side supports lookups
            // from either end. Both foreign keys cascade, so deleting either the resource or the
            // scope removes the link row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name")
                        .HasColumnType("NVARCHAR2(450)");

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

            // Claim types attached to an API scope, following the same pattern as resource claims.
            // The key is (ApiScopeName, Type), so a claim type appears once per scope, and the
            // rows cascade away with their scope.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims");
                });

            // API scopes are keyed by Name. A scope is the principal for resource-scope link rows
            // and for scope claim rows. Neither ShowInDiscoveryDocument nor Emphasize is nullable,
            // so both columns must be given 0 or 1.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document")
                        .HasColumnType("NUMBER(1)");

                    b.HasKey("Name");

                    b.ToTable("api_scopes");
                });

            // API secrets are keyed by resource name and Type, so a resource holds at most one
            // secret per Type value. Adding a second secret of the same Type for the same resource
            // is rejected by "PK_AS_arname_type" and by the unique index IX_AS_arname_type.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("NVARCHAR2(450)");

                    // DateTime maps to TIMESTAMP(7), which keeps seven fractional-second digits.
                    // That is 100-nanosecond resolution, the same as one DateTime tick, so a
                    // stored value reads back at the same precision. Expiration is DateTime?, so
                    // its column accepts null while Created does not.
                    b.Property<DateTime>("Created")
                        .HasColumnName("created")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_AS_arname_type");

                    b.ToTable("api_secrets");
                });

            // Claim mappings are keyed by Id. Name and PropName are IsRequired, so both are NOT
            // NULL. Name is unique through IX_CM_name, but PropName is only indexed, so several
            // mappings can target the same PropName.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnName("is_built_in")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnName("prop_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // Client claims are keyed by (ClientId, Type), so a client carries a claim type once,
            // with a Value of up to 2000 characters. Deleting the client cascades to these rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasName("IX_CC_cid_type");

                    b.ToTable("client_claims");
                });

            // CORS origins are keyed by the client and the origin string. Because Origin is part
            // of the key, it is limited to 450 characters.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Origin")
                        .HasColumnName("origin")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            // Grant types are keyed by (ClientId, GrantType), so each grant type can be listed
            // once per client. Key and index names are the database object names exactly as
            // written. If a later model spells any of them differently, EF Core produces rename
            // operations for them.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("GrantType")
                        .HasColumnName("grant_type")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types");
                });

            // Identity-provider restrictions per client, keyed by (ClientId, Provider). The rows
            // cascade away with their client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ClientId", "Provider")
                        .HasName("PK_CIR_cid_provd");

                    b.HasIndex("ClientId")
                        .HasName("IX_CIR_cid");

                    b.HasIndex("ClientId", "Provider")
                        .IsUnique()
                        .HasName("IX_CIR_cid_provd");

                    b.ToTable("client_idp_restrictions");
                });

            // Client settings, keyed by ClientId. A client is the principal for seven child
            // tables: claims, CORS origins, grant types, provider restrictions, post-logout
            // redirect URIs, redirect URIs and scopes. All seven relationships cascade on delete,
            // so removing one client row removes its children as well.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    // Each column name comes from HasColumnName, not from the property name. Here
                    // AbsoluteRefreshTokenLifetime maps to "abs_refresh_token_lifetime", so
                    // renaming the property leaves the column alone. Integers are NUMBER(10),
                    // which has room for the largest Int32, 2,147,483,647, because that value has
                    // ten digits.
                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnName("abs_refresh_token_lifetime")
                        .HasColumnType("NUMBER(10)");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnName("access_token_lifetime")
                        .HasColumnType("NUMBER(10)");

                    b.Property<int>("AccessTokenType")
                        .HasColumnName("access_token_type")
                        .HasColumnType("NUMBER(10)");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnName("allow_access_token_via_browser")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnName("allow_offline_access")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnName("allow_plain_text_pkce")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnName("allow_remember_consent")
                        .HasColumnType("NUMBER(1)");

                    // The column name "always_include_user_claims" is shorter than the property
                    // name. Any SQL written by hand has to use the column name, not the property
                    // name.
                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnName("always_include_user_claims")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnName("always_send_client_claims")
                        .HasColumnType("NUMBER(1)");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnName("auth_code_lifetime")
                        .HasColumnType("NUMBER(10)");

                    // ClientName and ClientSecret are the only IsRequired strings on this entity,
                    // so their columns are NOT NULL. The other string columns of ClientModel
                    // accept null.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnName("client_name")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnName("client_secret")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("ClientUri")
                        .HasColumnName("client_uri")
                        .HasColumnType("NVARCHAR2(2000)");

                    // CreationTime is a non-nullable DateTime, so a row always stores a timestamp
                    // in it, while CreatorId, Description and the URI columns may be null.
                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnName("enable_local_login")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("NUMBER(1)");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnName("identity_token_lifetime")
                        .HasColumnType("NUMBER(10)");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnName("include_jwt_id")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("LogoUri")
                        .HasColumnName("logo_uri")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnName("logout_session_required")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("LogoutUri")
                        .HasColumnName("logout_uri")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnName("prefix_client_claims")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("ProtocolType")
                        .HasColumnName("protocol_type")
                        .HasColumnType("NVARCHAR2(2000)");

                    // RefreshTokenExpirationType, RefreshTokenUsage and AccessTokenType are stored
                    // as plain NUMBER(10) values. The model gives no list of allowed values, so
                    // the database accepts any integer in them.
                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnName("refresh_token_expiration_type")
                        .HasColumnType("NUMBER(10)");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnName("refresh_token_usage")
                        .HasColumnType("NUMBER(10)");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnName("require_client_secret")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("RequireConsent")
                        .HasColumnName("require_consent")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("RequirePkce")
                        .HasColumnName("require_pkce")
                        .HasColumnType("NUMBER(1)");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnName("sliding_refresh_token_lifetime")
                        .HasColumnType("NUMBER(10)");

                    // The column name "update_token_claims_on_refresh" differs from the property
                    // name UpdateAccessTokenClaimsOnRefresh, just as with other shortened names in
                    // this entity.
                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnName("update_token_claims_on_refresh")
                        .HasColumnType("NUMBER(1)");

                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            // Post-logout redirect URIs are keyed by client and URI, so a URI longer than 450
            // characters cannot be stored here. The rows are removed when their client is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnName("post_logout_redirect_uri")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris");
                });

            // Redirect URIs follow the same shape. The pair (ClientId, RedirectUri) is the key and
            // is also backed by the unique index IX_CRU_cid_ruri.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("RedirectUri")
                        .HasColumnName("redirect_uri")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ClientId", "RedirectUri")
                        .HasName("PK_CRU_cid_reuri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CRU_cid");

                    b.HasIndex("ClientId", "RedirectUri")
                        .IsUnique()
                        .HasName("IX_CRU_cid_ruri");

                    b.ToTable("client_redirect_uris");
                });

            // Allowed scopes per client, keyed by (ClientId, Scope). Scope is a plain string and
            // has no relationship to ApiScopeModel in this model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Scope")
                        .HasColumnName("scope")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("ClientId", "Scope")
                        .HasName("PK_CS_cid_scope");

                    b.HasIndex("ClientId")
                        .HasName("IX_CS_cid");

                    b.HasIndex("ClientId", "Scope")
                        .IsUnique()
                        .HasName("IX_CS_cid_scope");

                    b.ToTable("client_scopes");
                });

            // Allowed values for a customizable property, keyed by (CustomizePropertyId, Value). A
            // property cannot list the same value twice, and its values cascade away when the
            // property is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnName("customize_property_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values");
                });

            // Customizable property definitions, keyed by Id, with Name unique through IX_CP_name.
            // Each definition is the principal for its allowed values and for the user property
            // rows that use it, and both relationships cascade.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<bool>("AllowUserEdit")
                        .HasColumnName("allow_user_edit")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<bool>("ShowInList")
                        .HasColumnName("show_in_list")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("ShowInProfile")
                        .HasColumnName("show_in_profile")
                        .HasColumnType("NUMBER(1)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CP_name");

                    b.ToTable("customize_properties");
                });

            // External login providers, keyed by ProviderName. SettingsText is a free-text column
            // of up to 2000 characters, and no other indexes or relationships are declared.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<DateTime?>("DataSyncingTime")
                        .HasColumnName("data_syncing_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // Attributes of an external user, keyed by (ExternalUserId, Name). Their foreign key
            // names no principal key, so it points at ExternalUserModel's primary key Id, not at
            // ExternalUserModel's ExternalUserId property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes");
                });

            // External users are keyed by Id. ExternalProvider, ExternalUserId and
            // ExternalUserName are IsRequired. The ExternalUserId and ExternalUserName indexes are
            // not unique, so several rows may share either value.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnName("external_provider")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnName("external_user_email")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnName("external_user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnName("external_user_mobile")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnName("external_user_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("Id");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasName("IX_EU_euname");

                    b.ToTable("external_users");
                });

            // External user tokens have only their key: no index on UserId or Provider and no
            // relationship. TokenData and CustomData are byte arrays stored as BLOB.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<byte[]>("CustomData")
                        .HasColumnName("custom_data")
                        .HasColumnType("BLOB");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<byte[]>("TokenData")
                        .HasColumnName("token_data")
                        .HasColumnType("BLOB");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("Id");

                    b.ToTable("external_user_tokens");
                });

            // A keyed text store. Data has HasMaxLength(8000), but its column type is set
            // explicitly to NCLOB, and an explicit column type decides the store type. The length
            // stays in the model as metadata only.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Data")
                        .HasMaxLength(8000)
                        .HasColumnName("data")
                        .HasColumnType("NCLOB");

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Grants are keyed by Key. Data is NCLOB with a model length of 1,048,576, which is
            // 1024 × 1024 characters. ClientId, SubjectId and Type are unindexed 2000-character
            // columns, and Expiration may be null.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Data")
                        .HasMaxLength(1048576)
                        .HasColumnName("data")
                        .HasColumnType("NCLOB");

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("SubjectId")
                        .HasColumnName("subject_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // Groups are keyed by Id, and Path is unique through IX_G_path. ParentGroupId has an
            // index but no relationship in this model, so deleting a group does not cascade to
            // groups that name it as their parent.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("ParentGroupId")
                        .HasColumnName("parent_group_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Path")
                        .HasColumnName("path")
                        .HasColumnType("NVARCHAR2(450)");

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

            // Claim types of an identity resource, keyed by (IdentityResourceName, Type), and
            // removed with their resource.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnName("identity_resource_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("IdentityResourceName", "Type")
                        .HasName("PK_IRC_irname_type");

                    b.HasIndex("IdentityResourceName")
                        .HasName("IX_IRC_irname");

                    b.HasIndex("IdentityResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_IRC_irname_type");

                    b.ToTable("identity_resource_claims");
                });

            // Identity resources are keyed by Name. Each is the principal for its claim rows, and
            // that relationship cascades.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document")
                        .HasColumnType("NUMBER(1)");

                    b.HasKey("Name");

                    b.ToTable("identity_resources");
                });

            // Temporary data keyed by Key, with a BLOB payload and a non-nullable ExpirationTime.
            // No index covers ExpirationTime.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<byte[]>("Data")
                        .HasColumnName("data")
                        .HasColumnType("BLOB");

                    b.Property<DateTime>("ExpirationTime")
                        .HasColumnName("expiration_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.HasKey("Key");

                    b.ToTable("identity_temp_data");
                });

            // The entity this migration renames. Its table and column names have to match what Up
            // leaves in the database, or queries against this entity fail at run time. HasKey sets
            // no name, and the convention name for it is "PK_stnfc", the name AddPrimaryKey uses
            // in Up.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    // Key maps to "ffz", the column that both Up and Down key the table on.
                    b.Property<string>("Key")
                        .HasColumnName("ffz")
                        .HasColumnType("NVARCHAR2(450)");

                    // "c2a4s5" is the name Up gives to the former "$$cas245" column.
                    b.Property<string>("Content")
                        .HasColumnName("c2a4s5")
                        .HasColumnType("NVARCHAR2(2000)");

                    // "vew3x" is changed by neither Up nor Down, so the database must already have
                    // a column of that name before this migration runs.
                    b.Property<string>("CreationDateStr")
                        .HasColumnName("vew3x")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("Key");

                    b.ToTable("stnfc");
                });

            // Login log rows are keyed by Id. The index on Username is not unique, so several log
            // rows can exist for one username. ErrorCount is a non-nullable integer.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<int>("ErrorCount")
                        .HasColumnName("error_count")
                        .HasColumnType("NUMBER(10)");

                    b.Property<DateTime>("LastTryTimeUTC")
                        .HasColumnName("last_try_time_utc")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("Id");

                    b.HasIndex("Username")
                        .HasName("IX_LL_name");

                    b.ToTable("login_logs");
                });

            // Permissions are keyed by Name. The Order property maps to a column named "order",
            // which is an SQL keyword, so SQL written by hand against this column has to quote its
            // name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Category")
                        .HasColumnName("category")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("IsCustomPermission")
                        .HasColumnName("is_custom_permission")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("Module")
                        .HasColumnName("module")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<int>("Order")
                        .HasColumnName("order")
                        .HasColumnType("NUMBER(10)");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Password reset records are keyed by Id. Code and Email are required, and ConfirmTime
            // is nullable. UserId and Email are not indexed.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnName("code")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<DateTime?>("ConfirmTime")
                        .HasColumnName("confirm_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnName("email")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<DateTime>("ExpireTime")
                        .HasColumnName("expire_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("Id");

                    b.ToTable("reset_password_histories");
                });

            // Maps external roles to inner roles. The key lists InnerRoleId first, but the unique
            // index lists ExternalRole first, and a second index covers ExternalRole alone, so
            // lookups can start from the external role. One external role mapped to two inner
            // roles takes two rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnName("inner_role_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("ExternalRole")
                        .HasColumnName("external_role")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasName("IX_RM_er");

                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            // Roles are keyed by Id, with (Name, TenantId) unique. For example, two tenants can
            // each have a role called "admin", but one tenant cannot have two. TenantId is the
            // role's optional link to a tenant.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnName("allow_edit_permissions")
                        .HasColumnType("NUMBER(1)");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnName("is_builtin")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("NVARCHAR2(450)");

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

            // Permissions granted to a role, keyed by (RoleId, PermissionName). Only RoleId has a
            // relationship. Deleting a PermissionModel row therefore leaves these rows in place,
            // while deleting the role removes them.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnName("role_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("PermissionName")
                        .HasColumnName("permission_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("RoleId", "PermissionName")
                        .HasName("PK_RP_rid_pname");

                    b.HasIndex("RoleId")
                        .HasName("IX_RP_rid");

                    b.HasIndex("RoleId", "PermissionName")
                        .IsUnique()
                        .HasName("IX_RP_rid_pname");

                    b.ToTable("role_permissions");
                });

            // Security providers are keyed by ProviderName, with an integer Ordinal and a
            // 2000-character SettingsText column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("NUMBER(1)");

                    b.Property<int>("Ordinal")
                        .HasColumnName("ordinal")
                        .HasColumnType("NUMBER(10)");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers");
                });

            // Tenants are keyed by Id, with Name required and Path unique. The unique index on
            // (ParentTenantId, Name) lets two tenants called "Sales" sit under different parents
            // but not under the same one. ParentTenantId has no relationship in this model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<int>("Order")
                        .HasColumnName("order")
                        .HasColumnType("NUMBER(10)");

                    b.Property<string>("ParentTenantId")
                        .HasColumnName("parent_tenant_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Path")
                        .HasColumnName("path")
                        .HasColumnType("NVARCHAR2(450)");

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

            // Tenant property definitions. Name is required and unique, and ValueType is stored as
            // a plain integer.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("NUMBER(1)");

                    b.Property<int>("ValueType")
                        .HasColumnName("value_type")
                        .HasColumnType("NUMBER(10)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_TP_name");

                    b.ToTable("tenant_props");
                });

            // Restrictions per tenant and property, keyed by (TenantId, TenantPropId). The
            // TenantPropId index sets no name, so it takes the default name that EF Core generates
            // for it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("TenantPropId")
                        .HasColumnName("tenant_prop_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<bool>("AllowSubTenantEditing")
                        .HasColumnName("allow_sub_tenant_editing")
                        .HasColumnType("NUMBER(1)");

                    b.Property<bool>("AllowSubTenantViewing")
                        .HasColumnName("allow_sub_tenant_viewing")
                        .HasColumnType("NUMBER(1)");

                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPR_tid_pid");

                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // Tenant property values are keyed by Id. IX_TPV_tid_tpid is not unique, so one tenant
            // can hold several rows for the same property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnName("tenant_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("TenantPropId")
                        .IsRequired()
                        .HasColumnName("tenant_prop_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("Id");

                    b.HasIndex("TenantId")
                        .HasName("IX_TPV_tid");

                    b.HasIndex("TenantPropId")
                        .HasName("IX_TPV_tpid");

                    b.HasIndex("TenantId", "TenantPropId")
                        .HasName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // Tenant settings are keyed by Id, with (TenantId, PluginKey, SettingsGroupKey)
            // unique. The tenant relationship is not required, so TenantId may be null.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("PluginKey")
                        .HasColumnName("plugin_key")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<byte[]>("Settings")
                        .HasColumnName("settings")
                        .HasColumnType("BLOB");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnName("settings_group_key")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasName("IX_TS_tid_pkey_grpkey");

                    b.ToTable("tenant_settings");
                });

            // Tokens are keyed by Id. The unique index on (Username, Provider, TenantId) allows
            // one row per user per provider per tenant.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.Token", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<DateTime>("Creation")
                        .HasColumnName("creation")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("Id");

                    b.HasIndex("Username", "Provider", "TenantId")
                        .IsUnique()
                        .HasName("IX_TK_U_P_T");

                    b.ToTable("tokens");
                });

            // User avatars use UserId as both primary key and foreign key. A user therefore has at
            // most one avatar, which is removed with the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<byte[]>("Image")
                        .HasColumnName("image")
                        .HasColumnType("BLOB");

                    b.Property<DateTime>("LastModified")
                        .HasColumnName("last_modified")
                        .HasColumnType("TIMESTAMP(7)");

                    b.HasKey("UserId");

                    b.ToTable("user_avatar");
                });

            // Extra user claims, keyed by (UserId, Name), so a user holds a claim name once.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("UserId", "Name")
                        .HasName("PK_UC_uid_cname");

                    b.HasIndex("UserId")
                        .HasName("IX_UC_uid");

                    b.HasIndex("UserId", "Name")
                        .IsUnique()
                        .HasName("IX_UC_uid_name");

                    b.ToTable("user_claims");
                });

            // Default tenant per user and provider, keyed by (UserId, UserProvider). TenantId is
            // an unindexed 2000-character column with no relationship to TenantModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserDefaultTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("UserProvider")
                        .HasColumnName("user_provider")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.HasKey("UserId", "UserProvider")
                        .HasName("PK_UDT_uid_uidp");

                    b.HasIndex("UserId", "UserProvider")
                        .IsUnique()
                        .HasName("IX_UDT_uid_uidp");

                    b.ToTable("user_default_tenants");
                });

            // Group membership is keyed with GroupId first. The unique index repeats the pair with
            // UserId first, and single-column indexes cover each side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnName("group_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(450)");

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

            // User mappings are keyed by ExternalUserId alone, so an external user maps to at most
            // one inner user, while an inner user can have several external ids. No relationship
            // is declared, so deleting a user leaves these rows in place.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("InnerUserId")
                        .HasColumnName("inner_user_id")
                        .HasColumnType("NVARCHAR2(450)");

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

            // Users are keyed by Id. The pair (Username, ProviderId) is unique, so the same
            // username may exist once per provider. The Email index is not unique. A user is the
            // principal for avatar, claim, group, property, role and tenant rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Avatar")
                        .HasColumnName("avatar")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("TIMESTAMP(7)");

                    b.Property<string>("Email")
                        .HasColumnName("email")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("NUMBER(1)");

                    b.Property<string>("FirstName")
                        .HasColumnName("first_name")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("FullName")
                        .HasColumnName("full_name")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("LastName")
                        .HasColumnName("last_name")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("Mobile")
                        .HasColumnName("mobile")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("OrganizationIdPath")
                        .HasColumnName("organization_id_path")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("PasswordHash")
                        .HasColumnName("password_hash")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("NVARCHAR2(450)");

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

            // User property values are keyed by Id. PropertyId and UserId are required.
            // IX_UP_uid_pid is not unique, so a user can hold several values for one property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("PropertyId")
                        .IsRequired()
                        .HasColumnName("property_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("PropertyValue")
                        .HasColumnName("property_value")
                        .HasColumnType("NVARCHAR2(2000)");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("Id");

                    b.HasIndex("PropertyId")
                        .HasName("IX_UP_pid");

                    b.HasIndex("UserId")
                        .HasName("IX_UP_uid");

                    b.HasIndex("UserId", "PropertyId")
                        .HasName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            // Role assignments are keyed by (UserId, RoleId). Both foreign keys cascade, so
            // deleting either the user or the role removes the assignment.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("RoleId")
                        .HasColumnName("role_id")
                        .HasColumnType("NVARCHAR2(450)");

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

            // User-tenant links are keyed by (TenantId, UserId), with no unique index beyond the
            // key. Each side has its own index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("NVARCHAR2(450)");

                    b.HasKey("TenantId", "UserId")
                        .HasName("PK_UT_tid_uid");

                    b.HasIndex("TenantId")
                        .HasName("IX_UT_tid");

                    b.HasIndex("UserId")
                        .HasName("IX_UT_uid");

                    b.ToTable("user_tenants");
                });

            // Entity blocks from here on reopen entity types that are already declared, by the
            // same type name, and add their relationships to that configuration. Each HasOne sets
            // the principal type, both navigation names, the foreign-key property, cascade delete
            // and a fixed constraint name. IsRequired makes the foreign key NOT NULL.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARC_ar_uc");
                });

            // The resource-scope link has two required, cascading relationships, one to each side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARS_ar_ars");

                    // ApiResources is the collection navigation on ApiScopeModel. Navigation names
                    // are matched as written.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARS_as_ar");
                });

            // Scope claims depend on their scope through ApiScopeName.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ASC_as_uc");
                });

            // Secrets depend on their resource through ApiResourceName, under the constraint name
            // "FK_AS_ar_as".
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_AS_ar_as");
                });

            // This block and the six that follow hang the client child tables off ClientModel
            // through ClientId. Each relationship is required and cascading.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CC_clt_clm");
                });

            // CORS origins are linked as AllowedCorsOrigins on ClientModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CCO_clt_aco");
                });

            // Grant types are linked as AllowedGrantTypes on ClientModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CGT_clt_agt");
                });

            // Provider restrictions are linked as IdentityProviderRestrictions on ClientModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CIR_clt_ipr");
                });

            // Post-logout redirect URIs are linked under "FK_CPLRU_clt_plruri".
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CPLRU_clt_plruri");
                });

            // Redirect URIs are linked as RedirectUris on ClientModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CRU_clt_ruri");
                });

            // Allowed scopes are linked as AllowedScopes on ClientModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CS_clt_as");
                });

            // Available values cascade with their customizable property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CPAV_cp_av");
                });

            // External user attributes cascade with their ExternalUserModel row, which is found
            // through its Id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_EUA_eu_ea");
                });

            // Identity resource claims cascade with their resource.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_IRC_ir_uc");
                });

            // This relationship is not IsRequired, so a role may have a null TenantId. It does
            // cascade, however. Deleting a tenant removes its roles, and through the role
            // relationships below, those roles' permission rows and user-role rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_R_tntroles");
                });

            // Role permissions cascade with the role, completing the chain from a tenant to its
            // roles and on to their permissions.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_RP_role_perm");
                });

            // Restrictions have two required parents, and deleting either the tenant or the
            // property removes the row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tnt_tpr");

                    // The collection name "TenantpropRestrictions" is spelled differently from the
                    // one on TenantModel. Navigation names are matched exactly, so it has to equal
                    // the property name on TenantPropModel.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tprop_tpr");
                });

            // Property values likewise depend on both a tenant and a property definition, and
            // cascade from either one.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPV_tnt_tpv");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPV_tp_tpv");
                });

            // The settings relationship is optional but cascading. Rows with a null TenantId stay
            // when tenants are deleted, while a tenant's own settings go with it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TS_tnt_tsets");
                });

            // In a one-to-one relationship either side could hold the foreign key, so
            // HasForeignKey names the dependent type, UserAvatarModel, before the property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UA_user_uatr");
                });

            // Extra claims are linked as ExtraClaims on UserModel and cascade with the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UC_user_uclm");
                });

            // Group membership has required, cascading links to both the group and the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UG_grp_ugrp");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UG_user_ugrp");
                });

            // User property rows have required, cascading links to both the property definition
            // and the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UP_prop_uprop");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UP_user_uprop");
                });

            // Role assignments have required, cascading links to both the role and the user.
            // Deleting a tenant can therefore remove assignments through its roles.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UR_role_urole");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UR_user_urole");
                });

            // User-tenant links have required, cascading links to both sides. This is the last
            // block, and the obsolete-member warnings are restored after it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UT_tnt_utnt");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserTenants")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UT_user_utnt");
                });
#pragma warning restore 612, 618
        }
    }
}
