/*
 * Renames the role whose id is 'everyone' to 'Everyone'; Down sets the name back to lowercase.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace GrapeCity.Enterprise.Identity.Migrations.Oracle
{
    public partial class RoleEveryoneMigration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The double quotes keep Oracle from upper-casing the lowercase table and column
            // names.
            migrationBuilder.Sql("UPDATE \"roles\" SET \"name\"='Everyone' WHERE \"id\"='everyone';");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql("UPDATE \"roles\" SET \"name\"='everyone' WHERE \"id\"='everyone';");
        }
    }
}
