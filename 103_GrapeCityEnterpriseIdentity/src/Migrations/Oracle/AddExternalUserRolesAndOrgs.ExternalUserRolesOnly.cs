/*
 * Entity Framework Core migration for the Oracle identity database context that, when applied,
 * creates a table linking an external user, known by id and provider, to role names.
 */
using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    [DbContext(typeof(OracleISDbContext))]
    [Migration("20220905035319_AddExternalUserRolesAndOrgs")]
    public partial class AddExternalUserRolesAndOrgs : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All three columns are required strings of at most 128 characters.
            migrationBuilder.CreateTable(
                name: "external_user_roles",
                columns: table => new
                {
                    external_user_id = table.Column<string>(type: "VARCHAR2(128)", maxLength: 128, nullable: false),
                    external_user_provider = table.Column<string>(type: "VARCHAR2(128)", maxLength: 128, nullable: false),
                    external_user_role = table.Column<string>(type: "VARCHAR2(128)", maxLength: 128, nullable: false)
                },
                constraints: table =>
                {
                    // The key spans every column, so each user, provider and role triple is stored
                    // once and a duplicate insert fails.
                    table.PrimaryKey("PK_EUR_euid_eup_eur", x => new { x.external_user_id, x.external_user_provider, x.external_user_role });
                });
        }
    }
}
