/*
 * Rolls back this Entity Framework Core migration on SQL Server by dropping tables, inside a
 * partial Migration class whose Down method EF Core runs when the migration is reverted. The drops
 * run in two groups. First come the link and detail tables, such as client_scopes. Then come the
 * tables they are named after, such as clients, so each table is removed only after the tables
 * that may depend on it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Runs when the database is updated back to an earlier migration. It only drops tables, so
        /// every row in them is lost and nothing is kept.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Child tables go first. If one of them holds a foreign key to a table dropped later,
            // SQL Server would refuse to drop the referenced table while that reference still
            // exists.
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
                name: "client_identity_provider_restrictions");

            migrationBuilder.DropTable(
                name: "client_post_logout_redirect_uris");

            migrationBuilder.DropTable(
                name: "client_redirect_uris");

            migrationBuilder.DropTable(
                name: "client_scopes");

            migrationBuilder.DropTable(
                name: "customize_property_available_values");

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
                name: "user_claims");

            migrationBuilder.DropTable(
                name: "user_groups");

            migrationBuilder.DropTable(
                name: "user_mappings");

            migrationBuilder.DropTable(
                name: "user_properties");

            migrationBuilder.DropTable(
                name: "user_roles");

            // From here the principal tables follow. Moving one of them, such as clients or roles,
            // above client_scopes or role_permissions could make that drop fail.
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
                name: "groups");

            migrationBuilder.DropTable(
                name: "customize_properties");

            migrationBuilder.DropTable(
                name: "roles");

            // users is dropped last, after user_claims, user_roles, user_groups and the other
            // user_ tables are gone.
            migrationBuilder.DropTable(
                name: "users");
        }
    }
}
