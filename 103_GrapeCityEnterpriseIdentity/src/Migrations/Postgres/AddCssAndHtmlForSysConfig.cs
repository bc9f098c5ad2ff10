/*
 * Adds two nullable binary columns, css and html, to the system_configs table of a PostgreSQL
 * database, and removes them again on rollback, as one step in an Entity Framework Core migration
 * chain. Up and Down are the only methods that change the schema: EF Core runs Up when the
 * database is migrated forward past this step and Down when it is rolled back to before it.
 * BuildTargetModel sends no SQL. It rebuilds, as metadata, the whole entity model as it stands
 * once Up has run, with every table, key, index and foreign key. The Css and Html properties in
 * its SystemConfigModel block match the two columns Up creates.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using GrapeCity.Enterprise.Identity.Database.Models;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    /// <summary>
    /// Ties this migration to the PostgresISDbContext type, so the migration tooling lists and
    /// applies it only for that context and keeps it apart from migrations of any other context in
    /// the same assembly.
    /// </summary>
    [DbContext(typeof(PostgresISDbContext))]
    [Migration("20191107103705_AddCssAndHtmlForSysConfig")]
    public class AddCssAndHtmlForSysConfig : Migration
    {
        /// <summary>
        /// Each column is added as nullable, so PostgreSQL can add it to a table that already holds
        /// rows without needing a default. After Up, every existing row reads css = NULL and html =
        /// NULL. Code that reads SystemConfigModel must handle null arrays until content is stored.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Under Npgsql, byte[] maps to PostgreSQL bytea, so the column holds raw bytes rather
            // than text. Turning text into bytes is up to whatever writes the property; the
            // migration only defines storage.
            migrationBuilder.AddColumn<byte[]>(
                name: "css",
                table: "system_configs",
                nullable: true);

            // This operation is independent of the css one: neither column refers to the other,
            // and no index or constraint covers either of them in the target model below.
            migrationBuilder.AddColumn<byte[]>(
                name: "html",
                table: "system_configs",
                nullable: true);
        }

        /// <summary>
        /// Dropping both columns discards whatever bytes were stored in them, and running Up again
        /// afterwards brings the columns back empty, not with their earlier content. Since Up only
        /// added these two columns, Down leaves system_configs in the shape the previous migration
        /// produced.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Neither css nor html carries a key, index or foreign key in the model, so each can
            // be dropped directly, in either order, with no other step before it.
            migrationBuilder.DropColumn(
                name: "css",
                table: "system_configs");

            migrationBuilder.DropColumn(
                name: "html",
                table: "system_configs");
        }

        /// <summary>
        /// Entities are named by strings, and every column, key and index is spelled out explicitly
        /// instead of being left to conventions. The method declares each entity's columns, keys
        /// and indexes first. A second series of blocks then reopens entities by the same names to
        /// add their foreign keys. Nothing here is run against the database; EF Core reads the
        /// result through the migration's target model.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // The calls from here to the matching restore run with compiler warnings 612 and 618
            // (uses of obsolete members) turned off. The Npgsql strategy annotation makes
            // generated integer keys use serial columns. MaxIdentifierLength 63 matches
            // PostgreSQL's identifier limit, so EF Core shortens any key, index or constraint name
            // it generates that would exceed 63. The explicit names given below are all far
            // shorter than that.
            modelBuilder
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.SerialColumn)
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Holds the claim types attached to an API resource. Each row pairs a resource name
            // with one claim type, and deleting the resource deletes these rows (see the
            // relationship blocks at the end).
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    // The composite primary key means one resource lists a claim type at most
                    // once: a second ('r1', 'email') row is rejected, while ('r2', 'email') is
                    // accepted. The key constraint has an explicit name, so a later migration that
                    // alters it must use that name.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // This single-column index serves fetching every claim of one resource. The
                    // unique index below covers the same pair as the primary key under a second
                    // name, so a duplicate pair is rejected by either of them.
                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            // Principal table for resource claims, resource-scope links and secrets. Its Name is
            // the value those tables hold in api_resource_name, and deleting a resource cascades
            // to all three.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    // A single string key, flagged ValueGeneratedOnAdd in the metadata. The bool
                    // columns below are non-nullable because bool is a value type. The string
                    // columns accept NULL, because none of them is marked required.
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

            // Join table between API resources and API scopes. Each row links one resource name to
            // one scope name, and the composite key stops the same pair from being linked twice.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name");

                    b.HasKey("ApiResourceName", "ApiScopeName")
                        .HasName("PK_ARS_arname_asname");

                    // PostgreSQL's primary key index already begins with ApiResourceName, so
                    // lookups that start from a resource are covered twice.
                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARS_arname");

                    // The index that starts with the scope name is the only one a
                    // scope-to-resources lookup can use. That lookup is also what the cascade from
                    // api_scopes needs to find the rows to delete.
                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ARS_asname");

                    b.HasIndex("ApiResourceName", "ApiScopeName")
                        .IsUnique()
                        .HasName("IX_ARS_arname_asname");

                    b.ToTable("api_resource_scopes");
                });

            // Holds the claim types attached to an API scope, in the same pattern as the resource
            // claims above: one row per (scope, claim type), removed when the scope is deleted.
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

            // Named API scopes. Emphasize, Required and ShowInDiscoveryDocument are non-null
            // boolean columns with no default, so any insert written by hand must supply all
            // three.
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

            // Secrets belong to an API resource and are keyed by (ApiResourceName, Type). A
            // resource can therefore hold only one secret of a given type, and storing a second
            // secret of that type means replacing the first.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    // Created is a non-nullable DateTime. Expiration below is DateTime?, so a
                    // secret can have a NULL expiration.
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

            // Name is required and unique. PropName is required but only carries a plain index, so
            // several mapping names may point to the same property name, e.g. two names that both
            // map to one PropName.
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

                    // The unique index rejects a second mapping with the same name. Because Name
                    // is also required, no row can escape this check with a NULL name.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // Client claims are keyed by (ClientId, Type), and Value sits outside the key. A
            // client can therefore carry each claim type with only one value; storing a different
            // value for the same type means overwriting the existing row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.Property<string>("Value")
                        .HasColumnName("value");

                    // The key constraint name is fixed here. Any migration that alters this key
                    // must refer to it by this name.
                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasName("IX_CC_cid_type");

                    b.ToTable("client_claims");
                });

            // Holds one row per allowed origin of a client. The key stops an origin from being
            // listed twice for the same client, while the same origin string may appear under many
            // clients.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<string>("Origin")
                        .HasColumnName("origin");

                    // Origins are compared as exact strings inside the key, so two spellings of
                    // the same address count as two different rows.
                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            // Lists the grant types a client may use, one row for each (client, grant type) pair.
            // The key and the unique index cover the same two columns.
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

            // Lists identity providers for a client, one row for each (client, provider) pair. The
            // provider name is stored as text and has no foreign key to any provider table in this
            // model.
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

            // The central client row. The seven client_* tables point to it through client_id, and
            // deleting a client cascades to all of them.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("client_id");

                    // The lifetime settings are plain non-nullable int columns. The model sets no
                    // unit, range or default on them, so any value an int can hold is stored as
                    // given.
                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnName("abs_refresh_token_lifetime");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnName("access_token_lifetime");

                    // AccessTokenType, RefreshTokenExpirationType and RefreshTokenUsage are stored
                    // as int columns. What each number means is not recorded in this model.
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

                    // Apart from the key, ClientName and ClientSecret are the only required
                    // strings in this table, so they map to NOT NULL columns. Every other string
                    // column here accepts NULL.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnName("client_name");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnName("client_secret");

                    b.Property<string>("ClientUri")
                        .HasColumnName("client_uri");

                    // CreationTime is a non-nullable DateTime, so every client row carries a
                    // timestamp. CreatorId next to it is a nullable string with no foreign key.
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

                    // The client's key is the single string column client_id. Every child table's
                    // foreign key matches against this column.
                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            // Holds the addresses a client may return to after logout, one row for each (client,
            // URI) pair. These rows are removed along with the client.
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

            // Holds the redirect URIs registered for a client. Because the exact URI string is
            // part of the key, a URI that differs only in letter case or a trailing slash is
            // stored as a separate row.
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

            // Holds the scopes a client may request, one row for each (client, scope) pair. The
            // scope value is plain text and is not a foreign key to api_scopes.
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

            // Holds the allowed values of a customizable property. The key (CustomizePropertyId,
            // Value) lists each value at most once per property, and the rows go when the property
            // is deleted.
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

            // Name has a unique index but is not marked required. PostgreSQL accepts rows with a
            // NULL name, and because unique indexes treat NULLs as distinct from each other, more
            // than one such row can exist.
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

            // External login providers are keyed by provider name. Their configuration is kept as
            // a single text column, settings_text, which the model does not break into parts.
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

            // external_user_id here is matched against external_users.id, the primary key Id of
            // ExternalUserModel. The relationship block names no other principal key, so this
            // column does not hold ExternalUserModel.ExternalUserId. Under the key
            // (ExternalUserId, Name), an external user holds one value per attribute name.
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

            // ExternalProvider, ExternalUserId and ExternalUserName are required, while email and
            // mobile may be NULL. ExternalUserId has an index but is not unique, so the same
            // outside identifier can appear in several rows, for example under different
            // providers.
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

            // Grants are keyed by a string Key. CreationTime is required, and Expiration may be
            // NULL.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("key");

                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    // With a maximum length of 8000, Npgsql maps Data to character varying(8000).
                    // PostgreSQL rejects an insert or update whose text is longer than 8000
                    // characters; it does not truncate it.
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

            // Groups are keyed by Id. ParentGroupId has an index but no foreign key in this model,
            // so the database does not check its values against groups.id.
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

                    // Path is unique, so no two groups can share a path. Name above carries only a
                    // plain index and may repeat.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_G_path");

                    b.ToTable("groups");
                });

            // Holds the claim types of an identity resource, one row for each (resource, type)
            // pair. These rows are removed when the resource is deleted.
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

            // Identity resources carry the same flags as API scopes, plus Enabled. Name is the key
            // that identity_resource_claims refers to.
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

            // The table and column identifiers are used exactly as written. Npgsql quotes
            // identifiers in the SQL it generates. SQL written by hand must quote them too,
            // because a name that starts with $ is not a valid unquoted PostgreSQL identifier.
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

            // ErrorCount and LastTryTimeUTC are non-nullable. Username has a plain, non-unique
            // index, so several rows can share one user name, for example with different
            // ProviderId values.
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

            // Permissions are keyed by name.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    // The column is named order, which is a reserved word in SQL. Generated SQL
                    // works because Npgsql quotes identifiers, but hand-written queries must write
                    // it as "order".
                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Links an inner role id to an external role name, with no foreign key on either
            // column in this model. Neither value is checked against another table.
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

                    // The key starts with InnerRoleId, while this unique index lists ExternalRole
                    // first. Together with the single-column index above, it serves lookups that
                    // start from an external role name.
                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            // Role names are unique. IsBuiltin and AllowEditPermissions are non-null flags, and
            // CreateTime is a required timestamp.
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

            // Links roles to permission names. Only RoleId has a foreign key (to roles), so
            // deleting a role removes its rows, while deleting a permission leaves these rows in
            // place.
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

            // Security providers are keyed by provider name, with a non-null Enabled flag, a
            // non-null int Ordinal and free-form settings text.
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

            // This is the entity this migration changes. CompanyName is the key, so there is one
            // configuration row per company name. Css and Html are declared as byte[], like
            // BgImage, Logo and SysIcon. LockedTime and PasswordPolicy are non-nullable ints.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SystemConfigModel", b =>
                {
                    b.Property<string>("CompanyName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("company_name");

                    b.Property<byte[]>("BgImage")
                        .HasColumnName("bg_image");

                    // The css property is nullable because byte[] is a reference type and
                    // IsRequired is not set. This matches nullable: true in Up.
                    b.Property<byte[]>("Css")
                        .HasColumnName("css");

                    // The html property has the same column name and nullability as the html
                    // column Up adds, so the target model and the schema after Up describe the
                    // same table.
                    b.Property<byte[]>("Html")
                        .HasColumnName("html");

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

            // Tenant names are required and unique. Tenants are the principal of
            // tenant_prop_values and user_tenants, and deletes cascade to both.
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

            // Tenant property definitions have a required, unique Name. ValueType is a non-null
            // int whose meaning is not recorded in this model.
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

            // Stores one value for each (tenant, tenant property) pair. Value is a nullable string
            // outside the key.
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

                    // This index has no explicit name, so EF Core derives one by convention. It
                    // serves lookups by property and the cascade from tenant_props.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // Extra claims per user are keyed by (UserId, Name), so a user holds one value per
            // claim name. The rows go when the user is deleted.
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

            // Join between users and groups. The key begins with GroupId, the unique index begins
            // with UserId, and each column also has its own index.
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

            // Keyed by ExternalUserId alone, so an external id maps to at most one inner user.
            // InnerUserId has only a plain index and may appear in many rows, giving one inner
            // user several external ids.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("external_user_id");

                    b.Property<string>("InnerUserId")
                        .HasColumnName("inner_user_id");

                    b.HasKey("ExternalUserId");

                    // This index covers the same single column as the primary key, so a lookup by
                    // ExternalUserId can use either one.
                    b.HasIndex("ExternalUserId")
                        .HasName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasName("IX_UM_iuid");

                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasName("IX_UM_iuid_euid");

                    b.ToTable("user_mappings");
                });

            // Users are keyed by Id. Email, Username and ProviderId are all nullable strings, and
            // PasswordHash may also be NULL.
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

                    // Email and Username are unique only per ProviderId. ('alice', p1) and
                    // ('alice', p2) can coexist, but a second ('alice', p1) is rejected.
                    // PostgreSQL treats NULLs as distinct in unique indexes, so rows with a NULL
                    // email or a NULL ProviderId never clash here.
                    b.HasIndex("Email", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_email_pid");

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // Holds the values of customizable properties per user. PropertyId is matched against
            // customize_properties.id, and deleting either the user or the property removes the
            // value.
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

                    // This index has no explicit name, so EF Core names it by convention. It backs
                    // lookups by property, including the cascade from customize_properties.
                    b.HasIndex("PropertyId");

                    b.HasIndex("UserId")
                        .HasName("IX_UP_uid");

                    b.HasIndex("UserId", "PropertyId")
                        .IsUnique()
                        .HasName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            // Join between users and roles, one row for each (user, role) pair. Separate indexes
            // on each column serve lookups from either side.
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

            // UserId is the whole key, so a user has at most one user_tenants row. TenantId is
            // required and has an index, so every user of a tenant can be found.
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

            // The foreign key blocks start here; each one reopens an entity by name. In this one,
            // api_resource_claims.api_resource_name must match an existing api_resources.name, and
            // deleting that resource deletes its claim rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // The constraint name is fixed, so any later migration that drops or changes
                    // this foreign key has to use it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Both sides of this join cascade. Deleting either an API resource or an API scope
            // deletes the link rows that mention it, so no link row can outlive either end.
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

            // A scope's claim rows go when the scope is deleted. A claim row cannot be inserted
            // unless its scope name already exists in api_scopes.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ASC_as_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Secrets follow their API resource: deleting the resource deletes every secret row
            // for it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // The seven client relationships here all follow one pattern. client_id in the child
            // table refers to clients.client_id with cascade delete, so deleting one client also
            // removes its claims, CORS origins, grant types, provider restrictions, redirect URIs,
            // post-logout URIs and scopes.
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

            // Allowed values go when their customizable property is deleted. A value cannot be
            // stored for a property id that does not exist.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // The principal key is external_users.id. Deleting an external user therefore deletes
            // the attribute rows whose external_user_id equals that user's Id.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .HasConstraintName("FK_EUA_eu_ea")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Identity resource claims depend on their resource, and deleting the resource
            // cascades to them.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .HasConstraintName("FK_IRC_ir_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Only the role side has a constraint. Deleting a role removes its permission rows,
            // and nothing checks PermissionName against permissions.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_RP_role_perm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // A property value needs both an existing tenant and an existing tenant property.
            // Deleting either one removes the value.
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

            // A user's extra claims are deleted together with the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Membership rows disappear when either the group or the user is deleted. Deleting a
            // group does not delete the users in it.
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

            // Deleting a customizable property removes every user's value for it. Deleting a user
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

            // Role assignments are removed when either the role or the user is deleted. The users
            // and roles themselves stay.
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

            // A tenant can have many user_tenants rows, but a user has at most one, because
            // WithOne is paired with UserId as the key of user_tenants. The HasForeignKey overload
            // that names UserTenantModel says which side holds the foreign key, which a one-to-one
            // relationship needs because either side could hold it. Deleting the user or the
            // tenant removes the row.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserTenant")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", "UserId")
                        .HasConstraintName("FK_UT_user_utnt")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
