/*
 * Moves a PostgreSQL identity schema from flat tenants to a tenant hierarchy, and back again,
 * through the Entity Framework Core migration hooks. Up gives tenants a parent link, a unique
 * path, a creation time and a sort order. It ties roles to a tenant, lets a user belong to several
 * tenants, and adds tables for external user tokens, per-tenant property restrictions, tenant
 * settings and per-user default tenants. Down reverses these changes in roughly the opposite
 * order, removing dependents such as the roles foreign key before the columns they reference.
 * BuildTargetModel describes the whole entity model as it stands once Up has run, and EF Core
 * reads it as this migration's target model, so it must match what Up leaves in the database.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    /// <summary>
    /// Binds this migration to PostgresISDbContext. EF Core orders migrations by the id in the
    /// Migration attribute and records that id in its history table once Up succeeds.
    /// </summary>
    [DbContext(typeof(PostgresISDbContext))]
    [Migration("20200721024405_MultilevelTenants")]
    public class MultilevelTenants : Migration
    {
        /// <summary>
        /// Runs in three phases: it drops the keys and indexes that are about to change, then adds
        /// columns and creates tables, and only then builds indexes and the roles foreign key. This
        /// order ensures each index or key names columns that already exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old primary key covers user_id alone (Down restores it that way), so a user
            // could appear in only one row. It has to go before the composite key below is added,
            // because a table has only one primary key.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_tenants",
                table: "user_tenants");

            // Tenant names were unique across the whole table. The index is dropped here and
            // recreated without uniqueness further down, and uniqueness moves to the pair
            // (parent_tenant_id, name).
            migrationBuilder.DropIndex(
                name: "IX_T_name",
                table: "tenants");

            // Same pattern for roles: the old unique name index is removed so that a plain index
            // and a unique (name, tenant_id) index can replace it. After this change, two tenants
            // can each have a role with the same name.
            migrationBuilder.DropIndex(
                name: "IX_R_name",
                table: "roles");

            // Any values in from_email are discarded here. Down does not recover them: it renames
            // path to from_email instead.
            migrationBuilder.DropColumn(
                name: "from_email",
                table: "tenants");

            // Existing tenants get null here. The unique index on path created below does not stop
            // several rows from holding null, because PostgreSQL treats nulls as distinct in
            // unique indexes.
            migrationBuilder.AddColumn<string>(
                name: "path",
                table: "tenants",
                nullable: true);

            // A non-nullable column added to a table that already has rows needs a default. Each
            // existing tenant receives the minimum DateTime value, with unspecified kind, as its
            // creation time.
            migrationBuilder.AddColumn<DateTime>(
                name: "create_time",
                table: "tenants",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            // Existing tenants all get 0, so they tie on order until updated. The Npgsql generator
            // quotes identifiers, which lets the reserved word order serve as a column name.
            migrationBuilder.AddColumn<int>(
                name: "order",
                table: "tenants",
                nullable: false,
                defaultValue: 0);

            // Existing tenants start with no parent. No foreign key is created on this column, so
            // the database does not check that a parent tenant exists, and deleting a parent
            // leaves its children's values as they are.
            migrationBuilder.AddColumn<string>(
                name: "parent_tenant_id",
                table: "tenants",
                nullable: true);

            // Nullable, so existing roles stay valid with no tenant. The cascading foreign key to
            // tenants is only attached at the end of Up, after the index on this column exists.
            migrationBuilder.AddColumn<string>(
                name: "tenant_id",
                table: "roles",
                nullable: true);

            // The key is now (tenant_id, user_id), so one user may link to many tenants but never
            // twice to the same one. Rows already present cannot collide, because the old key had
            // already made user_id unique.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UT_tid_uid",
                table: "user_tenants",
                columns: new[] { "tenant_id", "user_id" });

            // Stores token and custom data as byte arrays (bytea in PostgreSQL). Nothing links
            // user_id to users, so the database does not remove these rows when a user is deleted.
            // create_time is required and has no default, so inserts must supply it.
            migrationBuilder.CreateTable(
                name: "external_user_tokens",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    user_id = table.Column<string>(nullable: true),
                    provider = table.Column<string>(nullable: true),
                    token_data = table.Column<byte[]>(nullable: true),
                    custom_data = table.Column<byte[]>(nullable: true),
                    create_time = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // The id is a string supplied by the application, not a serial column.
                    table.PrimaryKey("PK_external_user_tokens", x => x.id);
                });

            // Holds one flag pair per tenant and tenant property. Both foreign keys cascade, so
            // deleting either the tenant or the property removes the matching restriction rows.
            migrationBuilder.CreateTable(
                name: "tenant_prop_restrictions",
                columns: table => new
                {
                    tenant_id = table.Column<string>(nullable: false),
                    tenant_prop_id = table.Column<string>(nullable: false),
                    allow_sub_tenant_editing = table.Column<bool>(nullable: false),
                    allow_sub_tenant_viewing = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key already stops duplicate (tenant, property) pairs; the
                    // unique index created later covers the same columns under its own name.
                    table.PrimaryKey("PK_TPR_tid_pid", x => new { x.tenant_id, x.tenant_prop_id });
                    // Cascade from tenants: deleting a tenant row deletes all of its restriction
                    // rows in the same statement.
                    table.ForeignKey(
                        name: "FK_TPR_tnt_tpr",
                        column: x => x.tenant_id,
                        principalTable: "tenants",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade from tenant_props: deleting a property definition removes its
                    // restrictions for every tenant.
                    table.ForeignKey(
                        name: "FK_TPR_tprop_tpr",
                        column: x => x.tenant_prop_id,
                        principalTable: "tenant_props",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row is a settings blob for one tenant, keyed by its own id. The tenant is
            // required, and its uniqueness per plugin and group is enforced by an index added
            // later.
            migrationBuilder.CreateTable(
                name: "tenant_settings",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    tenant_id = table.Column<string>(nullable: false),
                    settings_group_key = table.Column<string>(nullable: true),
                    plugin_key = table.Column<string>(nullable: true),
                    settings = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    // The surrogate id is the key, so the natural triple (tenant, plugin key,
                    // group key) has to be kept unique separately by IX_TS_tid_pkey_grpkey.
                    table.PrimaryKey("PK_tenant_settings", x => x.id);
                    // Cascade: deleting a tenant deletes its settings rows.
                    table.ForeignKey(
                        name: "FK_TS_tnt_tsets",
                        column: x => x.tenant_id,
                        principalTable: "tenants",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Stores at most one default tenant per (user_id, user_provider) pair. tenant_id is
            // nullable and has no foreign key, so deleting a tenant leaves rows that still hold
            // its id.
            migrationBuilder.CreateTable(
                name: "user_default_tenants",
                columns: table => new
                {
                    user_id = table.Column<string>(nullable: false),
                    user_provider = table.Column<string>(nullable: false),
                    tenant_id = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // The composite key allows the same user id to have separate defaults under
                    // different providers.
                    table.PrimaryKey("PK_UDT_uid_uidp", x => new { x.user_id, x.user_provider });
                });

            // The new user_tenants key starts with tenant_id, so it does not serve lookups by user
            // alone; this index covers them.
            migrationBuilder.CreateIndex(
                name: "IX_UT_uid",
                table: "user_tenants",
                column: "user_id");

            // Recreated without uniqueness; it only speeds up name searches, and duplicate names
            // across the hierarchy are now allowed.
            migrationBuilder.CreateIndex(
                name: "IX_T_name",
                table: "tenants",
                column: "name");

            // Unique path per tenant. Any number of tenants may still have a null path, because
            // PostgreSQL does not treat nulls as equal here.
            migrationBuilder.CreateIndex(
                name: "IX_T_path",
                table: "tenants",
                column: "path",
                unique: true);

            // Sibling tenants under one parent must have distinct names. Tenants whose
            // parent_tenant_id is null are not checked against each other by this index, because
            // nulls compare as distinct.
            migrationBuilder.CreateIndex(
                name: "IX_T_ptid_tname",
                table: "tenants",
                columns: new[] { "parent_tenant_id", "name" },
                unique: true);

            // Plain index replacing the old unique one, for searches by role name.
            migrationBuilder.CreateIndex(
                name: "IX_R_name",
                table: "roles",
                column: "name");

            // Supports finding a tenant's roles and backs the foreign key added at the end of Up.
            migrationBuilder.CreateIndex(
                name: "IX_R_tntid",
                table: "roles",
                column: "tenant_id");

            // A role name may repeat across tenants but not inside one tenant. Roles with a null
            // tenant_id can share a name, since the nulls are not compared as equal.
            migrationBuilder.CreateIndex(
                name: "IX_R_rname_tntid",
                table: "roles",
                columns: new[] { "name", "tenant_id" },
                unique: true);

            // Covers the same two columns as the table's primary key.
            migrationBuilder.CreateIndex(
                name: "IX_TPR_tid_tpid",
                table: "tenant_prop_restrictions",
                columns: new[] { "tenant_id", "tenant_prop_id" },
                unique: true);

            // One settings row per tenant, plugin key and group key. Because plugin_key and
            // settings_group_key are nullable, two rows that differ only by having nulls in those
            // columns are not treated as duplicates.
            migrationBuilder.CreateIndex(
                name: "IX_TS_tid_pkey_grpkey",
                table: "tenant_settings",
                columns: new[] { "tenant_id", "plugin_key", "settings_group_key" },
                unique: true);

            // Same columns as the primary key of user_default_tenants.
            migrationBuilder.CreateIndex(
                name: "IX_UDT_uid_uidp",
                table: "user_default_tenants",
                columns: new[] { "user_id", "user_provider" },
                unique: true);

            // Added last, once roles.tenant_id and its index exist. Deleting a tenant deletes its
            // roles in the database. Roles with a null tenant_id are not checked against tenants.
            migrationBuilder.AddForeignKey(
                name: "FK_R_tntroles",
                table: "roles",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Reverses Up. It removes the roles foreign key and the new tables first, then the keys
        /// and indexes, then the added columns, and finally restores the old key and unique
        /// indexes. Steps that rebuild unique constraints fail if the data no longer fits them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Must be dropped before roles.tenant_id, which it references, is dropped further
            // down.
            migrationBuilder.DropForeignKey(
                name: "FK_R_tntroles",
                table: "roles");

            // Dropping the four new tables discards all their rows.
            migrationBuilder.DropTable(
                name: "external_user_tokens");

            // The foreign keys of this table are dropped along with it.
            migrationBuilder.DropTable(
                name: "tenant_prop_restrictions");

            // Drops the per-tenant settings blobs, together with their cascade to tenants.
            migrationBuilder.DropTable(
                name: "tenant_settings");

            // Drops every user's default tenant choice.
            migrationBuilder.DropTable(
                name: "user_default_tenants");

            // Removes the composite key so that the single-column key on user_id can be restored
            // further down.
            migrationBuilder.DropPrimaryKey(
                name: "PK_UT_tid_uid",
                table: "user_tenants");

            // Only needed while the composite key led with tenant_id.
            migrationBuilder.DropIndex(
                name: "IX_UT_uid",
                table: "user_tenants");

            // Dropped here and recreated as unique at the end of Down.
            migrationBuilder.DropIndex(
                name: "IX_T_name",
                table: "tenants");

            // The path index must go before path is renamed.
            migrationBuilder.DropIndex(
                name: "IX_T_path",
                table: "tenants");

            // Depends on parent_tenant_id, which is dropped below.
            migrationBuilder.DropIndex(
                name: "IX_T_ptid_tname",
                table: "tenants");

            // Dropped here and recreated as unique at the end of Down.
            migrationBuilder.DropIndex(
                name: "IX_R_name",
                table: "roles");

            // Indexes on roles.tenant_id must be removed before that column is dropped.
            migrationBuilder.DropIndex(
                name: "IX_R_tntid",
                table: "roles");

            // Removes the (name, tenant_id) uniqueness ahead of dropping tenant_id.
            migrationBuilder.DropIndex(
                name: "IX_R_rname_tntid",
                table: "roles");

            // Drops the tenants columns added by Up, together with their values.
            migrationBuilder.DropColumn(
                name: "create_time",
                table: "tenants");

            migrationBuilder.DropColumn(
                name: "order",
                table: "tenants");

            migrationBuilder.DropColumn(
                name: "parent_tenant_id",
                table: "tenants");

            // Safe to drop here only because FK_R_tntroles and both indexes on this column were
            // removed earlier in Down.
            migrationBuilder.DropColumn(
                name: "tenant_id",
                table: "roles");

            // Renaming keeps the column and its contents: a tenant's path value becomes its
            // from_email value. The column does not revert to the data it held before Up.
            migrationBuilder.RenameColumn(
                name: "path",
                table: "tenants",
                newName: "from_email");

            // Fails if any user still belongs to more than one tenant, because user_id must then
            // be unique in user_tenants.
            migrationBuilder.AddPrimaryKey(
                name: "PK_user_tenants",
                table: "user_tenants",
                column: "user_id");

            // Fails if two tenants now share a name, which Up allowed for tenants with different
            // parents.
            migrationBuilder.CreateIndex(
                name: "IX_T_name",
                table: "tenants",
                column: "name",
                unique: true);

            // Fails if the same role name exists under more than one tenant.
            migrationBuilder.CreateIndex(
                name: "IX_R_name",
                table: "roles",
                column: "name",
                unique: true);
        }

        /// <summary>
        /// Describes every entity, key, index and relationship as they should exist after Up. It
        /// changes nothing in the database.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // SerialColumn makes Npgsql generate integer keys from serial columns, and 63 is
            // PostgreSQL's identifier length limit, which EF Core applies when it builds
            // constraint and index names.
            modelBuilder
                .HasAnnotation("Npgsql:ValueGenerationStrategy", Npgsql.EntityFrameworkCore.PostgreSQL.Metadata.NpgsqlValueGenerationStrategy.SerialColumn)
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // A resource lists each claim type once: the key (ApiResourceName, Type) rejects
            // repeats. The single-column index serves lookups by resource alone.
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

            // The resource's name is its key, so renaming a resource means changing the key, which
            // cascades to claims, scopes and secrets through the relationships declared below.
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

            // A join between API resources and scopes. The key lets a scope link to many
            // resources, but each resource–scope pair appears only once, and separate indexes
            // support lookups from either side.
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

            // Scope claims follow the same pattern as resource claims, keyed by (ApiScopeName,
            // Type).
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

            // Keyed by name, like API resources; ApiResourceScopeModel and ApiScopeClaimModel
            // point at this key.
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

            // Keyed by (ApiResourceName, Type), so a resource can hold only one secret of each
            // type. Expiration is nullable, while Created is required.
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

            // Both Name and PropName are required. Name must be unique, but several mappings may
            // share the same PropName.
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

            // A client has at most one claim row per type, so the key (ClientId, Type) leaves room
            // for a single Value per type.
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

            // Each origin is stored once per client.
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

            // Each grant type is stored once per client.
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

            // Each provider name is stored once per client.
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

            // The principal for every client_* child table below. ClientName and ClientSecret are
            // required, and the integer columns hold lifetimes and enum-like codes as plain ints.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientModel", b =>
                {
                    b.Property<string>("ClientId")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("client_id");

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

            // The key includes the full URI, so the same URI cannot be registered twice for one
            // client.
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

            // Same shape as the logout redirect URIs, but stored in a separate table.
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

            // Each allowed scope is stored once per client.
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

            // Lists the allowed values of a custom property; the key (CustomizePropertyId, Value)
            // rejects repeated values.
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

            // Name is unique but not required, so in the model several properties could have a
            // null name, because PostgreSQL does not compare nulls as equal.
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

            // A standalone settings row with no relationships. The port and sender type are plain
            // ints, and the other settings are nullable strings.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.EmailSettingModel", b =>
                {
                    b.Property<string>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("id");

                    b.Property<int>("EmailSenderType")
                        .HasColumnName("email_sender_type");

                    b.Property<bool>("EnableSSL")
                        .HasColumnName("enable_ssl");

                    b.Property<string>("GoogleClientId")
                        .HasColumnName("google_client_id");

                    b.Property<string>("GoogleClientSecret")
                        .HasColumnName("google_client_secret");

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

            // Keyed by provider name, with the settings held as one text value.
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

            // Holds name/value pairs for an external user, with one value per name per user.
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

            // ExternalProvider, ExternalUserId and ExternalUserName are required, but there is no
            // unique index on them, so the same external id may appear under several rows.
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

            // Model side of the external_user_tokens table created in Up. It declares no
            // relationship, in line with the table having no foreign key.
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

            // A keyed store whose Data is limited to 8000 characters in the model.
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

            // Keyed by Key. Expiration is nullable, so a grant may have no expiry time, and Data
            // has the same 8000-character limit.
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
                        .HasMaxLength(8000)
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

            // Groups form a tree in the same way as tenants: ParentGroupId is indexed but not a
            // declared relationship, and Path must be unique, with nulls not compared as equal.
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

            // Claim types per identity resource, keyed by (IdentityResourceName, Type).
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

            // Keyed by name; it is the principal of IdentityResourceClaimModel.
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

            // The table and column names here differ from the property names and are used exactly
            // as written. EF Core quotes identifiers, so the characters in these names reach
            // PostgreSQL unchanged.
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

            // Keeps an error count and the last attempt time in UTC per row. Lookups by username
            // use IX_LL_name, which is not unique.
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

            // Permissions are keyed by name; RolePermissionModel stores that name with no foreign
            // key to this table.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.PermissionModel", b =>
                {
                    b.Property<string>("Name")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("name");

                    b.Property<string>("Description")
                        .HasColumnName("description");

                    b.Property<bool>("Enabled")
                        .HasColumnName("enabled");

                    b.Property<int>("Order")
                        .HasColumnName("order");

                    b.HasKey("Name");

                    b.ToTable("permissions");
                });

            // Code and Email are required. ConfirmTime stays null until it is set, and UserId is a
            // plain column with no relationship.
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

            // The key (InnerRoleId, ExternalRole) allows one external role to map to several inner
            // roles; IX_RM_er serves lookups that start from the external side.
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

            // Model view of roles after Up: the name is indexed on its own without uniqueness, and
            // it is unique only together with TenantId.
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

            // The permission name is kept as a string in the key; only RoleId is tied to another
            // table, through FK_RP_role_perm below.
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

            // Ordinal is a plain int that gives providers their order; the Enabled flag is stored
            // alongside it.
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

            // CompanyName is the key, so each distinct name holds one configuration row. Images,
            // CSS and HTML are stored as byte arrays.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.SystemConfigModel", b =>
                {
                    b.Property<string>("CompanyName")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("company_name");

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

            // Tenant model after Up. Name is required and unique only among siblings, Path is
            // unique, and ParentTenantId is indexed only as the first column of IX_T_ptid_tname,
            // with no declared relationship to the parent.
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

            // Tenant property definitions. Name is required and unique, and ValueType is stored as
            // an int.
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

            // Model side of tenant_prop_restrictions. The key and the unique index cover the same
            // pair.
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

                    // This index has no explicit name, so EF Core derives one by convention. It
                    // serves lookups by property alone, which the key does not serve because it
                    // starts with TenantId.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // IX_TPV_tid_tpid is not unique, so several value rows may exist for one tenant and
            // property pair; each row has its own Id.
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

            // Model side of tenant_settings. The three-column unique index is what limits each
            // tenant to one row per plugin key and group key.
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
                        .IsRequired()
                        .HasColumnName("tenant_id");

                    b.HasKey("Id");

                    b.HasIndex("TenantId", "PluginKey", "SettingsGroupKey")
                        .IsUnique()
                        .HasName("IX_TS_tid_pkey_grpkey");

                    b.ToTable("tenant_settings");
                });

            // UserId is both the key and the foreign key to users, which makes this a one-to-one
            // table with at most one avatar per user.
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

            // Extra claims per user, with one value per claim name.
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

            // Matches the table created in Up. TenantId is a plain column, not a relationship.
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

            // A membership join whose key starts with GroupId. The separate UserId index and the
            // reversed unique index serve lookups that start from the user.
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

            // The key is ExternalUserId, so each external user maps to at most one inner user,
            // while an inner user can have several external ids.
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

            // The same username or email may exist under different ProviderId values but not twice
            // under one. Rows with a null email or username are not compared with each other by
            // the unique indexes.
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

                    b.HasIndex("Email", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_email_pid");

                    b.HasIndex("Username", "ProviderId")
                        .IsUnique()
                        .HasName("IX_U_name_pid");

                    b.ToTable("users");
                });

            // Like the tenant property values, IX_UP_uid_pid is not unique, so one user can hold
            // several rows for the same property.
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

            // Each user–role pair appears once, and both sides are indexed for lookups.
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

            // Model form of the composite key and the two single-column indexes on user_tenants.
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

            // Relationships come in a second pass, after every entity is defined, so each HasOne
            // can refer to its principal type by name. All of them cascade, so deleting a
            // principal row deletes its dependents in the database.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    // Deleting an API resource deletes its claim rows.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // Deleting either the resource or the scope removes their link rows.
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
                    // Deleting a scope deletes its claim rows.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiScopeModel", "ApiScope")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiScopeName")
                        .HasConstraintName("FK_ASC_as_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiSecretModel", b =>
                {
                    // Deleting an API resource deletes its secrets.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ClientClaimModel", b =>
                {
                    // Every client child table cascades from ClientModel, so deleting a client
                    // removes its claims, origins, grant types, restrictions, URIs and scopes
                    // together.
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
                    // Deleting a custom property removes its allowed values, and through
                    // FK_UP_prop_uprop below its per-user values as well.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
                    // Deleting an external user removes its attribute rows.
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
                    // Model form of FK_R_tntroles added in Up. Deleting a tenant deletes its
                    // roles, and each deleted role then cascades on to its permissions and user
                    // role rows through the relationships below.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantRoles")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_R_tntroles")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.RolePermissionModel", b =>
                {
                    // Deleting a role removes its permission rows.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_RP_role_perm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
                    // Matches FK_TPR_tnt_tpr created in Up.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropRestrictions")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPR_tnt_tpr")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Matches FK_TPR_tprop_tpr created in Up.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantpropRestrictions")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPR_tprop_tpr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropValueModel", b =>
                {
                    // Deleting a tenant removes all of its property values.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TPV_tnt_tpv")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a property definition removes its values for every tenant.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantPropModel", "TenantProp")
                        .WithMany("TenantPropValues")
                        .HasForeignKey("TenantPropId")
                        .HasConstraintName("FK_TPV_tp_tpv")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    // Matches FK_TS_tnt_tsets created in Up.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TS_tnt_tsets")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    // One-to-one: the foreign key type has to be named because either side could
                    // hold it, and here the avatar holds it. Deleting a user deletes the avatar.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    // Deleting a user removes the user's extra claims.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // Deleting a group removes its memberships.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.GroupModel", "Group")
                        .WithMany("UserGroups")
                        .HasForeignKey("GroupId")
                        .HasConstraintName("FK_UG_grp_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a user removes the user's group memberships.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserGroups")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UG_user_ugrp")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserPropertyModel", b =>
                {
                    // Deleting a custom property removes every user's value for it.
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
                    // Deleting a role removes its user assignments.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("UserRoles")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_UR_role_urole")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a user removes the user's role assignments.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserRoles")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UR_user_urole")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserTenantModel", b =>
                {
                    // Deleting a tenant removes its membership rows.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a user removes every tenant membership the user has.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("UserTenants")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UT_user_utnt")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
