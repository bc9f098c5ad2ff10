/*
 * Moves the MySQL identity schema to tenants that can nest: Up gives each tenant a parent, a path,
 * an order and a creation time, ties roles to a tenant, lets one user belong to several tenants,
 * and adds tables for external user tokens, per-tenant property restrictions, per-tenant settings
 * and per-user default tenants. Down reverses these steps, dropping the new tables and columns and
 * putting back the earlier keys and unique indexes. EF Core runs Up when the migration is applied
 * and Down when it is reverted, executing each call in the order written. Several calls are placed
 * so that MySQL is never asked to drop or build a key while a foreign key still leans on the old
 * one. BuildTargetModel states the full entity model as it stands after Up, which EF Core reads as
 * this migration's target state.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    /// <summary>
    /// The DbContext attribute binds the migration to MySqlISDbContext, so it is found and applied
    /// only for that context. The Migration attribute gives the id that EF Core sorts migrations by
    /// and writes to its history table once Up completes, so later migrations run after this one.
    /// </summary>
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20200721025042_MultilevelTenants")]
    public class MultilevelTenants : Migration
    {
        /// <summary>
        /// Runs in three phases: it removes constraints and columns that block the change, then
        /// adds the new columns and keys, then creates the new tables and indexes. The roles
        /// foreign key comes last so that the index it can use already exists. Every step works on
        /// existing rows, so each added non-null column carries a default value for rows already
        /// present.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The foreign key on user_tenants.user_id must go before PK_user_tenants, because
            // MySQL needs an index behind every foreign key and the old single-column key on
            // user_id is that index. The key is added back at the AddForeignKey step further down,
            // before the composite key replaces the old one.
            migrationBuilder.DropForeignKey(
                name: "FK_UT_user_utnt",
                table: "user_tenants");

            // The old key covered only user_id, so a user could appear in at most one row of
            // user_tenants, which means one tenant per user. Dropping it is what lets the
            // composite key below allow many tenants per user.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_tenants",
                table: "user_tenants");

            // IX_T_name was unique on tenants.name. It is dropped here and created again below
            // without uniqueness, because under nesting a name only has to be unique among
            // siblings, a rule kept by IX_T_ptid_tname instead.
            migrationBuilder.DropIndex(
                name: "IX_T_name",
                table: "tenants");

            // IX_R_name was unique on roles.name. Like the tenant name index, it comes back below
            // as a plain index, and uniqueness moves to the pair of name and tenant_id in
            // IX_R_rname_tntid.
            migrationBuilder.DropIndex(
                name: "IX_R_name",
                table: "roles");

            // The from_email values are not copied anywhere, so applying Up discards them. Down
            // does not restore them: it renames path to from_email, so after a round trip that
            // column holds whatever path held.
            migrationBuilder.DropColumn(
                name: "from_email",
                table: "tenants");

            // path is added as a nullable string, so every existing tenant starts with NULL. The
            // unique index IX_T_path created later accepts that, because a MySQL unique index does
            // not compare NULL values with each other.
            migrationBuilder.AddColumn<string>(
                name: "path",
                table: "tenants",
                nullable: true);

            // The column is given the same nullable string type AddColumn has just created, so
            // this call leaves path as it is.
            migrationBuilder.AlterColumn<string>(
                name: "path",
                table: "tenants",
                nullable: true,
                oldClrType: typeof(string),
                oldNullable: true);

            // The column is non-null, so existing rows need a value. Every tenant already present
            // gets year 1, January 1, 00:00:00 with unspecified kind, and only rows written later
            // carry a real creation time.
            migrationBuilder.AddColumn<DateTime>(
                name: "create_time",
                table: "tenants",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            // Existing tenants all receive 0. The column name order is a MySQL reserved word, so
            // any hand-written SQL against it has to quote it.
            migrationBuilder.AddColumn<int>(
                name: "order",
                table: "tenants",
                nullable: false,
                defaultValue: 0);

            // Nullable, so every existing tenant becomes a root with no parent. Together with path
            // and the unique pair index on parent and name created below, this column is what
            // makes tenants form a tree.
            migrationBuilder.AddColumn<string>(
                name: "parent_tenant_id",
                table: "tenants",
                nullable: true);

            // Existing roles get NULL and stay tied to no tenant. The cascading foreign key added
            // at the end of Up acts only on rows whose tenant_id is set, so roles with NULL
            // survive any tenant delete.
            migrationBuilder.AddColumn<string>(
                name: "tenant_id",
                table: "roles",
                nullable: true);

            // The foreign key is restored before the new primary key is added. At this point no
            // index on user_id exists, and MySQL builds one for the foreign key itself when none
            // is present, so the statement succeeds. Deleting a user still deletes that user's
            // tenant memberships.
            migrationBuilder.AddForeignKey(
                name: "FK_UT_user_utnt",
                table: "user_tenants",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // The key is ordered tenant_id first, then user_id, so one user can now have a row for
            // each tenant. For example, rows (t1, u1) and (t2, u1) are both accepted, while a
            // second (t1, u1) is rejected. Because user_id is not the leading column, this key
            // alone cannot serve lookups by user, which is why IX_UT_uid is created below.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UT_tid_uid",
                table: "user_tenants",
                columns: new[] { "tenant_id", "user_id" });

            // A standalone table keyed only by id. Neither provider nor user_id has a foreign key
            // or an index here, so lookups by user scan the table. Both the token and the custom
            // payload are opaque byte arrays whose format this schema does not fix.
            migrationBuilder.CreateTable(
                name: "external_user_tokens",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    provider = table.Column<string>(nullable: true),
                    user_id = table.Column<string>(nullable: true),
                    token_data = table.Column<byte[]>(nullable: true),
                    custom_data = table.Column<byte[]>(nullable: true),
                    create_time = table.Column<DateTime>(nullable: false)
                },
                constraints: table =>
                {
                    // The key is the string id, so callers must supply a unique id on insert. The
                    // target model below marks it as generated on add.
                    table.PrimaryKey("PK_external_user_tokens", x => x.id);
                });

            // Holds at most one row for each pair of tenant and tenant property, with two flags
            // saying whether sub-tenants may view or edit that property. The foreign key on
            // tenant_prop_id requires the tenant_props table to exist already, or creating this
            // table fails.
            migrationBuilder.CreateTable(
                name: "tenant_prop_restrictions",
                columns: table => new
                {
                    tenant_id = table.Column<string>(nullable: false),
                    tenant_prop_id = table.Column<string>(nullable: false),
                    allow_sub_tenant_viewing = table.Column<bool>(nullable: false),
                    allow_sub_tenant_editing = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    // The composite key is the rule that makes a restriction unique per tenant and
                    // property. A second restriction for the same pair fails on insert instead of
                    // adding a second set of flags.
                    table.PrimaryKey("PK_TPR_tid_pid", x => new { x.tenant_id, x.tenant_prop_id });
                    // The foreign key cascades, so deleting a tenant removes all of its property
                    // restrictions along with it.
                    table.ForeignKey(
                        name: "FK_TPR_tnt_tpr",
                        column: x => x.tenant_id,
                        principalTable: "tenants",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // This one cascades from the property side as well: deleting a tenant property
                    // removes its restriction rows in every tenant.
                    table.ForeignKey(
                        name: "FK_TPR_tprop_tpr",
                        column: x => x.tenant_prop_id,
                        principalTable: "tenant_props",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Stores opaque settings bytes per tenant, grouped by plugin key and settings group
            // key. tenant_id is required, and each row is keyed by its own string id rather than
            // by that triple; the triple is kept unique by IX_TS_tid_pkey_grpkey below.
            migrationBuilder.CreateTable(
                name: "tenant_settings",
                columns: table => new
                {
                    id = table.Column<string>(nullable: false),
                    tenant_id = table.Column<string>(nullable: false),
                    plugin_key = table.Column<string>(nullable: true),
                    settings_group_key = table.Column<string>(nullable: true),
                    settings = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_tenant_settings", x => x.id);
                    // The foreign key cascades, so deleting a tenant deletes all of its settings
                    // rows.
                    table.ForeignKey(
                        name: "FK_TS_tnt_tsets",
                        column: x => x.tenant_id,
                        principalTable: "tenants",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Records one default tenant per user and provider pair. tenant_id is nullable and has
            // no foreign key, so a row may name no tenant at all or a tenant id that is no longer
            // present.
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
                    // The key is on user_id and user_provider together, so the same user id can
                    // hold a separate default for each provider. For example, (u1, local) and (u1,
                    // ldap) may coexist as two rows.
                    table.PrimaryKey("PK_UDT_uid_uidp", x => new { x.user_id, x.user_provider });
                });

            // This gives lookups of user_tenants by user a leading-column index, which the
            // composite key cannot provide. MySQL may also use it in place of the index it built
            // itself for FK_UT_user_utnt.
            migrationBuilder.CreateIndex(
                name: "IX_UT_uid",
                table: "user_tenants",
                column: "user_id");

            // The tenant name index returns here without uniqueness, so it now speeds up searches
            // by name but does not reject duplicate names.
            migrationBuilder.CreateIndex(
                name: "IX_T_name",
                table: "tenants",
                column: "name");

            // Each non-null path may appear on only one tenant. Rows still holding NULL, such as
            // every tenant that existed before this migration, do not clash with one another.
            migrationBuilder.CreateIndex(
                name: "IX_T_path",
                table: "tenants",
                column: "path",
                unique: true);

            // Names must be unique among the children of one parent. For example, two tenants
            // named Sales under parents p1 and p2 are allowed, while a second Sales under p1 is
            // rejected. MySQL does not compare NULLs in a unique index, so this index does not
            // stop two root tenants, whose parent is NULL, from sharing a name.
            migrationBuilder.CreateIndex(
                name: "IX_T_ptid_tname",
                table: "tenants",
                columns: new[] { "parent_tenant_id", "name" },
                unique: true);

            // The role name index also comes back non-unique, leaving uniqueness to the pair index
            // IX_R_rname_tntid below.
            migrationBuilder.CreateIndex(
                name: "IX_R_name",
                table: "roles",
                column: "name");

            // Created before FK_R_tntroles is added, so MySQL can use this index for that foreign
            // key instead of building its own.
            migrationBuilder.CreateIndex(
                name: "IX_R_tntid",
                table: "roles",
                column: "tenant_id");

            // Role names must be unique within a tenant. The same name may be reused across
            // tenants, for example Admin in t1 and Admin in t2. Roles whose tenant_id is NULL are
            // not compared with one another by this index.
            migrationBuilder.CreateIndex(
                name: "IX_R_rname_tntid",
                table: "roles",
                columns: new[] { "name", "tenant_id" },
                unique: true);

            // The index covers the same columns in the same order as PK_TPR_tid_pid.
            migrationBuilder.CreateIndex(
                name: "IX_TPR_tid_tpid",
                table: "tenant_prop_restrictions",
                columns: new[] { "tenant_id", "tenant_prop_id" },
                unique: true);

            // A tenant can keep only one settings row for each combination of plugin key and group
            // key. Since MySQL does not compare NULLs in unique indexes, rows in which either key
            // is NULL are not checked against each other.
            migrationBuilder.CreateIndex(
                name: "IX_TS_tid_pkey_grpkey",
                table: "tenant_settings",
                columns: new[] { "tenant_id", "plugin_key", "settings_group_key" },
                unique: true);

            // The index covers the same two columns, in the same order, as the primary key
            // PK_UDT_uid_uidp.
            migrationBuilder.CreateIndex(
                name: "IX_UDT_uid_uidp",
                table: "user_default_tenants",
                columns: new[] { "user_id", "user_provider" },
                unique: true);

            // Added last, once tenant_id, IX_R_tntid and the tenant table changes are all in
            // place. The foreign key cascades, so deleting a tenant deletes every role that
            // belongs to it, and through the cascades in the model, those roles' permission and
            // user-role rows go with them.
            migrationBuilder.AddForeignKey(
                name: "FK_R_tntroles",
                table: "roles",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        /// <summary>
        /// Steps run roughly in reverse of Up. Foreign keys are dropped before the indexes and
        /// columns they rely on, and the old keys are added back before their foreign key.
        /// Restoring the old unique indexes and the single-column user key can fail if the data now
        /// breaks them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // This must come before IX_R_tntid and roles.tenant_id are dropped, since MySQL will
            // not drop an index or a column that a foreign key still uses.
            migrationBuilder.DropForeignKey(
                name: "FK_R_tntroles",
                table: "roles");

            // No foreign key points at any of the four new tables, so they can be dropped in any
            // order among themselves. Dropping tenant_prop_restrictions and tenant_settings also
            // removes their own foreign keys to tenants and tenant_props.
            migrationBuilder.DropTable(
                name: "external_user_tokens");

            migrationBuilder.DropTable(
                name: "tenant_prop_restrictions");

            migrationBuilder.DropTable(
                name: "tenant_settings");

            migrationBuilder.DropTable(
                name: "user_default_tenants");

            // MySQL will not drop an index that the foreign key on user_id still uses, so the
            // foreign key is dropped here and added back once the old key exists.
            migrationBuilder.DropForeignKey(
                name: "FK_UT_user_utnt",
                table: "user_tenants");

            // The composite key goes before the old single-column key is added back, because a
            // table holds only one primary key at a time.
            migrationBuilder.DropPrimaryKey(
                name: "PK_UT_tid_uid",
                table: "user_tenants");

            // Dropped while no foreign key exists on user_id, so MySQL has no reason to refuse.
            migrationBuilder.DropIndex(
                name: "IX_UT_uid",
                table: "user_tenants");

            // The non-unique name index is dropped so that a unique index of the same name can be
            // created at the end of Down.
            migrationBuilder.DropIndex(
                name: "IX_T_name",
                table: "tenants");

            // Dropped before path is renamed, so no unique index is carried over onto from_email.
            migrationBuilder.DropIndex(
                name: "IX_T_path",
                table: "tenants");

            // This index refers to parent_tenant_id, so it has to be dropped before that column is
            // removed below.
            migrationBuilder.DropIndex(
                name: "IX_T_ptid_tname",
                table: "tenants");

            // Like the tenant name index, this one is dropped here and recreated as unique at the
            // end of Down.
            migrationBuilder.DropIndex(
                name: "IX_R_name",
                table: "roles");

            migrationBuilder.DropIndex(
                name: "IX_R_tntid",
                table: "roles");

            // This index refers to roles.tenant_id, so it has to go before that column is dropped.
            migrationBuilder.DropIndex(
                name: "IX_R_rname_tntid",
                table: "roles");

            // Creation times are discarded; applying Up again would reset every tenant to the
            // default year-1 value.
            migrationBuilder.DropColumn(
                name: "create_time",
                table: "tenants");

            migrationBuilder.DropColumn(
                name: "order",
                table: "tenants");

            // Dropping this column removes the parent links, so every tenant becomes a flat,
            // top-level entry once more.
            migrationBuilder.DropColumn(
                name: "parent_tenant_id",
                table: "tenants");

            // Removing this column detaches every role from its tenant. Roles that shared a name
            // in different tenants become duplicates by name, which the unique IX_R_name recreated
            // below will reject.
            migrationBuilder.DropColumn(
                name: "tenant_id",
                table: "roles");

            // A rename keeps the data, so the values that path held end up in from_email rather
            // than the email values discarded by Up.
            migrationBuilder.RenameColumn(
                name: "path",
                table: "tenants",
                newName: "from_email");

            // The column keeps the same nullable string type it had, so this call does not change
            // it.
            migrationBuilder.AlterColumn<string>(
                name: "from_email",
                table: "tenants",
                nullable: true,
                oldClrType: typeof(string),
                oldNullable: true);

            // Fails if any user still belongs to more than one tenant. For example, rows (t1, u1)
            // and (t2, u1) give user_id u1 twice, and MySQL rejects the key, leaving the remaining
            // Down steps unapplied.
            migrationBuilder.AddPrimaryKey(
                name: "PK_user_tenants",
                table: "user_tenants",
                column: "user_id");

            // Added only after PK_user_tenants exists, so MySQL uses that key as the index behind
            // the foreign key, which is the arrangement Up had to undo first.
            migrationBuilder.AddForeignKey(
                name: "FK_UT_user_utnt",
                table: "user_tenants",
                column: "user_id",
                principalTable: "users",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);

            // Fails if two tenants share a name. This can happen after Up when sibling names are
            // unique but the same name sits under different parents, such as Sales under both p1
            // and p2.
            migrationBuilder.CreateIndex(
                name: "IX_T_name",
                table: "tenants",
                column: "name",
                unique: true);

            // Fails if two roles share a name, for example Admin created in two different tenants
            // after Up.
            migrationBuilder.CreateIndex(
                name: "IX_R_name",
                table: "roles",
                column: "name",
                unique: true);
        }

        /// <summary>
        /// Declares every entity as it stands after Up, with its columns, keys, indexes and table
        /// names, then declares the relationships in a second pass once all entities are known.
        /// Entity types are named by string, not by CLR type, so the description stays fixed even
        /// if the model classes later change.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Relational:MaxIdentifierLength 64 matches the MySQL limit on identifier length, so
            // every constraint and index name in this model has to fit within 64 characters.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.6-servicing-10079")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            // A pattern repeated by most of the child tables below: the primary key is the pair of
            // owner and value, a unique index covers that same pair, and a second index covers the
            // owner column alone. As a result, each claim type appears only once per API resource.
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

            // Keyed by name rather than by a generated id, so renaming a resource means changing
            // the key value that its claims, scopes and secrets refer to.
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

            // A join table between API resources and API scopes. The separate index on
            // api_scope_name serves lookups from the scope side, which the composite key, led by
            // api_resource_name, cannot serve.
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

            // Because the key is the pair of resource name and type, a resource can hold only one
            // secret of each type. A second secret of the same type is rejected instead of being
            // added alongside the first.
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

                    // Nullable, so a secret can be stored without any expiration time.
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

            // Name is unique while PropName is only indexed, so two claim names may map to the
            // same property but one claim name can never map to two properties.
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

            // The client row, keyed by client_id. Its lifetimes and token type codes are stored as
            // plain ints, and its child tables below each cascade from this key.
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

                    // Both client_name and client_secret are marked required, so inserting a
                    // client without either fails.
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

            // Lists the allowed values of a custom property. The composite key rejects the same
            // value listed twice for a single property.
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

            // The unique index on name means two custom properties cannot share a name, although
            // the column itself is not marked required.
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

            // A single flat row of mail sender settings keyed by a string id; the int
            // email_sender_type selects among sender kinds that this model does not spell out.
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

            // Provider, external user id and external user name are required, but no index makes
            // the pair of provider and external id unique, so the same external id may appear
            // under several rows.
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

            // Matches the external_user_tokens table created in Up, mapped to its model
            // properties, with no relationships to other entities.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.GoogleDataModel", b =>
                {
                    b.Property<string>("Key")
                        .ValueGeneratedOnAdd()
                        .HasColumnName("key");

                    // The data column is capped at 8000 characters in the model.
                    b.Property<string>("Data")
                        .HasColumnName("data")
                        .HasMaxLength(8000);

                    b.HasKey("Key");

                    b.ToTable("google_data");
                });

            // Grant rows are keyed by a string key. Expiration is nullable, so a grant may be
            // stored without any expiry time.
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

            // Groups already have the tree shape that Up gives tenants, with a parent id, a unique
            // path and a creator. Unlike tenants, there is no unique pair index on parent and
            // name, so sibling groups may share a name.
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

            // The table and column names here do not follow the property names, so any SQL that
            // reaches this table must use these exact identifiers. CreationDateStr holds its value
            // as a string, not a DateTime.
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

            // One row per login record, holding an error count and the time of the last attempt in
            // UTC; it is indexed by username for lookups.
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

            // Permissions are keyed by name and carry an int order column, which has the same
            // reserved-word name as the one on tenants.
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

            // Code and email are required. ConfirmTime stays NULL until it is set, while
            // CreationTime and ExpireTime are always present.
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

            // The key leads with inner_role_id, while the unique index leads with external_role.
            // This lets lookups in either direction use a leading-column index, and a mapping pair
            // can be stored only once.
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

            // Matches the roles table after Up: the name index is plain, tenant_id has its own
            // index, and uniqueness is kept only on the pair of name and tenant_id.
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

            // Providers are keyed by name and ordered by the int ordinal. Their settings are kept
            // as free text in settings_text.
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

            // Keyed by company name, so any change to that name replaces the key value. Images,
            // stylesheet and markup are stored as raw bytes.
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

            // Matches the tenants table after Up, with name required and a nullable parent, path
            // and order. It holds the three indexes that Up creates: a plain index on name, a
            // unique path, and a unique pair of parent and name.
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

            // Tenant properties need a name, and that name is unique across all tenants because
            // the unique index is on name alone.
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

                    // This index has no explicit name, so EF Core gives it its conventional name.
                    // It gives lookups by tenant_prop_id a leading-column index.
                    b.HasIndex("TenantPropId");

                    b.HasIndex("TenantId", "TenantPropId")
                        .IsUnique()
                        .HasName("IX_TPR_tid_tpid");

                    b.ToTable("tenant_prop_restrictions");
                });

            // Property values have their own id key, and the index on tenant and property together
            // is not unique. A tenant can therefore hold several value rows for one property,
            // unlike restrictions, where that pair is the key.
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

            // The settings row is keyed by its own id, while the unique triple of tenant, plugin
            // key and group key stops a tenant from holding two rows for the same plugin and
            // group.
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

            // The avatar row is keyed by user_id alone, so each user has at most one avatar row.
            // The relationship below makes it a one-to-one link with the user.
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

            // Matches the user_default_tenants table from Up. No relationship to tenants or users
            // is declared for it anywhere in this model.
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

            // The key leads with group_id and the unique index leads with user_id, so membership
            // lookups from either side use a leading-column index.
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

            // Each external user id maps to at most one inner user because external_user_id is the
            // key. One inner user may have several external ids.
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

            // Email and username are each unique only together with provider_id. For example, jdoe
            // may exist once for the local provider and again for another provider, but not twice
            // under the same provider.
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

            // The index on user and property together is not unique, so a user can hold several
            // values for one property, each as a separate row with its own id.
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

            // A user can hold each role once, as the composite key of user and role enforces,
            // while the separate role index serves lookups of users by role.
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

            // Matches user_tenants after Up, with the composite key led by tenant_id and separate
            // indexes on each column for lookups from either side.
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

            // The relationship pass begins here. Each block names the principal entity, the
            // navigation properties on both sides, the foreign key column and the constraint name,
            // and sets cascading delete, so removing a parent row removes its dependent rows.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("UserClaims")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_ARC_ar_uc")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceScopeModel", b =>
                {
                    // A join entity with two principals, so deleting either an API resource or an
                    // API scope removes the links between them.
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
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.ApiResourceModel", "ApiResource")
                        .WithMany("ApiSecrets")
                        .HasForeignKey("ApiResourceName")
                        .HasConstraintName("FK_AS_ar_as")
                        .OnDelete(DeleteBehavior.Cascade);
                });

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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyAvailableValueModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.CustomizePropertyModel", "CustomizeProperty")
                        .WithMany("AvailableValues")
                        .HasForeignKey("CustomizePropertyId")
                        .HasConstraintName("FK_CPAV_cp_av")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.ExternalUserAttributeModel", b =>
                {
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

            // Ties each role to an optional tenant through FK_R_tntroles, the foreign key that Up
            // adds last. Deleting a tenant cascades to its roles and, through the role
            // relationships below, to their permissions and user-role rows.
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
                    // Deleting a role removes its permission grants.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.RoleModel", "Role")
                        .WithMany("Permissions")
                        .HasForeignKey("RoleId")
                        .HasConstraintName("FK_RP_role_perm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Matches the two cascading foreign keys that Up creates on tenant_prop_restrictions,
            // so deleting either the tenant or the property removes the restriction.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantPropRestrictionModel", b =>
                {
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

            // Values cascade from both the tenant and the property, so deleting a property clears
            // its values in every tenant.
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

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.TenantSettingModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("TenantSettings")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_TS_tnt_tsets")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // A one-to-one relationship needs the dependent type named in HasForeignKey to say
            // which side holds the key. Here the avatar holds user_id, and deleting a user removes
            // the avatar.
            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithOne("UserAvatar")
                        .HasForeignKey("GrapeCity.Enterprise.Identity.Database.Models.UserAvatarModel", "UserId")
                        .HasConstraintName("FK_UA_user_uatr")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserClaimModel", b =>
                {
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.UserModel", "User")
                        .WithMany("ExtraClaims")
                        .HasForeignKey("UserId")
                        .HasConstraintName("FK_UC_user_uclm")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("GrapeCity.Enterprise.Identity.Database.Models.UserGroupModel", b =>
                {
                    // Membership rows cascade from both the group and the user, so deleting either
                    // ends the membership.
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
                    // Deleting a custom property removes every user's value for it, and deleting a
                    // user removes that user's property values.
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
                    // A user-role row cascades from both the role and the user, so removing either
                    // ends the assignment.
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
                    // Deleting a tenant removes its user memberships, but not the users
                    // themselves.
                    b.HasOne("GrapeCity.Enterprise.Identity.Database.Models.TenantModel", "Tenant")
                        .WithMany("UserTenants")
                        .HasForeignKey("TenantId")
                        .HasConstraintName("FK_UT_tnt_utnt")
                        .OnDelete(DeleteBehavior.Cascade);

                    // This is FK_UT_user_utnt, the constraint that both Up and Down drop and
                    // re-add around the key changes on user_tenants. Its name here has to match
                    // the name used in those calls.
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
