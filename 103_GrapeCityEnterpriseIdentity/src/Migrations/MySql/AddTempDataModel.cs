/*
 * Moves the MySQL schema forward one step. Up adds a nullable data_syncing_time column to
 * external_login_providers and creates identity_temp_data, a table keyed by a string with a binary
 * payload and a required expiration time. Down undoes both changes in reverse order.
 * BuildTargetModel runs no SQL: it rebuilds in code the whole entity model as it stands once Up
 * has run, first entity by entity with columns, keys and indexes, then all relationships in a
 * second pass. EF Core finds the class through its two attributes, which bind it to
 * MySqlISDbContext and give it its migration id.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    /// <summary>
    /// Binds the migration to MySqlISDbContext. The Migration attribute below sets the id that EF
    /// Core sorts migrations by and records in its history table once Up has run. If that id were
    /// renamed, a database that already applied this step would see it as new and unapplied.
    /// </summary>
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20210901034225_AddTempDataModel")]
    public class AddTempDataModel : Migration
    {
        /// <summary>
        /// Applies the two schema changes in order: first it extends external_login_providers, then
        /// it creates the new table. Neither step depends on the other, but Down must remove
        /// exactly what is added here and nothing more.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows already in external_login_providers need no value and stay null
            // until a sync time is written. It matches the DateTime? DataSyncingTime property
            // declared for ExternalLoginProviderModel in the target model further down.
            migrationBuilder.AddColumn<DateTime>(
                name: "data_syncing_time",
                table: "external_login_providers",
                nullable: true);

            // key is non-nullable and becomes the primary key, so no two rows can share a key and
            // an insert with an existing key fails. data may be null. expiration_time must be
            // present on every row. The three columns match IdentityTempDataModel in the target
            // model.
            migrationBuilder.CreateTable(
                name: "identity_temp_data",
                columns: table => new
                {
                    key = table.Column<string>(nullable: false),
                    data = table.Column<byte[]>(nullable: true),
                    expiration_time = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // PK_identity_temp_data follows EF Core's default PK_ plus table-name pattern.
                    // That is why HasKey("Key") for IdentityTempDataModel, which sets no HasName,
                    // agrees with the constraint created here.
                    table.PrimaryKey("PK_identity_temp_data", x => x.key);
                });
        }

        /// <summary>
        /// Reverses Up in the opposite order: the table created last is dropped first, then the
        /// column added first is removed. Running it discards every row of identity_temp_data and
        /// every stored data_syncing_time value, and running Up again does not bring them back.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops its primary key constraint, so no separate
            // DropPrimaryKey step is needed.
            migrationBuilder.DropTable(
                name: "identity_temp_data");

            // Only the column that Up added is removed; the rest of external_login_providers and
            // its rows stay as they were.
            migrationBuilder.DropColumn(
                name: "data_syncing_time",
                table: "external_login_providers");
        }

        /// <summary>
        /// Describes the complete model after Up, not only the two changes above; EF Core exposes
        /// it as this migration's TargetModel. Entities are named by full type-name strings rather
        /// than typeof, so the snapshot does not depend on the entity classes as they are compiled.
        /// Most key and foreign-key columns are strings, every bool and int property is
        /// non-nullable, and a string or DateTime? property allows null unless it is part of a key
        /// or marked IsRequired.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // MaxIdentifierLength 64 records MySQL's limit on identifier length. Every table,
            // column, key, index and constraint name set below must fit within it, which is one
            // reason the index and key names use short abbreviations such as IX_ARC_arname.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // Claim types attached to an API resource. The pair (ApiResourceName, Type) is the
            // key, so a resource lists a claim type at most once; adding the same type twice is
            // rejected. The link to ApiResourceModel is declared in the second pass.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Being part of the composite key makes this string column non-nullable even
                    // without IsRequired. The same holds for every key column below.
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // Indexes ApiResourceName alone for fetching all claims of one resource. This
                    // is also the column the foreign key to ApiResourceModel uses later.
                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    // A unique index over the same two columns as the primary key, kept under its
                    // own name IX_ARC_arname_type. Many of the link tables below repeat this
                    // pattern of key plus named unique index.
                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            // API resources keyed by Name, with ValueGeneratedOnAdd marking the key as generated
            // on insert in the model. Claims, scopes and secrets hang off this row through the
            // UserClaims, ApiResourceScopes and ApiSecrets collections declared in the second
            // pass.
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

            // Many-to-many link between API resources and API scopes. Each row pairs one resource
            // name with one scope name, and the composite key allows each pair only once. The two
            // single-column indexes serve lookups from either side and match the two foreign keys
            // in the second pass.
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

            // Claim types attached to an API scope, with the same shape as api_resource_claims. A
            // scope lists each claim type at most once under the (ApiScopeName, Type) key.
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

            // API scopes keyed by Name. The columns match IdentityResourceModel further down,
            // minus Enabled. All four flags are plain non-nullable bools.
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

            // Secrets of an API resource. The (ApiResourceName, Type) key allows a resource only
            // one secret of each type, so a second secret of the same type is rejected rather than
            // added. Created is always set, while Expiration is DateTime? and may be null.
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

            // Id is the key. Name must be present and is unique across all rows through
            // IX_CM_name. PropName is required too but indexed without uniqueness, so several
            // mappings may point at the same PropName while each mapping name appears once.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnName("is_built_in");

                    // IsRequired makes this string column non-nullable. Strings without it, which
                    // is most of them in this model, accept null.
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

            // Client claims keyed by (ClientId, Type). A client holds one Value per claim type, so
            // writing a second value for the same type must update the existing row rather than
            // insert a new one.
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

            // Allowed CORS origins of a client. The origin string is part of the key, so each
            // origin appears once per client but may repeat across clients.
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

            // Grant types a client may use, one row per (ClientId, GrantType). Duplicates for the
            // same client are rejected by the key.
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

            // Identity providers a client is restricted to, one row per (ClientId, Provider).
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

            // One row per client, keyed by ClientId. Besides the key, ClientName and ClientSecret
            // are the only strings marked required. The int columns such as AccessTokenType,
            // RefreshTokenUsage and RefreshTokenExpirationType hold numeric codes, and the
            // lifetimes are plain ints. The seven child tables above refer to this row by
            // ClientId.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("client_id");

                    // Column names do not always repeat the property name word for word.
                    // AbsoluteRefreshTokenLifetime maps to abs_refresh_token_lifetime here, as do
                    // always_include_user_claims and update_token_claims_on_refresh further down.
                    // Hand-written SQL must use the column names given here.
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

                    // CreationTime is a non-nullable DateTime, so every client row carries one.
                    // CreatorId, by contrast, may be null.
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

            // Post-logout redirect URIs of a client. The URI is part of the key, so the same URI
            // may appear once per client.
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

            // Redirect URIs of a client, one row per (ClientId, RedirectUri).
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

            // Scopes a client may request, one row per (ClientId, Scope). Scope is stored as a
            // plain value; no relationship ties it to ApiScopeModel or IdentityResourceModel.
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

            // Allowed values of a custom property, one row per (CustomizePropertyId, Value). The
            // key lets each value appear once per property.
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

            // Custom user properties. Name carries the unique index IX_CP_name but no IsRequired,
            // so the column accepts null. The flags AllowUserEdit, Multivalued, ShowInList and
            // ShowInProfile are non-nullable bools.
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

            // External login providers keyed by ProviderName. SettingsText is an unbounded string.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("provider_name");

                    // The property behind the column Up adds. Its DateTime? type agrees with the
                    // nullable column created there, so providers that have never synced keep
                    // null.
                    b.Property<DateTime?>("DataSyncingTime")
                        .HasColumnName("data_syncing_time");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // Name/value attributes of an external user. The (ExternalUserId, Name) key allows one
            // value per attribute name per user. ExternalUserId here holds the Id of an
            // ExternalUserModel row, because the foreign key in the second pass points at that
            // entity's key.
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

            // Keyed by Id rather than by the provider's own user id. ExternalProvider,
            // ExternalUserId and ExternalUserName are required. ExternalUserId and
            // ExternalUserName are indexed without uniqueness, so the model allows the same
            // ExternalUserId on more than one row.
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

            // Tokens keyed by Id, with TokenData and CustomData stored as raw byte arrays. UserId
            // and Provider have no index, and no relationship in the second pass ties UserId to
            // UserModel.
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

            // A string-keyed store whose Data is limited to 8000 characters by HasMaxLength. The
            // provider uses that limit when it chooses the column type.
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

            // Grants keyed by Key. Data may hold up to 1048576 characters, far more than
            // google_data's 8000. CreationTime is always set, while Expiration is nullable, so a
            // grant row may carry no expiry. No index covers SubjectId, ClientId or Type.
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
                        .HasMaxLength(1048576);

                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration");

                    b.Property<string>("SubjectId")
                        .HasColumnName("subject_id");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // Groups keyed by Id. ParentGroupId has its own index but no relationship back to
            // GroupModel, so the model does not check that it names an existing group. Path is
            // unique across all groups, while Name is indexed without uniqueness, so two groups
            // may share a name as long as their paths differ.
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

            // Claim types of an identity resource, one row per (IdentityResourceName, Type).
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

            // Identity resources keyed by Name. Their claims hang off this row through the
            // UserClaims collection set in the second pass.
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

            // Model side of the table Up creates: a string Key as the key, Data as a nullable byte
            // array, and ExpirationTime as a required DateTime. The three column names match those
            // in CreateTable exactly.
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

            // Maps Key, Content and CreationDateStr to the table and column names written here.
            // These strings do not follow the property names, so queries and later migrations have
            // to use them exactly as they stand. CreationDateStr is stored as a string column, not
            // as a DateTime.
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

            // Login attempts keyed by Id. ErrorCount is a non-nullable int and LastTryTimeUTC a
            // required DateTime. Lookups by Username go through IX_LL_name, which is not unique,
            // so one username may have several rows.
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

            // Permissions keyed by Name. Order is a non-nullable int whose column is named order,
            // a reserved word in SQL, so hand-written queries must quote it. IsCustomPermission
            // and Enabled are plain bools.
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

                    // The same column name order appears on tenants below, with the same need for
                    // quoting.
                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Password reset records keyed by Id. Code and Email are required. CreationTime and
            // ExpireTime are always set, while ConfirmTime is the only nullable time. UserId is
            // optional, and no index or relationship covers it.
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
            // columns in the opposite order, ExternalRole first. IX_RM_er indexes ExternalRole by
            // itself as well. No relationship ties InnerRoleId to RoleModel.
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

            // Role names are unique per tenant, not globally: the unique index is (Name,
            // TenantId), so two tenants may each have a role named Admin, but one tenant cannot
            // have two. TenantId has no IsRequired, and MySQL treats nulls in a unique index as
            // distinct, so the index does not catch two tenant-less roles with the same name.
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

            // A role holds each permission name once under the (RoleId, PermissionName) key.
            // PermissionName is a plain value with no relationship to PermissionModel, while
            // RoleId is tied to RoleModel with cascade in the second pass.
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

            // Security providers keyed by ProviderName. Ordinal is a non-nullable int, Enabled a
            // bool and SettingsText an unbounded string. No index other than the key is declared.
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

            // Tenants are keyed by Id, with Name required. Path is unique over all tenants. The
            // unique (ParentTenantId, Name) index lets one name repeat under different parents but
            // not twice under the same parent, while IX_T_name indexes Name alone without
            // uniqueness. ParentTenantId has no relationship back to TenantModel.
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

            // Tenant property definitions. Name is required and unique through IX_TP_name.
            // ValueType is a non-nullable int holding a numeric code, and Multivalued and Required
            // are plain bools.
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

            // Per-tenant viewing and editing flags for a tenant property, one row per (TenantId,
            // TenantPropId) pair.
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

                    // This index has no HasName, so EF Core names it by its own convention from
                    // table and column.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // Keyed by a separate Id, with TenantId and TenantPropId both required. Their combined
            // index IX_TPV_tid_tpid is not unique, so one tenant may hold several values for the
            // same property, for example three rows sharing one (TenantId, TenantPropId) pair.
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

            // Settings are stored as a byte array per (TenantId, PluginKey, SettingsGroupKey), and
            // the three-column unique index allows one row per combination. TenantId, PluginKey
            // and SettingsGroupKey are all nullable, and rows with a null in any of them do not
            // collide in MySQL's unique index.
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

            // UserId is both the key and, from the second pass, the foreign key to UserModel, so
            // each user has at most one avatar row. Image holds raw bytes, and LastModified is
            // always set.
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

            // Extra claims per user under the (UserId, Name) key, so each claim name carries a
            // single value per user.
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

            // One default TenantId per (UserId, UserProvider) pair. No relationship ties TenantId
            // to TenantModel or UserId to UserModel, so deleting either leaves these rows in
            // place.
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

            // Group membership. The key is (GroupId, UserId), and the unique index reverses it to
            // (UserId, GroupId). Single-column indexes on each side serve lookups in both
            // directions.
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

            // ExternalUserId alone is the key, so an external user maps to at most one inner user,
            // while an inner user may map to many external ids. InnerUserId is indexed on its own
            // and together with ExternalUserId in the unique IX_UM_iuid_euid.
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

            // Users keyed by Id. Username plus ProviderId is unique, so a username such as admin
            // may exist once per provider. Email is indexed but not unique. No string column of a
            // user is marked required, PasswordHash included.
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

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // Values of custom properties per user. PropertyId and UserId are required, and the
            // (UserId, PropertyId) index is not unique, so a user may hold several values for one
            // property.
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

            // Role assignment, one row per (UserId, RoleId) pair. There are separate indexes for
            // listing the users of a role and the roles of a user.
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

            // Tenant membership keyed by (TenantId, UserId). It has one index on each column alone
            // and no separate unique index over the pair; the key already prevents a duplicate
            // membership.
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
#pragma warning disable 612, 618

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Deleting an API resource removes its claim rows. The collection on
                    // ApiResourceModel is named UserClaims.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // Removing an API resource deletes every link row that names it, but the API
                    // scopes on the other side stay.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARS_ar_ars")
                        .OnDelete(DeleteBehavior.Cascade);

                    // The reverse end: removing an API scope deletes its link rows and leaves the
                    // API resources intact.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ARS_as_ar")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    // Deleting an API scope removes its claim rows through the scope's UserClaims
                    // collection.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ASC_as_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    // Deleting an API resource also removes all its secrets. Together with the two
                    // blocks above, a resource delete clears api_resource_claims,
                    // api_resource_scopes and api_secrets for that resource.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    // This and the following six blocks hang claims, CORS origins, grant types,
                    // IdP restrictions, post-logout URIs, redirect URIs and scopes off
                    // ClientModel, each by ClientId with cascade. Deleting one client row
                    // therefore clears all seven child tables for that client.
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
                    // Deleting a custom property removes its available values here and, through
                    // the UserPropertyModel relationship below, every user's value for it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // The foreign key ExternalUserId targets ExternalUserModel's key, Id, not its
                    // ExternalUserId column. Deleting an external user removes its attributes.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .HasConstraintName("FK_EUA_eu_ea")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    // Deleting an identity resource removes its claim rows.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .HasConstraintName("FK_IRC_ir_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    // Deleting a tenant deletes its roles, and each deleted role then takes its
                    // role_permissions and user_roles rows with it through the relationships
                    // further down. Roles whose TenantId is null belong to no tenant and are not
                    // reached by this cascade.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_R_tntroles")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    // Deleting a role removes the permission names granted to it; the permissions
                    // table itself is untouched.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_RP_role_perm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    // A tenant delete removes its restriction rows.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPR_tnt_tpr")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a tenant property also removes its restriction rows, so the table
                    // is cleared from either parent. The collection on TenantPropModel is named
                    // TenantpropRestrictions.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPR_tprop_tpr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    // A tenant delete removes all its property values.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPV_tnt_tpv")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a property definition removes every tenant's values for it as well.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPV_tp_tpv")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    // Tenant settings go with their tenant. Rows whose TenantId is null are not
                    // tied to any tenant.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TS_tnt_tsets")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // One-to-one: WithOne together with HasForeignKey, which names UserAvatarModel
                    // as the dependent type, tells EF Core which side holds the key. Here
                    // UserAvatarModel.UserId points at UserModel.Id, and deleting the user deletes
                    // the avatar.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    // The user's extra claims are exposed as ExtraClaims and removed with the
                    // user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // Deleting a group removes its membership rows; the users stay.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .HasConstraintName("FK_UG_grp_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a user removes the user's group memberships; the groups stay.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UG_user_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    // Deleting a custom property definition removes every user's value for it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .HasConstraintName("FK_UP_prop_uprop")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a user removes the user's property values.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UP_user_uprop")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    // Deleting a role removes its assignments to users.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_UR_role_urole")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a user removes the user's role assignments; the roles stay.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UR_user_urole")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    // Deleting a tenant removes its membership rows, alongside its roles,
                    // settings, property values and restrictions above.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .OnDelete(DeleteBehavior.Cascade);

                    // With this block, a user delete cascades into six tables: user_avatar,
                    // user_claims, user_groups, user_properties, user_roles and user_tenants.
                    // Tables that keep a user id without a declared relationship, such as
                    // user_mappings, user_default_tenants, external_user_tokens and
                    // reset_password_histories, keep their rows.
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
