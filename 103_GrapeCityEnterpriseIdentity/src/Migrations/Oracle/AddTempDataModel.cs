/*
 * Adds a nullable data_syncing_time column to external_login_providers and creates the
 * identity_temp_data table for the Oracle identity context. That table stores binary data under a
 * string key, and every row needs an expiration time. EF Core runs Up when it applies the
 * migration and Down when it reverts it. Down removes the same two objects in reverse order, so
 * applying and then reverting leaves the schema as it was. BuildTargetModel never touches the
 * database. It rebuilds in code the whole entity model as it stands once Up has run: first each
 * entity's columns, keys, indexes and table, then every relationship between the entities.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
  /// <summary>
  /// DbContext binds this migration to OracleISDbContext, so it is applied only through that
  /// context's migrator. Migration supplies the ID that EF Core writes to the migrations history
  /// table once Up has run. EF Core also sorts that ID against the other IDs to decide the order in
  /// which pending migrations run. Changing the ID would make a database that already ran this step
  /// treat it as pending again.
  /// </summary>
  [DbContext(typeof(GrapeCity.Enterprise.Identity.Database.OracleISDbContext))]
  [Migration("20210901034326_AddTempDataModel")]
  public class AddTempDataModel : Microsoft.EntityFrameworkCore.Migrations.Migration
  {
    /// <summary>
    /// The two operations are independent: the new column and the new table do not refer to each
    /// other, so their order here carries no dependency. A database whose history table already
    /// holds this migration's ID is assumed to have both objects.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
      // Making the column nullable is what lets it be added to a table that may already hold
      // provider rows. Every existing row simply gets null, so no default value is needed. This
      // matches the DateTime? DataSyncingTime property configured for external_login_providers
      // below. No column type is given, so the Oracle provider picks its default mapping for
      // DateTime.
      migrationBuilder.AddColumn<System.DateTime>(
          name: "data_syncing_time",
          table: "external_login_providers",
          nullable: true);

      // Creates the table behind IdentityTempDataModel. key is a non-null string and the only key
      // column, so each key holds one row and inserting an existing key fails. data is an optional
      // BLOB. expiration_time cannot be null, so every insert must supply one. These definitions
      // agree with the IdentityTempDataModel entity in BuildTargetModel, and that agreement is
      // what keeps the next generated migration from seeing a difference.
      migrationBuilder.CreateTable(
          name: "identity_temp_data",
          columns: table => new
          {
            key = table.Column<string>(nullable: false),
            data = table.Column<byte[]>(type: "BLOB", nullable: true),
            expiration_time = table.Column<System.DateTime>(nullable: false)
          },
          constraints: table =>
          {
            // The primary key gets an explicit name rather than a generated one. Dropping the
            // table in Down removes the key along with the table.
            table.PrimaryKey("PK_identity_temp_data", x => x.key);
          });
    }

    /// <summary>
    /// Down undoes Up in reverse order: first the table, then the column. Reverting discards every
    /// row of identity_temp_data and every stored data_syncing_time value, and running Up again
    /// does not bring them back.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
      // Dropping the table removes its primary key and all of its rows in one step.
      migrationBuilder.DropTable("identity_temp_data");

      // The arguments are positional: the column name comes first, then the table name. Existing
      // external_login_providers rows keep all their other columns.
      migrationBuilder.DropColumn("data_syncing_time", "external_login_providers");
    }

    /// <summary>
    /// Rebuilds the complete model as it looks after Up, not just the two parts that changed. EF
    /// Core exposes the result as this migration's TargetModel and can consult it while it turns
    /// the operations in Up into SQL, for example to map a column whose type was not given. Entity
    /// and property names are passed as strings rather than CLR types, so this snapshot does not
    /// depend on the current shape of the model classes.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
      // These model-wide annotations apply to every entity below. The value generation strategy is
      // what the Oracle provider applies to key columns that generate values. MaxIdentifierLength
      // caps the length EF Core uses when it builds default names for tables, keys, indexes and
      // constraints. ProductVersion records which EF Core version produced this model.
      modelBuilder
          .HasAnnotation("Oracle:ValueGenerationStrategy", global::Oracle.EntityFrameworkCore.Metadata.OracleValueGenerationStrategy.IdentityColumn)
          .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
          .HasAnnotation("Relational:MaxIdentifierLength", 128);

      // Every entity block below follows the same shape: properties with explicit snake_case
      // column names, then a key, indexes and the table name. Here the composite key on
      // (ApiResourceName, Type) allows one row per claim type per resource. For example, ("api1",
      // "email") can exist once, and a second insert of the same pair fails. The single-column
      // index serves lookups by resource alone.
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

      // Name is the primary key. The relationships at the end of this method point
      // api_resource_claims, api_resource_scopes and api_secrets at it through their
      // api_resource_name column.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", b =>
          {
            // ValueGeneratedOnAdd marks the key as generated on insert. Almost every single-column
            // key in this model carries the same marking. The exception is user_avatar's UserId,
            // which takes its value from the owning user instead.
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

      // This entity is a link table between api_resources and api_scopes. The composite key lets
      // each resource be paired with each scope at most once. The two single-column indexes serve
      // lookups that start from either side.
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

      // The key (ApiScopeName, Type) allows one row per claim type per scope, following the same
      // pattern as api_resource_claims above.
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

      // Name is the key that api_resource_scopes and api_scope_claims reference through their
      // api_scope_name column. The three flags are non-nullable bool columns, so every row must
      // set all of them.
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

      // The key (ApiResourceName, Type) allows at most one secret of each type per resource, so
      // adding a second secret of an existing type for the same resource fails. Created is a
      // non-nullable DateTime. Expiration is DateTime?, so a secret may have no expiration at all.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
          {
            b.Property<string>("ApiResourceName")
                .HasColumnName("api_resource_name");

            b.Property<string>("Type")
                .HasColumnName("type");

            b.Property<System.DateTime>("Created")
                .HasColumnName("created");

            b.Property<string>("Description")
                .HasColumnName("description");

            b.Property<System.DateTime?>("Expiration")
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

      // Id is a surrogate key. Name and PropName are both IsRequired, so their columns reject
      // null.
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

            // Name is unique, so two mappings cannot share a name.
            b.HasIndex("Name")
                .IsUnique()
                .HasName("IX_CM_name");

            // PropName's index is not unique, so several mapping names may point to the same
            // PropName.
            b.HasIndex("PropName")
                .HasName("IX_CM_pname");

            b.ToTable("claim_mappings");
          });

      // The key (ClientId, Type) holds one value per claim type per client. Giving an existing
      // type a new value means updating that row; inserting a second row fails.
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

      // Each origin is stored as a full key column. A client can list many origins, but listing
      // the same origin twice violates the key.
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

      // The key (ClientId, GrantType) records each grant type at most once per client.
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

      // The key (ClientId, Provider) records each provider restriction at most once per client.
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

      // ClientId is the key that seven client_* tables reference: claims, CORS origins, grant
      // types, provider restrictions, post-logout redirect URIs, redirect URIs and scopes.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
          {
            b.Property<string>("ClientId")
                .ValueGeneratedOnAdd()
                .HasColumnName("client_id");

            // Some column names are shorter than their property names, such as
            // abs_refresh_token_lifetime, always_include_user_claims and
            // update_token_claims_on_refresh. The mapping is explicit, so renaming a property
            // leaves its column as it is, while editing a HasColumnName string changes the schema.
            b.Property<int>("AbsoluteRefreshTokenLifetime")
                .HasColumnName("abs_refresh_token_lifetime");

            b.Property<int>("AccessTokenLifetime")
                .HasColumnName("access_token_lifetime");

            // The int-typed settings, such as AccessTokenType, RefreshTokenExpirationType and
            // RefreshTokenUsage, are stored as plain non-nullable int columns. Every row therefore
            // carries a value for each of them.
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

            // ClientName and ClientSecret are IsRequired. Apart from the key, they are the only
            // string columns of clients that reject null; the remaining strings here are nullable.
            b.Property<string>("ClientName")
                .IsRequired()
                .HasColumnName("client_name");

            b.Property<string>("ClientSecret")
                .IsRequired()
                .HasColumnName("client_secret");

            b.Property<string>("ClientUri")
                .HasColumnName("client_uri");

            // CreationTime is a non-nullable DateTime, unlike the nullable expiration columns
            // elsewhere in this model, so every client row must supply it.
            b.Property<System.DateTime>("CreationTime")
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

      // The URI itself is part of the composite key, so a client lists each post-logout redirect
      // URI once, matched on its exact stored string.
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

      // The key (ClientId, RedirectUri) works the same way: each redirect URI appears once per
      // client, and a second insert of the same pair fails.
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

      // Scope is a plain string column. The model declares no relationship from it to api_scopes
      // or identity_resources, so nothing here ties a client's scope to an existing scope or
      // resource row.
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

      // This entity holds the allowed values for a customizable property. The composite key keeps
      // each value once per property, for example ("p1", "red") cannot be inserted twice.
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

      // Id is referenced by custom_property_values and user_properties. Name has a unique index
      // but no IsRequired, so the column accepts null while non-null names must differ.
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

      // ProviderName is the key. DataSyncingTime below is the column that Up adds to this table.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalLoginProviderModel", b =>
          {
            b.Property<string>("ProviderName")
                .ValueGeneratedOnAdd()
                .HasColumnName("provider_name");

            // DateTime? here matches nullable: true in Up. If either side changed without the
            // other, the next generated migration would pick up the mismatch as a schema change.
            b.Property<System.DateTime?>("DataSyncingTime")
                .HasColumnName("data_syncing_time");

            b.Property<string>("Description")
                .HasColumnName("description");

            b.Property<string>("SettingsText")
                .HasColumnName("settings_text");

            b.HasKey("ProviderName");

            b.ToTable("external_login_providers");
          });

      // The key (ExternalUserId, Name) holds one value per attribute name per external user, so an
      // attribute is changed by updating its row.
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

      // Id is the primary key. ExternalUserId is a separate required column with only a non-unique
      // index, so two rows may carry the same ExternalUserId.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            // ExternalProvider, ExternalUserId and ExternalUserName are IsRequired, so their
            // columns reject null. Email and mobile are optional.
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

      // TokenData and CustomData are BLOB columns. Provider and UserId are plain strings with no
      // index and no declared relationship, so deleting a user does not reach this table.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserTokenModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<System.DateTime>("CreateTime")
                .HasColumnName("create_time");

            b.Property<byte[]>("CustomData")
                .HasColumnName("custom_data")
                .HasColumnType("BLOB");

            b.Property<string>("Provider")
                .HasColumnName("provider");

            b.Property<byte[]>("TokenData")
                .HasColumnName("token_data")
                .HasColumnType("BLOB");

            b.Property<string>("UserId")
                .HasColumnName("user_id");

            b.HasKey("Id");

            b.ToTable("external_user_tokens");
          });

      // Data is a string limited to 8000 characters by HasMaxLength. Key is the only key and the
      // only column besides Data.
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

      // Key is the only key, and the model declares no index on ClientId, SubjectId or Type. Data
      // has a max length of 1048576 characters. Expiration is DateTime?, so a grant may have no
      // expiration time.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GrantModel", b =>
          {
            b.Property<string>("Key")
                .ValueGeneratedOnAdd()
                .HasColumnName("key");

            b.Property<string>("ClientId")
                .HasColumnName("client_id");

            b.Property<System.DateTime>("CreationTime")
                .HasColumnName("creation_time");

            b.Property<string>("Data")
                .HasMaxLength(1048576)
                .HasColumnName("data");

            b.Property<System.DateTime?>("Expiration")
                .HasColumnName("expiration");

            b.Property<string>("SubjectId")
                .HasColumnName("subject_id");

            b.Property<string>("Type")
                .HasColumnName("type");

            b.HasKey("Key");

            b.ToTable("grants");
          });

      // Path has a unique index, while Name's index is not unique. Two groups may therefore share
      // a name as long as their paths differ.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<System.DateTime>("CreationTime")
                .HasColumnName("creation_time");

            b.Property<string>("CreatorId")
                .HasColumnName("creator_id");

            b.Property<string>("Name")
                .HasColumnName("name");

            // ParentGroupId is indexed but has no declared relationship, so a group's parent link
            // is held by value alone and nothing cascades from a parent group to its children.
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

      // The key (IdentityResourceName, Type) allows one row per claim type per identity resource.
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

      // Name is the key that identity_resource_claims references through identity_resource_name.
      // Every flag column is a non-nullable bool.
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

      // This configuration matches the CreateTable in Up column for column: Key is a string key,
      // Data is a BLOB, and ExpirationTime is a non-nullable DateTime.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityTempDataModel", b =>
          {
            b.Property<string>("Key")
                .ValueGeneratedOnAdd()
                .HasColumnName("key");

            b.Property<byte[]>("Data")
                .HasColumnName("data")
                .HasColumnType("BLOB");

            b.Property<System.DateTime>("ExpirationTime")
                .HasColumnName("expiration_time");

            b.HasKey("Key");

            b.ToTable("identity_temp_data");
          });

      // The table and column names are mapped exactly as written. Changing any of them here or in
      // the entity configuration would show up in the next migration as a rename of an existing
      // database object.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LicenseStorageModel", b =>
          {
            b.Property<string>("Key")
                .ValueGeneratedOnAdd()
                .HasColumnName("ffz");

            b.Property<string>("Content")
                .HasColumnName("$$cas245");

            // CreationDateStr is stored as a string column, not as a DateTime, so the database
            // does not check its content as a date.
            b.Property<string>("CreationDateStr")
                .HasColumnName("vew3x");

            b.HasKey("Key");

            b.ToTable("$$zz_z");
          });

      // Id is the key. ErrorCount is a non-nullable int, and LastTryTimeUTC is a non-nullable
      // DateTime.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.LoginLogModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<int>("ErrorCount")
                .HasColumnName("error_count");

            b.Property<System.DateTime>("LastTryTimeUTC")
                .HasColumnName("last_try_time_utc");

            b.Property<string>("ProviderId")
                .HasColumnName("provider_id");

            b.Property<string>("Username")
                .HasColumnName("username");

            b.HasKey("Id");

            // Username's index is not unique, so several rows may share a username.
            b.HasIndex("Username")
                .HasName("IX_LL_name");

            b.ToTable("login_logs");
          });

      // Name is the key. role_permissions stores a permission_name value, but the model declares
      // no relationship to this table, so deleting a permission leaves those role_permissions rows
      // in place.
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

            // Order is a non-nullable int mapped to a column named order.
            b.Property<int>("Order")
                .HasColumnName("order");

            b.HasKey("Name");

            b.ToTable("permissions");
          });

      // Code and Email are IsRequired. CreationTime and ExpireTime are non-nullable DateTime
      // values. ConfirmTime is DateTime?, so a row can exist without a confirmation time.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ResetPasswordModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<string>("Code")
                .IsRequired()
                .HasColumnName("code");

            b.Property<System.DateTime?>("ConfirmTime")
                .HasColumnName("confirm_time");

            b.Property<System.DateTime>("CreationTime")
                .HasColumnName("creation_time");

            b.Property<string>("Email")
                .IsRequired()
                .HasColumnName("email");

            b.Property<System.DateTime>("ExpireTime")
                .HasColumnName("expire_time");

            b.Property<string>("UserId")
                .HasColumnName("user_id");

            b.HasKey("Id");

            b.ToTable("reset_password_histories");
          });

      // The key (InnerRoleId, ExternalRole) rejects only an exact duplicate pair. One external
      // role can map to several inner roles, and one inner role can map to several external roles.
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

            // The unique index lists the same two columns in reverse order, starting with
            // ExternalRole. Together with IX_RM_er, this serves lookups that begin from the
            // external role name.
            b.HasIndex("ExternalRole", "InnerRoleId")
                .IsUnique()
                .HasName("IX_RM_er_ir");

            b.ToTable("role_mappings");
          });

      // TenantId has no IsRequired, so a role may belong to no tenant. The relationship further
      // down points TenantId at tenants.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<bool>("AllowEditPermissions")
                .HasColumnName("allow_edit_permissions");

            b.Property<System.DateTime>("CreateTime")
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

            // The unique pair (Name, TenantId) lets, for example, a role named "Admin" exist once
            // in each tenant. A second "Admin" in the same tenant fails.
            b.HasIndex("Name", "TenantId")
                .IsUnique()
                .HasName("IX_R_rname_tntid");

            b.ToTable("roles");
          });

      // The key (RoleId, PermissionName) grants each permission name at most once per role.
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

      // ProviderName is the key. Ordinal is a non-nullable int and Enabled a non-nullable bool, so
      // every provider row carries both.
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

      // Name is IsRequired. ParentTenantId has no declared relationship, so the parent link is
      // held by value, much like groups.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<System.DateTime>("CreateTime")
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

            // Path is unique across all tenants.
            b.HasIndex("Path")
                .IsUnique()
                .HasName("IX_T_path");

            // The unique pair (ParentTenantId, Name) allows two tenants named "A" under different
            // parents but rejects a second "A" under the same parent. The separate IX_T_name index
            // is not unique.
            b.HasIndex("ParentTenantId", "Name")
                .IsUnique()
                .HasName("IX_T_ptid_tname");

            b.ToTable("tenants");
          });

      // Name is required and unique, so each tenant property name exists once. ValueType is stored
      // as a non-nullable int.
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

      // The key (TenantId, TenantPropId) holds one restriction row per tenant per property, with
      // two non-nullable bool flags.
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

            // This index has no HasName, so EF Core gives it its conventional default name,
            // bounded by MaxIdentifierLength.
            b.HasIndex("TenantPropId");

            b.HasIndex("TenantId", "TenantPropId")
                .IsUnique()
                .HasName("IX_TPR_tid_tpid");

            b.ToTable("tenant_prop_restrictions");
          });

      // Id is a surrogate key. TenantId and TenantPropId are both required, so every value belongs
      // to a tenant and a property.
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

            // This index is not unique, so nothing in the model stops a tenant from holding
            // several values for the same property.
            b.HasIndex("TenantId", "TenantPropId")
                .HasName("IX_TPV_tid_tpid");

            b.ToTable("tenant_prop_values");
          });

      // Id is the key. Settings is a BLOB. TenantId has no IsRequired, so the column accepts null.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<string>("PluginKey")
                .HasColumnName("plugin_key");

            b.Property<byte[]>("Settings")
                .HasColumnName("settings")
                .HasColumnType("BLOB");

            b.Property<string>("SettingsGroupKey")
                .HasColumnName("settings_group_key");

            b.Property<string>("TenantId")
                .HasColumnName("tenant_id");

            b.HasKey("Id");

            // The unique triple (TenantId, PluginKey, SettingsGroupKey) allows one settings row
            // per tenant, plugin key and group key. Inserting the same combination again fails.
            b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                .IsUnique()
                .HasName("IX_TS_tid_pkey_grpkey");

            b.ToTable("tenant_settings");
          });

      // UserId is both the key and, through the relationship below, the link to users. Unlike the
      // other single-column keys, it carries no ValueGeneratedOnAdd, because its value comes from
      // the user.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
          {
            b.Property<string>("UserId")
                .HasColumnName("user_id");

            b.Property<byte[]>("Image")
                .HasColumnName("image")
                .HasColumnType("BLOB");

            b.Property<System.DateTime>("LastModified")
                .HasColumnName("last_modified");

            b.HasKey("UserId");

            b.ToTable("user_avatar");
          });

      // The key (UserId, Name) holds one value per claim name per user.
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

      // The key (UserId, UserProvider) keeps one default tenant per user per provider. TenantId is
      // a plain string with no declared relationship, so deleting a tenant does not clear it.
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

      // The key starts with GroupId. The unique index on (UserId, GroupId) covers the same pair
      // starting from the user side.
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

      // ExternalUserId is the key, so each external id maps to exactly one InnerUserId.
      // InnerUserId's index is not unique, so one inner user may have several external ids.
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

      // Id is the key. Email and Username have non-unique indexes.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserModel", b =>
          {
            b.Property<string>("Id")
                .ValueGeneratedOnAdd()
                .HasColumnName("id");

            b.Property<string>("Avatar")
                .HasColumnName("avatar");

            b.Property<System.DateTime>("CreationTime")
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

            // Uniqueness is on (Username, ProviderId), so "alice" may exist once for each provider
            // but not twice for the same provider.
            b.HasIndex("Username", "ProviderId")
                .IsUnique()
                .HasName("IX_U_name_pid");

            b.ToTable("users");
          });

      // Id is a surrogate key. PropertyId and UserId are both required, and their pair index is
      // not unique, so a user may hold several rows for the same property.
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

      // The key (UserId, RoleId) assigns each role to a user at most once. Separate indexes serve
      // lookups from either the user or the role.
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

      // The composite key (TenantId, UserId) is the only uniqueness rule here. The two
      // single-column indexes serve lookups from either side.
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

      // The relationship blocks reopen entity types that were configured above, and EF Core merges
      // this configuration into them. Declaring every relationship after every entity means each
      // principal type already exists when it is named.
      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
          {
            // No principal key is given, so the foreign key targets ApiResourceModel's primary
            // key, Name. WithMany names the UserClaims collection on the resource. Cascade means
            // that deleting a resource deletes its claim rows.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                .WithMany("UserClaims")
                .HasForeignKey("ApiResourceName")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ARC_ar_uc");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
          {
            // Link rows in api_resource_scopes are cascaded from both sides: deleting either the
            // resource or the scope removes them.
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

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeClaimModel", b =>
          {
            // The foreign key targets ApiScopeModel.Name, and deleting a scope removes its claim
            // rows.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                .WithMany("UserClaims")
                .HasForeignKey("ApiScopeName")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_ASC_as_uc");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
          {
            // Secrets cascade from their resource, so deleting a resource removes all of its
            // secrets along with its claims and scope links.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                .WithMany("ApiSecrets")
                .HasForeignKey("ApiResourceName")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_AS_ar_as");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
          {
            // The seven client relationships from here through client_scopes all target
            // ClientModel.ClientId with cascade. Deleting one client row therefore removes that
            // client's rows in every one of those tables.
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

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
          {
            // The foreign key targets CustomizePropertyModel.Id. Deleting a property removes its
            // allowed values here and, through the relationship further down, its user_properties
            // rows.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                .WithMany("AvailableValues")
                .HasForeignKey("CustomizePropertyId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_CPAV_cp_av");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
          {
            // No principal key is given, so this foreign key targets ExternalUserModel's primary
            // key, Id, not its external_user_id column. An attribute's external_user_id therefore
            // holds the owning row's Id value.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserModel", "ExternalUser")
                .WithMany("ExternalAttrs")
                .HasForeignKey("ExternalUserId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_EUA_eu_ea");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceClaimModel", b =>
          {
            // Deleting an identity resource removes its identity_resource_claims rows.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.IdentityResourceModel", "IdentityResource")
                .WithMany("UserClaims")
                .HasForeignKey("IdentityResourceName")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_IRC_ir_uc");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", b =>
          {
            // Cascading goes through more than one level. Deleting a tenant deletes its roles, and
            // those deletions in turn remove the roles' role_permissions and user_roles rows.
            // Because TenantId is optional, roles without a tenant are not affected.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                .WithMany("TenantRoles")
                .HasForeignKey("TenantId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_R_tntroles");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
          {
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                .WithMany("Permissions")
                .HasForeignKey("RoleId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_RP_role_perm");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
          {
            // A restriction row is removed when either its tenant or its tenant property is
            // deleted.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                .WithMany("TenantPropRestrictions")
                .HasForeignKey("TenantId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TPR_tnt_tpr");

            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                .WithMany("TenantpropRestrictions")
                .HasForeignKey("TenantPropId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TPR_tprop_tpr");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
          {
            // Tenant property values cascade from both their tenant and their property, so
            // deleting a property clears that property's values for every tenant.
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

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
          {
            // Deleting a tenant removes its settings rows. Settings rows whose TenantId is null
            // have no tenant to follow.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                .WithMany("TenantSettings")
                .HasForeignKey("TenantId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_TS_tnt_tsets");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
          {
            // WithOne makes this a one-to-one relationship. HasForeignKey names the dependent type
            // because EF Core cannot tell which side holds the key in a one-to-one. Since user_id
            // is also the key of user_avatar, each user has at most one avatar, and it is deleted
            // with the user.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                .WithOne("UserAvatar")
                .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UA_user_uatr");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
          {
            // A user's extra claims are deleted with the user. Together with the relationships
            // below, deleting a user removes that user's rows in user_avatar, user_claims,
            // user_groups, user_properties, user_roles and user_tenants.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                .WithMany("ExtraClaims")
                .HasForeignKey("UserId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UC_user_uclm");
          });

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
          {
            // Group membership rows cascade from both the group and the user, so deleting either
            // one removes the membership.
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

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
          {
            // Property values cascade from both the customizable property and the user.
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

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserRoleModel", b =>
          {
            // Role assignments cascade from both the role and the user. Because roles cascade from
            // tenants, deleting a tenant can remove user_roles rows through its roles.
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

      modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
          {
            // Tenant membership cascades from both sides. Tables that hold a user or tenant id
            // only as a plain column, such as user_mappings and user_default_tenants, are not
            // reached by any of these deletes.
            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                .WithMany("UserTenants")
                .HasForeignKey("TenantId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UT_tnt_utnt");

            b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                .WithMany("UserTenants")
                .HasForeignKey("UserId")
                .OnDelete(DeleteBehavior.Cascade)
                .HasConstraintName("FK_UT_user_utnt");
          });
    }
  }
}
