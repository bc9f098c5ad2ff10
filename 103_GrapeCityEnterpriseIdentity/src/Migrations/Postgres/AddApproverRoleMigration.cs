/*
 * Adds built-in approver roles to an existing Postgres identity database. It reads current rows
 * through its own Npgsql connection and queues inserts on the migration builder. Up gives each
 * tenant that has no "orgapprover" role one, with two permissions, skipping the global tenant. It
 * then adds a tenant-less role with the fixed id "approver" if the roles table has rows and that
 * id is absent. The reads run at once, while InsertData only queues operations, so every check
 * sees the database as it was before this migration. Down deletes both roles, matching on
 * is_builtin = true.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.Configuration;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.Enterprise.Identity.Migrations.Postgres
{
    [DbContext(typeof(PostgresISDbContext))]
    [Migration("20211129053229_AddApproverRoleMigration")]
    public partial class AddApproverRoleMigration : Migration
    {
        /// <summary>
        /// The column order must match the value order built by MakeRoleValues; roleData[0] is
        /// always the id column.
        /// </summary>
        readonly string[] rolesColumns = new string[] { "id", "name", "creator_id", "create_time", "is_builtin", "allow_edit_permissions", "tenant_id" };
        readonly string[] rolePermsColumns = new string[] { "role_id", "permission_name" };
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This connection is opened from configuration, not taken from the migration, and is
            // disposed when Up returns, after both lookups.
            using var connection = GetDbConnection();
            AddOrgApproverRole(migrationBuilder, connection);
            AddGlobalApproverRole(migrationBuilder, connection);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only roles rows are deleted here; the target model declares cascade delete from
            // roles to role_permissions through FK_RP_role_perm.
            DeleteApproverRoles(migrationBuilder);
        }

        private object[] MakeRoleValues(string name, string tenantId = null, string id = null)
        { 
            // A null or empty id gives a new GUID string. For example, MakeRoleValues("Approver",
            // null, "approver") keeps the id "approver" and leaves tenant_id null.
            var roleId = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
            // set default value for the columns below
            return new object[] { roleId, name, null, DateTime.UtcNow, true, true, tenantId };
        }

        private void AddOrgApproverRole(MigrationBuilder migrationBuilder, DbConnection connection)
        {
            // It will join the table 'tenants' and 'roles', find all tenant Ids which have no OrgApprover role
            var sql = $"SELECT ten.id, rol.name FROM tenants AS ten " +
                      $"LEFT JOIN roles AS rol ON rol.tenant_id = ten.id AND rol.name = 'orgapprover';";
            var tenantIds = new List<string>();
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = sql;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The LEFT JOIN leaves rol.name NULL only for tenants with no
                        // 'orgapprover' role, so just those tenant ids are collected.
                        if (reader.IsDBNull(1))
                            tenantIds.Add(reader.GetString(0));
                    }
                }
            }

            foreach (var tenantId in tenantIds)
            {
                // The global tenant gets no per-tenant role; AddGlobalApproverRole handles that
                // tenant-less role separately.
                if (tenantId == Consts.GlobalTenant.Id)
                    continue;

                var roleData = MakeRoleValues("orgapprover", tenantId);
                migrationBuilder.InsertData(table: "roles", columns: rolesColumns, values: roleData);
                // The permission rows reference the role id generated above, so the roles insert
                // must be queued before them.
                migrationBuilder.InsertData(table: "role_permissions", columns: rolePermsColumns, values: new object[] { roleData[0], PermissionStorageConsts.ViewReport.Name });
                migrationBuilder.InsertData(table: "role_permissions", columns: rolePermsColumns, values: new object[] { roleData[0], PermissionStorageConsts.ViewDashboard.Name });
            }
        }

        private void AddGlobalApproverRole(MigrationBuilder migrationBuilder, DbConnection connection)
        {
            // get the global approver role
            var sqlIdExisting = "SELECT \"id\" FROM roles WHERE \"id\" = 'approver';";
            // check if the 'roles' table has any rows
            var sqlTableExisting = $"SELECT * FROM roles LIMIT 1;";
            using (var cmd = connection.CreateCommand())
            {
                // if the 'roles' table has no rows, skip.
                cmd.CommandText = sqlTableExisting;
                using (var reader = cmd.ExecuteReader())
                {
                    // When the roles table is empty, no global approver role is inserted.
                    if (!reader.Read())
                    {
                        return;
                    }
                }
                // if the global approver role already existed, skip.
                cmd.CommandText = sqlIdExisting;
                using (var read = cmd.ExecuteReader())
                {
                    if (read.Read())
                    {
                        var roleId = read.GetString(0);
                        if(roleId == "approver")
                            return;
                    }
                }
            }

            // The fixed id "approver" lets the existence check above and DeleteApproverRoles find
            // this role by id.
            var newRoleData = MakeRoleValues("Approver", null, "approver");
            migrationBuilder.InsertData(table: "roles", columns: rolesColumns, values: newRoleData);
        }

        private void DeleteApproverRoles(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DeleteData(
                table:"roles", 
                keyColumns: new string[] { "name", "is_builtin" }, 
                keyValues: new object[] { "orgapprover", true });
            migrationBuilder.DeleteData(
                table: "roles",
                keyColumns: new string[] { "id", "is_builtin" },
                keyValues: new object[] { "approver", true });
        }

        private DbConnection GetDbConnection()
        {
            var configuration = IdentityServiceExtensions.HostBuilderContext.Configuration;
            // A missing or unparsable StorageType, parsed case-insensitively, falls back to
            // Postgres; any other provider stops the migration.
            if (!Enum.TryParse(configuration["IdentityServer:StorageType"], true, out ISDbProviders provider))
                provider = ISDbProviders.Postgres;

            if (provider != ISDbProviders.Postgres)
            {
                throw new Exception("The required database provider is 'Postgres'.");
            }
            var connectionString = configuration["IdentityServer:ConnectionString"];
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new Exception("Database connection string can not be empty.");
            }
            // The connection is opened here so the readers in the Add methods can run immediately;
            // the caller owns it and disposes it.
            var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}
