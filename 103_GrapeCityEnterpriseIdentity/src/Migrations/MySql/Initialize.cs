/*
 * Reverses the initial MySQL identity schema by dropping each of its tables through the Entity
 * Framework Core migration builder. The drops run in a fixed sequence: the claim, scope, secret,
 * mapping, log and other detail tables go first, and the base tables go last, ending with users.
 * Moving a drop earlier or later in the sequence can make the rollback fail partway.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using MySqlConnector;
using GrapeCity.Enterprise.Identity.Database;

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    public partial class Initialize: Migration    {
       
        /// <summary>
        /// Entity Framework Core calls this when the database is migrated back to before this
        /// migration. Each DropTable call adds one operation, and the operations run in the order
        /// they are added. Any data in these tables is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Detail tables come first. In MySQL, a table that a foreign key still references
            // cannot be dropped, so any table that points at another must be removed before the
            // table it points at.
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

            // From here on come the base tables that the earlier names refer back to, such as
            // api_scopes for api_scope_claims and clients for client_scopes. By this point their
            // detail tables are already gone.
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

            // Users goes last, after user_claims, user_roles, user_groups and user_properties have
            // been dropped. A new table that refers to users needs its drop placed above this one.
            migrationBuilder.DropTable(
                name: "users");
        }
    }
}
