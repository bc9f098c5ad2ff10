/*
 * Undoes this Oracle migration by dropping a fixed list of tables through EF Core's
 * MigrationBuilder, one DropTable call after another. Tables whose names suggest join, claim or
 * detail data (claims, scopes, redirect URIs, role and user mappings) are dropped first. Principal
 * tables such as clients, api_resources, groups, roles, tenants and users are dropped last. The
 * order of the calls is the only rule the code keeps.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    public partial class Initialize : Migration
    {
        /// <summary>
        /// EF Core calls Down when rolling the database back past this migration. It runs every
        /// DropTable in sequence with no existence check, so a table that is already missing makes
        /// that drop fail.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
           // The name is used exactly as written; it must match the table's name in the database
           // or this first drop fails.
           migrationBuilder.DropTable(
                name: "$$zz_z");

           migrationBuilder.DropTable(

               name: "api_resource_claims");

           migrationBuilder.DropTable(
                name: "api_resource_scopes");

           migrationBuilder.DropTable(
                name: "api_scope_claims");


           migrationBuilder.DropTable(
                name: "api_secrets");


           migrationBuilder.DropTable(
                name: "claim_mappings");


           migrationBuilder.DropTable(
                name: "client_claims");


           migrationBuilder.DropTable(
                name: "client_cors_origins");

           migrationBuilder.DropTable(
                name: "client_grant_types");


           migrationBuilder.DropTable(
                name: "client_idp_restrictions");


           migrationBuilder.DropTable(
                name: "client_logout_redirect_uris");


           migrationBuilder.DropTable(
                name: "client_redirect_uris");


           migrationBuilder.DropTable(
                name: "client_scopes");


           migrationBuilder.DropTable(
                name: "custom_property_values");


           migrationBuilder.DropTable(
                name: "external_login_providers");


           migrationBuilder.DropTable(
                name: "external_user_attributes");


           migrationBuilder.DropTable(
                name: "grants");


           migrationBuilder.DropTable(
                name: "identity_resource_claims");


           migrationBuilder.DropTable(
                name: "login_logs");


           migrationBuilder.DropTable(
                name: "permissions");


           migrationBuilder.DropTable(
                name: "role_mappings");


           migrationBuilder.DropTable(
                name: "role_permissions");


           migrationBuilder.DropTable(
                name: "security_providers");


           migrationBuilder.DropTable(
                name: "system_configs");


           migrationBuilder.DropTable(
                name: "tenant_prop_values");


           migrationBuilder.DropTable(
                name: "user_claims");


           migrationBuilder.DropTable(
                name: "user_groups");


           migrationBuilder.DropTable(
                name: "user_mappings");


           migrationBuilder.DropTable(
                name: "user_properties");


           migrationBuilder.DropTable(
                name: "user_roles");


           migrationBuilder.DropTable(
                name: "user_tenants");


           // From here on come tables that earlier names point to, for example api_scopes after
           // api_scope_claims. Where a foreign key links such tables, Oracle will not drop the
           // referenced table first, so a new table belongs above its parent.
           migrationBuilder.DropTable(
                name: "api_scopes");


           migrationBuilder.DropTable(
                name: "api_resources");


           migrationBuilder.DropTable(
                name: "clients");


           migrationBuilder.DropTable(
                name: "external_users");


           migrationBuilder.DropTable(
                name: "identity_resources");


           migrationBuilder.DropTable(
                name: "tenant_props");


           migrationBuilder.DropTable(
                name: "groups");


           migrationBuilder.DropTable(
                name: "customize_properties");


           migrationBuilder.DropTable(
                name: "roles");


           migrationBuilder.DropTable(
                name: "tenants");


           // users is dropped last, after user_roles, user_tenants, user_claims and the other
           // user_ tables.
           migrationBuilder.DropTable(
                name: "users");
        }
    }
}
