/*
 * Adds one table to the SQL Server identity database and records the full entity model that holds
 * once that table exists. Up creates the table with a string primary key and ten nullable
 * nvarchar(max) columns, and Down drops it, so the two must stay exact inverses. BuildTargetModel
 * walks the entity types in three passes: first columns, keys, indexes and table names, then
 * foreign-key relationships with their delete rules, then the navigations on the principal side.
 * Its entry for CustomVisualLicenseStorageModel must name the same table and columns that Up
 * creates, or EF Core's view of the schema and the real schema drift apart.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    /// <summary>
    /// [DbContext] binds this migration to SqlServerISDbContext, so only that context's migrator
    /// picks it up. The string in [Migration] is the ID that EF Core sorts migrations by and writes
    /// to its history table once Up succeeds. Changing that ID makes a database that has already
    /// applied this migration see it as a new, unapplied one.
    /// </summary>
    [DbContext(typeof(SqlServerISDbContext))]
    [Migration("20220318075851_AddCustomVisualLicenseModel")]
    public class AddCustomVisualLicenseModel : Migration
    {
        /// <summary>
        /// Runs when the database is migrated forward past this ID. It only creates one new table
        /// and touches none of the other tables described in BuildTargetModel, so existing rows
        /// elsewhere are left as they are.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Each anonymous-type member name becomes a column name, so s3f4ds through dfv234s
            // must match the HasColumnName values given for CustomVisualLicenseStorageModel below.
            // The key column is nvarchar(450) and NOT NULL because it backs the primary key, and
            // the other ten columns are nullable nvarchar(max). The static lambda cannot capture
            // outer state. The constraints lambda names the key PK_sdfsdwer on s3f4ds.
            migrationBuilder.CreateTable(name: "sdfsdwer", columns: static table => new { s3f4ds = table.Column<string>(type: "nvarchar(450)", rowVersion: false, defaultValue: null, nullable: false), sdd4s = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), s8djg8l = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), lmkds9k5 = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), sv23s = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), lk98sd = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), n87xjf = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), bd4s5 = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), kfj87s = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), hg8s7d8 = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true), dfv234s = table.Column<string>(type: "nvarchar(max)", rowVersion: false, defaultValue: null, nullable: true) }, constraints: table => { table.PrimaryKey("PK_sdfsdwer", x => x.s3f4ds); });
        }

        /// <summary>
        /// Reverses Up when the database is migrated back to an earlier migration; EF Core then
        /// removes this ID from its history table.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table discards every row in it, so rolling back past this migration
            // loses the stored rows and keeps no copy.
            migrationBuilder.DropTable(name: "sdfsdwer");
        }

        /// <summary>
        /// Describes the whole model as it stands once Up has run, not just the new table; EF Core
        /// reads it through the migration's TargetModel when it needs the schema state at this
        /// point. Each Entity call addresses a type by its full name string. Repeated calls with
        /// one name add to the same entity type, which is why relationships and navigations can be
        /// added in later passes.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Records the EF Core version these calls follow and SQL Server's 128-character
            // identifier limit. EF Core shortens key, index and constraint names that would run
            // past that limit.
            modelBuilder.HasAnnotation("ProductVersion", "6.0.1").HasAnnotation("Relational:MaxIdentifierLength", 128);

            // Makes SQL Server IDENTITY the model-wide default strategy for generating integer key
            // values. None of the keys described below is an integer; all are strings.
            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            // Claim types attached to an API resource, one row per (resource, type) pair.
            // ApiResourceName is part of the key and is also the foreign key to api_resources,
            // which is set up in the relationship pass further down.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // 450 is the widest nvarchar whose full length fits SQL Server's 900-byte
                    // index key limit (450 × 2 bytes per character = 900). nvarchar(max) cannot be
                    // an index key at all, which is why every key and indexed string column in
                    // this model uses 450.
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("type");

                    // The composite key makes each (ApiResourceName, Type) pair unique. Its
                    // constraint is named PK_ARC_arname_type rather than EF Core's default of PK_
                    // plus the table name.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // Non-unique index on the resource name alone, used for fetching every claim
                    // of one resource.
                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_ARC_arname");

                    // Unique index over the same two columns as the key, in the same order, under
                    // its own name.
                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            // Principal table for the three api_resource_* child tables. Its Name is the key those
            // tables point at, so it must keep the same nvarchar(450) type as their foreign-key
            // columns; SQL Server requires the referencing and referenced columns to match.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_name");

                    // bool maps to bit, and because it is a value type the column is NOT NULL; a
                    // row saved without setting the flag stores false.
                    b.Property<bool>("Enabled")
                        .HasColumnType("bit")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnType("bit")
                        .HasColumnName("required");

                    // No HasName, so the key constraint takes EF Core's default name,
                    // PK_api_resources.
                    b.HasKey("Name");

                    b.ToTable("api_resources");
                });

            // Join table linking API resources and API scopes many-to-many: each row pairs one
            // resource name with one scope name. The relationship pass gives each column its own
            // cascading foreign key, so deleting either side removes the link rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("ApiScopeName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("api_scope_name");

                    b.HasKey("ApiResourceName", "ApiScopeName")
                        .HasName("PK_ARS_arname_asname");

                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_ARS_arname");

                    // The composite key cannot answer a lookup that filters on api_scope_name
                    // alone, because that is not its leading column. This index covers finding
                    // every resource that uses one scope.
                    b.HasIndex("ApiScopeName")
                        .HasDatabaseName("IX_ARS_asname");

                    b.HasIndex("ApiResourceName", "ApiScopeName")
                        .IsUnique()
                        .HasDatabaseName("IX_ARS_arname_asname");

                    b.ToTable("api_resource_scopes");
                });

            // Claim types per API scope, keyed and indexed the same way as the API resource claims
            // above but pointing at api_scopes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("api_scope_name");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("type");

                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasDatabaseName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims");
                });

            // Principal for api_scope_claims and for the scope side of api_resource_scopes.
            // Emphasize, Required and ShowInDiscoveryDocument are plain NOT NULL bit columns with
            // no index.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnType("bit")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Required")
                        .HasColumnType("bit")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnType("bit")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("api_scopes");
                });

            // Secrets of an API resource, keyed by (resource name, type), so a resource holds at
            // most one secret of each type. Saving a second secret with the same resource and type
            // fails on the key instead of adding a row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("type");

                    // Created is a non-nullable DateTime in a datetime2 column, so every row
                    // carries a value. Expiration below is DateTime? and may be NULL.
                    b.Property<DateTime>("Created")
                        .HasColumnType("datetime2")
                        .HasColumnName("created");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<DateTime?>("Expiration")
                        .HasColumnType("datetime2")
                        .HasColumnName("expiration");

                    // Value is nvarchar(max), so it can hold text of any length but cannot be
                    // indexed or searched with an index seek.
                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_AS_arname_type");

                    b.ToTable("api_secrets");
                });

            // Maps a claim Name to a PropName, keyed by a separate string Id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnType("bit")
                        .HasColumnName("is_built_in");

                    // IsRequired turns the string column NOT NULL. Reference-type properties
                    // without it map to nullable columns, as most other string columns in this
                    // model do.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("prop_name");

                    b.HasKey("Id");

                    // Unique without a filter because Name is NOT NULL, so there are no NULL rows
                    // to exclude. Two mappings cannot share a Name. The PropName index that
                    // follows is non-unique, so several mappings may share one PropName.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasDatabaseName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // Claims configured on a client, one Value per (client, claim type). A second value
            // for the same type on one client breaks the key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("type");

                    // The claim value is unbounded text and is not part of the key, so two claim
                    // types on one client may hold the same value.
                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_CC_cid_type");

                    b.ToTable("client_claims");
                });

            // Allowed CORS origins per client. The whole origin string is part of the key, so an
            // origin longer than 450 characters cannot be stored.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Origin")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("origin");

                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasDatabaseName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            // Grant types allowed per client. A client's set of grant types is the set of rows
            // that share its client_id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("GrantType")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("grant_type");

                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasDatabaseName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types");
                });

            // Identity-provider restrictions per client, one row per provider name listed for that
            // client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Provider")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("provider");

                    b.HasKey("ClientId", "Provider")
                        .HasName("PK_CIR_cid_provd");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CIR_cid");

                    b.HasIndex("ClientId", "Provider")
                        .IsUnique()
                        .HasDatabaseName("IX_CIR_cid_provd");

                    b.ToTable("client_idp_restrictions");
                });

            // Principal row for every client_* table. The relationship pass makes deleting a
            // client cascade to its claims, CORS origins, grant types, provider restrictions,
            // redirect URIs, post-logout URIs and scopes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    // The token lifetimes, as well as AccessTokenType, RefreshTokenExpirationType
                    // and RefreshTokenUsage, are int columns. Being value types they are NOT NULL,
                    // so a row saved without setting one stores 0.
                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("abs_refresh_token_lifetime");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("access_token_lifetime");

                    b.Property<int>("AccessTokenType")
                        .HasColumnType("int")
                        .HasColumnName("access_token_type");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnType("bit")
                        .HasColumnName("allow_access_token_via_browser");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnType("bit")
                        .HasColumnName("allow_offline_access");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnType("bit")
                        .HasColumnName("allow_plain_text_pkce");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnType("bit")
                        .HasColumnName("allow_remember_consent");

                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnType("bit")
                        .HasColumnName("always_include_user_claims");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnType("bit")
                        .HasColumnName("always_send_client_claims");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnType("int")
                        .HasColumnName("auth_code_lifetime");

                    // Apart from the key, ClientName and ClientSecret are the only required
                    // strings on a client. ClientUri, CreatorId, Description, LogoUri, LogoutUri
                    // and ProtocolType all accept NULL.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("client_name");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("client_secret");

                    b.Property<string>("ClientUri")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("client_uri");

                    // datetime2 keeps the full DateTime range and precision, which the older SQL
                    // Server datetime type does not.
                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("creator_id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnType("bit")
                        .HasColumnName("enable_local_login");

                    b.Property<bool>("Enabled")
                        .HasColumnType("bit")
                        .HasColumnName("enabled");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("identity_token_lifetime");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnType("bit")
                        .HasColumnName("include_jwt_id");

                    b.Property<string>("LogoUri")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("logo_uri");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnType("bit")
                        .HasColumnName("logout_session_required");

                    b.Property<string>("LogoutUri")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("logout_uri");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnType("bit")
                        .HasColumnName("prefix_client_claims");

                    b.Property<string>("ProtocolType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("protocol_type");

                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnType("int")
                        .HasColumnName("refresh_token_expiration_type");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnType("int")
                        .HasColumnName("refresh_token_usage");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnType("bit")
                        .HasColumnName("require_client_secret");

                    b.Property<bool>("RequireConsent")
                        .HasColumnType("bit")
                        .HasColumnName("require_consent");

                    b.Property<bool>("RequirePkce")
                        .HasColumnType("bit")
                        .HasColumnName("require_pkce");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("sliding_refresh_token_lifetime");

                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnType("bit")
                        .HasColumnName("update_token_claims_on_refresh");

                    // The key is the client_id string itself, and the seven child tables refer to
                    // a client by that same value.
                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            // Post-logout redirect URIs per client. The full URI is part of the key, so URIs are
            // capped at 450 characters and one URI is listed at most once per client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("post_logout_redirect_uri");

                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasDatabaseName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris");
                });

            // Redirect URIs per client, built the same way. A URI registered for one client can
            // still appear under another client, because uniqueness covers only the pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("RedirectUri")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("redirect_uri");

                    b.HasKey("ClientId", "RedirectUri")
                        .HasName("PK_CRU_cid_reuri");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CRU_cid");

                    b.HasIndex("ClientId", "RedirectUri")
                        .IsUnique()
                        .HasDatabaseName("IX_CRU_cid_ruri");

                    b.ToTable("client_redirect_uris");
                });

            // Scopes a client may request, one row per (client, scope). The scope string here is
            // not tied by a foreign key to api_scopes or identity_resources.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("client_id");

                    b.Property<string>("Scope")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("scope");

                    b.HasKey("ClientId", "Scope")
                        .HasName("PK_CS_cid_scope");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CS_cid");

                    b.HasIndex("ClientId", "Scope")
                        .IsUnique()
                        .HasDatabaseName("IX_CS_cid_scope");

                    b.ToTable("client_scopes");
                });

            // Allowed values for a custom property, one row per (property id, value). The key
            // keeps a value from being listed twice for one property.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("customize_property_id");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("value");

                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasDatabaseName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasDatabaseName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values");
                });

            // Definitions of per-user custom properties, with flags for user editing, multiple
            // values and display. The relationship pass makes it principal both for its available
            // values and for user_properties.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<bool>("AllowUserEdit")
                        .HasColumnType("bit")
                        .HasColumnName("allow_user_edit");

                    b.Property<bool>("Multivalued")
                        .HasColumnType("bit")
                        .HasColumnName("multivalued");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<bool>("ShowInList")
                        .HasColumnType("bit")
                        .HasColumnName("show_in_list");

                    b.Property<bool>("ShowInProfile")
                        .HasColumnType("bit")
                        .HasColumnName("show_in_profile");

                    b.HasKey("Id");

                    // Name is nullable, so the unique index carries a filter. SQL Server treats
                    // NULLs as equal in a unique index, so without [name] IS NOT NULL only one
                    // unnamed property could exist. With the filter, any number of NULL names are
                    // allowed while non-NULL names stay unique.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_CP_name")
                        .HasFilter("[name] IS NOT NULL");

                    b.ToTable("customize_properties");
                });

            // The entity behind the table that Up creates. Its column names and types here mirror
            // the CreateTable call one for one, so the next model comparison finds no difference
            // for this table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomVisualLicenseStorageModel", b =>
                {
                    // ID maps to s3f4ds, the NOT NULL nvarchar(450) key column.
                    b.Property<string>("ID")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("s3f4ds");

                    // CVID is nvarchar(max), so SQL Server cannot index it or make it unique, and
                    // a lookup by CVID scans the table.
                    b.Property<string>("CVID")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("sdd4s");

                    b.Property<string>("Content")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("s8djg8l");

                    // CreateTimeStr, ModifyTimeStr and RegistrationTimeStr are strings in
                    // nvarchar(max) columns, not datetime2. The database compares and sorts them
                    // as text, not as points in time.
                    b.Property<string>("CreateTimeStr")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("lmkds9k5");

                    b.Property<string>("LicenseKey")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("sv23s");

                    b.Property<string>("LicenseType")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("lk98sd");

                    b.Property<string>("ModifyTimeStr")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("n87xjf");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("bd4s5");

                    b.Property<string>("RegistrationTimeStr")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("kfj87s");

                    b.Property<string>("Signature")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("hg8s7d8");

                    b.Property<string>("Version")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("dfv234s");

                    // No HasName, so EF Core names the key PK_ plus the table name: PK_ + sdfsdwer
                    // = PK_sdfsdwer, the same name Up gives the constraint.
                    b.HasKey("ID");

                    // Must stay equal to the table name used in Up and in Down.
                    b.ToTable("sdfsdwer");
                });

            // One row per external login provider, keyed by provider name, with its settings held
            // as unbounded text in SettingsText.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("provider_name");

                    // DataSyncingTime is nullable, so a provider row can exist with no sync time
                    // recorded.
                    b.Property<DateTime?>("DataSyncingTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("data_syncing_time");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // Name/value attributes of an external user, at most one Value per (ExternalUserId,
            // Name) pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes");
                });

            // Users from an external provider, keyed by their own Id. ExternalUserId and
            // ExternalUserName are separate columns that hold the user's values at the provider.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_provider");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_user_email");

                    // ExternalUserId and ExternalUserName are required and indexed, which is why
                    // they are nvarchar(450). ExternalProvider is also required but, as
                    // nvarchar(max), cannot be indexed.
                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("external_user_mobile");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("external_user_name");

                    b.HasKey("Id");

                    // Both indexes are non-unique, so the schema allows several rows with the same
                    // ExternalUserId or the same ExternalUserName.
                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasDatabaseName("IX_EU_euname");

                    b.ToTable("external_users");
                });

            // Keeps token and custom data as binary values per row, alongside a non-null
            // CreateTime and free-text Provider and UserId. Only the key is declared here: there
            // is no index and no relationship.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("create_time");

                    // byte[] maps to varbinary(max), and because it is a reference type the column
                    // is nullable.
                    b.Property<byte[]>("CustomData")
                        .HasColumnType("varbinary(max)")
                        .HasColumnName("custom_data");

                    b.Property<string>("Provider")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("provider");

                    b.Property<byte[]>("TokenData")
                        .HasColumnType("varbinary(max)")
                        .HasColumnName("token_data");

                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("external_user_tokens");
                });

            // A key/value store of text, keyed by an nvarchar(450) Key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("key");

                    // HasMaxLength(8000) is kept as model metadata, but the explicit HasColumnType
                    // decides the schema. The column is therefore nvarchar(max), and SQL Server
                    // itself does not enforce the 8000-character length.
                    b.Property<string>("Data")
                        .HasMaxLength(8000)
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("data");

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Grants keyed by a string Key, with client, subject, type, creation and expiration
            // stored beside a Data text column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("key");

                    b.Property<string>("ClientId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("client_id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("creation_time");

                    // Same pattern as google_data: the declared length of 1,048,576 characters
                    // stays metadata, while the nvarchar(max) column type sets what the database
                    // accepts.
                    b.Property<string>("Data")
                        .HasMaxLength(1048576)
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("data");

                    // Expiration is nullable. SubjectId, ClientId and Type are nvarchar(max), so
                    // none of them is indexed and a lookup by any of them scans the table.
                    b.Property<DateTime?>("Expiration")
                        .HasColumnType("datetime2")
                        .HasColumnName("expiration");

                    b.Property<string>("SubjectId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("subject_id");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("type");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // Groups form a tree through ParentGroupId and carry a Path string. UserGroupModel is
            // the only table linked to this one in this model.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("creator_id");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    // ParentGroupId is indexed, but this model declares no relationship for it. As
                    // modelled, no foreign key ties it to an existing group, and deleting a group
                    // does not change its children's parent_group_id.
                    b.Property<string>("ParentGroupId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("parent_group_id");

                    b.Property<string>("Path")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_G_name");

                    b.HasIndex("ParentGroupId")
                        .HasDatabaseName("IX_G_pgid");

                    // Path must be unique among non-NULL values; the filter lets any number of
                    // rows have no path.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasDatabaseName("IX_G_path")
                        .HasFilter("[path] IS NOT NULL");

                    b.ToTable("groups");
                });

            // Claim types per identity resource, keyed and indexed like the API resource claims.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("identity_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("type");

                    b.HasKey("IdentityResourceName", "Type")
                        .HasName("PK_IRC_irname_type");

                    b.HasIndex("IdentityResourceName")
                        .HasDatabaseName("IX_IRC_irname");

                    b.HasIndex("IdentityResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_IRC_irname_type");

                    b.ToTable("identity_resource_claims");
                });

            // Principal for identity_resource_claims. Its Enabled, Required, Emphasize and
            // ShowInDiscoveryDocument flags are NOT NULL bit columns.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnType("bit")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Enabled")
                        .HasColumnType("bit")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnType("bit")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnType("bit")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("identity_resources");
                });

            // A binary payload by Key with a non-null ExpirationTime.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("key");

                    b.Property<byte[]>("Data")
                        .HasColumnType("varbinary(max)")
                        .HasColumnName("data");

                    // ExpirationTime has no index, so a query that selects rows by expiry scans
                    // the table.
                    b.Property<DateTime>("ExpirationTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("expiration_time");

                    b.HasKey("Key");

                    b.ToTable("identity_temp_data");
                });

            // Maps Key, Content and CreationDateStr to the columns ffz, c2a4s5 and vew3x of table
            // stnfc. CreationDateStr is text, not datetime2, so the database compares it as a
            // string.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("ffz");

                    b.Property<string>("Content")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("c2a4s5");

                    b.Property<string>("CreationDateStr")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("vew3x");

                    b.HasKey("Key");

                    b.ToTable("stnfc");
                });

            // Login-tracking rows keyed by Id, each with an attempt counter, a last-attempt time,
            // a username and a provider id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    // ErrorCount is a NOT NULL int, so a row saved without setting it starts at 0.
                    b.Property<int>("ErrorCount")
                        .HasColumnType("int")
                        .HasColumnName("error_count");

                    b.Property<DateTime>("LastTryTimeUTC")
                        .HasColumnType("datetime2")
                        .HasColumnName("last_try_time_utc");

                    b.Property<string>("ProviderId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    // Non-unique, so several rows may share a Username. ProviderId is
                    // nvarchar(max) and cannot join this index.
                    b.HasIndex("Username")
                        .HasDatabaseName("IX_LL_name");

                    b.ToTable("login_logs");
                });

            // Permissions keyed by Name, with category, module, description and an ordering
            // number. role_permissions refers to these names by value only.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<string>("Category")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("category");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("bit")
                        .HasColumnName("enabled");

                    b.Property<bool>("IsCustomPermission")
                        .HasColumnType("bit")
                        .HasColumnName("is_custom_permission");

                    b.Property<string>("Module")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("module");

                    // order is a reserved word in T-SQL. The SQL Server provider brackets
                    // identifiers, as [order], so the column works in the SQL EF Core emits;
                    // hand-written SQL against this table must bracket it too.
                    b.Property<int>("Order")
                        .HasColumnType("int")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Password-reset records keyed by Id, each holding a required Code and Email and the
            // times the request was created, expires and was confirmed.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("code");

                    // ConfirmTime is nullable and stays NULL until a confirm time is written.
                    // CreationTime and ExpireTime are non-null, so every row has both.
                    b.Property<DateTime?>("ConfirmTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("confirm_time");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("email");

                    b.Property<DateTime>("ExpireTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("expire_time");

                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("reset_password_histories");
                });

            // Links an inner role id to an external role name, keyed by the pair, so one external
            // role can map to several inner roles and the reverse.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("inner_role_id");

                    b.Property<string>("ExternalRole")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("external_role");

                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasDatabaseName("IX_RM_er");

                    // This unique index lists ExternalRole first, the reverse of the key's column
                    // order. A lookup by both columns, starting from the external role, can
                    // therefore seek on it.
                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasDatabaseName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            // Roles, optionally owned by a tenant, with flags for built-in status and permission
            // editing. The relationship pass makes a role principal for role_permissions and
            // user_roles.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnType("bit")
                        .HasColumnName("allow_edit_permissions");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("create_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("creator_id");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnType("bit")
                        .HasColumnName("is_builtin");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    // TenantId is nullable. The relationship pass makes it an optional foreign key
                    // to tenants, so a role may belong to no tenant.
                    b.Property<string>("TenantId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_R_name");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_R_tntid");

                    // Role names are unique within a tenant only, and the filter drops rows where
                    // either column is NULL. Trace: (admin, t1) and (admin, t1) clash; (admin, t1)
                    // and (admin, t2) do not; two (admin, NULL) rows fall outside the index and
                    // both insert.
                    b.HasIndex("Name", "TenantId")
                        .IsUnique()
                        .HasDatabaseName("IX_R_rname_tntid")
                        .HasFilter("[name] IS NOT NULL AND [tenant_id] IS NOT NULL");

                    b.ToTable("roles");
                });

            // Permissions granted to a role, one row per (role, permission name).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("role_id");

                    // PermissionName has no relationship to permissions in this model, so role_id
                    // is the only foreign key on this table.
                    b.Property<string>("PermissionName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("permission_name");

                    b.HasKey("RoleId", "PermissionName")
                        .HasName("PK_RP_rid_pname");

                    b.HasIndex("RoleId")
                        .HasDatabaseName("IX_RP_rid");

                    b.HasIndex("RoleId", "PermissionName")
                        .IsUnique()
                        .HasDatabaseName("IX_RP_rid_pname");

                    b.ToTable("role_permissions");
                });

            // Security providers keyed by name, each with an enabled flag, an ordinal and its
            // settings as text.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("provider_name");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("bit")
                        .HasColumnName("enabled");

                    // Ordinal is a NOT NULL int with no index, so ordering providers by it sorts
                    // the whole table.
                    b.Property<int>("Ordinal")
                        .HasColumnType("int")
                        .HasColumnName("ordinal");

                    b.Property<string>("SettingsText")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers");
                });

            // Tenants form a tree through ParentTenantId and carry a Path. The relationship pass
            // makes a tenant principal for roles, settings, property values, property restrictions
            // and user memberships.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("create_time");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("bit")
                        .HasColumnName("enabled");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    // order again, bracketed by the provider; a tenant's Order is a NOT NULL int.
                    b.Property<int>("Order")
                        .HasColumnType("int")
                        .HasColumnName("order");

                    // No self-relationship is declared here, so as modelled ParentTenantId is not
                    // checked against existing tenants.
                    b.Property<string>("ParentTenantId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("parent_tenant_id");

                    b.Property<string>("Path")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_T_name");

                    // Unique among non-NULL paths, the same rule as the group path.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasDatabaseName("IX_T_path")
                        .HasFilter("[path] IS NOT NULL");

                    // Siblings cannot share a name: under one parent, no two tenants have the same
                    // Name. Rows with a NULL parent fall outside the filter, so tenants without a
                    // parent are not kept unique by name here. Name needs no filter because it is
                    // required.
                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_T_ptid_tname")
                        .HasFilter("[parent_tenant_id] IS NOT NULL");

                    b.ToTable("tenants");
                });

            // Tenant property definitions. Name is required and carries a unique index with no
            // filter.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("description");

                    b.Property<bool>("Multivalued")
                        .HasColumnType("bit")
                        .HasColumnName("multivalued");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<bool>("Required")
                        .HasColumnType("bit")
                        .HasColumnName("required");

                    // ValueType is stored as a NOT NULL int.
                    b.Property<int>("ValueType")
                        .HasColumnType("int")
                        .HasColumnName("value_type");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_TP_name");

                    b.ToTable("tenant_props");
                });

            // For each tenant and property, two NOT NULL bit flags for sub-tenant editing and
            // viewing. The composite key allows one row per pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_prop_id");

                    b.Property<bool>("AllowSubTenantEditing")
                        .HasColumnType("bit")
                        .HasColumnName("allow_sub_tenant_editing");

                    b.Property<bool>("AllowSubTenantViewing")
                        .HasColumnType("bit")
                        .HasColumnName("allow_sub_tenant_viewing");

                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPR_tid_pid");

                    // No HasDatabaseName, so this index takes EF Core's default name built from
                    // the table and column names.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasDatabaseName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // Values of tenant properties, keyed by a separate Id rather than by (tenant,
            // property). Both foreign-key columns are required.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_prop_id");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_TPV_tid");

                    b.HasIndex("TenantPropId")
                        .HasDatabaseName("IX_TPV_tpid");

                    // Not unique, so one tenant may hold several values for the same property; the
                    // schema puts no limit on how many.
                    b.HasIndex("TenantId", "TenantPropId")
                        .HasDatabaseName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // Tenant settings stored per plugin and settings group, with an optional link to a
            // tenant.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<string>("PluginKey")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("plugin_key");

                    // Settings is a nullable binary value; a row is found by tenant, plugin key
                    // and settings group key.
                    b.Property<byte[]>("Settings")
                        .HasColumnType("varbinary(max)")
                        .HasColumnName("settings");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("settings_group_key");

                    b.Property<string>("TenantId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // Unique only when all three columns are non-NULL. A row with a NULL in any of
                    // them escapes the check, so two (NULL, p, g) rows can coexist.
                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasDatabaseName("IX_TS_tid_pkey_grpkey")
                        .HasFilter("[tenant_id] IS NOT NULL AND [plugin_key] IS NOT NULL AND [settings_group_key] IS NOT NULL");

                    b.ToTable("tenant_settings");
                });

            // Token rows keyed by Id, each with a creation time and the username, provider and
            // tenant it belongs to.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.Token", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<DateTime>("Creation")
                        .HasColumnType("datetime2")
                        .HasColumnName("creation");

                    b.Property<string>("Provider")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("provider");

                    b.Property<string>("TenantId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("Username")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    // Each non-NULL (username, provider, tenant) triple maps to at most one token
                    // row. A triple containing a NULL is not limited.
                    b.HasIndex("Username", "Provider", "TenantId")
                        .IsUnique()
                        .HasDatabaseName("IX_TK_U_P_T")
                        .HasFilter("[username] IS NOT NULL AND [provider] IS NOT NULL AND [tenant_id] IS NOT NULL");

                    b.ToTable("tokens");
                });

            // Avatar image and last-modified time for a user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_id");

                    b.Property<byte[]>("Image")
                        .HasColumnType("varbinary(max)")
                        .HasColumnName("image");

                    b.Property<DateTime>("LastModified")
                        .HasColumnType("datetime2")
                        .HasColumnName("last_modified");

                    // UserId is both the key and the foreign key to users, which limits each user
                    // to one avatar row.
                    b.HasKey("UserId");

                    b.ToTable("user_avatar");
                });

            // Extra claims per user, at most one Value per (user, claim name) pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_id");

                    b.Property<string>("Name")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("value");

                    b.HasKey("UserId", "Name")
                        .HasName("PK_UC_uid_cname");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UC_uid");

                    b.HasIndex("UserId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_UC_uid_name");

                    b.ToTable("user_claims");
                });

            // One default tenant per (UserId, UserProvider) pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserDefaultTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_id");

                    b.Property<string>("UserProvider")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_provider");

                    // TenantId is nvarchar(max) and has no relationship, so it is neither indexed
                    // nor checked against tenants, and deleting a tenant leaves these rows in
                    // place.
                    b.Property<string>("TenantId")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("tenant_id");

                    b.HasKey("UserId", "UserProvider")
                        .HasName("PK_UDT_uid_uidp");

                    b.HasIndex("UserId", "UserProvider")
                        .IsUnique()
                        .HasDatabaseName("IX_UDT_uid_uidp");

                    b.ToTable("user_default_tenants");
                });

            // Group membership of users, one row per (group, user) pair.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("group_id");

                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_id");

                    b.HasKey("GroupId", "UserId")
                        .HasName("PK_UG_gid_uid");

                    b.HasIndex("GroupId")
                        .HasDatabaseName("IX_UG_gid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UG_uid");

                    // Lists UserId before GroupId, the reverse of the key, so a lookup by user and
                    // group together can seek from the user side.
                    b.HasIndex("UserId", "GroupId")
                        .IsUnique()
                        .HasDatabaseName("IX_UG_uid_gid");

                    b.ToTable("user_groups");
                });

            // Links an external user id to an inner user id. Because ExternalUserId is the key,
            // each external id maps to at most one inner id, while one inner id may appear under
            // many external ids.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("InnerUserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("inner_user_id");

                    b.HasKey("ExternalUserId");

                    b.HasIndex("ExternalUserId")
                        .IsUnique()
                        .HasDatabaseName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasDatabaseName("IX_UM_iuid");

                    // Filtered on inner_user_id IS NOT NULL, so rows without an inner user are
                    // left out of this index.
                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasDatabaseName("IX_UM_iuid_euid")
                        .HasFilter("[inner_user_id] IS NOT NULL");

                    b.ToTable("user_mappings");
                });

            // Users keyed by Id, with profile fields, a password hash and a provider id. The
            // relationship pass makes a user principal for avatar, extra claims, groups,
            // properties, roles and tenants.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<string>("Avatar")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("avatar");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime2")
                        .HasColumnName("creation_time");

                    // Email is nvarchar(450) so it can be indexed, and IX_U_email is non-unique,
                    // so two users may share an address.
                    b.Property<string>("Email")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("email");

                    b.Property<bool>("Enabled")
                        .HasColumnType("bit")
                        .HasColumnName("enabled");

                    b.Property<string>("FirstName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("first_name");

                    b.Property<string>("FullName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("full_name");

                    b.Property<string>("LastName")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("last_name");

                    b.Property<string>("Mobile")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("mobile");

                    b.Property<string>("OrganizationIdPath")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("organization_id_path");

                    // PasswordHash is nullable text, so a user row can exist with no hash.
                    b.Property<string>("PasswordHash")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("password_hash");

                    b.Property<string>("ProviderId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Email")
                        .HasDatabaseName("IX_U_email");

                    b.HasIndex("Username")
                        .HasDatabaseName("IX_U_name");

                    // Username is unique per provider when both are set. Trace: (u1, p1) twice
                    // clashes; (u1, p1) and (u1, p2) do not; two (u1, NULL) rows fall outside the
                    // filter and both insert.
                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasDatabaseName("IX_U_name_pid")
                        .HasFilter("[username] IS NOT NULL AND [provider_id] IS NOT NULL");

                    b.ToTable("users");
                });

            // Values of custom properties per user, keyed by a separate Id, with required
            // PropertyId and UserId.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("id");

                    b.Property<string>("PropertyId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("property_id");

                    b.Property<string>("PropertyValue")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("property_value");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("PropertyId")
                        .HasDatabaseName("IX_UP_pid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UP_uid");

                    // Non-unique, so a user may hold several rows for one property; the schema
                    // does not cap that number.
                    b.HasIndex("UserId", "PropertyId")
                        .HasDatabaseName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            // Role assignments, one row per (user, role) pair. The index on role_id serves lookups
            // of every user in one role.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_id");

                    b.Property<string>("RoleId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("role_id");

                    b.HasKey("UserId", "RoleId")
                        .HasName("PK_UR_uid_rid");

                    b.HasIndex("RoleId")
                        .HasDatabaseName("IX_UR_rid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UR_uid");

                    b.HasIndex("UserId", "RoleId")
                        .IsUnique()
                        .HasDatabaseName("IX_UR_uid_rid");

                    b.ToTable("user_roles");
                });

            // Tenant membership of users. Unlike the other link tables it has no extra unique
            // index, only the key and one index per column.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("UserId")
                        .HasColumnType("nvarchar(450)")
                        .HasColumnName("user_id");

                    b.HasKey("TenantId", "UserId")
                        .HasName("PK_UT_tid_uid");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_UT_tid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UT_uid");

                    b.ToTable("user_tenants");
                });

            // Second pass: relationships. HasOne names the principal type and this side's
            // navigation, WithMany names the collection on the principal, HasForeignKey names the
            // dependent column, and IsRequired makes that foreign key NOT NULL. Here the foreign
            // key is also a key column, which already forbids NULL.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Cascade means that deleting an api_resources row deletes its claim rows in
                    // the database, and EF Core does the same for tracked entities when
                    // SaveChanges runs.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARC_ar_uc");

                    b.Navigation("ApiResource");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // A join row has two required, cascading foreign keys, so it disappears when
                    // either its resource or its scope is deleted.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARS_ar_ars");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARS_as_ar");

                    b.Navigation("ApiResource");

                    b.Navigation("ApiScope");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ASC_as_uc");

                    b.Navigation("ApiScope");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_AS_ar_as");

                    b.Navigation("ApiResource");
                });

            // The seven client_* relationships from here on share one shape: a required client_id,
            // cascade delete, and a navigation named after the collection on ClientModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CC_clt_clm");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CCO_clt_aco");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CGT_clt_agt");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CIR_clt_ipr");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CPLRU_clt_plruri");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CRU_clt_ruri");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CS_clt_as");

                    b.Navigation("Client");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_CPAV_cp_av");

                    b.Navigation("CustomizeProperty");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // No principal key is named, so ExternalUserId here references
                    // ExternalUserModel's primary key Id, not the ExternalUserId column of
                    // external_users. An attribute row therefore has to store the external user's
                    // Id value.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_EUA_eu_ea");

                    b.Navigation("ExternalUser");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_IRC_ir_uc");

                    b.Navigation("IdentityResource");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    // No IsRequired here, so TenantId may be NULL. Deleting a tenant deletes its
                    // roles, and through the RolePermissionModel and UserRoleModel relationships
                    // below, those roles' permission and user rows too.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_R_tntroles");

                    b.Navigation("Tenant");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_RP_role_perm");

                    b.Navigation("Role");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    // A restriction row is removed when either its tenant or its property is
                    // deleted.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tnt_tpr");

                    // The collection on TenantPropModel is named TenantpropRestrictions, spelled
                    // exactly so; the navigation name must match the property on the class
                    // character for character.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tprop_tpr");

                    b.Navigation("Tenant");

                    b.Navigation("TenantProp");
                });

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

                    b.Navigation("Tenant");

                    b.Navigation("TenantProp");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    // Optional like the role-to-tenant link: a setting with a NULL TenantId
                    // belongs to no tenant and is untouched when tenants are deleted.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TS_tnt_tsets");

                    b.Navigation("Tenant");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // A one-to-one link, so WithOne replaces WithMany. HasForeignKey names the
                    // dependent type as a string because in a one-to-one EF Core cannot tell from
                    // the navigations alone which side holds the key; here the avatar rows hold
                    // user_id.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UA_user_uatr");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UC_user_uclm");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // A user's group links are deleted when either the user or the group is
                    // deleted.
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

                    b.Navigation("Group");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    // Deleting a custom property definition deletes every user's values for it,
                    // and deleting a user deletes that user's values.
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

                    b.Navigation("Property");

                    b.Navigation("User");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    // A role assignment is removed when either its role or its user is deleted, so
                    // a tenant delete reaches user_roles through roles.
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

                    b.Navigation("Role");

                    b.Navigation("User");
                });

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

                    b.Navigation("Tenant");

                    b.Navigation("User");
                });

            // Third pass: principal-side navigations. These calls only declare the navigation
            // properties already named in the WithMany and WithOne calls above; they add no
            // columns or constraints.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Navigation("ApiResourceScopes");

                    b.Navigation("ApiSecrets");

                    b.Navigation("UserClaims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Navigation("ApiResources");

                    b.Navigation("UserClaims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Navigation("AllowedCorsOrigins");

                    b.Navigation("AllowedGrantTypes");

                    b.Navigation("AllowedScopes");

                    b.Navigation("Claims");

                    b.Navigation("IdentityProviderRestrictions");

                    b.Navigation("PostLogoutRedirectUris");

                    b.Navigation("RedirectUris");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Navigation("AvailableValues");

                    b.Navigation("UserProperties");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Navigation("ExternalAttrs");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Navigation("UserGroups");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Navigation("UserClaims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Navigation("Permissions");

                    b.Navigation("UserRoles");
                });

            // As modelled, deleting a tenant reaches five tables directly and two more through
            // roles. Trace: tenant → roles → role_permissions and user_roles, plus
            // tenant_prop_restrictions, tenant_prop_values, tenant_settings and user_tenants.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Navigation("TenantPropRestrictions");

                    b.Navigation("TenantPropValues");

                    b.Navigation("TenantRoles");

                    b.Navigation("TenantSettings");

                    b.Navigation("UserTenants");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Navigation("TenantPropValues");

                    b.Navigation("TenantpropRestrictions");
                });

            // Deleting a user cascades along all six of these navigations. UserAvatar is a single
            // reference; the other five are collections.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Navigation("ExtraClaims");

                    b.Navigation("UserAvatar");

                    b.Navigation("UserGroups");

                    b.Navigation("UserProperties");

                    b.Navigation("UserRoles");

                    b.Navigation("UserTenants");
                });
#pragma warning restore 612, 618
        }
    }
}
