/*
 * Builds the MySQL tables for clients and their child rows and fills them from tables in the
 * `ids4_backup` schema. The `clients` table comes from rewriting the CREATE statement of an
 * operation already queued on the builder, and a copy of the backup provider rows is stored as
 * `ids4_backup`.`clients`. Each child table gets a composite primary key and a cascading foreign
 * key to its parent, then is loaded by INSERT ... SELECT, with column lists built by GetSql from
 * name arrays matched by position, not by name. Steps run in the order queued, so parents and
 * their keys exist before children reference them.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using System;
using GrapeCity.Enterprise.Identity;
using GrapeCity.Enterprise.Identity.Database;
using GrapeCity.Enterprise.Identity.Migrations.MySql;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations.Operations; 

namespace GrapeCity.Enterprise.Identity.Migrations.MySql
{
    /// <summary>
    ///Initialize
    /// </summary>
    [DbContext(typeof(MySqlISDbContext))]
    [Migration("20190117082143_Initialize")]
    public partial class Initialize : Migration
    {
        /// <summary>
        /// Up
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Backup columns kept for each client; the order here becomes the column order of the
            // new backup table, because CREATE TABLE ... AS SELECT takes its columns in SELECT
            // order.
            var stringSourceClients = new string[] { "access_token_ttl","allow_access_token_via_browser","allow_client_credentials_only","allow_offline_access",
                "allow_plain_text_pkce","allow_remember_consent","allow_rm_extensions","allow_scope_scope__claim_token","anti_csrf_token",
                "authorization_code_ttl","auto_sign_out","banned","client_description","client_id","client_name","client_logo_uri","client_uri",
                "enabled","enable_local_login","force_consent","id_token_ttl","identity_token_ttl","include_json_web_token_id","is_consent_context_required",
                "is_required_capability_id","is_resource_owner_credentials_required","is_rm_secret_required","login_ttl",
                "logout_ttl","logout_redirect_uris","max_age","memo","nonce_required","org_dn","permission_scope_list_require_subject",
                "post_logout_redirect_uris","post_logout_require_consent","require_client_secret",
                "require_login_certificate", "require_consent","require_pkce","require_redirect_login","required_capability_id",
                "rm_login_url","rm_secret","show_login_error","show_login_html_error","show_logout_error","sign_out_iframe_url",
                "subject_updater_redirect_uri","subject_updater_start_extracting_subject_attributes_if_absent","subject_updater_use_alphabet",
                "supported_social_identity_providers","supported_social_login_providers"};                 
            // The resulting text is placed straight after SELECT in the backup copy statement
            // below.
            string clientSql1 = GetSql(stringSourceClients);

            // Reads the operation at index 1 already held by this builder, so it needs at least
            // two queued operations, the second being the one whose SQL names
            // `identity_providers`.
            string oldCreateSql1 = migrationBuilder.Operations[1].CreateSql();
            // For example "CREATE TABLE `identity_providers` (" becomes "CREATE TABLE IF NOT
            // EXISTS `clients` ("; if the name is absent both Replace calls leave the text
            // unchanged.
            string newTableSql1 = oldCreateSql1.Replace("`identity_providers`", "`clients`").Replace("CREATE TABLE `clients`", "CREATE TABLE IF NOT EXISTS `clients`");
            // Creates the backup copy only once; IF NOT EXISTS skips it when
            // `ids4_backup`.`clients` is already there.
            string tableSql1 = $"CREATE TABLE IF NOT EXISTS `ids4_backup`.`clients` AS SELECT {clientSql1} FROM `ids4_backup`.`identity_providers`;";
            // The true argument suppresses the migration transaction, as in every Sql call here;
            // MySQL also commits around DDL, so a failure partway leaves earlier steps applied.
            migrationBuilder.Sql(tableSql1, true);
            // Runs the rewritten DDL, creating the live `clients` table unless it already exists.
            migrationBuilder.Sql(newTableSql1, true);
            // Replaces whatever primary key the copied DDL carried with client_id alone; the
            // foreign keys created below point at `clients`.`client_id`, so this key has to be in
            // place before them.
            migrationBuilder.Sql("ALTER TABLE `clients` DROP PRIMARY KEY, ADD PRIMARY KEY `PK_clients` (`client_id`);", true);
            // Leaves `api_scope_list` with no default value.
            migrationBuilder.Sql("ALTER TABLE `clients` ALTER COLUMN `api_scope_list` DROP DEFAULT;", true);

            // The INSERT below writes its target columns out literally, so they must stay in the
            // same order as this source list.
            var stringSourceClaims = new string[] { "client_id", "type", "value"};
            string sqlClientClaims1 = GetSql(stringSourceClaims);
            var stringTargetClaims = new string[] { "client_id", "type", "value", "created_time", "modified_time", "is_deleted" };
            string sqlClientClaims2 = GetSql(stringTargetClaims);
            // Deleting a client cascades to its claims; every child table below follows the same
            // pattern.
            migrationBuilder.CreateTable(
                name: "client_claims",
                columns: table => new
                {
                    client_id = table.Column<string>(type: "CHAR(36)", nullable: false),
                    type = table.Column<string>(type: "varchar(100)", nullable: true),
                    value = table.Column<string>(type: "varchar(100)", nullable: true)
                },
                constraints: table =>
                {
                    // One row per client and claim type, so two backup claims sharing client_id
                    // and type break the key and make the insert fail.
                    table.PrimaryKey("PK_client_claims", x => new { x.client_id, x.type });
                    table.ForeignKey(
                        name: "FK_client_claims_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Rows are copied with their backup client_id, which must match a `clients` row to
            // satisfy the foreign key.
            migrationBuilder.Sql($"INSERT INTO `client_claims`(`client_id`,`type`,`value`) SELECT {sqlClientClaims1} FROM `ids4_backup`.`identity_provider_claims`;", true);


            // Source and target lists are identical here, so columns map one to one.
            var stringSourceCorsOrigins = new string[] { "client_id", "origin"};
            string sqlCorsOrigins1 = GetSql(stringSourceCorsOrigins);
            var stringTargetCororigins = new string[] { "client_id", "origin"};
            string sqlCorsOrigins2 = GetSql(stringTargetCororigins);
            migrationBuilder.CreateTable(
                name: "client_cors_origins",
                columns: table => new
                {
                    client_id = table.Column<string>(type: "CHAR(36)", nullable: false),
                    origin = table.Column<string>(type: "varchar(100)", nullable: false)
                },
                constraints: table =>
                {
                    // A client may list an origin only once.
                    table.PrimaryKey("PK_client_cors_origins", x => new { x.client_id, x.origin });                   
                    table.ForeignKey(
                        name: "FK_client_cors_origins_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });
                  
            // Any repeated (client_id, origin) pair in the backup violates the key and stops this
            // insert.
            migrationBuilder.Sql($"INSERT INTO `client_cors_origins`({sqlCorsOrigins2}) SELECT {sqlCorsOrigins1} FROM `ids4_backup`.`identity_provider_cors_origins`;", true);
          
            // Same one-to-one mapping as for origins; keys are (client_id, grant_type).
            var stringSourceGrantTypes = new string[] { "client_id", "grant_type"};
            string sqlGrandtTypes1 = GetSql(stringSourceGrantTypes);
            var stringTargetGrandTypes = new string[] { "client_id", "grant_type" };
            string sqlGrandtTypes2 = GetSql(stringTargetGrandTypes);
            migrationBuilder.CreateTable(
                name: "client_grant_types",
                columns: table => new
                {
                    client_id = table.Column<string>(type: "CHAR(36)", nullable: false),
                    grant_type = table.Column<string>(type: "varchar(100)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_client_grant_types", x => new {x.client_id, x.grant_type });
                    table.ForeignKey(
                        name: "FK_client_grant_types_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });
           
            // Copies grant types per client from the backup table.
            migrationBuilder.Sql($"INSERT INTO `client_grant_types`({sqlGrandtTypes2}) SELECT {sqlGrandtTypes1} FROM `ids4_backup`.`identity_provider_grant_types`;", true);
          
            // Restrictions are filled from two backup tables that share these two columns.
            var stringSourceIP = new string[] { "client_id", "provider"};
            string sqlIP1 = GetSql(stringSourceIP);
            var stringTargetIP = new string[] { "client_id", "provider" };
            string sqlIP2 = GetSql(stringTargetIP);
            migrationBuilder.CreateTable(
                name: "client_identity_provider_restrictions",
                columns: table => new
                {
                    client_id = table.Column<string>(type: "CHAR(36)", nullable: false),
                    provider = table.Column<string>(type: "varchar(100)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_client_identity_provider_restrictions", x => new { x.client_id,  x.provider });
                    table.ForeignKey(
                        name: "FK_client_identity_provider_restrictions_clients_client_id",
                        column: x => x.client_id,
                        principalTable: "clients",
                        principalColumn: "client_id",
                        onDelete: ReferentialAction.Cascade);
                });

            // First source for restrictions.
            migrationBuilder.Sql($"INSERT INTO `client_identity_provider_restrictions`({sqlIP2}) SELECT {sqlIP1} FROM `ids4_backup`.`identity_provider_identity_provider_restrictions`;", true);
            // Merges the second source into the same table; a (client_id, provider) pair present
            // in both backup tables collides with the primary key and this second INSERT fails.
            migrationBuilder.Sql($"INSERT INTO `client_identity_provider_restrictions`({sqlIP2}) SELECT {sqlIP1} FROM `ids4_backup`.`identity_provider_identity_providers`;", true);

            // Nine source columns copied from backup API resources into API scopes.
            var stringSourceApiScopes = new string[] { "name","include_subject_parameters_in_possible_parameters", "logo_uri", "memo", "enabled", "required",
                "show_claim_types_in_claim_parameters", "show_detail_in_consent_view", "show_in_configuration_endpoint" };
            string sqlApiScopes1 = GetSql(stringSourceApiScopes);
            var stringTargetApiScopes = new string[] { "name", "include_subject_parameters_in_possible_parameters", "logo_uri", "memo", "enabled", "required",
                "show_claim_types_in_claim_parameters", "show_detail_in_consent_view", "show_in_configuration_endpoint", "created_time", "modified_time", "is_deleted" };
            string sqlApiScopes2 = GetSql(stringTargetApiScopes);
            // The target list has twelve columns: the nine copied ones plus NOW(), NOW() and
            // false, which fill created_time, modified_time and is_deleted in that order;
            // `api_scopes` must already exist, since it is not created in this method.
            migrationBuilder.Sql($"INSERT INTO `api_scopes`({sqlApiScopes2}) SELECT {sqlApiScopes1} , NOW(), NOW(), false FROM `ids4_backup`.`api_resources`;",true);

            // Mapping is positional: source `api_resource_name` lands in target `api_scope_name`,
            // and `type` stays `type`.
            var stringSourceApiScopeClaims = new string[] { "api_resource_name", "type"};
            string sqlApiScopeClaims1 = GetSql(stringSourceApiScopeClaims);
            var stringTargetApiScopeClaims = new string[] { "api_scope_name", "type"};
            string sqlApiScopeClaims2 = GetSql(stringTargetApiScopeClaims);
            // Created after `api_scopes` is filled, because its foreign key points at
            // `api_scopes`.`name`.
            migrationBuilder.CreateTable(
                name: "api_scope_claims",
                columns: table => new
                {
                    api_scope_name = table.Column<string>(type: "varchar(100)", nullable: false),
                    type = table.Column<string>(type: "varchar(100)", nullable: false)
                },
                constraints: table =>
                {
                    // One row per scope and claim type.
                    table.PrimaryKey("PK_api_scope_claims", x => new { x.api_scope_name,x.type });
                    table.ForeignKey(
                        name: "FK_api_scope_claims_api_scopes_api_scope_name",
                        column: x => x.api_scope_name,
                        principalTable: "api_scopes",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each copied `api_resource_name` must match a `name` inserted into `api_scopes`
            // above, or the foreign key rejects the row.
            migrationBuilder.Sql($"INSERT INTO `api_scope_claims`({sqlApiScopeClaims2}) SELECT {sqlApiScopeClaims1} FROM `ids4_backup`.`api_resource_claims`;", true);
        }
    }
}
