/*
 * Defines the Up and Down steps of an Entity Framework Core migration bound to the Oracle identity
 * database context. Up builds tables for identity resources, permissions, roles, secrets, claims,
 * user-tenant links and log records, with their keys, foreign keys and secondary indexes. Up runs
 * in a fixed order: it ensures the schema, creates each referenced table before any table that
 * points at it, and adds all indexes only after every table exists. Down reverses this by dropping
 * each link table before the table it references. Some foreign keys in Up target tenants,
 * tenant_props and users, which Up does not create, so those tables must already exist when it
 * runs.
 */
using System;
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    [DbContext(typeof(OracleISDbContext))]
    [Migration("20191104095425_Initialize")]
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Each CreateTable call declares its columns through an anonymous type whose property
        /// names become the column names, and its constraints lambda refers back to those
        /// properties to build keys. Order matters because a foreign key can only be added once its
        /// principal table exists, so roles is created before role_permission and user_role, and
        /// secrets before client_secret_type and user_sec_type.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates the IdentityService schema only when it is absent, so running against a
            // database that already has it does not fail; none of the CreateTable calls below pass
            // a schema argument.
            migrationBuilder.EnsureSchema(
                name: "IdentityService");

            // Identity resources are keyed by a name of up to 50 characters, so two resources
            // cannot share a name; identity_resource_claim later references this key.
            migrationBuilder.CreateTable(
                name: "identity_resources",
                columns: table => new
                {
                    name = table.Column<string>(maxLength: 50, nullable: false),
                    ext_props = table.Column<string>(maxLength: 2000, nullable: true),
                    revision = table.Column<string>(maxLength: 32, nullable: true),
                    description = table.Column<string>(maxLength: 500, nullable: true),
                    display_name = table.Column<string>(maxLength: 500, nullable: true),
                    enabled = table.Column<bool>(nullable: false),
                    show_in_discovery_document = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_identity_resources", x => x.name);
                });

            // The id and several other identifiers here (client_id, tenant_id, source, source_ip,
            // server_ip) are fixed-length 32-character strings, so shorter values are stored
            // blank-padded to 32 characters. Most columns are nullable, but success, level,
            // event_type, time_stamp and source must be given on every insert.
            migrationBuilder.CreateTable(
                name: "log_record",
                columns: table => new
                {
                    id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    success = table.Column<bool>(nullable: false),
                    action = table.Column<string>(maxLength: 64, nullable: true),
                    context = table.Column<string>(maxLength: 1000, nullable: true),
                    category = table.Column<string>(maxLength: 64, nullable: true),
                    level = table.Column<int>(maxLength: 50, nullable: false),
                    event_type = table.Column<int>(maxLength: 50, nullable: false),
                    client_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: true),
                    time_stamp = table.Column<DateTime>(nullable: false),
                    tenant_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: true),
                    source = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    source_ip = table.Column<string>(fixedLength: true, maxLength: 32, nullable: true),
                    server_ip = table.Column<string>(fixedLength: true, maxLength: 32, nullable: true),
                    uri = table.Column<string>(maxLength: 500, nullable: true),
                    request_method = table.Column<string>(maxLength: 500, nullable: true),
                    reserved = table.Column<string>(maxLength: 32, nullable: true),
                    reserved2 = table.Column<string>(maxLength: 32, nullable: true),
                    request_params = table.Column<string>(maxLength: 2000, nullable: true),
                    ext_props = table.Column<string>(maxLength: 2000, nullable: true),
                    note = table.Column<string>(maxLength: 500, nullable: true)
                },
                constraints: table =>
                {
                    // The key is the fixed-width id alone and no value generation is configured
                    // for it, so each insert must carry a distinct id.
                    table.PrimaryKey("PK_log_record", x => x.id);
                });

            // Permissions are keyed by name. The clients and apis columns are plain strings of up
            // to 2000 characters, and no constraint in this migration ties them to other tables.
            // target_type and range are required integers.
            migrationBuilder.CreateTable(
                name: "permissions",
                columns: table => new
                {
                    name = table.Column<string>(maxLength: 50, nullable: false),
                    ext_props = table.Column<string>(maxLength: 2000, nullable: true),
                    revision = table.Column<string>(maxLength: 32, nullable: true),
                    target_type = table.Column<int>(nullable: false),
                    display_name = table.Column<string>(maxLength: 500, nullable: true),
                    description = table.Column<string>(maxLength: 500, nullable: true),
                    range = table.Column<int>(nullable: false),
                    clients = table.Column<string>(maxLength: 2000, nullable: true),
                    apis = table.Column<string>(maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_permissions", x => x.name);
                });

            // Roles are keyed by a fixed-width 32-character id and can form a tree through the
            // nullable parent_id, so a root role stores null there.
            migrationBuilder.CreateTable(
                name: "roles",
                columns: table => new
                {
                    id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    display_name = table.Column<string>(maxLength: 500, nullable: true),
                    description = table.Column<string>(maxLength: 500, nullable: true),
                    is_system = table.Column<bool>(nullable: false),
                    parent_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: true),
                    concurrency_stamp = table.Column<string>(maxLength: 32, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_roles", x => x.id);
                    // This self-referencing key uses Restrict, so deleting a role that still has
                    // child roles fails. The child roles must be reparented or removed first.
                    table.ForeignKey(
                        name: "FK_roles_roles_parent_id",
                        column: x => x.parent_id,
                        principalTable: "roles",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Secrets are keyed by type. Both value and expiration are nullable, so a secret row
            // can exist without a stored value or an expiry.
            migrationBuilder.CreateTable(
                name: "secrets",
                columns: table => new
                {
                    type = table.Column<string>(maxLength: 50, nullable: false),
                    value = table.Column<string>(maxLength: 255, nullable: true),
                    expiration = table.Column<DateTime>(nullable: true),
                    description = table.Column<string>(maxLength: 500, nullable: true),
                    revision = table.Column<string>(maxLength: 32, nullable: true),
                    ext_props = table.Column<string>(maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_secrets", x => x.type);
                });

            migrationBuilder.CreateTable(
                name: "system_claims",
                columns: table => new
                {
                    key = table.Column<string>(maxLength: 50, nullable: false),
                    permission_name = table.Column<string>(maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // The composite key allows one key to appear under many permissions, and one
                    // permission under many keys, but each pair only once.
                    table.PrimaryKey("PK_system_claims", x => new { x.key, x.permission_name });
                    // With Restrict, a permission that any system claim still references cannot be
                    // deleted until those claim rows are removed.
                    table.ForeignKey(
                        name: "FK_system_claims_permissions_permission_name",
                        column: x => x.permission_name,
                        principalTable: "permissions",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Restrict);
                });

            // user_claims uses an integer id as its key. Unlike user_claim below, the same
            // user_id, type and value combination can therefore be stored more than once, and
            // user_id has no foreign key here.
            migrationBuilder.CreateTable(
                name: "user_claims",
                columns: table => new
                {
                    id = table.Column<int>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    user_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    type = table.Column<string>(maxLength: 50, nullable: false),
                    value = table.Column<string>(maxLength: 255, nullable: false),
                    ext_props = table.Column<string>(maxLength: 2000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_user_claims", x => x.id);
                });

            migrationBuilder.CreateTable(
                name: "user_tenants",
                columns: table => new
                {
                    user_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    tenant_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    tenant_prop_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false)
                },
                constraints: table =>
                {
                    // The three-column key lets one user link to the same tenant through several
                    // tenant_prop_id values, each combination once. The table declares no foreign
                    // keys, so none of its ids are checked against other tables.
                    table.PrimaryKey("PK_user_tenants", x => new { x.user_id, x.tenant_id, x.tenant_prop_id });
                });

            migrationBuilder.CreateTable(
                name: "client_secret_type",
                columns: table => new
                {
                    client_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    secret_type = table.Column<string>(maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // client_id leads the key and has no foreign key. Only secret_type is tied to
                    // another table.
                    table.PrimaryKey("PK_client_secret_type", x => new { x.client_id, x.secret_type });
                    // With Restrict, a secret type that any client still uses cannot be deleted
                    // from secrets.
                    table.ForeignKey(
                        name: "FK_client_secret_type_secrets_secret_type",
                        column: x => x.secret_type,
                        principalTable: "secrets",
                        principalColumn: "type",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "user_sec_type",
                columns: table => new
                {
                    user_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    secret_type = table.Column<string>(maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_user_sec_type", x => new { x.user_id, x.secret_type });
                    // This mirrors the client mapping for users: a secret type still linked to any
                    // user blocks deletion of that row in secrets.
                    table.ForeignKey(
                        name: "FK_user_sec_type_secrets_secret_type",
                        column: x => x.secret_type,
                        principalTable: "secrets",
                        principalColumn: "type",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "identity_resource_claim",
                columns: table => new
                {
                    identity_resource_name = table.Column<string>(maxLength: 50, nullable: false),
                    type = table.Column<string>(maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Each identity resource holds each claim type at most once.
                    table.PrimaryKey("PK_IRC_irname_type", x => new { x.identity_resource_name, x.type });
                    // With Cascade, deleting an identity resource also deletes all of its
                    // claim-type rows, so callers need not clear them first.
                    table.ForeignKey(
                        name: "FK_IRC_ir_uc",
                        column: x => x.identity_resource_name,
                        principalTable: "identity_resources",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "role_permission",
                columns: table => new
                {
                    role_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    permission_name = table.Column<string>(maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // The key puts role_id first, so each role lists each permission name at most
                    // once.
                    table.PrimaryKey("PK_RP_rid_pname", x => new { x.role_id, x.permission_name });
                    // Only role_id gets a foreign key. Deleting a role cascades to its permission
                    // rows, while permission_name receives an index below but no foreign key in
                    // this migration.
                    table.ForeignKey(
                        name: "FK_RP_role_perm",
                        column: x => x.role_id,
                        principalTable: "roles",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "user_role",
                columns: table => new
                {
                    tenant_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    user_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    role_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false)
                },
                constraints: table =>
                {
                    // The key order is tenant, user, role, so one user can hold the same role in
                    // different tenants. The separate indexes added below serve lookups by user
                    // alone and by role alone.
                    table.PrimaryKey("PK_user_role", x => new { x.tenant_id, x.user_id, x.role_id });
                    // This key uses Restrict, unlike role_permission's Cascade. Deleting a role
                    // therefore fails while any user_role row still names it, whereas its
                    // role_permission rows are removed automatically once the delete succeeds.
                    table.ForeignKey(
                        name: "FK_user_role_roles_role_id",
                        column: x => x.role_id,
                        principalTable: "roles",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Restrict);
                });

            migrationBuilder.CreateTable(
                name: "user_tp_value",
                columns: table => new
                {
                    tenant_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    tenant_prop_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    value = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false)
                },
                constraints: table =>
                {
                    // Each tenant holds one value per tenant property. For example, a second row
                    // with the same tenant_id and tenant_prop_id is rejected even if its value
                    // differs.
                    table.PrimaryKey("PK_TPV_tid_tpid", x => new { x.tenant_id, x.tenant_prop_id });
                    // This key references tenants, which Up does not create. With Cascade,
                    // deleting a tenant removes its property values.
                    table.ForeignKey(
                        name: "FK_TPV_tnt_tpv",
                        column: x => x.tenant_id,
                        principalTable: "tenants",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    // This key references tenant_props, which Up also does not create. Deleting a
                    // tenant property removes every tenant's value for it.
                    table.ForeignKey(
                        name: "FK_TPV_tp_tpv",
                        column: x => x.tenant_prop_id,
                        principalTable: "tenant_props",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "user_claim",
                columns: table => new
                {
                    user_id = table.Column<string>(fixedLength: true, maxLength: 32, nullable: false),
                    name = table.Column<string>(maxLength: 50, nullable: false)
                },
                constraints: table =>
                {
                    // Each user holds each claim name once; contrast user_claims above, where
                    // repeats are possible.
                    table.PrimaryKey("PK_UC_uid_cname", x => new { x.user_id, x.name });
                    // This key references users, which Up does not create. Deleting a user
                    // cascades to that user's claim-name rows.
                    table.ForeignKey(
                        name: "FK_UC_user_uclm",
                        column: x => x.user_id,
                        principalTable: "users",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Every index from here on is non-unique because no unique flag is passed. They come
            // after all CreateTable calls because each one names a table and column that must
            // already exist.
            migrationBuilder.CreateIndex(
                name: "IDX_IRC_ir",
                table: "identity_resource_claim",
                column: "identity_resource_name");

            // The log indexes on time_stamp, event_type, source, server_ip and context let log
            // queries filter on those columns without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IDX_log_time",
                table: "log_record",
                column: "time_stamp");

            migrationBuilder.CreateIndex(
                name: "IDX_LR_ctx",
                table: "log_record",
                column: "context");

            migrationBuilder.CreateIndex(
                name: "IDX_LR_event",
                table: "log_record",
                column: "event_type");

            migrationBuilder.CreateIndex(
                name: "IDX_LR_src",
                table: "log_record",
                column: "source");

            migrationBuilder.CreateIndex(
                name: "IDX_LR_server_ip",
                table: "log_record",
                column: "server_ip");

            // Indexing target_type supports listing permissions by their integer target kind.
            migrationBuilder.CreateIndex(
                name: "IDX_p_target",
                table: "permissions",
                column: "target_type");

            // Lookups by permission_name alone cannot use the role_permission key, because role_id
            // leads it.
            migrationBuilder.CreateIndex(
                name: "IDX_RP_perm",
                table: "role_permission",
                column: "permission_name");

            // Because this index is not unique, two roles may share a display name; the id remains
            // the only unique role identifier.
            migrationBuilder.CreateIndex(
                name: "IDX_role_name",
                table: "roles",
                column: "display_name");

            // This index backs finding the child roles of a parent, which the Restrict rule on
            // FK_roles_roles_parent_id requires on every role delete.
            migrationBuilder.CreateIndex(
                name: "IDX_roles_parent",
                table: "roles",
                column: "parent_id");

            // Lets system claims be found by permission, which the Restrict check on permission
            // deletes also relies on.
            migrationBuilder.CreateIndex(
                name: "IDX_SubClaims_Name",
                table: "system_claims",
                column: "permission_name");

            migrationBuilder.CreateIndex(
                name: "IDX_CS_client",
                table: "client_secret_type",
                column: "client_id");

            // secret_type is the second key column, so this index serves the Restrict check when a
            // secret row is deleted.
            migrationBuilder.CreateIndex(
                name: "ix_client_secret_type_secret_type",
                table: "client_secret_type",
                column: "secret_type");

            // This serves the same purpose for user_sec_type, whose key likewise starts with
            // user_id.
            migrationBuilder.CreateIndex(
                name: "ix_user_sec_type_secret_type",
                table: "user_sec_type",
                column: "secret_type");

            // user_id is second in the user_role key, so lookups by user alone rely on this index.
            migrationBuilder.CreateIndex(
                name: "IDX_UR_user",
                table: "user_role",
                column: "user_id");

            migrationBuilder.CreateIndex(
                name: "IDX_UR_role",
                table: "user_role",
                column: "role_id");

            // The tenant index backs cascade deletes from tenants, and the tenant-property index
            // below does the same for deletes from tenant_props.
            migrationBuilder.CreateIndex(
                name: "IDX_UTV_tenant",
                table: "user_tp_value",
                column: "tenant_id");

            migrationBuilder.CreateIndex(
                name: "IDX_UTV_tp",
                table: "user_tp_value",
                column: "tenant_prop_id");

            // user_id already leads the user_claim key; this separate index also covers it for the
            // cascade from users.
            migrationBuilder.CreateIndex(
                name: "IDX_user_claim",
                table: "user_claim",
                column: "user_id");
        }

        /// <summary>
        /// Reverses Up by dropping each table that holds a foreign key before the table it
        /// references. For example, client_secret_type and user_sec_type go before secrets,
        /// system_claims before permissions, and role_permission and user_role before roles.
        /// Dropping a table removes its indexes with it, so no DropIndex calls are needed. tenants,
        /// tenant_props and users are not touched, since Up did not create them.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "client_secret_type");

            migrationBuilder.DropTable(
                name: "identity_resource_claim");

            migrationBuilder.DropTable(
                name: "log_record");

            migrationBuilder.DropTable(
                name: "role_permission");

            migrationBuilder.DropTable(
                name: "system_claims");

            migrationBuilder.DropTable(
                name: "user_claim");

            migrationBuilder.DropTable(
                name: "user_claims");

            migrationBuilder.DropTable(
                name: "user_role");

            migrationBuilder.DropTable(
                name: "user_sec_type");

            migrationBuilder.DropTable(
                name: "user_tenants");

            migrationBuilder.DropTable(
                name: "user_tp_value");

            // identity_resource_claim, the only table referencing identity_resources, was dropped
            // earlier, so nothing blocks this drop.
            migrationBuilder.DropTable(
                name: "identity_resources");

            migrationBuilder.DropTable(
                name: "secrets");

            migrationBuilder.DropTable(
                name: "permissions");

            // roles goes last because role_permission and user_role, which referenced it, are
            // already gone, and its self-referencing parent key is dropped along with the table.
            migrationBuilder.DropTable(
                name: "roles");
        }
    }
}
