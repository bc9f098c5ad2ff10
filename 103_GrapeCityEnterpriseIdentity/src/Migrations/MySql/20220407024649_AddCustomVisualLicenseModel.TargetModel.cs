/*
 * Describes the complete relational model for the MySQL database as it stands after this
 * migration: every table with its columns, column types, keys, unique and plain indexes, foreign
 * keys and delete rules, plus the navigations that tie the entities together. BuildTargetModel
 * works on one ModelBuilder in three passes. The first pass gives each entity its columns, key,
 * indexes and table. The second adds the foreign keys with their cascade rules, and the third
 * declares the collection and reference navigations on the principal side. Later passes rely on
 * the properties declared by the first pass, so the order of the passes matters.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

#nullable disable

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    public partial class AddCustomVisualLicenseModel
    {
        /// <summary>
        /// EF Core's migrations infrastructure reads the model built here as the model state once
        /// this migration has run. Running this method changes no table. Entities are named by
        /// type-name strings rather than CLR types, so the model stays fixed even if the model
        /// classes are later renamed or removed. Calling modelBuilder.Entity twice with the same
        /// name returns the same builder, and the settings from each call are merged.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // MaxIdentifierLength of 64 matches MySQL's limit on the length of table, column,
            // index and constraint names. EF Core shortens any name it generates past that length.
            // The short explicit names such as PK_ARC_arname_type stay well inside it.
            modelBuilder
                .HasAnnotation("ProductVersion", "6.0.1")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // The first block for each entity declares only scalar columns, the key and indexes.
            // Its relationships are added in a later block, which refers back to the properties
            // declared here by name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Columns that take part in a key or an index are declared as varchar(255),
                    // never longtext. MySQL cannot index a TEXT column without a prefix length, so
                    // a key built on a longtext column could not be created.
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("type");

                    // The composite key allows one row per claim type per API resource. For
                    // example, inserting ("orders", "email") twice fails on this key, while
                    // ("orders", "email") and ("billing", "email") can both exist. As a key
                    // column, ApiResourceName is NOT NULL even though the property is a string.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // A plain index on ApiResourceName alone speeds up fetching all claims of one
                    // resource. It is also the index that serves the foreign key to api_resources
                    // added later in this method.
                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_ARC_arname");

                    // The unique index covers the same two columns as the primary key under its
                    // own name, so a duplicate pair is rejected by both. Renaming it or dropping
                    // it in a later model would produce an index operation in the next migration.
                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_ARC_arname_type");

                    // ToTable fixes the physical table name independently of the entity's class
                    // name. Hand-written SQL must use the snake_case names given here and in
                    // HasColumnName, not the property names.
                    b.ToTable("api_resource_claims");
                });

            // API resources are keyed by Name alone, so a resource name is its identity. The
            // claim, scope-link and secret tables all point at this Name column. Because of
            // cascade delete, removing a resource row also removes all of its dependent rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    // Name is the primary key and therefore NOT NULL. Its varchar(255) width also
                    // limits how long a resource name can be, and the foreign key columns in
                    // dependent tables use the same width.
                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    // Description and DisplayName are longtext with no IsRequired, so they may be
                    // NULL. They are not indexed, so searching by them scans the table.
                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    // Bool properties map to tinyint(1), MySQL's usual boolean form. The column
                    // holds 0 or 1 when written through EF Core. Being non-nullable bools, these
                    // columns are NOT NULL.
                    b.Property<bool>("Enabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("required");

                    // The key here has no HasName call, so EF Core's naming convention chooses the
                    // primary key constraint name, unlike the composite keys elsewhere, which
                    // carry explicit names.
                    b.HasKey("Name");

                    b.ToTable("api_resources");
                });

            // This entity is the join table between api_resources and api_scopes. Each row links
            // one resource name to one scope name, and the composite key stops the same pair from
            // being linked twice. Foreign keys to both sides are added in the relationship pass
            // further down.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("ApiScopeName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("api_scope_name");

                    // Key order (ApiResourceName, ApiScopeName) lets the key itself serve lookups
                    // by resource. Lookups by scope need the separate ApiScopeName index declared
                    // below.
                    b.HasKey("ApiResourceName", "ApiScopeName")
                        .HasName("PK_ARS_arname_asname");

                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_ARS_arname");

                    // Looking up all resources linked to one scope cannot use the key, because
                    // ApiScopeName is its second column. This index covers that direction and the
                    // foreign key to api_scopes.
                    b.HasIndex("ApiScopeName")
                        .HasDatabaseName("IX_ARS_asname");

                    // The unique index repeats the key's uniqueness on the same column order. A
                    // pair such as ("orders", "read") can appear only once.
                    b.HasIndex("ApiResourceName", "ApiScopeName")
                        .IsUnique()
                        .HasDatabaseName("IX_ARS_arname_asname");

                    b.ToTable("api_resource_scopes");
                });

            // API scope claims follow the same shape as API resource claims: one row per claim
            // type per scope, with the scope name as both key prefix and foreign key.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("api_scope_name");

                    b.Property<string>("Type")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("type");

                    // The composite key of scope name and claim type allows a given claim type
                    // only once per scope.
                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasDatabaseName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims");
                });

            // API scopes are keyed by Name, and api_resource_scopes and api_scope_claims both
            // reference that name. Deleting a scope cascades to its links and claims.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Required")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("required");

                    // ShowInDiscoveryDocument, Emphasize and Required are NOT NULL flags with no
                    // default value set in this model. Rows inserted through raw SQL must supply
                    // them.
                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("api_scopes");
                });

            // A secret is keyed by resource name plus Type, so each resource can hold at most one
            // secret of a given type. A second secret of the same type must replace the first, not
            // be added next to it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("type");

                    // Created is a non-nullable DateTime and so a NOT NULL column. Expiration is
                    // DateTime?, so NULL is allowed there and can mark a secret with no stored
                    // expiry. datetime(6) keeps microsecond precision.
                    b.Property<DateTime>("Created")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("created");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<DateTime?>("Expiration")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("expiration");

                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    // The key pair (ApiResourceName, Type) is the only identity of a secret. Value
                    // is longtext and not part of any index, so a secret cannot be found by its
                    // value through an index.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasDatabaseName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasDatabaseName("IX_AS_arname_type");

                    b.ToTable("api_secrets");
                });

            // Claim mappings have a string Id as their key. The mapping itself is held by Name and
            // PropName, both NOT NULL because of IsRequired.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_built_in");

                    // IsRequired makes Name NOT NULL. Without it, a string property under disabled
                    // nullable annotations would map to a nullable column.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("prop_name");

                    b.HasKey("Id");

                    // Name is unique across all mappings, so one claim name maps to exactly one
                    // row. Inserting a second mapping with the same Name fails even if its Id
                    // differs.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_CM_name");

                    // PropName has a non-unique index, so several claim names may map to the same
                    // property, and lookups by property still avoid a full scan.
                    b.HasIndex("PropName")
                        .HasDatabaseName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // Client claims are keyed by client plus claim type, so a client carries at most one
            // value for each claim type. Value is longtext and can be NULL.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    b.Property<string>("Type")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("type");

                    // Value is not part of the key. Two claims with the same type but different
                    // values cannot both be stored for one client.
                    b.Property<string>("Value")
                        .HasColumnType("longtext")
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

            // Each allowed CORS origin is one row keyed by (ClientId, Origin). Adding an origin a
            // client already has fails on the key. Origin is capped at 255 characters by its
            // varchar type.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    b.Property<string>("Origin")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("origin");

                    // Origin sits inside the key, so it is limited to varchar(255) and compared by
                    // the column's collation when duplicates are checked.
                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasDatabaseName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            // Allowed grant types are stored one per row, keyed by client and grant type, so a
            // client lists each grant type once.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    b.Property<string>("GrantType")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("grant_type");

                    // The key constraint is named PK_CGR_cid_gt while the indexes use the IX_CGT
                    // prefix. Raw SQL or later migrations that touch these constraints must use
                    // the names exactly as written.
                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasDatabaseName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types");
                });

            // Identity provider restrictions list, per client, the provider names stored in
            // Provider. The composite key stops the same provider being listed twice for a client.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    b.Property<string>("Provider")
                        .HasColumnType("varchar(255)")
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

            // Clients are keyed by ClientId, and seven dependent tables (claims, CORS origins,
            // grant types, provider restrictions, logout redirect URIs, redirect URIs and scopes)
            // hang off this key with cascade delete. Deleting one client row therefore removes
            // every row in those tables that carries its ClientId.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    // Several column names here are shorter than their properties, for example
                    // AbsoluteRefreshTokenLifetime maps to abs_refresh_token_lifetime. Raw SQL
                    // must use the column names given in HasColumnName.
                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("abs_refresh_token_lifetime");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("access_token_lifetime");

                    // AccessTokenType, RefreshTokenExpirationType and RefreshTokenUsage are stored
                    // as plain int columns. The database does not limit them to any set of values,
                    // so the meaning of each number lives in the code that writes them.
                    b.Property<int>("AccessTokenType")
                        .HasColumnType("int")
                        .HasColumnName("access_token_type");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_access_token_via_browser");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_offline_access");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_plain_text_pkce");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_remember_consent");

                    // AlwaysIncludeUserClaimsInIdToken is stored in a column named
                    // always_include_user_claims, which drops the last part of the property name.
                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("always_include_user_claims");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("always_send_client_claims");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnType("int")
                        .HasColumnName("auth_code_lifetime");

                    // ClientName and ClientSecret are the only client strings marked IsRequired,
                    // so they are NOT NULL. All other string columns of this table accept NULL.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnType("longtext")
                        .HasColumnName("client_name");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnType("longtext")
                        .HasColumnName("client_secret");

                    b.Property<string>("ClientUri")
                        .HasColumnType("longtext")
                        .HasColumnName("client_uri");

                    // CreationTime is a NOT NULL datetime(6). CreatorId is a nullable longtext
                    // with no foreign key, so the database does not check it against users.
                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("longtext")
                        .HasColumnName("creator_id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enable_local_login");

                    b.Property<bool>("Enabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enabled");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("identity_token_lifetime");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("include_jwt_id");

                    b.Property<string>("LogoUri")
                        .HasColumnType("longtext")
                        .HasColumnName("logo_uri");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("logout_session_required");

                    b.Property<string>("LogoutUri")
                        .HasColumnType("longtext")
                        .HasColumnName("logout_uri");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("prefix_client_claims");

                    b.Property<string>("ProtocolType")
                        .HasColumnType("longtext")
                        .HasColumnName("protocol_type");

                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnType("int")
                        .HasColumnName("refresh_token_expiration_type");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnType("int")
                        .HasColumnName("refresh_token_usage");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("require_client_secret");

                    b.Property<bool>("RequireConsent")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("require_consent");

                    b.Property<bool>("RequirePkce")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("require_pkce");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnType("int")
                        .HasColumnName("sliding_refresh_token_lifetime");

                    // UpdateAccessTokenClaimsOnRefresh is stored as
                    // update_token_claims_on_refresh, another column whose name differs from its
                    // property.
                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("update_token_claims_on_refresh");

                    // The single-column key on ClientId is the principal key that all client child
                    // tables reference in the relationship pass below.
                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            // Post-logout redirect URIs are keyed by (ClientId, PostLogoutRedirectUri). A URI
            // longer than 255 characters cannot be stored, because it is part of the key and typed
            // varchar(255).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("post_logout_redirect_uri");

                    // The key is named PK_CPRU_cid_plruri while its indexes use the IX_CPLRU
                    // prefix. These names are used exactly as written in the database.
                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasDatabaseName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasDatabaseName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris");
                });

            // Redirect URIs follow the same shape as post-logout URIs: one row per client and URI.
            // The URI is inside the key and capped at varchar(255).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    b.Property<string>("RedirectUri")
                        .HasColumnType("varchar(255)")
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

            // Allowed scopes are stored as scope-name strings per client. No foreign key ties
            // Scope to api_scopes or identity_resources, so the database accepts any scope name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("client_id");

                    b.Property<string>("Scope")
                        .HasColumnType("varchar(255)")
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

            // Each row lists one allowed value for a customizable property. The key
            // (CustomizePropertyId, Value) stops the same value being listed twice for one
            // property, and Value is capped at 255 characters.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("customize_property_id");

                    b.Property<string>("Value")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("value");

                    // Value is inside the key and therefore NOT NULL. An allowed value cannot be
                    // NULL, and it can be at most 255 characters.
                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasDatabaseName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasDatabaseName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values");
                });

            // Customizable properties are keyed by Id. Their allowed values and the per-user
            // values in user_properties both reference that Id with cascade delete, so removing a
            // property removes its allowed values and every user's values for it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<bool>("AllowUserEdit")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_user_edit");

                    b.Property<bool>("Multivalued")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("multivalued");

                    // Name is typed varchar(255) rather than longtext only so that the unique
                    // index IX_CP_name can be built on it.
                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<bool>("ShowInList")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("show_in_list");

                    b.Property<bool>("ShowInProfile")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("show_in_profile");

                    b.HasKey("Id");

                    // The unique index keeps property names distinct. Name has no IsRequired, so
                    // the column itself accepts NULL.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_CP_name");

                    b.ToTable("customize_properties");
                });

            // The key column is varchar(255) and every other string column is longtext. Besides
            // the primary key, the table has no index, so any lookup by a column other than the
            // key scans the table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomVisualLicenseStorageModel", b =>
                {
                    // The table and column names of this entity do not follow the snake_case
                    // pattern of the other tables. The mapping from property to column exists only
                    // in these HasColumnName calls, so they must be kept exactly as written.
                    b.Property<string>("ID")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("s3f4ds");

                    // CVID is longtext and unindexed, so it cannot be made unique or searched
                    // through an index without first changing its type to varchar.
                    b.Property<string>("CVID")
                        .HasColumnType("longtext")
                        .HasColumnName("sdd4s");

                    b.Property<string>("Content")
                        .HasColumnType("longtext")
                        .HasColumnName("sjg8l");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("lms9k5");

                    // ExpirationDateStr and RegistrationTimeStr are stored as text, not datetime.
                    // The database can neither compare nor sort them as dates, and any parsing
                    // happens in the code that reads them.
                    b.Property<string>("ExpirationDateStr")
                        .HasColumnType("longtext")
                        .HasColumnName("d7fkg");

                    b.Property<string>("LicenseKey")
                        .HasColumnType("longtext")
                        .HasColumnName("sv23s");

                    b.Property<string>("LicenseType")
                        .HasColumnType("longtext")
                        .HasColumnName("lk9sd");

                    b.Property<DateTime>("ModifyTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("n8xjf");

                    b.Property<string>("Name")
                        .HasColumnType("longtext")
                        .HasColumnName("bd4s5");

                    b.Property<string>("RegistrationTimeStr")
                        .HasColumnType("longtext")
                        .HasColumnName("kfj87s");

                    b.Property<string>("Signature")
                        .HasColumnType("longtext")
                        .HasColumnName("hg7d8");

                    b.Property<string>("Version")
                        .HasColumnType("longtext")
                        .HasColumnName("dfv24s");

                    // ID is the only key, and no unique index exists on any other column. Several
                    // rows may therefore carry the same CVID or LicenseKey.
                    b.HasKey("ID");

                    // No relationship is declared for this entity, so no foreign key links its
                    // rows to any other table, and no cascade reaches it.
                    b.ToTable("sdfsdwer");
                });

            // External login providers are keyed by ProviderName. SettingsText is a nullable
            // longtext with no defined format at the schema level.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("provider_name");

                    // DataSyncingTime is nullable, so a provider row can exist before any value
                    // has been recorded there.
                    b.Property<DateTime?>("DataSyncingTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("data_syncing_time");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<string>("SettingsText")
                        .HasColumnType("longtext")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            // External user attributes store name/value pairs per external user. The key
            // (ExternalUserId, Name) allows each attribute name once per user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    // The relationship pass points ExternalUserId at ExternalUserModel's primary
                    // key, which is external_users.id, not the external_user_id column. A value
                    // stored here must therefore match an id in external_users.
                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes");
                });

            // External users have a surrogate Id key. ExternalProvider, ExternalUserId and
            // ExternalUserName are NOT NULL, while email and mobile may be NULL.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnType("longtext")
                        .HasColumnName("external_provider");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnType("longtext")
                        .HasColumnName("external_user_email");

                    // ExternalUserId is NOT NULL and indexed but not unique, so the same external
                    // identifier may appear on more than one row, for example from different
                    // providers.
                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnType("longtext")
                        .HasColumnName("external_user_mobile");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("external_user_name");

                    b.HasKey("Id");

                    // ExternalUserId and ExternalUserName each have a plain index for lookups, and
                    // neither index enforces uniqueness.
                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasDatabaseName("IX_EU_euname");

                    b.ToTable("external_users");
                });

            // External user tokens are keyed by Id only. Provider and UserId are unindexed
            // longtext with no foreign keys, so looking up tokens by user or provider scans the
            // table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("create_time");

                    // CustomData and TokenData are longblob, stored as raw bytes. Their format is
                    // set by the code that serializes them, not by the schema.
                    b.Property<byte[]>("CustomData")
                        .HasColumnType("longblob")
                        .HasColumnName("custom_data");

                    b.Property<string>("Provider")
                        .HasColumnType("longtext")
                        .HasColumnName("provider");

                    b.Property<byte[]>("TokenData")
                        .HasColumnType("longblob")
                        .HasColumnName("token_data");

                    b.Property<string>("UserId")
                        .HasColumnType("longtext")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("external_user_tokens");
                });

            // Rows are keyed by a varchar(255) Key. The column name "key" is a reserved word in
            // MySQL, so hand-written SQL must quote it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("key");

                    // HasMaxLength(8000) and varchar(8000) match, so EF Core can check the length
                    // before saving and the column rejects longer text. 8000 characters is the
                    // upper bound for Data.
                    b.Property<string>("Data")
                        .HasMaxLength(8000)
                        .HasColumnType("varchar(8000)")
                        .HasColumnName("data");

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Grants are keyed by Key only. ClientId, SubjectId and Type are longtext with no
            // index, so filtering grants by subject or client scans the whole table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("key");

                    b.Property<string>("ClientId")
                        .HasColumnType("longtext")
                        .HasColumnName("client_id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("creation_time");

                    // The model caps Data at 1048576 characters, far above what fits in a varchar
                    // row, so the column type is longtext. The cap lives only in the model
                    // metadata, not in the column type.
                    b.Property<string>("Data")
                        .HasMaxLength(1048576)
                        .HasColumnType("longtext")
                        .HasColumnName("data");

                    // Expiration is nullable. CreationTime is NOT NULL, so every grant row must
                    // carry a creation time.
                    b.Property<DateTime?>("Expiration")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("expiration");

                    b.Property<string>("SubjectId")
                        .HasColumnType("longtext")
                        .HasColumnName("subject_id");

                    b.Property<string>("Type")
                        .HasColumnType("longtext")
                        .HasColumnName("type");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // Groups form a tree: ParentGroupId names the parent and Path is unique across all
            // groups. No foreign key is declared from ParentGroupId to groups.id, so the database
            // neither checks the parent nor cascades when a parent is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("creation_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("longtext")
                        .HasColumnName("creator_id");

                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    // ParentGroupId is nullable and indexed so that the children of a group can be
                    // listed through the index.
                    b.Property<string>("ParentGroupId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("parent_group_id");

                    b.Property<string>("Path")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_G_name");

                    b.HasIndex("ParentGroupId")
                        .HasDatabaseName("IX_G_pgid");

                    // Path is unique, and Name has only a plain index. Two groups may share a name
                    // as long as their paths differ.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasDatabaseName("IX_G_path");

                    b.ToTable("groups");
                });

            // Identity resource claims list claim types per identity resource. The composite key
            // allows each type once per resource.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("identity_resource_name");

                    b.Property<string>("Type")
                        .HasColumnType("varchar(255)")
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

            // Identity resources are keyed by Name. Their claims cascade on delete through
            // FK_IRC_ir_uc, declared in the relationship pass.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<string>("DisplayName")
                        .HasColumnType("longtext")
                        .HasColumnName("display_name");

                    b.Property<bool>("Emphasize")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("emphasize");

                    b.Property<bool>("Enabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enabled");

                    b.Property<bool>("Required")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("required");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("show_in_discovery_document");

                    b.HasKey("Name");

                    b.ToTable("identity_resources");
                });

            // Temporary data is keyed by Key with a NOT NULL ExpirationTime. ExpirationTime has no
            // index, so finding expired rows by time scans the table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("key");

                    b.Property<byte[]>("Data")
                        .HasColumnType("longblob")
                        .HasColumnName("data");

                    // ExpirationTime is a non-nullable DateTime, so every row must be written with
                    // an expiry.
                    b.Property<DateTime>("ExpirationTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("expiration_time");

                    b.HasKey("Key");

                    b.ToTable("identity_temp_data");
                });

            // Rows are keyed by Key. The table and column names do not follow the snake_case
            // pattern of the other tables, and the HasColumnName and ToTable calls are the only
            // link between properties and columns.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("ffz");

                    b.Property<string>("Content")
                        .HasColumnType("longtext")
                        .HasColumnName("c2a4s5");

                    // CreationDateStr is text, not a datetime column, so the database cannot
                    // compare or range-filter it as a date.
                    b.Property<string>("CreationDateStr")
                        .HasColumnType("longtext")
                        .HasColumnName("vew3x");

                    b.HasKey("Key");

                    // No index besides the key and no relationship is declared, so rows here are
                    // reached only through their Key.
                    b.ToTable("stnfc");
                });

            // Login logs hold a failure counter and the time of the last try per row, keyed by Id.
            // Username is indexed without uniqueness, so several rows may exist for one user name,
            // for example one per provider.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    // ErrorCount is a NOT NULL int. An int column caps the counter at 2147483647.
                    b.Property<int>("ErrorCount")
                        .HasColumnType("int")
                        .HasColumnName("error_count");

                    b.Property<DateTime>("LastTryTimeUTC")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("last_try_time_utc");

                    b.Property<string>("ProviderId")
                        .HasColumnType("longtext")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    // The Username index speeds up lookups by name. ProviderId is longtext and
                    // cannot be added to that index without changing its type.
                    b.HasIndex("Username")
                        .HasDatabaseName("IX_LL_name");

                    b.ToTable("login_logs");
                });

            // Permissions are keyed by Name. Order and Module have no index, so sorting or
            // filtering permissions uses a table scan.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<string>("Category")
                        .HasColumnType("longtext")
                        .HasColumnName("category");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enabled");

                    b.Property<bool>("IsCustomPermission")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_custom_permission");

                    b.Property<string>("Module")
                        .HasColumnType("longtext")
                        .HasColumnName("module");

                    // The column is named "order", a reserved word in SQL. Raw queries must quote
                    // it with backticks in MySQL.
                    b.Property<int>("Order")
                        .HasColumnType("int")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Password reset records are keyed by Id. Code and Email are NOT NULL. UserId is a
            // nullable longtext with no foreign key, so deleting a user does not remove these
            // rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    // Code is longtext without an index, so finding a record by its code scans the
                    // table.
                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnType("longtext")
                        .HasColumnName("code");

                    // ConfirmTime is nullable, and CreationTime and ExpireTime are NOT NULL. A row
                    // can be stored with no ConfirmTime, but never without its creation and expiry
                    // times.
                    b.Property<DateTime?>("ConfirmTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("confirm_time");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnType("longtext")
                        .HasColumnName("email");

                    b.Property<DateTime>("ExpireTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("expire_time");

                    b.Property<string>("UserId")
                        .HasColumnType("longtext")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.ToTable("reset_password_histories");
                });

            // Role mappings link an internal role id to an external role name. The key
            // (InnerRoleId, ExternalRole) lets each pair exist once, while one external role may
            // map to several internal roles.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("inner_role_id");

                    b.Property<string>("ExternalRole")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("external_role");

                    // No foreign key ties InnerRoleId to roles.id. Deleting a role leaves its
                    // mappings in place unless code removes them.
                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasDatabaseName("IX_RM_er");

                    // The unique index lists ExternalRole first, the reverse of the key. Lookups
                    // by external role can use it, while lookups by internal role use the key.
                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasDatabaseName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            // Roles are keyed by Id and optionally belong to a tenant through TenantId. Their
            // permissions and user assignments cascade on delete, as declared in the relationship
            // pass.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_edit_permissions");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("create_time");

                    b.Property<string>("CreatorId")
                        .HasColumnType("longtext")
                        .HasColumnName("creator_id");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("is_builtin");

                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    // TenantId is nullable. A role with NULL TenantId has no tenant, and the
                    // cascade from tenants does not reach it.
                    b.Property<string>("TenantId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_R_name");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_R_tntid");

                    // The unique (Name, TenantId) index keeps role names distinct within a tenant.
                    // Two tenants may each have a role called, say, "admin".
                    b.HasIndex("Name", "TenantId")
                        .IsUnique()
                        .HasDatabaseName("IX_R_rname_tntid");

                    b.ToTable("roles");
                });

            // Role permissions link a role id to a permission name, keyed by the pair. Only RoleId
            // carries a foreign key; the database does not check PermissionName against the
            // permissions table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("role_id");

                    b.Property<string>("PermissionName")
                        .HasColumnType("varchar(255)")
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

            // Security providers are keyed by ProviderName. Ordinal is a NOT NULL int with no
            // index and no uniqueness, so two providers may share an ordinal.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("provider_name");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enabled");

                    // Ordinal is an int column that the database does not constrain. Values that
                    // repeat or leave gaps are accepted.
                    b.Property<int>("Ordinal")
                        .HasColumnType("int")
                        .HasColumnName("ordinal");

                    b.Property<string>("SettingsText")
                        .HasColumnType("longtext")
                        .HasColumnName("settings_text");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers");
                });

            // Tenants form a tree through ParentTenantId and Path. Five dependent tables reference
            // tenants.id with cascade delete: roles, prop restrictions, prop values, settings and
            // user_tenants.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<DateTime>("CreateTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("create_time");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enabled");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<int>("Order")
                        .HasColumnType("int")
                        .HasColumnName("order");

                    // ParentTenantId has no foreign key to tenants.id, so the database neither
                    // checks the parent nor cascades when a parent tenant is deleted.
                    b.Property<string>("ParentTenantId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("parent_tenant_id");

                    b.Property<string>("Path")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("path");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasDatabaseName("IX_T_name");

                    // Path is unique across all tenants, while Name alone has only a plain index.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasDatabaseName("IX_T_path");

                    // The unique (ParentTenantId, Name) index keeps sibling names distinct. Two
                    // tenants under the same parent cannot share a name, but tenants under
                    // different parents can.
                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasDatabaseName("IX_T_ptid_tname");

                    b.ToTable("tenants");
                });

            // Tenant properties are keyed by Id with a unique, NOT NULL Name. ValueType is an int
            // whose values the schema does not restrict.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<string>("Description")
                        .HasColumnType("longtext")
                        .HasColumnName("description");

                    b.Property<bool>("Multivalued")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("multivalued");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<bool>("Required")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("required");

                    // ValueType is stored as a plain int, and the meaning of each number lives in
                    // the code that reads it.
                    b.Property<int>("ValueType")
                        .HasColumnType("int")
                        .HasColumnName("value_type");

                    b.HasKey("Id");

                    // The unique Name index means only one tenant property can carry a given name.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasDatabaseName("IX_TP_name");

                    b.ToTable("tenant_props");
                });

            // Restrictions are keyed by (TenantId, TenantPropId), so each tenant holds one
            // restriction row per property, carrying two NOT NULL flags.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_prop_id");

                    b.Property<bool>("AllowSubTenantEditing")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_sub_tenant_editing");

                    b.Property<bool>("AllowSubTenantViewing")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("allow_sub_tenant_viewing");

                    // Both key columns are also foreign keys with cascade delete. Removing either
                    // the tenant or the property removes the restriction.
                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPR_tid_pid");

                    // This index has no HasDatabaseName, so EF Core's naming convention supplies
                    // its name. It lets lookups and the foreign key by property id avoid scanning
                    // on the second key column.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasDatabaseName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // Tenant property values have a surrogate Id key, with TenantId and TenantPropId both
            // NOT NULL and both foreign keys with cascade delete.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("TenantPropId")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_prop_id");

                    b.Property<string>("Value")
                        .HasColumnType("longtext")
                        .HasColumnName("value");

                    b.HasKey("Id");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_TPV_tid");

                    b.HasIndex("TenantPropId")
                        .HasDatabaseName("IX_TPV_tpid");

                    // The (TenantId, TenantPropId) index is not unique, so one tenant can hold
                    // several values for the same property.
                    b.HasIndex("TenantId", "TenantPropId")
                        .HasDatabaseName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // Tenant settings are keyed by Id, with Settings stored as a longblob whose format the
            // schema does not define. TenantId is nullable.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<string>("PluginKey")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("plugin_key");

                    b.Property<byte[]>("Settings")
                        .HasColumnType("longblob")
                        .HasColumnName("settings");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("settings_group_key");

                    b.Property<string>("TenantId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    // The unique index on (TenantId, PluginKey, SettingsGroupKey) allows one
                    // settings row per tenant, plugin and group. With a four-byte character set,
                    // three varchar(255) columns need 3 × 255 × 4 = 3060 bytes of index key, just
                    // under InnoDB's common 3072-byte limit, so widening any of them can stop the
                    // index from being created.
                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasDatabaseName("IX_TS_tid_pkey_grpkey");

                    b.ToTable("tenant_settings");
                });

            // Tokens are keyed by Id and carry a non-nullable Creation time. No relationship is
            // declared, so no foreign key ties Username or TenantId to users or tenants.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.Token", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<DateTime>("Creation")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("creation");

                    b.Property<string>("Provider")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("provider");

                    b.Property<string>("TenantId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("Username")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    // The unique (Username, Provider, TenantId) index allows one token row per
                    // user name, provider and tenant. Like the tenant settings index, it spans
                    // three varchar(255) columns, close to InnoDB's index key size limit.
                    b.HasIndex("Username", "Provider", "TenantId")
                        .IsUnique()
                        .HasDatabaseName("IX_TK_U_P_T");

                    b.ToTable("tokens");
                });

            // UserId is both the primary key and the foreign key to users, which makes the avatar
            // a one-to-one dependent: a user has at most one avatar row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_id");

                    b.Property<byte[]>("Image")
                        .HasColumnType("longblob")
                        .HasColumnName("image");

                    b.Property<DateTime>("LastModified")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("last_modified");

                    // Because the key is UserId itself, saving a second avatar for the same user
                    // fails rather than adding a row.
                    b.HasKey("UserId");

                    b.ToTable("user_avatar");
                });

            // Extra user claims are keyed by (UserId, Name), so each claim name holds one value
            // per user. Value is longtext and may be NULL.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_id");

                    b.Property<string>("Name")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("name");

                    b.Property<string>("Value")
                        .HasColumnType("longtext")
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

            // Default tenants are keyed by (UserId, UserProvider), giving one default per user and
            // provider pair. No foreign key is declared to users or tenants.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserDefaultTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_id");

                    b.Property<string>("UserProvider")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_provider");

                    // TenantId is longtext and unindexed, so the database neither checks it
                    // against tenants nor lets it be found through an index.
                    b.Property<string>("TenantId")
                        .HasColumnType("longtext")
                        .HasColumnName("tenant_id");

                    // The key and the unique index cover the same two columns in the same order,
                    // so both enforce the one-default-per-pair rule.
                    b.HasKey("UserId", "UserProvider")
                        .HasName("PK_UDT_uid_uidp");

                    b.HasIndex("UserId", "UserProvider")
                        .IsUnique()
                        .HasDatabaseName("IX_UDT_uid_uidp");

                    b.ToTable("user_default_tenants");
                });

            // User-group links are keyed by (GroupId, UserId), with both columns foreign keys with
            // cascade delete. Deleting either the group or the user drops the link.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("group_id");

                    b.Property<string>("UserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_id");

                    b.HasKey("GroupId", "UserId")
                        .HasName("PK_UG_gid_uid");

                    b.HasIndex("GroupId")
                        .HasDatabaseName("IX_UG_gid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UG_uid");

                    // The unique index reverses the key's column order to (UserId, GroupId),
                    // giving an index that starts with the user side.
                    b.HasIndex("UserId", "GroupId")
                        .IsUnique()
                        .HasDatabaseName("IX_UG_uid_gid");

                    b.ToTable("user_groups");
                });

            // User mappings link an external user id to an internal user id. No foreign keys are
            // declared, so neither id is checked by the database.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("external_user_id");

                    b.Property<string>("InnerUserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("inner_user_id");

                    // The key is ExternalUserId alone, so each external id maps to at most one
                    // internal user, while one internal user may have several external ids.
                    b.HasKey("ExternalUserId");

                    b.HasIndex("ExternalUserId")
                        .HasDatabaseName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasDatabaseName("IX_UM_iuid");

                    // Given the key, the unique (InnerUserId, ExternalUserId) pair cannot repeat
                    // anyway. The index mainly lets lookups by inner user find the external ids.
                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasDatabaseName("IX_UM_iuid_euid");

                    b.ToTable("user_mappings");
                });

            // Users are keyed by Id. Six dependent navigations are configured: extra claims,
            // avatar, group links, property values, role links and tenant links, each tied to
            // users.id with cascade delete.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<string>("Avatar")
                        .HasColumnType("longtext")
                        .HasColumnName("avatar");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnType("datetime(6)")
                        .HasColumnName("creation_time");

                    b.Property<string>("Email")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("email");

                    b.Property<bool>("Enabled")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("enabled");

                    b.Property<string>("FirstName")
                        .HasColumnType("longtext")
                        .HasColumnName("first_name");

                    b.Property<string>("FullName")
                        .HasColumnType("longtext")
                        .HasColumnName("full_name");

                    b.Property<string>("LastName")
                        .HasColumnType("longtext")
                        .HasColumnName("last_name");

                    b.Property<string>("Mobile")
                        .HasColumnType("longtext")
                        .HasColumnName("mobile");

                    b.Property<string>("OrganizationIdPath")
                        .HasColumnType("longtext")
                        .HasColumnName("organization_id_path");

                    // PasswordHash is a nullable longtext. The schema does not require a hash, so
                    // rows without one can be stored.
                    b.Property<string>("PasswordHash")
                        .HasColumnType("longtext")
                        .HasColumnName("password_hash");

                    b.Property<string>("ProviderId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("provider_id");

                    b.Property<string>("Username")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("username");

                    b.HasKey("Id");

                    b.HasIndex("Email")
                        .HasDatabaseName("IX_U_email");

                    b.HasIndex("Username")
                        .HasDatabaseName("IX_U_name");

                    // The unique (Username, ProviderId) index keeps a user name distinct per
                    // provider. The same name may appear under different providers, and the plain
                    // Username index serves name-only lookups.
                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasDatabaseName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // User property values have a surrogate Id key. PropertyId and UserId are both NOT
            // NULL foreign keys with cascade delete, to customize_properties and users.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("id");

                    b.Property<string>("PropertyId")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("property_id");

                    b.Property<string>("PropertyValue")
                        .HasColumnType("longtext")
                        .HasColumnName("property_value");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_id");

                    b.HasKey("Id");

                    b.HasIndex("PropertyId")
                        .HasDatabaseName("IX_UP_pid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UP_uid");

                    // The (UserId, PropertyId) index is not unique, so a user may hold several
                    // values for one property.
                    b.HasIndex("UserId", "PropertyId")
                        .HasDatabaseName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            // User-role links are keyed by (UserId, RoleId), with both sides cascading on delete.
            // Deleting a role through the tenant cascade also clears these rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_id");

                    b.Property<string>("RoleId")
                        .HasColumnType("varchar(255)")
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

            // User-tenant links are keyed by (TenantId, UserId), with separate indexes on each
            // column so that both directions of lookup avoid a scan.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("tenant_id");

                    b.Property<string>("UserId")
                        .HasColumnType("varchar(255)")
                        .HasColumnName("user_id");

                    b.HasKey("TenantId", "UserId")
                        .HasName("PK_UT_tid_uid");

                    b.HasIndex("TenantId")
                        .HasDatabaseName("IX_UT_tid");

                    b.HasIndex("UserId")
                        .HasDatabaseName("IX_UT_uid");

                    b.ToTable("user_tenants");
                });

            // The second pass starts here. Each block adds foreign keys for an entity whose
            // columns were declared above. HasForeignKey names an existing property, so no shadow
            // column is created; if that property were missing, EF Core would add a shadow
            // property instead.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // With no HasPrincipalKey, the foreign key targets ApiResourceModel's primary
                    // key, Name. The string passed to WithMany must match the collection name
                    // declared for ApiResourceModel in the third pass.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARC_ar_uc");

                    b.Navigation("ApiResource");
                });

            // The join entity gets two required foreign keys. Deleting an API resource or an API
            // scope cascades to their links, but never deletes the other side.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_ARS_ar_ars");

                    // The collection name on the scope side is ApiResources, which is the name a
                    // scope uses to reach its links.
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

            // Secrets depend on their resource through FK_AS_ar_as. Deleting a resource removes
            // all of its secrets.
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

            // The client's seven child tables are each tied to ClientModel's key ClientId by a
            // required foreign key with cascade delete, one block per child.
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

            // The post-logout URI table is reached from a client through its
            // PostLogoutRedirectUris collection.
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

            // Allowed values depend on their customizable property and are deleted with it.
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

            // The principal key here is ExternalUserModel.Id, so
            // ExternalUserAttribute.ExternalUserId must hold an external_users.id value for the
            // foreign key to accept the row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // IsRequired makes the relationship mandatory: an attribute row cannot exist
                    // without a matching external user.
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

            // The role-to-tenant relationship has no IsRequired, so TenantId may stay NULL. The
            // cascade still removes every role whose TenantId matches a deleted tenant.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    // A cascade chain passes through here: deleting a tenant deletes its roles,
                    // and each deleted role cascades to role_permissions and user_roles. One
                    // tenant delete can therefore clear rows in three tables.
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

            // A restriction depends on both its tenant and its property, with two required foreign
            // keys.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tnt_tpr");

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_TPR_tprop_tpr");

                    b.Navigation("Tenant");

                    b.Navigation("TenantProp");
                });

            // Values depend on both tenant and property. Deleting either one removes the values,
            // including every entry of a multi-value property.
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

            // The tenant relationship for settings is optional like the one for roles. Rows with
            // NULL TenantId are kept when a tenant is deleted.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    // No IsRequired call, so the foreign key column accepts NULL.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .HasConstraintName("FK_TS_tnt_tsets");

                    b.Navigation("Tenant");
                });

            // WithOne declares a one-to-one relationship. For one-to-one, HasForeignKey needs the
            // dependent type name to say which side holds the key, and here it is UserAvatarModel.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // The foreign key UserId is also the avatar's primary key, so each user has at
                    // most one avatar and the avatar is deleted with the user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired()
                        .HasConstraintName("FK_UA_user_uatr");

                    b.Navigation("User");
                });

            // Extra claims hang off the user through the ExtraClaims collection and are deleted
            // with the user.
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

            // Each side of the user-group link has its own required foreign key. Deleting a user
            // removes only that user's links, not the group.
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

                    b.Navigation("Group");

                    b.Navigation("User");
                });

            // A property value is deleted when either its customizable property or its user is
            // deleted.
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

                    b.Navigation("Property");

                    b.Navigation("User");
                });

            // Role assignments are deleted together with either their role or their user.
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

                    b.Navigation("Role");

                    b.Navigation("User");
                });

            // Tenant membership rows are deleted together with either the tenant or the user.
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

            // The third pass starts here. It declares the collection navigations on each
            // principal. These names must match the strings passed to WithMany and WithOne in the
            // second pass, or the two ends would not refer to the same relationship.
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

            // ClientModel exposes seven collections, one for each child table configured in the
            // second pass.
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

            // TenantModel exposes five collections, matching the five cascading relationships that
            // point at tenants.id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Navigation("TenantPropRestrictions");

                    b.Navigation("TenantPropValues");

                    b.Navigation("TenantRoles");

                    b.Navigation("TenantSettings");

                    b.Navigation("UserTenants");
                });

            // The collection name TenantpropRestrictions uses a lower-case p, unlike
            // TenantPropRestrictions on TenantModel. Each name must match its WithMany string
            // exactly, as written.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Navigation("TenantPropValues");

                    b.Navigation("TenantpropRestrictions");
                });

            // UserModel exposes the avatar as a reference navigation and the other five as
            // collections, matching the one-to-one and one-to-many relationships above.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Navigation("ExtraClaims");

                    b.Navigation("UserAvatar");

                    b.Navigation("UserGroups");

                    b.Navigation("UserProperties");

                    b.Navigation("UserRoles");

                    // UserTenants closes the list of navigations on UserModel, after which the
                    // warning suppression for obsolete APIs is turned back on.
                    b.Navigation("UserTenants");
                });
#pragma warning restore 612, 618
        }
    }
}
