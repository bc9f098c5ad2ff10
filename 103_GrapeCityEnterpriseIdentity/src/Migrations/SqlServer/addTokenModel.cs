/*
 * Adds a tokens table to the SQL Server schema of the identity database and records the whole
 * entity model as it stands once that table exists. Up creates the table with a string primary key
 * and a unique filtered index over username, provider and tenant_id. Down drops the table, and
 * with it the index and every stored row. BuildTargetModel declares every entity, key, index,
 * table name and relationship EF Core expects after this migration: first the columns, keys and
 * indexes of each entity, then a second pass that adds the foreign keys with cascading deletes. EF
 * Core diffs this snapshot against the current model when the next migration is added, so the
 * tokens entry there has to match what Up creates.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    /// <summary>
    /// Binds the migration to SqlServerISDbContext, so the migration tools offer it only for that
    /// context. The ID in the Migration attribute fixes its place, because EF Core applies pending
    /// migrations in ascending ID order. Once applied, the ID is written to the migrations history
    /// table, so the same migration does not run a second time against that database.
    /// </summary>
    [DbContext(typeof(SqlServerISDbContext))]
    [Migration("20210929071926_addTokenModel")]
    public class addTokenModel : Migration
    {
        /// <summary>
        /// Runs when the database is brought forward to this migration. It only adds objects, so
        /// existing tables and their data are left untouched; if a tokens table already exists, the
        /// CREATE TABLE fails and the migration is not recorded as applied.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only id and creation are declared non-nullable. An insert that leaves username,
            // tenant_id or provider empty stores NULL, while an insert with no creation value is
            // rejected by SQL Server. The string columns get no length here, so the provider
            // chooses the column type from its defaults for unbounded strings.
            migrationBuilder.CreateTable(
                name: "tokens",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    username = table.Column<string>(nullable: true),
                    tenant_id = table.Column<string>(nullable: true),
                    provider = table.Column<string>(nullable: true),
                    creation = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // Makes id the clustered primary key under the fixed name PK_tokens. A second
                    // row with an id already in use fails with a key violation, and because the
                    // column is non-nullable a row can never be keyed by NULL.
                    table.PrimaryKey("PK_tokens", x => x.id);
                });

            // Each (username, provider, tenant_id) combination may appear at most once, but only
            // among rows where all three are set. For example, two rows ("u1", "p1", "t1") collide
            // on the second insert, while two rows ("u1", "p1", NULL) are both accepted, since the
            // filter leaves them out of the index. Without the filter SQL Server would compare
            // NULLs as equal inside a unique index and allow just one such row. The filter uses
            // square-bracket quoting, which is SQL Server syntax.
            migrationBuilder.CreateIndex(
                name: "IX_TK_U_P_T",
                table: "tokens",
                columns: new[] { "username", "provider", "tenant_id" },
                unique: true,
                filter: "[username] IS NOT NULL AND [provider] IS NOT NULL AND [tenant_id] IS NOT NULL");
        }

        /// <summary>
        /// Reverses Up by dropping the whole table. SQL Server drops the table's indexes along with
        /// it, so IX_TK_U_P_T needs no separate call; every token row is lost and cannot be brought
        /// back by running Up again.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops only tokens; none of the other tables described in the snapshot below are
            // touched by this migration in either direction.
            migrationBuilder.DropTable(
                name: "tokens");
        }

        /// <summary>
        /// Describes the complete model as it stands after Up, not just the change made here. EF
        /// Core reads it as the starting point when the next migration is scaffolded and to work
        /// out the target state on a rollback, so it has to be kept in step with the schema Up and
        /// earlier migrations produce. Entities are named by their full type-name strings rather
        /// than CLR types, so the snapshot still builds if a model class is later renamed or
        /// removed.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            #pragma warning disable 612, 618
            // Model-wide settings: the EF Core product version the snapshot was written against,
            // SQL Server's 128-character identifier limit for table, column, key and index names,
            // and IDENTITY as the default value-generation strategy for numeric keys. Every key
            // declared below is a string, so the IDENTITY strategy has no key column to act on in
            // this model.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Join rows between an API resource and a claim type. The composite key
            // (ApiResourceName, Type) lets one resource list many claim types but each type only
            // once. The single-column index on ApiResourceName serves lookups of all claims of one
            // resource, and the later relationship pass ties ApiResourceName to api_resources.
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

            // API resources are identified by Name alone, so the name is also the value every
            // child table stores as api_resource_name. Changing a resource's name therefore means
            // changing the key that claims, scopes and secrets point to.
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

            // Many-to-many link between API resources and API scopes. The pair (ApiResourceName,
            // ApiScopeName) is the key, so a scope is attached to a given resource at most once,
            // and separate indexes on each column serve lookups from either side. The relationship
            // pass adds a cascading foreign key on each column, so deleting either the resource or
            // the scope removes the link row.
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

            // Same pattern as the resource claims above, but owned by an API scope: each claim
            // type appears once per scope, and the rows are removed when their scope is deleted.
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

            // API scopes are keyed by Name like API resources. The three bool columns are
            // non-nullable, so every row carries an explicit true or false for Emphasize, Required
            // and ShowInDiscoveryDocument.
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
            // of each type; a second secret of the same type must replace the first rather than be
            // added beside it. Created is required, while Expiration is nullable, so a secret
            // stored without an expiration has no end date recorded.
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

            // Claim mappings use a separate Id as key. Name is required and carries a plain unique
            // index, so two mappings can never share a name; no filter is needed because the
            // column never holds NULL. PropName is required too but only indexed for lookup, so
            // several names may map to the same property name.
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

            // Client claims are keyed by (ClientId, Type), so a client can hold one Value per
            // claim type. Storing a second value for the same type requires updating the existing
            // row.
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

            // One row per allowed CORS origin of a client. The origin string is part of the key,
            // so origins are unique per client only as exact strings; the same origin spelled with
            // different case or a trailing slash is a separate row as far as the key is concerned.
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

            // Allowed grant types per client, stored one per row with the grant type in the key,
            // so each type is listed at most once for a client.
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

            // Identity-provider restrictions per client: each provider name appears once per
            // client, and all rows for a client are removed with it through the cascading key
            // added in the relationship pass.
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

            // Central client row that the claims, CORS origins, grant types, provider
            // restrictions, redirect URIs and scopes tables all reference through client_id.
            // ClientId is the only key, so it must be unique across all clients.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("client_id");

                    // The lifetime and enum-like fields below are plain int columns; the model
                    // records no unit and no allowed range, so any integer, including zero or a
                    // negative value, is accepted by the database.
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

                    // ClientName and ClientSecret are required and become NOT NULL columns. Every
                    // other string column of this table is nullable, and every bool or int column
                    // is NOT NULL, so each flag is always stored as an explicit value.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnName("client_name");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnName("client_secret");

                    b.Property<string>("ClientUri")
                        .HasColumnName("client_uri");

                    // CreationTime is a non-nullable DateTime, so a client row always carries a
                    // creation timestamp, while CreatorId may be NULL.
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

            // Post-logout redirect URIs per client, stored one per row. The URI string is part of
            // the composite key, so the same URI can be registered only once for a given client,
            // though different clients may share it.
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

            // Redirect URIs per client follow the same rule as the post-logout URIs above: key
            // (ClientId, RedirectUri), one row per exact URI, removed with the client.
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

            // Allowed scopes per client, keyed by the pair so each scope name is listed once for a
            // client. There is no foreign key from scope to api_scopes, so the database does not
            // check that a listed scope exists.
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

            // The allowed values of a customizable property, one per row. Value is part of the
            // key, so a property cannot list the same value twice; the rows are removed when their
            // property is deleted.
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

            // Customizable property definitions. Name is optional, and the unique index is
            // filtered on name IS NOT NULL, so named properties must have distinct names while any
            // number of properties may leave the name empty; SQL Server would otherwise let only
            // one NULL into a unique index. The four flags are non-nullable bools.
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
                        .HasFilter("[name] IS NOT NULL")
                        .HasName("IX_CP_name");

                    b.ToTable("customize_properties");
                });

            // External login providers are keyed by ProviderName, with their configuration kept as
            // a single text column in SettingsText. DataSyncingTime is nullable, so a provider row
            // can exist with no sync time recorded.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("provider_name");

                    b.Property<DateTime?>("DataSyncingTime")
                        .HasColumnName("data_syncing_time");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // Attributes of an external user as name/value pairs. The key (ExternalUserId, Name)
            // gives each user one value per attribute name. ExternalUserId here is the foreign key
            // to the external user's primary key column id, not to that table's external_user_id
            // column, because the relationship pass declares no other principal key.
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

            // External users are keyed by a separate Id. ExternalProvider, ExternalUserId and
            // ExternalUserName are required, but none of them is unique: the indexes on
            // ExternalUserId and ExternalUserName only speed up lookups, so the database accepts
            // two rows with the same external id and provider.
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

            // Stored external tokens, with TokenData and CustomData held as raw byte arrays. There
            // is no index beyond the key and no foreign key, so lookups by UserId or Provider scan
            // the table, and rows stay when the referenced user is deleted.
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

            // Key/value storage with a string key. Data is limited to 8000 characters in the
            // model, so a longer value is rejected when it is saved.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("key");

                    b.Property<string>("Data")
                        .HasMaxLength(8000)
                        .HasColumnName("data");

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Grants are keyed by Key, with Data allowed up to 1048576 characters (2^20).
            // Expiration is nullable, so a grant without an expiration has no end time stored;
            // CreationTime is always set. No index covers SubjectId or ClientId, so queries by
            // those columns scan the table.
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
                        .HasMaxLength(1048576)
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

            // Groups form a tree through ParentGroupId, which is indexed but has no foreign key,
            // so the database does not check that the parent exists or block cycles. Path is
            // unique among rows where it is set; two groups may have the same Name.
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

                    // The filter keeps NULL paths out of the unique index, so many groups may lack
                    // a path while two groups with the same non-null path conflict on insert or
                    // update.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasFilter("[path] IS NOT NULL")
                        .HasName("IX_G_path");

                    b.ToTable("groups");
                });

            // Claim types of an identity resource, one per row, keyed by (IdentityResourceName,
            // Type) and removed with their resource.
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

            // Identity resources are keyed by Name, like API resources and scopes, and carry the
            // same non-nullable display flags.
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

            // Temporary data entries keyed by Key, holding a binary payload. ExpirationTime is
            // non-nullable, so every entry has an expiration stored; nothing in the schema removes
            // expired rows on its own.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("key");

                    b.Property<byte[]>("Data")
                        .HasColumnName("data");

                    b.Property<DateTime>("ExpirationTime")
                        .HasColumnName("expiration_time");

                    b.HasKey("Key");

                    b.ToTable("identity_temp_data");
                });

            // Maps LicenseStorageModel's Key, Content and CreationDateStr properties to the table
            // and column names written below, which do not follow the snake_case pattern of the
            // other tables. Those exact strings are what the database has, so changing them here
            // without a matching migration would point the model at columns that do not exist.
            // CreationDateStr is a string property, so the date is kept as text.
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

            // Login attempt records with an error count and the time of the last try. Username is
            // indexed but not unique, so several rows can exist for one username, for example one
            // per ProviderId.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<int>("ErrorCount")
                        .HasColumnName("error_count");

                    // LastTryTimeUTC is a plain DateTime column; the schema stores whatever value
                    // it is given and does not convert or check its time zone.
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

            // Permissions are keyed by Name, which role_permissions references by value through
            // permission_name. Order is a non-nullable int and Enabled and IsCustomPermission are
            // non-nullable bools.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Category")
                        .HasColumnName("category");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<bool>("IsCustomPermission")
                        .HasColumnName("is_custom_permission");

                    b.Property<string>("Module")
                        .HasColumnName("module");

                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Password reset records. Code and Email are required; ConfirmTime is nullable, so an
            // unconfirmed request has no confirm time, while CreationTime and ExpireTime are
            // always present. UserId has no foreign key, so a reset row outlives the user it
            // names.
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

            // Maps an inner role to an external role name. The key (InnerRoleId, ExternalRole)
            // makes each pairing unique. The unique index lists the columns in the reverse order,
            // and IX_RM_er indexes ExternalRole alone, so lookups that start from the external
            // role can use an index.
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

            // Roles belong to a tenant through TenantId. The filtered unique index stops two roles
            // with the same name inside one tenant, but rows where the name or tenant is NULL are
            // not covered. For example, ("Admin", "t1") twice fails, while ("Admin", "t1") and
            // ("Admin", "t2") are both accepted, as are two ("Admin", NULL) rows.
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
                        .HasFilter("[name] IS NOT NULL AND [tenant_id] IS NOT NULL")
                        .HasName("IX_R_rname_tntid");

                    b.ToTable("roles");
                });

            // Permissions granted to a role, one row per permission name, keyed by (RoleId,
            // PermissionName). Only RoleId has a foreign key, so deleting the role removes these
            // rows while deleting a permission leaves them in place.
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

            // Security providers keyed by ProviderName, with an Ordinal int and an Enabled flag,
            // and their settings stored as text in SettingsText.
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

            // Tenants form a tree through ParentTenantId, which has no foreign key in this
            // snapshot. Name is required. Path must be unique where set, and names must be unique
            // among siblings that share a non-null parent.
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
                        .HasFilter("[path] IS NOT NULL")
                        .HasName("IX_T_path");

                    // Because of the filter, the sibling-name rule only covers tenants with a
                    // parent. Two children named "Sales" under tenant "t1" collide, the same name
                    // under "t1" and "t2" is allowed, and top-level tenants with a NULL parent are
                    // never compared by this index.
                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasFilter("[parent_tenant_id] IS NOT NULL")
                        .HasName("IX_T_ptid_tname");

                    b.ToTable("tenants");
                });

            // Definitions of tenant properties. Name is required and uniquely indexed without a
            // filter, since it can never be NULL. ValueType is an int whose meaning is not
            // described in the schema.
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

                    // Required and Multivalued are stored flags only; the tenant_prop_values table
                    // has no unique index on tenant and property, so the database does not enforce
                    // either flag.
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

            // Per-tenant restrictions on a tenant property, keyed by (TenantId, TenantPropId) so
            // each tenant has at most one restriction row per property. Both columns get cascading
            // foreign keys in the relationship pass, so the row goes away when either the tenant
            // or the property is deleted.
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

                    // This index has no explicit name, so EF Core gives it the name its own
                    // convention builds from the table and column names.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // Tenant property values use a separate Id key. The (TenantId, TenantPropId) index is
            // not unique, so one tenant can hold several values for the same property; both
            // foreign keys are required columns and cascade from the tenant and from the property.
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

            // Binary settings per tenant, plugin and settings group. The filtered unique index
            // allows one row per full (TenantId, PluginKey, SettingsGroupKey) combination, but
            // rows with any of the three NULL are not checked, so several such rows can coexist.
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
                        .HasFilter("[tenant_id] IS NOT NULL AND [plugin_key] IS NOT NULL AND [settings_group_key] IS NOT NULL")
                        .HasName("IX_TS_tid_pkey_grpkey");

                    b.ToTable("tenant_settings");
                });

            // Must describe the same table Up creates: column names, the id key and the filtered
            // unique index IX_TK_U_P_T with the same filter. If the two disagree, the next
            // migration EF Core scaffolds will contain changes to bring the snapshot and the
            // database back into line.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.Token", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<DateTime>("Creation")
                        .HasColumnName("creation");

                    b.Property<string>("Provider")
                        .HasColumnName("provider");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id");

                    b.Property<string>("Username")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Username", "Provider", "TenantId")
                        .IsUnique()
                        .HasFilter("[username] IS NOT NULL AND [provider] IS NOT NULL AND [tenant_id] IS NOT NULL")
                        .HasName("IX_TK_U_P_T");

                    b.ToTable("tokens");
                });

            // Avatars are keyed by UserId alone, so a user has at most one avatar row. The
            // relationship pass makes this a one-to-one link to users with cascading delete.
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

            // Extra claims per user, keyed by (UserId, Name), so each claim name holds one value
            // per user and the rows are removed with the user.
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

            // Default tenant per user and provider pair. The key (UserId, UserProvider) allows one
            // default for each pair. TenantId is nullable and has no foreign key, so the stored
            // tenant is not checked against the tenants table and remains after that tenant is
            // deleted.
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

            // Group membership, keyed by (GroupId, UserId) so a user joins a group once. The
            // unique index repeats the pair in the order (UserId, GroupId), and both single-column
            // indexes exist, so lookups from either side are indexed. Deleting the group or the
            // user removes the membership.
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

            // Each external user id maps to at most one inner user, since ExternalUserId is the
            // key. An inner user may have several external ids. The filtered unique index over
            // (InnerUserId, ExternalUserId) only covers rows where an inner user is set.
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
                        .HasFilter("[inner_user_id] IS NOT NULL")
                        .HasName("IX_UM_iuid_euid");

                    b.ToTable("user_mappings");
                });

            // Users are keyed by Id. Username is unique only together with ProviderId and only
            // where both are set, so the same username may exist once per provider. Email is
            // indexed for lookup but not unique.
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

                    b.Property<string>("OrganizationIdPath")
                        .HasColumnName("organization_id_path");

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

                    // Example of the filtered rule: ("alice", "p1") twice fails, ("alice", "p1")
                    // and ("alice", "p2") both succeed, and rows with a NULL username or provider
                    // id are not compared at all.
                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasFilter("[username] IS NOT NULL AND [provider_id] IS NOT NULL")
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // Values of customizable properties per user. The (UserId, PropertyId) index is not
            // unique, so one user may store several values for the same property; both ids are
            // required and cascade from the user and from the property definition.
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

            // Role assignments, keyed by (UserId, RoleId) so a user holds a role once. Indexes on
            // RoleId and UserId serve lookups from either side, and deleting the user or the role
            // removes the row.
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

            // Tenant membership, keyed by (TenantId, UserId) with an index on each column. No
            // extra unique index is declared; the key already stops a user from joining a tenant
            // twice.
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

            // Relationship pass: the entities are configured again by the same names, and EF Core
            // adds these foreign keys to the entity types declared above. Every foreign key here
            // uses cascading delete, so removing a principal row removes its dependents, and any
            // dependents of those in turn.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Links each resource claim to its API resource. The navigation name on the
                    // resource side is UserClaims, and the constraint is created under the fixed
                    // name FK_ARC_ar_uc.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // Two cascading foreign keys on the join table, one for each side, so a
                    // resource-scope link is removed when either the resource or the scope is
                    // deleted.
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
                    // Deleting an API resource removes all of its secrets through this cascade.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    // The client's child tables from here on all point at clients through ClientId
                    // with cascading delete, so removing one client row also removes its claims,
                    // CORS origins, grant types, provider restrictions, redirect URIs, post-logout
                    // URIs and scopes.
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
                    // Deleting a customizable property removes its allowed values here, and
                    // through the UserProperties relationship further down also every user value
                    // stored for it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // Uses the attribute's ExternalUserId as the foreign key to external_users.id;
                    // removing an external user removes its attribute rows.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    // Roles cascade from tenants, and role_permissions and user_roles cascade from
                    // roles, so deleting one tenant removes its roles, their permissions and every
                    // user assignment to them in one statement.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    // A restriction row depends on both its tenant and its property; deleting
                    // either one removes the row.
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
                    // Property values cascade the same way: they are removed when their tenant or
                    // their property definition is deleted.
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
                    // Settings rows with a TenantId are removed with their tenant. TenantId is
                    // nullable here, so rows without a tenant are not tied to any tenant and are
                    // unaffected.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TS_tnt_tsets")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // One-to-one link: WithOne names the avatar navigation on the user, and the
                    // foreign key is declared on UserAvatarModel's UserId, which is also its
                    // primary key, so each user can own just one avatar and it is deleted with the
                    // user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    // Extra claims are removed with their user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // Membership rows depend on both group and user; deleting either one clears
                    // the affected memberships.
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
                    // User property values depend on the property definition and on the user;
                    // deleting either one removes the matching values.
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
                    // Role assignments are removed when the role or the user is deleted. Because
                    // roles cascade from tenants, a tenant delete also reaches this table through
                    // the role.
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
                    // Tenant memberships are removed when either the tenant or the user is
                    // deleted. The user row itself is not removed by a tenant delete.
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
