/*
 * Creates the clients table and its child tables through Entity Framework Core's MigrationBuilder,
 * as the Up half of the partial Initialize migration. The clients table is created first because
 * four of the child tables hold foreign keys on its client_id. Each child row is keyed by
 * client_id plus one value, so a client can hold any number of claims, origins, grant types or
 * provider restrictions but never the same one twice. Deleting a client cascades to those child
 * rows. The api_scope_claims table follows the same pattern but is keyed to api_scopes by name
 * instead.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Runs when the migration is applied. The builder only records operations, which EF Core
        /// turns into SQL afterward, so the order of the calls here is the order of the CREATE
        /// TABLE statements.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Time values such as created, Updated and the login_* instants are stored as long.
            // The nullable ones (Updated, login_last_failed_attempt, login_account_locked_until)
            // can stay null until set. The login_failed_* counters and limits are non-null ints,
            // so every insert needs a value for them.
            migrationBuilder.CreateTable(
                name: "clients",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 200, nullable: false),
                    UserCodeType = table.Column<int>(nullable: false),
                    access_token_lifetime = table.Column<int>(nullable: false),
                    access_token_uses_consent_time = table.Column<bool>(nullable: false),
                    allow_access_tokens_via_browser = table.Column<bool>(nullable: false),
                    allow_plain_text_pkce = table.Column<string>(maxLength: 128, nullable: true),
                    frontChannelLogoutSessionRequired = table.Column<bool>(nullable: false),
                    absolute_refresh_token_lifetime = table.Column<int>(nullable: false),
                    authentication_token_lifetime = table.Column<int>(nullable: true),
                    auto_redirect_to_single_idp = table.Column<bool>(nullable: false),
                    client_secret = table.Column<string>(maxLength: 128, nullable: true),
                    client_type = table.Column<string>(maxLength: 2000, nullable: true),
                    client_uri = table.Column<string>(maxLength: 2000, nullable: true),
                    created = table.Column<long>(nullable: false),
                    description = table.Column<string>(maxLength: 1000, nullable: true),
                    device_code_successful = table.Column<bool>(nullable: false),
                    device_code_interval = table.Column<int>(nullable: false),
                    enable_local_login = table.Column<bool>(nullable: false),
                    enabled = table.Column<bool>(nullable: false),
                    frontChannelLogoutUri = table.Column<string>(maxLength: 2000, nullable: true),
                    identityTokenAlwaysIncludeAllIdentityClaims = table.Column<bool>(nullable: false),
                    include_jwt_id = table.Column<bool>(nullable: false),
                    includeJwtId = table.Column<bool>(nullable: false),
                    client_name = table.Column<string>(maxLength: 200, nullable: true),
                    login_account_locked_until = table.Column<long>(nullable: true),
                    login_failed_attempts = table.Column<int>(nullable: false),
                    login_failed_limit_count = table.Column<int>(nullable: false),
                    login_failed_limit_seconds = table.Column<int>(nullable: false),
                    login_last_failed_attempt = table.Column<long>(nullable: true),
                    login_from_recipe_again = table.Column<bool>(nullable: false),
                    logo_uri = table.Column<string>(maxLength: 2000, nullable: true),
                    logo_uri_visible = table.Column<bool>(nullable: true),
                    Updated = table.Column<long>(nullable: true),
                    pairwise_subject_salt = table.Column<bool>(nullable: false),
                    permit_direct_access_for_active_device = table.Column<bool>(nullable: false),
                    protocol_type = table.Column<string>(maxLength: 200, nullable: true),
                    push_authorization_lifetime_is_expiring_request_uri = table.Column<bool>(nullable: false),
                    pushedAuthorizationLifetimeIsExpiringRequestUri = table.Column<bool>(nullable: false),
                    refresh_token_lifetime = table.Column<int>(nullable: false),
                    refresh_token_usage = table.Column<int>(nullable: false),
                    remember_consent_days = table.Column<int>(nullable: false),
                    remember_me = table.Column<bool>(nullable: false),
                    remember_me_strategy = table.Column<string>(maxLength: 10, nullable: true),
                    require_confirm_consent = table.Column<bool>(nullable: false),
                    require_consent = table.Column<bool>(nullable: false),
                    require_request_uri_registration = table.Column<bool>(nullable: false),
                    rewrite_on_token_refresh = table.Column<bool>(nullable: false),
                    show_all_idps = table.Column<bool>(nullable: false),
                    show_selection_if_idp_named = table.Column<bool>(nullable: false),
                    property_bag = table.Column<string>(maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The key is the caller-supplied client_id string itself, up to 200
                    // characters, with no generated identity column. The child tables below
                    // reference it directly, and the database rejects a second row with the same
                    // id.
                    table.PrimaryKey("PK_clients", x => x.client_id);
                });

            // This table does not depend on clients. Its foreign key requires a table api_scopes
            // with a name column to exist already when this statement runs, or the CREATE fails.
            migrationBuilder.CreateTable(
                name: "api_scope_claims",
                columns: table => new
                {
                    api_scope_name = table.Column<string>(nullable: false),
                    type = table.Column<string>(maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // Composite key: a scope may list many claim types, but each type only once.
                    table.PrimaryKey("PK_api_scope_claims", x => new { x.api_scope_name, x.type });
                    // Removing an api_scopes row also deletes its claim rows.
                    table.ForeignKey(
                        name: "FK_api_scope_claims_api_scopes_api_scope_name",
                        column: x => x.api_scope_name,
                        principalTable: "api_scopes",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each claim is keyed by client and claim type, so a client can carry only one value
            // per type, and that value may be null. For example, ("web", "role") can be inserted
            // once, and a second role claim for "web" is rejected by the key.
            migrationBuilder.CreateTable(
                name: "client_claims",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 200, nullable: false),
                    type = table.Column<string>(maxLength: 250, nullable: false),
                    value = table.Column<string>(maxLength: 250, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_client_claims", x => new { x.client_id, x.type });
                    // Every claim row must point at an existing client, and deleting that client
                    // deletes its claims.
                    table.ForeignKey(
                        name: "FK_client_claims_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // An origin can be up to 150 characters and is part of the key, so the same origin
            // cannot be listed twice for one client.
            migrationBuilder.CreateTable(
                name: "client_cors_origins",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 200, nullable: false),
                    origin = table.Column<string>(maxLength: 150, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_client_cors_origins", x => new { x.client_id, x.origin });
                    table.ForeignKey(
                        name: "FK_client_cors_origins_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds one row per allowed grant type per client. The composite key rejects repeats,
            // and the cascade removes the rows together with their client.
            migrationBuilder.CreateTable(
                name: "client_grant_types",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 200, nullable: false),
                    grant_type = table.Column<string>(maxLength: 250, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_client_grant_types", x => new { x.client_id, x.grant_type });
                    table.ForeignKey(
                        name: "FK_client_grant_types_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds provider names per client, one row per pair, and the rows are removed along
            // with the client row.
            migrationBuilder.CreateTable(
                name: "client_identity_provider_restrictions",
                columns: table => new
                {
                    client_id = table.Column<string>(maxLength: 200, nullable: false),
                    provider = table.Column<string>(maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // Both key columns are capped at 200 characters. client_id has the same width
                    // as clients.client_id, so any id the parent accepts also fits here.
                    table.PrimaryKey("PK_client_identity_provider_restrictions", x => new { x.client_id, x.provider });
                    table.ForeignKey(
                        name: "FK_client_identity_provider_restrictions_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
