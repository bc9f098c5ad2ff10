/*
 * Adds a non-null last_modified timestamp column to the PostgreSQL user_avatar table, and drops it
 * again when the migration is rolled back. EF Core finds the class through its two attributes and
 * runs Up or Down from its migrator. It reads BuildTargetModel as the full model as it stands once
 * Up has been applied. That model first lists every entity's columns, keys and indexes, then makes
 * a second pass that wires up the relationships, every one of which cascades on delete. Up and the
 * UserAvatarModel entry in the target model must agree on the column's name, table and type.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    /// <summary>
    /// The DbContext attribute binds this migration to PostgresISDbContext, so only that context's
    /// migrator lists and applies it. The Migration attribute supplies the id that EF Core sorts
    /// migrations by and writes into its history table once Up succeeds. Changing the id after the
    /// migration has been applied would make that database treat it as a new, pending migration.
    /// </summary>
    [DbContext(typeof(PostgresISDbContext))]
    [Migration("20200217024700_AddLastModifiedForAvatarModel")]
    public class AddLastModifiedForAvatarModel : Migration
    {
        /// <summary>
        /// Existing avatar rows cannot hold null in a NOT NULL column, so the column is added
        /// together with a default that the database writes into each of them. With the value
        /// below, every avatar stored before this migration reads back as DateTime.MinValue,
        /// midnight of year 1 with Unspecified kind, until the application saves the row with a
        /// real value.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The defaultValue also becomes the column's database default. The target model
            // configures no default for LastModified, so EF Core sends the entity's own value on
            // every insert. An avatar saved without setting the property therefore also ends up as
            // DateTime.MinValue, because that is what default(DateTime) holds.
            migrationBuilder.AddColumn<DateTime>(
                name: "last_modified",
                table: "user_avatar",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));
        }

        /// <summary>
        /// Reverses Up by dropping the column, which discards every stored last_modified value.
        /// Running Up again afterwards fills the existing rows with the default from Up, not with
        /// the values that were dropped.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "last_modified",
                table: "user_avatar");
        }

        /// <summary>
        /// Describes the complete model as it stands after Up has run. EF Core's migrator hands
        /// this model to the SQL generator together with Up's operations, and uses the previous
        /// migration's model when Down runs. Editing this method changes how SQL is generated for
        /// this step, but it does not alter any database by itself.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Warnings 612 and 618 are the compiler's obsolete-member warnings; they are switched
            // off for the whole model body and restored after it. The MaxIdentifierLength of 63
            // matches PostgreSQL's identifier limit, so EF Core shortens any name it generates
            // past that length; the explicit key, index and constraint names below are all
            // shorter. SerialColumn sets the default value generation strategy for integer keys,
            // and ProductVersion records the EF Core build that produced the model.
            modelBuilder
                .HasAnnotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.SerialColumn)
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Entities are named by full type name as strings, so the model does not depend on the
            // CLR classes keeping their present shape. The composite key (ApiResourceName, Type)
            // lets a resource list each claim type only once. For example, two rows ("orders",
            // "email") collide, while ("orders", "email") and ("billing", "email") can both exist.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    // The single-column index serves lookups of every claim belonging to one
                    // resource. The unique index that follows spans the same two columns as the
                    // primary key, under its own explicit name.
                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .HasName("IX_ARC_arname_type")
                        .IsUnique();

                    b.ToTable("api_resource_claims");
                });

            // Resources are keyed by Name alone. Throughout this model, single-column keys that
            // are not also foreign keys carry ValueGeneratedOnAdd. Composite keys, and keys that
            // double as foreign keys such as UserId in user_avatar and user_tenants, do not.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .ValueGeneratedOnAdd();

                    // String properties without IsRequired map to nullable columns, so Description
                    // and DisplayName may be null. The bool and int properties are value types and
                    // map to non-nullable columns, so every row holds a value for them.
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

            // Link rows between API resources and API scopes. The key (ApiResourceName,
            // ApiScopeName) stops one scope being linked to the same resource twice, and the
            // separate single-column indexes serve lookups from either side. The relationship pass
            // later gives this entity two cascading foreign keys, so deleting either the resource
            // or the scope removes the link row.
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
                        .HasName("IX_ARS_arname_asname")
                        .IsUnique();

                    b.ToTable("api_resource_scopes");
                });

            // Same shape as the resource claims: one row per (scope, claim type) pair. Through
            // FK_ASC_as_uc in the relationship pass, a row is deleted together with its scope.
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
                        .HasName("IX_ASC_asname_type")
                        .IsUnique();

                    b.ToTable("api_scope_claims");
                });

            // Scopes are keyed by Name, like resources. Unlike ApiResourceModel, they carry
            // Emphasize and ShowInDiscoveryDocument flags but no Enabled column.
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

            // The key is (ApiResourceName, Type), so a resource holds at most one secret per Type
            // value. Adding a second secret of the same type to the same resource violates
            // PK_AS_arname_type. Expiration is a nullable DateTime, so a secret may have none,
            // while Created is always present.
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
                        .HasName("IX_AS_arname_type")
                        .IsUnique();

                    b.ToTable("api_secrets");
                });

            // Name is required and unique. PropName is required but its index is not unique, so
            // several claim names may map to one PropName. For example, rows named "mail" and
            // "email" can both point at the same property, but two rows named "email" cannot
            // exist.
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

                    // In this block and several others, IsUnique comes before HasName. The order
                    // of these fluent calls does not change the index they describe.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            // Keyed by (ClientId, Type), so a client carries one Value per claim type. Value sits
            // outside the key and may be null.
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
                        .HasName("IX_CC_cid_type")
                        .IsUnique();

                    b.ToTable("client_claims");
                });

            // The client child tables from here on share one pattern. Each has a composite key of
            // ClientId plus one value column, an index on ClientId, a unique index on the pair,
            // and a cascading foreign key to clients declared in the relationship pass. Under this
            // pattern a client can list the same origin only once.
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
                        .HasName("IX_CCO_cid_origin")
                        .IsUnique();

                    b.ToTable("client_cors_origins");
                });

            // Allowed grant types per client. A repeated (ClientId, GrantType) pair is rejected by
            // the primary key.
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
                        .HasName("IX_CGT_cid_gt")
                        .IsUnique();

                    b.ToTable("client_grant_types");
                });

            // Identity provider restrictions per client. The key (ClientId, Provider) allows each
            // provider once per client.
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
                        .HasName("IX_CIR_cid_provd")
                        .IsUnique();

                    b.ToTable("client_idp_restrictions");
                });

            // Only ClientName and ClientSecret are marked IsRequired among this entity's strings,
            // so every other string column accepts null. Lifetimes and settings such as
            // AccessTokenType, RefreshTokenUsage and RefreshTokenExpirationType are stored as
            // plain non-nullable int columns; the model records only the integers, not what each
            // value means.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .ValueGeneratedOnAdd();

                    // Column names do not always follow the property names.
                    // AbsoluteRefreshTokenLifetime maps to abs_refresh_token_lifetime,
                    // AlwaysIncludeUserClaimsInIdToken to always_include_user_claims, and
                    // UpdateAccessTokenClaimsOnRefresh to update_token_claims_on_refresh. SQL
                    // written against the database must use the column names given here.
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

            // Stored in client_logout_redirect_uris. The key (ClientId, PostLogoutRedirectUri)
            // lets the same URI appear once per client, while different clients may each list it.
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
                        .HasName("IX_CPLRU_cid_plruri")
                        .IsUnique();

                    b.ToTable("client_logout_redirect_uris");
                });

            // Redirect URIs follow the same pattern as the post-logout ones, with one row per
            // (ClientId, RedirectUri) pair.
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
                        .HasName("IX_CRU_cid_ruri")
                        .IsUnique();

                    b.ToTable("client_redirect_uris");
                });

            // Allowed scopes per client are plain strings in the Scope column. No foreign key ties
            // them to api_scopes or identity_resources.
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
                        .HasName("IX_CS_cid_scope")
                        .IsUnique();

                    b.ToTable("client_scopes");
                });

            // Holds the permitted values of a customizable property, one row per (property, value)
            // pair, in the table custom_property_values. Repeating a value for the same property
            // violates PK_CPAV_cpid_value. Rows are removed with their property through
            // FK_CPAV_cp_av.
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
                        .HasName("IX_CPAV_cpid_value")
                        .IsUnique();

                    b.ToTable("custom_property_values");
                });

            // Name is nullable yet uniquely indexed by IX_CP_name. A PostgreSQL unique index
            // treats nulls as distinct, so several properties with a null Name do not conflict,
            // while two with the same non-null name do. The rows live in customize_properties, not
            // in the custom_property_values table used just above.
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

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CP_name");

                    b.ToTable("customize_properties");
                });

            // Mail server settings keyed by a string Id. ServerPort is a non-nullable int and
            // EnableSSL a non-nullable bool, so a row always holds both. The remaining string
            // columns are nullable.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.EmailSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("EnableSSL")
                        .HasColumnName("enable_ssl");

                    b.Property<string>("Password")
                        .HasColumnName("password");

                    b.Property<string>("SenderEmail")
                        .HasColumnName("sender_email");

                    b.Property<string>("SenderName")
                        .HasColumnName("sender_name");

                    b.Property<string>("ServerAddress")
                        .HasColumnName("server_address");

                    b.Property<int>("ServerPort")
                        .HasColumnName("server_port");

                    b.Property<string>("UserName")
                        .HasColumnName("user_name");

                    b.HasKey("Id");

                    b.ToTable("email_settings");
                });

            // Keyed by ProviderName. SettingsText is one nullable text column, so whatever
            // structure the settings have is stored as a single string that the database does not
            // interpret.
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

            // The key (ExternalUserId, Name) keeps one value per attribute name for each external
            // user. FK_EUA_eu_ea points this ExternalUserId at the principal's key, the id column
            // of external_users, not at that table's own external_user_id column.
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
                        .HasName("IX_EUA_euid_name")
                        .IsUnique();

                    b.ToTable("external_user_attributes");
                });

            // ExternalProvider, ExternalUserId and ExternalUserName are required. Email and mobile
            // may be null. ExternalUserId and ExternalUserName are indexed but not unique, so the
            // model allows the same ExternalUserId on several rows.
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

            // Grants are keyed by a string Key and have no relationship configured. ClientId and
            // SubjectId are therefore plain nullable columns that no constraint ties to clients or
            // users.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ClientId")
                        .HasColumnName("client_id");

                    b.Property<DateTime>("CreationTime")
                        .HasColumnName("creation_time");

                    // HasMaxLength caps Data at 8000 characters in the model, which gives the
                    // column a bounded length rather than unbounded text.
                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasMaxLength(8000);

                    // A nullable Expiration lets a grant exist with no expiry, while CreationTime
                    // is always set.
                    b.Property<DateTime?>("Expiration")
                        .HasColumnName("expiration");

                    b.Property<string>("SubjectId")
                        .HasColumnName("subject_id");

                    b.Property<string>("Type")
                        .HasColumnName("type");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            // ParentGroupId is indexed but has no foreign key in this model, so nothing in the
            // database checks that it names an existing group. Deleting a group does not cascade
            // to groups that name it as their parent.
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

                    // Name is indexed without uniqueness, while Path is unique. Two groups may
                    // share a name as long as their Path values differ; a second group with an
                    // existing Path is rejected by IX_G_path.
                    b.HasIndex("Name")
                        .HasName("IX_G_name");

                    b.HasIndex("ParentGroupId")
                        .HasName("IX_G_pgid");

                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_G_path");

                    b.ToTable("groups");
                });

            // Identity resource claims follow the same (owner, Type) key pattern as the API
            // resource and scope claims, and cascade from identity_resources.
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
                        .HasName("IX_IRC_irname_type")
                        .IsUnique();

                    b.ToTable("identity_resource_claims");
                });

            // Identity resources are keyed by Name and carry Emphasize, Enabled, Required and
            // ShowInDiscoveryDocument flags, all non-nullable.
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

            // The table and column identifiers for this entity are used exactly as written. The
            // provider quotes identifiers in the SQL it generates, so the $ characters are kept.
            // CreationDateStr is a string property, so the database stores it as text and does no
            // date handling on it.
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

            // ErrorCount and LastTryTimeUTC are non-nullable and hold a value on every row.
            // Username is indexed but not unique, so several log rows may share a username, for
            // example with different ProviderId values.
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

            // Order maps to a column named order, which is an SQL keyword; it works because the
            // provider quotes the identifier. No relationship links role_permissions to this
            // table, so deleting a permission leaves role_permissions rows naming it in place.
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

            // Stored in reset_password_histories. Code and Email are required. ConfirmTime is
            // nullable while CreationTime and ExpireTime are not, so a row can exist with no
            // confirmation time. UserId has no foreign key, so these rows stay when a user is
            // deleted.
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

            // The key is (InnerRoleId, ExternalRole), while the unique index lists ExternalRole
            // first, beside a single-column index on ExternalRole. Lookups by external role alone
            // can therefore use an index prefix. No foreign key ties InnerRoleId to roles.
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
                        .HasName("IX_RM_er_ir")
                        .IsUnique();

                    b.ToTable("role_mappings");
                });

            // Name is nullable and uniquely indexed by IX_R_name, so two roles cannot share a
            // non-null name. IsBuiltin and AllowEditPermissions are non-nullable flags, and
            // CreateTime is always set.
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

            // Each (RoleId, PermissionName) pair appears once. Only RoleId has a foreign key,
            // declared in the relationship pass, so rows cascade from roles but not from
            // permissions.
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
                        .HasName("IX_RP_rid_pname")
                        .IsUnique();

                    b.ToTable("role_permissions");
                });

            // Keyed by ProviderName. Ordinal is a non-nullable int with no index or uniqueness in
            // this model, so two providers may hold the same Ordinal.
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

            // Keyed by CompanyName, so each company name identifies one settings row. The image,
            // CSS and HTML fields are byte[] properties, stored by PostgreSQL as bytea. LockedTime
            // and PasswordPolicy are non-nullable ints.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SystemConfigModel", b =>
                {
                    b.Property<string>("CompanyName")
                        .HasColumnName("company_name")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("AllowUserResetPassword")
                        .HasColumnName("allow_user_reset_password");

                    b.Property<byte[]>("BgImage")
                        .HasColumnName("bg_image");

                    b.Property<byte[]>("Css")
                        .HasColumnName("css");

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

            // Name is required and uniquely indexed by IX_T_name, so each tenant has a distinct,
            // non-null name. Description and FromEmail may be null.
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

            // Tenant properties require a unique Name. ValueType is stored as a non-nullable int,
            // and the Multivalued and Required flags are non-nullable bools.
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

            // TenantId and TenantPropId are both required, and each becomes a cascading foreign
            // key in the relationship pass. A value row is therefore deleted when either its
            // tenant or its property is deleted.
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

                    // This index on the pair is not unique, so one tenant may hold several rows
                    // for the same property. For example, rows ("t1", "p1", "a") and ("t1", "p1",
                    // "b") are both accepted.
                    b.HasIndex("TenantId", "TenantPropId")
                        .HasName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            // The entity this migration changes. UserId is both the primary key and the foreign
            // key to users, so a user has at most one avatar row. The one-to-one relationship is
            // declared near the end of the method.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id");

                    b.Property<byte[]>("Image")
                        .HasColumnName("image");

                    // This non-nullable DateTime on user_avatar, named last_modified, is what the
                    // AddColumn call in Up creates. Its name, table and type must stay in step
                    // with that call.
                    b.Property<DateTime>("LastModified")
                        .HasColumnName("last_modified");

                    b.HasKey("UserId");

                    b.ToTable("user_avatar");
                });

            // The key (UserId, Name) gives each user one Value per claim name. The rows are
            // reached from a user through the ExtraClaims navigation configured in the
            // relationship pass.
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
                        .HasName("IX_UC_uid_name")
                        .IsUnique();

                    b.ToTable("user_claims");
                });

            // The key (GroupId, UserId) and the unique index (UserId, GroupId) cover the same pair
            // in opposite column orders. Each column also has its own index, so lookups from
            // either side can use one.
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
                        .HasName("IX_UG_uid_gid")
                        .IsUnique();

                    b.ToTable("user_groups");
                });

            // ExternalUserId alone is the key, so each external id maps to exactly one inner user,
            // while one inner user may have several external ids. No foreign keys are configured
            // here, so mapping rows remain when a user is deleted.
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
                        .HasName("IX_UM_iuid_euid")
                        .IsUnique();

                    b.ToTable("user_mappings");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .ValueGeneratedOnAdd();

                    // Avatar is a nullable string column on users, separate from the one-to-one
                    // user_avatar row that holds the image bytes and its last_modified value.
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

                    // PasswordHash and ProviderId are nullable strings; nothing in the model
                    // requires either to be set.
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

                    // Email and Username are each unique only together with ProviderId. The same
                    // username can exist once per provider: "ann" under providers A and B is
                    // accepted, but a second "ann" under A is rejected. A PostgreSQL unique index
                    // treats nulls as distinct, so rows whose Email or ProviderId is null never
                    // conflict under these indexes.
                    b.HasIndex("Email", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_email_pid");

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // PropertyId and UserId are required. Their pair index is not unique, so a user may
            // hold several values for one customizable property. Each row cascades from both the
            // user and the property.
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

            // The key (UserId, RoleId) lets a user hold a role once. Separate indexes on RoleId
            // and UserId serve lookups from either side, and both foreign keys cascade.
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
                        .HasName("IX_UR_uid_rid")
                        .IsUnique();

                    b.ToTable("user_roles");
                });

            // UserId is the key, so a user belongs to at most one tenant. TenantId is required, so
            // every row names a tenant. Many users may share a tenant, and IX_UT_tid indexes that
            // side.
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

            // From here the entities are revisited only to declare relationships. Every
            // relationship below uses DeleteBehavior.Cascade, so deleting a principal row deletes
            // the dependent rows named here. HasConstraintName fixes each foreign key's name in
            // the database.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // WithMany names the collection navigation on ApiResourceModel, here
                    // UserClaims. The foreign key ApiResourceName refers to the principal's key,
                    // api_resources.name.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // Deleting an API resource removes its scope links through FK_ARS_ar_ars, and
                    // the link is reached from the resource through ApiResourceScopes.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARS_ar_ars")
                        .OnDelete(DeleteBehavior.Cascade);

                    // The second foreign key on the same link table: deleting an API scope removes
                    // its links through FK_ARS_as_ar, while the resources on the other side
                    // remain.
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
                    // A resource's secrets are reached through the ApiSecrets navigation and are
                    // deleted together with the resource.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    // Deleting a client removes its rows from client_claims, client_cors_origins,
                    // client_grant_types, client_idp_restrictions, client_logout_redirect_uris,
                    // client_redirect_uris and client_scopes. This block and the six after it each
                    // cascade from clients.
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
                    // The navigation on ClientModel is IdentityProviderRestrictions, and the rows
                    // cascade from the client.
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
                    // A customizable property is the principal for two dependents: its available
                    // values here, and the user properties declared further down. Deleting the
                    // property removes both.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // ExternalAttrs is the collection on ExternalUserModel. Its rows are deleted
                    // with the external user whose id they hold.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .HasConstraintName("FK_EUA_eu_ea")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    // Identity resource claims are deleted with their identity resource and appear
                    // on it as UserClaims.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .HasConstraintName("FK_IRC_ir_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    // Deleting a role removes its role_permissions rows here and its user_roles
                    // rows through FK_UR_role_urole further down. The users themselves stay.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_RP_role_perm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    // Deleting a tenant removes its property values here, and its user_tenants
                    // rows through FK_UT_tnt_utnt.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPV_tnt_tpv")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a tenant property removes every tenant's values for it.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPV_tp_tpv")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // A user is the principal for user_avatar, user_claims, user_groups, user_properties,
            // user_roles and user_tenants, each declared below with cascade. Deleting one user row
            // removes that user's rows in all six tables.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // WithOne makes this relationship one-to-one. Because either side could hold
                    // the key, HasForeignKey names UserAvatarModel explicitly as the dependent.
                    // Deleting a user also deletes its avatar row, including the last_modified
                    // value this migration adds.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    // The user's claims are reached as ExtraClaims and go with the user.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // Deleting a group removes its membership rows. The member users remain, and
                    // so do any child groups, because ParentGroupId has no foreign key.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .HasConstraintName("FK_UG_grp_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a user removes that user's memberships, leaving the groups in
                    // place.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UG_user_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    // Here the customizable property is reached through the Property navigation,
                    // and its values cascade from it.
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
                    // The Role navigation on user_roles rows. Each row depends on both the role
                    // and the user, so deleting either one deletes it.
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
                    // A tenant has many user_tenants rows through UserTenants. Deleting the tenant
                    // deletes those link rows, not the users.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .OnDelete(DeleteBehavior.Cascade);

                    // A second one-to-one with the dependent named explicitly. Each user has at
                    // most one UserTenant row, which is removed when the user is deleted.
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
