using GrapeCity.Enterprise.Identity.Database;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace GrapeCity.Enterprise.Identity.Migrations.SqlServer
{
    [DbContext(typeof(SqlServerISDbContext))]
    [Migration("20220905034942_AddExternalUserRolesAndOrgs")]
    public partial class AddExternalUserRolesAndOrgs : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "external_user_roles_and_orgs",
                columns: table => new
                {
                    external_user_id = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    external_user_provider = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    external_user_organization = table.Column<string>(type: "nvarchar(450)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EUO_euid_eup_euo", x => new { x.external_user_id, x.external_user_provider, x.external_user_organization });
                })
                .Annotation("SqlServer:Identity", "1, 1");
        }
    }
}
