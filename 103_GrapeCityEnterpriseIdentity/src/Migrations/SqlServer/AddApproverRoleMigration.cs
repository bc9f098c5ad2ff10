/*
 * Adds built-in approver roles to a SQL Server identity database and removes them again on
 * rollback. Up opens its own connection from the host configuration and reads the current tenants
 * and roles right away. The insert operations are only queued on the MigrationBuilder, so they run
 * after these reads. Each tenant other than the global one gets an "orgapprover" role if it lacks
 * one, with report and dashboard view permissions. A global "approver" role is added only when the
 * roles table already has rows and no role with that id exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Database.Models;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Data.SqlClient;

#nullable disable
namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class AddApproverRoleMigration : Migration
    {
        /// <summary>
        /// Column order must match the value arrays built by MakeRoleValues and passed to
        /// InsertData.
        /// </summary>
        private readonly string[] rolesColumns = { "id", "name", "creator_id", "create_time", "is_builtin", "allow_edit_permissions", "tenant_id" };
        private readonly string[] rolePermsColumns = { "role_id", "permission_name" };

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The connection is used only for reads and is disposed after both roles are queued.
            using (var connection = GetDbConnection())
            {
                AddOrgApproverRole(migrationBuilder, connection);
                AddGlobalApproverRole(migrationBuilder, connection);
            }
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            DeleteApproverRoles(migrationBuilder);
        }

        /// <summary>
        /// Builds values in rolesColumns order, with no creator and both is_builtin and
        /// allow_edit_permissions set to true. For example, ("Approver", null, "approver") gives
        /// the id "approver" and no tenant, while an empty id gets a new GUID.
        /// </summary>
        private object[] MakeRoleValues(string name, string tenantId = null, string id = null)
        {
            string roleId = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;
            return new object[] { roleId, name, null, DateTime.UtcNow, true, true, tenantId };
        }

        private void AddOrgApproverRole(MigrationBuilder migrationBuilder, DbConnection connection)
        {
            // The LEFT JOIN yields a null role name for every tenant that has no "orgapprover"
            // role.
            string sql = "SELECT ten.id, rol.name FROM tenants AS ten" +
                " LEFT JOIN roles AS rol ON rol.tenant_id = ten.id AND rol.name = 'orgapprover';";
            List<string> noApproverTenants = new();

            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = sql;
                using DbDataReader reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    if (reader.IsDBNull(1))
                    {
                        noApproverTenants.Add(reader.GetString(0));
                    }
                }
            }

            foreach (string tenantId in noApproverTenants)
            {
                // The global tenant is skipped, because it is covered by the global "approver"
                // role instead.
                if (tenantId != Consts.GlobalTenant.Id)
                {
                    object[] values = MakeRoleValues("orgapprover", tenantId);
                    migrationBuilder.InsertData("roles", rolesColumns, values);
                    // values[0] is the new role id, so both permissions link to the role inserted
                    // just above.
                    migrationBuilder.InsertData("role_permissions", rolePermsColumns,
                        new[] { values[0], PermissionStorageConsts.ViewReport.Name });
                    migrationBuilder.InsertData("role_permissions", rolePermsColumns,
                        new[] { values[0], PermissionStorageConsts.ViewDashboard.Name });
                }
            }
        }

        private void AddGlobalApproverRole(MigrationBuilder migrationBuilder, DbConnection connection)
        {
            string approverRoleCheck = "SELECT id FROM roles WHERE id = 'approver'";
            string roleFetching = "SELECT TOP 1 * FROM roles;";
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.CommandText = roleFetching;
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    // If the roles table is empty, no global role is queued.
                    if (!reader.Read()) return;
                }

                // The first reader is disposed before the command is reused, because a
                // SqlConnection allows one open reader at a time by default.
                cmd.CommandText = approverRoleCheck;
                using DbDataReader reader2 = cmd.ExecuteReader();
                if (reader2.Read() && reader2.GetString(0) == "approver")
                    return;
            }

            migrationBuilder.InsertData("roles", rolesColumns, MakeRoleValues("Approver", null, "approver"));
        }

        private void DeleteApproverRoles(MigrationBuilder migrationBuilder)
        {
            // Matching on is_builtin as well limits removal to the built-in roles this migration
            // creates.
            migrationBuilder.DeleteData("roles", new[] { "name", "is_builtin" }, new object[] { "orgapprover", true });
            migrationBuilder.DeleteData("roles", new[] { "id", "is_builtin" }, new object[] { "approver", true });
        }

        private DbConnection GetDbConnection()
        {
            var configuration = IdentityServiceExtensions.HostBuilderContext.Configuration;
            // The provider name is parsed case-insensitively. A missing or unknown value falls
            // back to Postgres, which then fails the SqlServer check.
            if (!Enum.TryParse(configuration["IdentityServer:StorageType"], true, out ISDbProviders provider))
            {
                provider = ISDbProviders.Postgres;
            }

            if (provider != ISDbProviders.SqlServer)
            {
                throw new Exception("The required database provider is 'SqlServer'.");
            }

            var connectionString = configuration["IdentityServer:ConnectionString"];
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new Exception("Database connection string can not be empty.");
            }

            // The connection is returned open, and the caller owns and disposes it.
            var connection = new SqlConnection(connectionString);
            connection.Open();

            return connection;
        }
    }
}
