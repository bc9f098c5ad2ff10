/*
 * Applies and reverses a SQL Server schema change that makes tenants hierarchical and scopes roles
 * to tenants. Up gives tenants a path, parent link, order and creation time, and re-keys
 * user_tenants so a user can belong to several tenants. It adds tables for external user tokens,
 * per-tenant property restrictions, per-tenant settings and per-user default tenants. Down removes
 * those additions and restores the earlier keys and unique name indexes. Both methods drop keys
 * and indexes before recreating them under the same names, so their order of steps matters.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class MultilevelTenants : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The old key must be dropped before PK_UT_tid_uid is added further down, because a
            // table can hold only one primary key.
            migrationBuilder.DropPrimaryKey(
                name: "PK_user_tenants",
                table: "user_tenants");

            // IX_T_name and IX_R_name are dropped here and recreated later under the same names
            // without uniqueness. Tenant names then need only be unique per parent, and role names
            // per tenant.
            migrationBuilder.DropIndex(
                name: "IX_T_name",
                table: "tenants");

            migrationBuilder.DropIndex(
                name: "IX_R_name",
                table: "roles");

            migrationBuilder.DropColumn(
                name: "from_email",
                table: "tenants");

            // Nullable, so existing tenant rows keep NULL until a path is written. The filtered
            // unique index IX_T_path ignores those NULLs.
            migrationBuilder.AddColumn<string>(
                name: "path",
                table: "tenants",
                nullable: true);

            migrationBuilder.AlterColumn<string>(
                name: "path",
                table: "tenants",
                nullable: true,
                oldClrType: typeof(string),
                oldNullable: true);

            // Existing rows receive DateTime(1,1,1) as their creation time, because a non-nullable
            // column needs a value for rows already present.
            migrationBuilder.AddColumn<DateTime>(
                name: "create_time",
                table: "tenants",
                nullable: false,
                defaultValue: new DateTime(1, 1, 1, 0, 0, 0, 0, DateTimeKind.Unspecified));

            migrationBuilder.AddColumn<int>(
                name: "order",
                table: "tenants",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "parent_tenant_id",
                table: "tenants",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "tenant_id",
                table: "roles",
                nullable: true);

            // The composite key lets one user_id appear once per tenant. For example, (T1,U1) and
            // (T2,U1) can now coexist, which the old user_id-only key rejected.
            migrationBuilder.AddPrimaryKey(
                name: "PK_UT_tid_uid",
                table: "user_tenants",
                columns: new[] { "tenant_id", "user_id" });

            // token_data and custom_data are stored as raw bytes. No foreign key ties user_id to a
            // users table here, so rows are not removed when a user is.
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
                    table.PrimaryKey("PK_external_user_tokens", x => x.id);
                });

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
                    table.PrimaryKey("PK_TPR_tid_pid", x => new { x.tenant_id, x.tenant_prop_id });
                    // Both foreign keys cascade, so deleting a tenant or a tenant property also
                    // deletes its restriction rows.
                    table.ForeignKey(
                        name: "FK_TPR_tnt_tpr",
                        column: x => x.tenant_id,
                        principalTable: "tenants",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_TPR_tprop_tpr",
                        column: x => x.tenant_prop_id,
                        principalTable: "tenant_props",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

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
                    // Deleting a tenant cascades to its settings rows through FK_TS_tnt_tsets.
                    table.PrimaryKey("PK_tenant_settings", x => x.id);
                    table.ForeignKey(
                        name: "FK_TS_tnt_tsets",
                        column: x => x.tenant_id,
                        principalTable: "tenants",
                        principalColumn: "id",
                        onDelete: ReferentialAction.Cascade);
                });

            // tenant_id is nullable and has no foreign key, so a default-tenant row can point at a
            // tenant id that no longer exists.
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
                    table.PrimaryKey("PK_UDT_uid_uidp", x => new { x.user_id, x.user_provider });
                });

            // The new primary key leads with tenant_id, so this separate index serves lookups by
            // user_id alone.
            migrationBuilder.CreateIndex(
                name: "IX_UT_uid",
                table: "user_tenants",
                column: "user_id");

            migrationBuilder.CreateIndex(
                name: "IX_T_name",
                table: "tenants",
                column: "name");

            // SQL Server's filter restricts uniqueness to non-NULL paths, so any number of tenants
            // may have no path.
            migrationBuilder.CreateIndex(
                name: "IX_T_path",
                table: "tenants",
                column: "path",
                unique: true,
                filter: "[path] IS NOT NULL");

            // Rows with NULL parent_tenant_id fall outside the filter. Two children of parent P
            // named "A" are rejected, but two top-level tenants named "A" are both allowed.
            migrationBuilder.CreateIndex(
                name: "IX_T_ptid_tname",
                table: "tenants",
                columns: new[] { "parent_tenant_id", "name" },
                unique: true,
                filter: "[parent_tenant_id] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_R_name",
                table: "roles",
                column: "name");

            migrationBuilder.CreateIndex(
                name: "IX_R_tntid",
                table: "roles",
                column: "tenant_id");

            // Roles with a NULL tenant_id are excluded, so this index does not enforce unique
            // names among such roles.
            migrationBuilder.CreateIndex(
                name: "IX_R_rname_tntid",
                table: "roles",
                columns: new[] { "name", "tenant_id" },
                unique: true,
                filter: "[name] IS NOT NULL AND [tenant_id] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_TPR_tid_tpid",
                table: "tenant_prop_restrictions",
                columns: new[] { "tenant_id", "tenant_prop_id" },
                unique: true);

            // Rows where plugin_key or settings_group_key is NULL are not checked for uniqueness.
            migrationBuilder.CreateIndex(
                name: "IX_TS_tid_pkey_grpkey",
                table: "tenant_settings",
                columns: new[] { "tenant_id", "plugin_key", "settings_group_key" },
                unique: true,
                filter: "[plugin_key] IS NOT NULL AND [settings_group_key] IS NOT NULL");

            // This unique index covers the same columns as PK_UDT_uid_uidp, so it adds no
            // constraint beyond the primary key.
            migrationBuilder.CreateIndex(
                name: "IX_UDT_uid_uidp",
                table: "user_default_tenants",
                columns: new[] { "user_id", "user_provider" },
                unique: true);

            // Added last, after roles.tenant_id exists. Deleting a tenant cascades to its roles.
            migrationBuilder.AddForeignKey(
                name: "FK_R_tntroles",
                table: "roles",
                column: "tenant_id",
                principalTable: "tenants",
                principalColumn: "id",
                onDelete: ReferentialAction.Cascade);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The foreign key must go before roles.tenant_id is dropped further down, since the
            // column cannot be dropped while a constraint references it.
            migrationBuilder.DropForeignKey(
                name: "FK_R_tntroles",
                table: "roles");

            // Dropping these tables discards all tokens, restrictions, settings and default-tenant
            // rows without copying them anywhere.
            migrationBuilder.DropTable(
                name: "external_user_tokens");

            migrationBuilder.DropTable(
                name: "tenant_prop_restrictions");

            migrationBuilder.DropTable(
                name: "tenant_settings");

            migrationBuilder.DropTable(
                name: "user_default_tenants");

            // The composite key is dropped first so the user_id-only key can be added later in
            // this method.
            migrationBuilder.DropPrimaryKey(
                name: "PK_UT_tid_uid",
                table: "user_tenants");

            migrationBuilder.DropIndex(
                name: "IX_UT_uid",
                table: "user_tenants");

            // IX_T_name and IX_R_name are dropped so they can be recreated as unique at the end of
            // Down.
            migrationBuilder.DropIndex(
                name: "IX_T_name",
                table: "tenants");

            migrationBuilder.DropIndex(
                name: "IX_T_path",
                table: "tenants");

            migrationBuilder.DropIndex(
                name: "IX_T_ptid_tname",
                table: "tenants");

            migrationBuilder.DropIndex(
                name: "IX_R_name",
                table: "roles");

            migrationBuilder.DropIndex(
                name: "IX_R_tntid",
                table: "roles");

            migrationBuilder.DropIndex(
                name: "IX_R_rname_tntid",
                table: "roles");

            migrationBuilder.DropColumn(
                name: "create_time",
                table: "tenants");

            migrationBuilder.DropColumn(
                name: "order",
                table: "tenants");

            migrationBuilder.DropColumn(
                name: "parent_tenant_id",
                table: "tenants");

            migrationBuilder.DropColumn(
                name: "tenant_id",
                table: "roles");

            // Renaming instead of re-adding means the restored from_email column holds the values
            // that were in path, not the values Up dropped.
            migrationBuilder.RenameColumn(
                name: "path",
                table: "tenants",
                newName: "from_email");

            migrationBuilder.AlterColumn<string>(
                name: "from_email",
                table: "tenants",
                nullable: true,
                oldClrType: typeof(string),
                oldNullable: true);

            // This succeeds only if each user_id appears in just one user_tenants row, since the
            // key is on user_id alone.
            migrationBuilder.AddPrimaryKey(
                name: "PK_user_tenants",
                table: "user_tenants",
                column: "user_id");

            // Creating this unique index fails if two tenants share a name, which the hierarchy
            // allowed under different parents.
            migrationBuilder.CreateIndex(
                name: "IX_T_name",
                table: "tenants",
                column: "name",
                unique: true);

            // The filter limits uniqueness to non-NULL names. Duplicate role names across tenants
            // would make creating this index fail.
            migrationBuilder.CreateIndex(
                name: "IX_R_name",
                table: "roles",
                column: "name",
                unique: true,
                filter: "[name] IS NOT NULL");
        }
    }
}
