/*
 * Reverses the initial identity schema by removing its tables through Entity Framework Core's
 * migration builder. Down issues one DropTable per table in a fixed sequence. The link and detail
 * tables, such as claims, scopes, secrets, redirect URIs, mappings and logs, go first. The tables
 * they are named after come last, ending with roles and users.
 */
using Microsoft.EntityFrameworkCore.Metadata;
using GrapeCity.Enterprise.Identity.Migrations;
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations
{
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Runs when this migration is reverted. Each DropTable is queued as a separate operation
        /// and applied in the order written, so the sequence below is the order the database sees.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Detail tables go first because a relational database refuses to drop a table while a
            // foreign key in another table still points at it, so any child must be gone before
            // its parent.
            migrationBuilder.DropTable(
                name: "api_resource_claims");

            migrationBuilder.DropTable(
                name: "api_resource_scopes");

            migrationBuilder.DropTable(
                name: "api_scope_claims");

            migrationBuilder.DropTable(
                name: "api_secrets");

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

            // From here on come the tables whose names the earlier ones carry as prefixes, such as
            // api_scopes for api_scope_claims and clients for client_scopes. Moving one of these
            // above its dependents could make the rollback fail.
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

            // users is dropped last, after user_claims, user_roles, user_groups, user_properties
            // and user_mappings, which share its prefix.
            migrationBuilder.DropTable(
                name: "users");
        }
    }
}
