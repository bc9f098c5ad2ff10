/*
 * Adds built-in approver roles to an existing MySQL identity database as an EF Core migration, and
 * removes them again on rollback. Up opens its own MySQL connection from the host configuration
 * and reads the live tenants and roles tables right away. From those reads it decides which rows
 * to queue with InsertData. The queued inserts only run later, when the migrator executes the
 * operations, so every read sees the data as it was before this migration. Down deletes both kinds
 * of built-in role without reading anything.
 */
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Database.Initializer;
using GrapeCity.Enterprise.Identity.Extensions;
using Microsoft.EntityFrameworkCore.Migrations;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
  public partial class AddApproverRoleMigration : Migration
  {
    /// <summary>
    /// Column order for roles inserts. MakeRoleValues returns its values in exactly this order, so
    /// the two must change together.
    /// </summary>
    private readonly string[] rolesColumns = new string[] {
      "id", "name", "creator_id", "create_time", "is_builtin", "allow_edit_permissions", "tenant_id"
    };
    private readonly string[] rolePermsColumns = new string[] {
      "role_id", "permission_name"
    };

    protected override void Up(MigrationBuilder migrationBuilder)
    {
      using (DbConnection connection = GetDbConnection())
      {
        // GetDbConnection returns null only when the host context or its configuration is missing.
        // In that case Up queues no operations at all.
        if (connection == null)
          return;
        // Both helpers only queue inserts, so neither one sees the rows the other adds.
        AddOrgApproverRole(migrationBuilder, connection);
        AddGlobalApproverRole(migrationBuilder, connection);
      }
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
      DeleteApproverRoles(migrationBuilder);
    }

    /// <summary>
    /// Builds one roles row with no creator, built-in and permission-editable, stamped with the
    /// current UTC time; a null or empty id gets a fresh GUID string. Example: MakeRoleValues(name:
    /// "Approver", id: "approver") gives {"approver", "Approver", null, now, true, true, null},
    /// where the trailing null is the tenant id.
    /// </summary>
    private object[] MakeRoleValues(string name, string tenantId = null, string id = null)
    {
      var createTime = DateTime.UtcNow;
      var roleId = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString() : id;

      //string id, string name, string creatorId, DateTime createTime, Bool isBuiltin, bool allowEditPermissions, string tenantId
      return new object[] { roleId, name, null, createTime, true, true, tenantId };
    }

    private void AddOrgApproverRole(MigrationBuilder migrationBuilder, DbConnection connection)
    {
      // The LEFT JOIN yields one row per tenant. rol.name is NULL exactly when that tenant has no
      // orgapprover role, so a NULL in column 1 marks a tenant to fill.
      string sql = @"SELECT ten.id, rol.name FROM tenants AS ten LEFT JOIN roles AS rol ON rol.tenant_id = ten.id AND rol.name = 'orgapprover';";

      List<string> missingTenantIds = new List<string>();
      using (DbCommand cmd = connection.CreateCommand())
      {
        cmd.CommandText = sql;
        using (DbDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            if (reader.IsDBNull(1))
              missingTenantIds.Add(reader.GetString(0));
          }
        }
      }

      foreach (var tenantId in missingTenantIds)
      {
        // The global tenant never gets an orgapprover role.
        if (tenantId == Consts.GlobalTenant.Id)
          continue;

        // 添加 orgapprover 角色
        var orgAppRoleValues = MakeRoleValues("orgapprover", tenantId);
        // Element 0 of the values is the role id, which is reused as role_id for both permission
        // rows. The role row is queued before its permissions.
        migrationBuilder.InsertData("roles", rolesColumns, orgAppRoleValues);

        // 添加 orgapprover 角色的权限
        migrationBuilder.InsertData("role_permissions", rolePermsColumns,
          new string[] { orgAppRoleValues[0] as string, PermissionStorageConsts.ViewReport.Name });
        migrationBuilder.InsertData("role_permissions", rolePermsColumns,
          new string[] { orgAppRoleValues[0] as string, PermissionStorageConsts.ViewDashboard.Name });
      }
    }
    /// <summary>
    /// Queues the tenant-less role with the fixed id approver, but only when roles already holds at
    /// least one row and no row has that id. If the role is already present it returns early, so a
    /// rerun does not insert a duplicate key.
    /// </summary>
    private void AddGlobalApproverRole(MigrationBuilder migrationBuilder, DbConnection connection)
    {
      string sqlApprover = "SELECT `id` FROM roles WHERE `id` = 'approver';";
      string sqlTemplate = "SELECT * FROM roles LIMIT 1;";

      // 如果表中还没有任何角色数据则不要执行(预防非正常的数据库版本升级过程)
      using (DbCommand cmd = connection.CreateCommand())
      {
        cmd.CommandText = sqlTemplate;
        using (DbDataReader reader = cmd.ExecuteReader())
        {
          if (!reader.Read())
            return;
        }

        // The same command object is reused. This works because the first reader is disposed
        // before CommandText changes.
        cmd.CommandText = sqlApprover;
        using (DbDataReader reader = cmd.ExecuteReader())
        {
          if (reader.Read() && reader.GetString(0) == "approver")
            return;
        }
      }

      // 添加 approver 角色
      var roleValues = MakeRoleValues(name: "Approver", id: "approver");
      migrationBuilder.InsertData(
          table: "roles",
          columns: rolesColumns,
          values: roleValues);
    }

    /// <summary>
    /// Deletes every built-in role named orgapprover across all tenants, then the built-in role
    /// with id approver. Their permission rows go through the cascade that the model declares from
    /// roles to role_permissions.
    /// </summary>
    private void DeleteApproverRoles(MigrationBuilder migrationBuilder)
    {
      // 删除组织级'orgapprover'角色
      migrationBuilder.DeleteData(
        table: "roles",
        keyColumns: new string[] { "name", "is_builtin" },
        keyValues: new object[] { "orgapprover", true });

      // 删除全局'approver'角色
      migrationBuilder.DeleteData(
        table: "roles",
        keyColumns: new string[] { "id", "is_builtin" },
        keyValues: new object[] { "approver", true });
    }

    /// <summary>
    /// StorageType is parsed case-insensitively and falls back to Postgres when it is missing or
    /// unparseable. Only an explicit value such as "mysql" therefore passes; any other value, or an
    /// empty connection string, throws. The caller must dispose the opened connection.
    /// </summary>
    private DbConnection GetDbConnection()
    {
      if (IdentityServiceExtensions.HostBuilderContext == null || IdentityServiceExtensions.HostBuilderContext.Configuration == null)
        return null;

      var config = IdentityServiceExtensions.HostBuilderContext.Configuration;
      if (!Enum.TryParse<Database.ISDbProviders>(config["IdentityServer:StorageType"],
        true, out Database.ISDbProviders storageType))
      {
        storageType = Database.ISDbProviders.Postgres;
      }
      if (storageType != Database.ISDbProviders.MySql)
      {
        throw new Exception("The required database provider is 'MySql'.");
      }

      string connectionString = config["IdentityServer:ConnectionString"];
      if (string.IsNullOrEmpty(connectionString))
      {
        throw new Exception("Database connection string can not be empty.");
      }
      DbConnection connection = new MySqlConnection(connectionString);
      connection.Open();
      return connection;
    }
  }
}
