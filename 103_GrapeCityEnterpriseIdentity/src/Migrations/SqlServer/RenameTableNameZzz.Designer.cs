using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    [DbContext(typeof(SqlServerISDbContext))]
    [Migration("20211112034247_RenameTableNameZzz")]
    partial class RenameTableNameZzz
    {
        /// <summary>
        /// This snapshot must describe the schema exactly as it stands after Up. Entity Framework
        /// diffs the next migration against it, so any drift here turns into spurious operations
        /// later.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // MaxIdentifierLength 128 is the SQL Server limit for object names. The IdentityColumn
            // default has no effect in this model because every key below is a string.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.20")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // Every key or indexed string uses nvarchar(450), which is 900 bytes at two bytes per
            // character. Columns left as nvarchar(max) cannot be index keys.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("nvarchar(450)");

                    // The composite key already rejects a duplicate (resource, type) pair. The
                    // unique index below repeats the same rule under its own name.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_ARC_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARC_arname");

                    // Because this index is unique, inserting the same claim type twice for one
                    // resource fails at the database rather than being merged.
                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_ARC_arname_type");

                    b.ToTable("api_resource_claims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("bit");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("bit");

                    b.HasKey("Name");

                    b.ToTable("api_resources");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("ApiResourceName", "ApiScopeName")
                        .HasName("PK_ARS_arname_asname");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_ARS_arname");

                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ARS_asname");

                    // The resource-to-scope link is many-to-many. This unique pair stops the same
                    // link from being stored twice.
                    b.HasIndex("ApiResourceName", "ApiScopeName")
                        .IsUnique()
                        .HasName("IX_ARS_arname_asname");

                    b.ToTable("api_resource_scopes");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.Property<string>("ApiScopeName")
                        .HasColumnName("api_scope_name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("ApiScopeName", "Type")
                        .HasName("PK_ASC_asname_type");

                    b.HasIndex("ApiScopeName")
                        .HasName("IX_ASC_asname");

                    b.HasIndex("ApiScopeName", "Type")
                        .IsUnique()
                        .HasName("IX_ASC_asname_type");

                    b.ToTable("api_scope_claims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize")
                        .HasColumnType("bit");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("bit");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document")
                        .HasColumnType("bit");

                    b.HasKey("Name");

                    b.ToTable("api_scopes");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.Property<string>("ApiResourceName")
                        .HasColumnName("api_resource_name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("nvarchar(450)");

                    // Created is non-nullable. Expiration is nullable, so a secret row may carry
                    // no expiry value at all.
                    b.Property<System.DateTime>("Created")
                        .HasColumnName("created")
                        .HasColumnType("datetime2");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<System.DateTime?>("Expiration")
                        .HasColumnName("expiration")
                        .HasColumnType("datetime2");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("nvarchar(max)");

                    // Secrets are keyed by resource and type, so each resource can hold at most
                    // one secret of a given type.
                    b.HasKey("ApiResourceName", "Type")
                        .HasName("PK_AS_arname_type");

                    b.HasIndex("ApiResourceName")
                        .HasName("IX_AS_arname");

                    b.HasIndex("ApiResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_AS_arname_type");

                    b.ToTable("api_secrets");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClaimMappingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("IsBuiltIn")
                        .HasColumnName("is_built_in")
                        .HasColumnType("bit");

                    // Name and PropName are both required. Only Name is unique, so several
                    // mappings can point at the same PropName.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("PropName")
                        .IsRequired()
                        .HasColumnName("prop_name")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    // A non-filtered unique index works here because Name is IsRequired, so no
                    // null rows can occur.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CM_name");

                    b.HasIndex("PropName")
                        .HasName("IX_CM_pname");

                    b.ToTable("claim_mappings");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ClientId", "Type")
                        .HasName("PK_CC_cid_type");

                    b.HasIndex("ClientId")
                        .HasName("IX_CC_cid");

                    b.HasIndex("ClientId", "Type")
                        .IsUnique()
                        .HasName("IX_CC_cid_type");

                    b.ToTable("client_claims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Origin")
                        .HasColumnName("origin")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("ClientId", "Origin")
                        .HasName("PK_CCO_cid_origin");

                    b.HasIndex("ClientId")
                        .HasName("IX_CCO_cid");

                    b.HasIndex("ClientId", "Origin")
                        .IsUnique()
                        .HasName("IX_CCO_cid_origin");

                    b.ToTable("client_cors_origins");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("GrantType")
                        .HasColumnName("grant_type")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("ClientId", "GrantType")
                        .HasName("PK_CGR_cid_gt");

                    b.HasIndex("ClientId")
                        .HasName("IX_CGT_cid");

                    b.HasIndex("ClientId", "GrantType")
                        .IsUnique()
                        .HasName("IX_CGT_cid_gt");

                    b.ToTable("client_grant_types");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("ClientId", "Provider")
                        .HasName("PK_CIR_cid_provd");

                    b.HasIndex("ClientId")
                        .HasName("IX_CIR_cid");

                    b.HasIndex("ClientId", "Provider")
                        .IsUnique()
                        .HasName("IX_CIR_cid_provd");

                    b.ToTable("client_idp_restrictions");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    // ClientId is the natural key that every client_* child table references.
                    // Changing its width or type means changing all of those foreign key columns
                    // too.
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    // Lifetimes are stored as plain int with no unit recorded in the schema. The
                    // code that reads them must agree on the unit.
                    b.Property<int>("AbsoluteRefreshTokenLifetime")
                        .HasColumnName("abs_refresh_token_lifetime")
                        .HasColumnType("int");

                    b.Property<int>("AccessTokenLifetime")
                        .HasColumnName("access_token_lifetime")
                        .HasColumnType("int");

                    // Enum-like values such as AccessTokenType and the refresh token settings are
                    // stored as their int values. Renumbering an enum member silently changes the
                    // meaning of existing rows.
                    b.Property<int>("AccessTokenType")
                        .HasColumnName("access_token_type")
                        .HasColumnType("int");

                    b.Property<bool>("AllowAccessTokenViaBrowser")
                        .HasColumnName("allow_access_token_via_browser")
                        .HasColumnType("bit");

                    b.Property<bool>("AllowOfflineAccess")
                        .HasColumnName("allow_offline_access")
                        .HasColumnType("bit");

                    b.Property<bool>("AllowPlainTextPkce")
                        .HasColumnName("allow_plain_text_pkce")
                        .HasColumnType("bit");

                    b.Property<bool>("AllowRememberConsent")
                        .HasColumnName("allow_remember_consent")
                        .HasColumnType("bit");

                    b.Property<bool>("AlwaysIncludeUserClaimsInIdToken")
                        .HasColumnName("always_include_user_claims")
                        .HasColumnType("bit");

                    b.Property<bool>("AlwaysSendClientClaims")
                        .HasColumnName("always_send_client_claims")
                        .HasColumnType("bit");

                    b.Property<int>("AuthCodeLifetime")
                        .HasColumnName("auth_code_lifetime")
                        .HasColumnType("int");

                    // ClientName and ClientSecret are NOT NULL. An insert without them fails at
                    // the database.
                    b.Property<string>("ClientName")
                        .IsRequired()
                        .HasColumnName("client_name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ClientSecret")
                        .IsRequired()
                        .HasColumnName("client_secret")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ClientUri")
                        .HasColumnName("client_uri")
                        .HasColumnType("nvarchar(max)");

                    b.Property<System.DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("EnableLocalLogin")
                        .HasColumnName("enable_local_login")
                        .HasColumnType("bit");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("bit");

                    b.Property<int>("IdentityTokenLifetime")
                        .HasColumnName("identity_token_lifetime")
                        .HasColumnType("int");

                    b.Property<bool>("IncludeJwtId")
                        .HasColumnName("include_jwt_id")
                        .HasColumnType("bit");

                    b.Property<string>("LogoUri")
                        .HasColumnName("logo_uri")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("LogoutSessionRequired")
                        .HasColumnName("logout_session_required")
                        .HasColumnType("bit");

                    b.Property<string>("LogoutUri")
                        .HasColumnName("logout_uri")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("PrefixClientClaims")
                        .HasColumnName("prefix_client_claims")
                        .HasColumnType("bit");

                    b.Property<string>("ProtocolType")
                        .HasColumnName("protocol_type")
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("RefreshTokenExpirationType")
                        .HasColumnName("refresh_token_expiration_type")
                        .HasColumnType("int");

                    b.Property<int>("RefreshTokenUsage")
                        .HasColumnName("refresh_token_usage")
                        .HasColumnType("int");

                    b.Property<bool>("RequireClientSecret")
                        .HasColumnName("require_client_secret")
                        .HasColumnType("bit");

                    b.Property<bool>("RequireConsent")
                        .HasColumnName("require_consent")
                        .HasColumnType("bit");

                    b.Property<bool>("RequirePkce")
                        .HasColumnName("require_pkce")
                        .HasColumnType("bit");

                    b.Property<int>("SlidingRefreshTokenLifetime")
                        .HasColumnName("sliding_refresh_token_lifetime")
                        .HasColumnType("int");

                    b.Property<bool>("UpdateAccessTokenClaimsOnRefresh")
                        .HasColumnName("update_token_claims_on_refresh")
                        .HasColumnType("bit");

                    b.HasKey("ClientId");

                    b.ToTable("clients");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("PostLogoutRedirectUri")
                        .HasColumnName("post_logout_redirect_uri")
                        .HasColumnType("nvarchar(450)");

                    // The constraint and index names use different abbreviations (CPRU vs CPLRU).
                    // These names must match the live database, so they stay as written.
                    b.HasKey("ClientId", "PostLogoutRedirectUri")
                        .HasName("PK_CPRU_cid_plruri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CPLRU_cid");

                    b.HasIndex("ClientId", "PostLogoutRedirectUri")
                        .IsUnique()
                        .HasName("IX_CPLRU_cid_plruri");

                    b.ToTable("client_logout_redirect_uris");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("RedirectUri")
                        .HasColumnName("redirect_uri")
                        .HasColumnType("nvarchar(450)");

                    // The same pattern applies here: the key is PK_CRU_cid_reuri while the index
                    // is IX_CRU_cid_ruri.
                    b.HasKey("ClientId", "RedirectUri")
                        .HasName("PK_CRU_cid_reuri");

                    b.HasIndex("ClientId")
                        .HasName("IX_CRU_cid");

                    b.HasIndex("ClientId", "RedirectUri")
                        .IsUnique()
                        .HasName("IX_CRU_cid_ruri");

                    b.ToTable("client_redirect_uris");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Scope")
                        .HasColumnName("scope")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("ClientId", "Scope")
                        .HasName("PK_CS_cid_scope");

                    b.HasIndex("ClientId")
                        .HasName("IX_CS_cid");

                    b.HasIndex("ClientId", "Scope")
                        .IsUnique()
                        .HasName("IX_CS_cid_scope");

                    b.ToTable("client_scopes");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.Property<string>("CustomizePropertyId")
                        .HasColumnName("customize_property_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("CustomizePropertyId", "Value")
                        .HasName("PK_CPAV_cpid_value");

                    b.HasIndex("CustomizePropertyId")
                        .HasName("IX_CPAV_cpid");

                    b.HasIndex("CustomizePropertyId", "Value")
                        .IsUnique()
                        .HasName("IX_CPAV_cpid_value");

                    b.ToTable("custom_property_values");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("AllowUserEdit")
                        .HasColumnName("allow_user_edit")
                        .HasColumnType("bit");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("ShowInList")
                        .HasColumnName("show_in_list")
                        .HasColumnType("bit");

                    b.Property<bool>("ShowInProfile")
                        .HasColumnName("show_in_profile")
                        .HasColumnType("bit");

                    b.HasKey("Id");

                    // The filter leaves null names out of uniqueness, so any number of properties
                    // may have no name, but two non-null names may not be equal.
                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_CP_name")
                        .HasFilter("[name] IS NOT NULL");

                    b.ToTable("customize_properties");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<System.DateTime?>("DataSyncingTime")
                        .HasColumnName("data_syncing_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ProviderName");

                    b.ToTable("external_login_providers");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ExternalUserId", "Name")
                        .HasName("PK_EUA_euid_name");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EUA_euid");

                    b.HasIndex("ExternalUserId", "Name")
                        .IsUnique()
                        .HasName("IX_EUA_euid_name");

                    b.ToTable("external_user_attributes");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    // ExternalProvider is required but not indexed. Lookups by ExternalUserId or
                    // name use the indexes below, neither of which is unique.
                    b.Property<string>("ExternalProvider")
                        .IsRequired()
                        .HasColumnName("external_provider")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ExternalUserEmail")
                        .HasColumnName("external_user_email")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ExternalUserId")
                        .IsRequired()
                        .HasColumnName("external_user_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("ExternalUserMobile")
                        .HasColumnName("external_user_mobile")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ExternalUserName")
                        .IsRequired()
                        .HasColumnName("external_user_name")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_EU_euid");

                    b.HasIndex("ExternalUserName")
                        .HasName("IX_EU_euname");

                    b.ToTable("external_users");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<System.DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("datetime2");

                    // Token and custom data are opaque varbinary(max) blobs. The schema imposes no
                    // format on them.
                    b.Property<byte[]>("CustomData")
                        .HasColumnName("custom_data")
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("nvarchar(max)");

                    b.Property<byte[]>("TokenData")
                        .HasColumnName("token_data")
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("external_user_tokens");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("nvarchar(450)");

                    // The column itself is nvarchar(max). HasMaxLength(8000) is model metadata
                    // only and does not shrink the SQL type.
                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasColumnType("nvarchar(max)")
                        .HasMaxLength(8000);

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("ClientId")
                        .HasColumnName("client_id")
                        .HasColumnType("nvarchar(max)");

                    b.Property<System.DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime2");

                    // 1048576 is 1024 × 1024 characters. As above, the SQL type stays
                    // nvarchar(max), so this limit lives in the model, not in the database.
                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasColumnType("nvarchar(max)")
                        .HasMaxLength(1048576);

                    b.Property<System.DateTime?>("Expiration")
                        .HasColumnName("expiration")
                        .HasColumnType("datetime2");

                    b.Property<string>("SubjectId")
                        .HasColumnName("subject_id")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Key");

                    b.ToTable("grants");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<System.DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("ParentGroupId")
                        .HasColumnName("parent_group_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Path")
                        .HasColumnName("path")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_G_name");

                    b.HasIndex("ParentGroupId")
                        .HasName("IX_G_pgid");

                    // Path is unique only among non-null values, so groups without a path do not
                    // collide with each other.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_G_path")
                        .HasFilter("[path] IS NOT NULL");

                    b.ToTable("groups");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.Property<string>("IdentityResourceName")
                        .HasColumnName("identity_resource_name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Type")
                        .HasColumnName("type")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("IdentityResourceName", "Type")
                        .HasName("PK_IRC_irname_type");

                    b.HasIndex("IdentityResourceName")
                        .HasName("IX_IRC_irname");

                    b.HasIndex("IdentityResourceName", "Type")
                        .IsUnique()
                        .HasName("IX_IRC_irname_type");

                    b.ToTable("identity_resource_claims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("DisplayName")
                        .HasColumnName("display_name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Emphasize")
                        .HasColumnName("emphasize")
                        .HasColumnType("bit");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("bit");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("bit");

                    b.Property<bool>("ShowInDiscoveryDocument")
                        .HasColumnName("show_in_discovery_document")
                        .HasColumnType("bit");

                    b.HasKey("Name");

                    b.ToTable("identity_resources");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
                {
                    b.Property<string>("Key")
                        .HasColumnName("key")
                        .HasColumnType("nvarchar(450)");

                    b.Property<byte[]>("Data")
                        .HasColumnName("data")
                        .HasColumnType("varbinary(max)");

                    b.Property<System.DateTime>("ExpirationTime")
                        .HasColumnName("expiration_time")
                        .HasColumnType("datetime2");

                    b.HasKey("Key");

                    b.ToTable("identity_temp_data");
                });

            // These column and table names are the ones produced by this migration's Up. They must
            // stay in step with the rename operations above.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
                {
                    // "ffz" is the primary key column that Up re-keys on.
                    b.Property<string>("Key")
                        .HasColumnName("ffz")
                        .HasColumnType("nvarchar(450)");

                    // "c2a4s5" is the content column renamed in Up.
                    b.Property<string>("Content")
                        .HasColumnName("c2a4s5")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("CreationDateStr")
                        .HasColumnName("vew3x")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Key");

                    b.ToTable("stnfc");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("ErrorCount")
                        .HasColumnName("error_count")
                        .HasColumnType("int");

                    // LastTryTimeUTC is stored as datetime2, which carries no time zone. The UTC
                    // meaning is held only by the name and the code that writes it.
                    b.Property<System.DateTime>("LastTryTimeUTC")
                        .HasColumnName("last_try_time_utc")
                        .HasColumnType("datetime2");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    // Username is indexed but not unique. One user can have several log rows, each
                    // under its own Id.
                    b.HasIndex("Username")
                        .HasName("IX_LL_name");

                    b.ToTable("login_logs");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Category")
                        .HasColumnName("category")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("bit");

                    b.Property<bool>("IsCustomPermission")
                        .HasColumnName("is_custom_permission")
                        .HasColumnType("bit");

                    b.Property<string>("Module")
                        .HasColumnName("module")
                        .HasColumnType("nvarchar(max)");

                    // "order" is a reserved word in SQL. Entity Framework quotes it in the SQL it
                    // generates, but hand-written SQL must bracket it too.
                    b.Property<int>("Order")
                        .HasColumnName("order")
                        .HasColumnType("int");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnName("code")
                        .HasColumnType("nvarchar(max)");

                    b.Property<System.DateTime?>("ConfirmTime")
                        .HasColumnName("confirm_time")
                        .HasColumnType("datetime2");

                    b.Property<System.DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("Email")
                        .IsRequired()
                        .HasColumnName("email")
                        .HasColumnType("nvarchar(max)");

                    b.Property<System.DateTime>("ExpireTime")
                        .HasColumnName("expire_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("reset_password_histories");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleMappingModel", b =>
                {
                    b.Property<string>("InnerRoleId")
                        .HasColumnName("inner_role_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("ExternalRole")
                        .HasColumnName("external_role")
                        .HasColumnType("nvarchar(450)");

                    // The key is ordered (inner, external). The unique index below is ordered
                    // (external, inner), so it serves lookups that start from the external role.
                    b.HasKey("InnerRoleId", "ExternalRole")
                        .HasName("PK_RM_irid_er");

                    b.HasIndex("ExternalRole")
                        .HasName("IX_RM_er");

                    b.HasIndex("ExternalRole", "InnerRoleId")
                        .IsUnique()
                        .HasName("IX_RM_er_ir");

                    b.ToTable("role_mappings");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("AllowEditPermissions")
                        .HasColumnName("allow_edit_permissions")
                        .HasColumnType("bit");

                    b.Property<System.DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("CreatorId")
                        .HasColumnName("creator_id")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("IsBuiltin")
                        .HasColumnName("is_builtin")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    // TenantId is nullable, so a role may exist without a tenant. The foreign key
                    // further down is not IsRequired for the same reason.
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_R_name");

                    b.HasIndex("TenantId")
                        .HasName("IX_R_tntid");

                    // Rows with a null name or a null tenant are left out of this filter.
                    // Tenant-less roles therefore get no database-level uniqueness on name.
                    b.HasIndex("Name", "TenantId")
                        .IsUnique()
                        .HasName("IX_R_rname_tntid")
                        .HasFilter("[name] IS NOT NULL AND [tenant_id] IS NOT NULL");

                    b.ToTable("roles");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    b.Property<string>("RoleId")
                        .HasColumnName("role_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("PermissionName")
                        .HasColumnName("permission_name")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("RoleId", "PermissionName")
                        .HasName("PK_RP_rid_pname");

                    b.HasIndex("RoleId")
                        .HasName("IX_RP_rid");

                    b.HasIndex("RoleId", "PermissionName")
                        .IsUnique()
                        .HasName("IX_RP_rid_pname");

                    b.ToTable("role_permissions");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SecurityProviderModel", b =>
                {
                    b.Property<string>("ProviderName")
                        .HasColumnName("provider_name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("bit");

                    b.Property<int>("Ordinal")
                        .HasColumnName("ordinal")
                        .HasColumnType("int");

                    b.Property<string>("SettingsText")
                        .HasColumnName("settings_text")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("ProviderName");

                    b.ToTable("security_providers");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<System.DateTime>("CreateTime")
                        .HasColumnName("create_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<int>("Order")
                        .HasColumnName("order")
                        .HasColumnType("int");

                    b.Property<string>("ParentTenantId")
                        .HasColumnName("parent_tenant_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Path")
                        .HasColumnName("path")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .HasName("IX_T_name");

                    // Path is unique among non-null values only.
                    b.HasIndex("Path")
                        .IsUnique()
                        .HasName("IX_T_path")
                        .HasFilter("[path] IS NOT NULL");

                    // Unique (parent, name) applies only when a parent exists. Two tenants without
                    // a parent may share a name as far as this index is concerned, and the
                    // IX_T_name index is non-unique.
                    b.HasIndex("ParentTenantId", "Name")
                        .IsUnique()
                        .HasName("IX_T_ptid_tname")
                        .HasFilter("[parent_tenant_id] IS NOT NULL");

                    b.ToTable("tenants");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Description")
                        .HasColumnName("description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<bool>("Multivalued")
                        .HasColumnName("multivalued")
                        .HasColumnType("bit");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("Required")
                        .HasColumnName("required")
                        .HasColumnType("bit");

                    // ValueType is stored as an int. Its meaning is fixed by the code that maps
                    // it.
                    b.Property<int>("ValueType")
                        .HasColumnName("value_type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique()
                        .HasName("IX_TP_name");

                    b.ToTable("tenant_props");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("TenantPropId")
                        .HasColumnName("tenant_prop_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("AllowSubTenantEditing")
                        .HasColumnName("allow_sub_tenant_editing")
                        .HasColumnType("bit");

                    b.Property<bool>("AllowSubTenantViewing")
                        .HasColumnName("allow_sub_tenant_viewing")
                        .HasColumnType("bit");

                    b.HasKey("TenantId", "TenantPropId")
                        .HasName("PK_TPR_tid_pid");

                    // This index has no explicit name, so Entity Framework generates a
                    // conventional one. Renaming the property would rename the index.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("TenantId")
                        .IsRequired()
                        .HasColumnName("tenant_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("TenantPropId")
                        .IsRequired()
                        .HasColumnName("tenant_prop_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.HasIndex("TenantId")
                        .HasName("IX_TPV_tid");

                    b.HasIndex("TenantPropId")
                        .HasName("IX_TPV_tpid");

                    // Unlike the other pair indexes, this one is not unique. A tenant can hold
                    // several value rows for the same property, each with its own Id.
                    b.HasIndex("TenantId", "TenantPropId")
                        .HasName("IX_TPV_tid_tpid");

                    b.ToTable("tenant_prop_values");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("PluginKey")
                        .HasColumnName("plugin_key")
                        .HasColumnType("nvarchar(450)");

                    b.Property<byte[]>("Settings")
                        .HasColumnName("settings")
                        .HasColumnType("varbinary(max)");

                    b.Property<string>("SettingsGroupKey")
                        .HasColumnName("settings_group_key")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    // Uniqueness per (tenant, plugin, group) applies only when all three are
                    // non-null. Any row with a null in one of them escapes this check.
                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasName("IX_TS_tid_pkey_grpkey")
                        .HasFilter("[tenant_id] IS NOT NULL AND [plugin_key] IS NOT NULL AND [settings_group_key] IS NOT NULL");

                    b.ToTable("tenant_settings");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.Token", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<System.DateTime>("Creation")
                        .HasColumnName("creation")
                        .HasColumnType("datetime2");

                    b.Property<string>("Provider")
                        .HasColumnName("provider")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    // The same all-non-null filter applies here: a token with a null username,
                    // provider or tenant is not deduplicated by the database.
                    b.HasIndex("Username", "Provider", "TenantId")
                        .IsUnique()
                        .HasName("IX_TK_U_P_T")
                        .HasFilter("[username] IS NOT NULL AND [provider] IS NOT NULL AND [tenant_id] IS NOT NULL");

                    b.ToTable("tokens");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<byte[]>("Image")
                        .HasColumnName("image")
                        .HasColumnType("varbinary(max)");

                    b.Property<System.DateTime>("LastModified")
                        .HasColumnName("last_modified")
                        .HasColumnType("datetime2");

                    b.HasKey("UserId");

                    b.ToTable("user_avatar");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Name")
                        .HasColumnName("name")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Value")
                        .HasColumnName("value")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("UserId", "Name")
                        .HasName("PK_UC_uid_cname");

                    b.HasIndex("UserId")
                        .HasName("IX_UC_uid");

                    b.HasIndex("UserId", "Name")
                        .IsUnique()
                        .HasName("IX_UC_uid_name");

                    b.ToTable("user_claims");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserDefaultTenantModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("UserProvider")
                        .HasColumnName("user_provider")
                        .HasColumnType("nvarchar(450)");

                    // TenantId is nvarchar(max) and has no foreign key, so the default tenant is
                    // not checked against the tenants table.
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("nvarchar(max)");

                    // The key is (user, provider), so each user and provider pair has at most one
                    // default tenant.
                    b.HasKey("UserId", "UserProvider")
                        .HasName("PK_UDT_uid_uidp");

                    b.HasIndex("UserId", "UserProvider")
                        .IsUnique()
                        .HasName("IX_UDT_uid_uidp");

                    b.ToTable("user_default_tenants");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.Property<string>("GroupId")
                        .HasColumnName("group_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(450)");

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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserMappingModel", b =>
                {
                    b.Property<string>("ExternalUserId")
                        .HasColumnName("external_user_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("InnerUserId")
                        .HasColumnName("inner_user_id")
                        .HasColumnType("nvarchar(450)");

                    // Keyed by the external id alone, so each external user maps to at most one
                    // inner user.
                    b.HasKey("ExternalUserId");

                    b.HasIndex("ExternalUserId")
                        .HasName("IX_UM_euid");

                    b.HasIndex("InnerUserId")
                        .HasName("IX_UM_iuid");

                    // Rows with a null inner_user_id are left out of this unique index.
                    b.HasIndex("InnerUserId", "ExternalUserId")
                        .IsUnique()
                        .HasName("IX_UM_iuid_euid")
                        .HasFilter("[inner_user_id] IS NOT NULL");

                    b.ToTable("user_mappings");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Avatar")
                        .HasColumnName("avatar")
                        .HasColumnType("nvarchar(max)");

                    b.Property<System.DateTime>("CreationTime")
                        .HasColumnName("creation_time")
                        .HasColumnType("datetime2");

                    b.Property<string>("Email")
                        .HasColumnName("email")
                        .HasColumnType("nvarchar(450)");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled")
                        .HasColumnType("bit");

                    b.Property<string>("FirstName")
                        .HasColumnName("first_name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("FullName")
                        .HasColumnName("full_name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("LastName")
                        .HasColumnName("last_name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("Mobile")
                        .HasColumnName("mobile")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("OrganizationIdPath")
                        .HasColumnName("organization_id_path")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("PasswordHash")
                        .HasColumnName("password_hash")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("ProviderId")
                        .HasColumnName("provider_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("Username")
                        .HasColumnName("username")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("Email")
                        .HasName("IX_U_email");

                    b.HasIndex("Username")
                        .HasName("IX_U_name");

                    // Username plus provider is unique only when both are set. Email has a plain,
                    // non-unique index.
                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid")
                        .HasFilter("[username] IS NOT NULL AND [provider_id] IS NOT NULL");

                    b.ToTable("users");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnName("id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("PropertyId")
                        .IsRequired()
                        .HasColumnName("property_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("PropertyValue")
                        .HasColumnName("property_value")
                        .HasColumnType("nvarchar(max)");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(450)");

                    b.HasKey("Id");

                    b.HasIndex("PropertyId")
                        .HasName("IX_UP_pid");

                    b.HasIndex("UserId")
                        .HasName("IX_UP_uid");

                    // This index is not unique, so the same property can appear more than once for
                    // a user. That fits multivalued properties.
                    b.HasIndex("UserId", "PropertyId")
                        .HasName("IX_UP_uid_pid");

                    b.ToTable("user_properties");
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("RoleId")
                        .HasColumnName("role_id")
                        .HasColumnType("nvarchar(450)");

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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.Property<string>("TenantId")
                        .HasColumnName("tenant_id")
                        .HasColumnType("nvarchar(450)");

                    b.Property<string>("UserId")
                        .HasColumnName("user_id")
                        .HasColumnType("nvarchar(450)");

                    // User-tenant membership uniqueness comes from the composite key alone. There
                    // is no separate unique index here.
                    b.HasKey("TenantId", "UserId")
                        .HasName("PK_UT_tid_uid");

                    b.HasIndex("TenantId")
                        .HasName("IX_UT_tid");

                    b.HasIndex("UserId")
                        .HasName("IX_UT_uid");

                    b.ToTable("user_tenants");
                });

            // Relationships are declared after all entities so that every referenced type already
            // exists in the model. Every cascade below means that deleting the parent row deletes
            // these child rows in the database.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiResourceScopes")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARS_ar_ars")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("ApiResources")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ARS_as_ar")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ASC_as_uc")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("Claims")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CC_clt_clm")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientCorsOriginModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedCorsOrigins")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CCO_clt_aco")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientGrantTypeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedGrantTypes")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CGT_clt_agt")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientIdPRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("IdentityProviderRestrictions")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CIR_clt_ipr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientPostLogoutRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("PostLogoutRedirectUris")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CPLRU_clt_plruri")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientRedirectUriModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("RedirectUris")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CRU_clt_ruri")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientScopeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", "Client")
                        .WithMany("AllowedScopes")
                        .HasForeignKey("ClientId")
                        .HasConstraintName("FK_CS_clt_as")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                        .WithMany("ExternalAttrs")
                        .HasForeignKey("ExternalUserId")
                        .HasConstraintName("FK_EUA_eu_ea")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("IdentityResourceName")
                        .HasConstraintName("FK_IRC_ir_uc")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // This relationship is optional, so a role with a null TenantId is allowed. Deleting a
            // tenant still cascades to the roles that do reference it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
                {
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
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // A property restriction is removed when either its tenant or its property is deleted,
            // because both foreign keys cascade.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPR_tnt_tpr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPR_tprop_tpr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPV_tnt_tpv")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPV_tp_tpv")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // This relationship is optional. Settings with a null tenant survive any tenant
            // delete, while settings tied to a deleted tenant are removed.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TS_tnt_tsets")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // This is one-to-one: the avatar's key is also its foreign key, so a user has at most
            // one avatar row, and it is deleted along with the user.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .HasConstraintName("FK_UG_grp_ugrp")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UG_user_ugrp")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a custom property definition also deletes every user's value for it.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "Property")
                        .WithMany("UserProperties")
                        .HasForeignKey("PropertyId")
                        .HasConstraintName("FK_UP_prop_uprop")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserProperties")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UP_user_uprop")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a role removes its user assignments rather than being blocked by them.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_UR_role_urole")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UR_user_urole")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserTenants")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UT_user_utnt")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
#pragma warning restore 612, 618
        }
    }
}
