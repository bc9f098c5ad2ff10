/*
 * Creates four Oracle tables for the identity store in one migration step: a role mapping table
 * and three tables that hang claim types and scopes off API resources. Each table uses a
 * two-column composite primary key, so every pair can be stored only once. The three API tables
 * reference the name column of api_resources or api_scopes with cascading deletes, so their rows
 * disappear along with the rows they point to.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    public partial class Initialize : Migration
    {
        /// <summary>
        /// The foreign keys below need api_resources and api_scopes, each with a name column, to
        /// exist before these statements run.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ROLE_MAPPING",
                columns: table => new
                {
                    inner_role_id = table.Column<string>(maxLength: 200, nullable: false),
                    external_role = table.Column<string>(maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    // The key is the pair, so one inner role can map to many external roles, and
                    // the reverse, but each exact pair is stored only once.
                    table.PrimaryKey("PK_RM_irid_er", x => new { x.inner_role_id, x.external_role });
                });

            migrationBuilder.CreateTable(
                name: "API_RESOURCE_CLAIMS",
                columns: table => new
                {
                    api_resource_name = table.Column<string>(maxLength: 100, nullable: false),
                    type = table.Column<string>(maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ARC_arname_type", x => new { x.api_resource_name, x.type });
                    // Deleting an api_resources row deletes all of its claim type rows.
                    table.ForeignKey(
                        name: "FK_ARC_ar_uc",
                        column: x => x.api_resource_name,
                        principalTable: "api_resources",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "API_SCOPE_CLAIMS",
                columns: table => new
                {
                    api_resource_name = table.Column<string>(maxLength: 100, nullable: false),
                    type = table.Column<string>(maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // These rows are keyed and referenced by API resource name, just like
                    // API_RESOURCE_CLAIMS, rather than by a scope name.
                    table.PrimaryKey("PK_AS_arname_type", x => new { x.api_resource_name, x.type });
                    table.ForeignKey(
                        name: "FK_AS_ar_as",
                        column: x => x.api_resource_name,
                        principalTable: "api_resources",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "API_RESOURCE_SCOPES",
                columns: table => new
                {
                    api_resource_name = table.Column<string>(maxLength: 100, nullable: false),
                    api_scope_name = table.Column<string>(maxLength: 100, nullable: false)
                },
                constraints: table =>
                {
                    // Link table for a many-to-many relation between API resources and scopes;
                    // each pair appears at most once.
                    table.PrimaryKey("PK_ARS_arname_asname", x => new { x.api_resource_name, x.api_scope_name });
                    table.ForeignKey(
                        name: "FK_ARS_ar_ars",
                        column: x => x.api_resource_name,
                        principalTable: "api_resources",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                    // With cascades on both keys, deleting either the resource or the scope
                    // removes the link row.
                    table.ForeignKey(
                        name: "FK_ARS_as_ar",
                        column: x => x.api_scope_name,
                        principalTable: "api_scopes",
                        principalColumn: "name",
                        onDelete: ReferentialAction.Cascade);
                });
        }
    }
}
